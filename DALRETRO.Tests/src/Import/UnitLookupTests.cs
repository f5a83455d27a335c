/*
 * Pins down how UnitLookup.Find picks a unit for an imported value. The rules are that an exact
 * code beats an exact name, and any exact match in either catalogue beats the fallback. The
 * fallback drops one final dot, ignores case and outer spaces, and compares names only. The
 * fallback succeeds only when all its matches share one unit ID across both catalogues. Only units
 * valid on the date count, with both start and stop dates inclusive. Each test runs under a fresh
 * current language that is restored afterwards, because Make ties unit names to that language's
 * ID.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Infrastructure.Import.Validators;

namespace DALRETRO.Tests.Import
{
    /// <summary>
    /// Поиск единицы измерения на импорте: «шт.» распознаётся как «шт».
    /// Нормализация не меняет вводимые данные:
    /// она действует только как запасной путь и только при однозначном результате.
    /// </summary>
    [TestClass]
    public class UnitLookupTests
    {
        /// <summary>
        /// Make starts each unit a year before this date and sets no stop date, so units are valid
        /// on it unless a test moves the dates.
        /// </summary>
        private static readonly DateTime Date = new DateTime(2026, 10, 19);

        private Language previousLanguage;

        [TestInitialize]
        public void SetLanguage()
        {
            // The previous language is saved so that RestoreLanguage can put back the shared
            // session state after the test.
            previousLanguage = SessionManager.CurrenLanguage;
            var language = new Language();
            language.ID = Guid.NewGuid();
            SessionManager.CurrenLanguage = language;
        }

        [TestCleanup]
        public void RestoreLanguage()
        {
            SessionManager.CurrenLanguage = previousLanguage;
        }

        /// <summary>
        /// Builds a unit with one name record; display and both other aliases default to name, so
        /// only the aliases passed in differ.
        /// </summary>
        private static Unit Make(string code, string name, string display = null, string nameEk = null, string nameNk = null)
        {
            Guid ownerId = Guid.NewGuid();
            return new Unit
            {
                ID = ownerId,
                Code = code,
                StartDate = Date.AddYears(-1),
                UnitValues = new List<UnitValue>
                {
                    new UnitValue
                    {
                        // OwnerId matches the unit ID and LanguageId is the current language, so
                        // the lookup sees these names only while SetLanguage's language is active.
                        OwnerId = ownerId,
                        LanguageId = SessionManager.CurrenLanguage.ID,
                        Name = name,
                        DisplayName = display ?? name,
                        NameEk = nameEk ?? name,
                        NameNk = nameNk ?? name,
                    },
                },
            };
        }

        [TestMethod]
        public void DottedAbbreviations_MatchPiecesAndKilogramsWithoutChangingInput()
        {
            var piece = Make("796", "шт");
            var kilogram = Make("166", "кг");
            var main = new[] { piece, kilogram };
            foreach (string value in new[] { "шт.", "ШТ.", " шт. " })
                Assert.AreSame(piece, UnitLookup.Find(value, Date, main, null), value);
            Assert.AreSame(kilogram, UnitLookup.Find("кг.", Date, main, null));
        }

        [TestMethod]
        public void ExactDottedName_WinsBeforeNormalizedCandidates()
        {
            Unit first = Make("001", "шт");
            Unit second = Make("002", "шт.");
            // The catalogue holds "шт." literally, so the exact name match wins and the fallback
            // that would also match first is never used.
            Assert.AreSame(second, UnitLookup.Find("шт.", Date, new[] { first, second }, null));
        }

        // Точное совпадение кода важнее точного совпадения имени.
        [TestMethod]
        public void ExactCode_WinsBeforeAnExactName()
        {
            Unit byCode = Make("006", "м");
            Unit byName = Make("999", "006");
            // The name "006" of byName equals the input too, yet the code match wins even though
            // byName comes first.
            Assert.AreSame(byCode, UnitLookup.Find("006", Date, new[] { byName, byCode }, null));
        }

        [TestMethod]
        public void AmbiguousNormalizedNames_AreRejectedRegardlessOfOrder()
        {
            Unit first = Make("001", "шт");
            Unit second = Make("002", "ШТ");
            Assert.IsNull(UnitLookup.Find("шт.", Date, new[] { first, second }, null));
            // Two different IDs match after normalising, so the result is null in either order; no
            // first or last match is taken.
            Assert.IsNull(UnitLookup.Find("шт.", Date, new[] { second, first }, null));
        }

        [TestMethod]
        public void MultipleAliasesAndCatalogueOccurrences_OfOneIdAreNotAmbiguous()
        {
            Unit unit = Make("796", "шт", "ШТ", "шт", "Шт");
            // Duplicate aliases and the same unit in both catalogues all point to one ID, so they
            // count as one candidate.
            Assert.AreSame(unit, UnitLookup.Find("шт.", Date, new[] { unit }, new[] { unit }));
        }

        [TestMethod]
        public void ExpiredAndFutureUnits_DoNotParticipateInFallback()
        {
            Unit current = Make("001", "шт");
            Unit expired = Make("002", "шт.");
            expired.StopDate = Date.AddDays(-1);
            Unit future = Make("003", "шт.");
            future.StartDate = Date.AddDays(1);
            Assert.AreSame(current, UnitLookup.Find("шт.", Date, new[] { expired, current, future }, null));
            // With only the expired and future units left, nothing is valid on the date and the
            // lookup returns null.
            Assert.IsNull(UnitLookup.Find("шт.", Date, new[] { expired, future }, null));
        }

        [TestMethod]
        public void StartAndStopDates_AreInclusive()
        {
            Unit unit = Make("796", "шт");
            unit.StartDate = Date;
            unit.StopDate = Date;
            Assert.AreSame(unit, UnitLookup.Find("шт.", Date, new[] { unit }, null));
            // A unit that starts and stops on the lookup date is found both by the fallback and by
            // its exact code.
            Assert.AreSame(unit, UnitLookup.Find("796", Date, new[] { unit }, null));
        }

        // Нормализация ровно одной конечной точки; внутренняя пунктуация и цифры сохраняются.
        [TestMethod]
        public void InternalPunctuationAndDigits_ArePreserved()
        {
            Unit piece = Make("796", "шт");
            Unit ton = Make("001", "тыс.шт");
            Unit meter = Make("006", "м");
            Unit square = Make("055", "м2");
            var main = new[] { piece, ton, meter, square };
            // Only the final dot is dropped: "тыс.шт." becomes "тыс.шт" and keeps its inner dot,
            // and "м2." becomes "м2".
            Assert.AreSame(ton, UnitLookup.Find("тыс.шт.", Date, main, null));
            Assert.AreSame(square, UnitLookup.Find("м2.", Date, main, null));
            // Each of these fails: inner dots, a missing inner dot, a different final mark, input
            // that is only dots, or two final dots, since just one dot is removed.
            foreach (string value in new[] { "ш.т.", "тысшт.", "шт;", "м^2.", ".", "...", "шт.." })
                Assert.IsNull(UnitLookup.Find(value, Date, main, null), value);
        }

        // Коды не дополняются нулями, а точка в коде не отбрасывается.
        [TestMethod]
        public void Codes_AreNeitherPaddedNorStrippedOfPunctuation()
        {
            Unit meter = Make("006", "м");
            Unit piece = Make("796", "шт");
            var main = new[] { meter, piece };
            Assert.AreSame(meter, UnitLookup.Find("006", Date, main, null));
            Assert.AreSame(piece, UnitLookup.Find("796", Date, main, null));
            // "6" is not padded to "006", and "006." or "796." do not reach the codes through the
            // fallback, so the fallback does not compare with codes.
            foreach (string value in new[] { "6", "006.", "796." })
                Assert.IsNull(UnitLookup.Find(value, Date, main, null), value);
        }

        // Запасной путь не выводит однозначность из нормализации, если точное
        // совпадение уже неоднозначно.
        [TestMethod]
        public void AmbiguousExactCode_IsNotRescuedByAnAbbreviation()
        {
            var units = new[]
            {
                Make("AB.", "first"),
                Make("AB.", "second"),
                Make("003", "AB"),
            };
            // Two units have the exact code "AB.", so the lookup returns null even though "AB"
            // after normalising names only the third unit.
            Assert.IsNull(UnitLookup.Find("AB.", Date, units, null));
        }

        [TestMethod]
        public void OneCCandidates_AreUsedOnlyWhenSupplied()
        {
            Unit oneC = Make("001", "кор");
            Assert.IsNull(UnitLookup.Find("кор.", Date, new Unit[0], null));
            // The 1C catalogue is searched only when it is passed; with null the same unit cannot
            // be found.
            Assert.AreSame(oneC, UnitLookup.Find("кор.", Date, new Unit[0], new[] { oneC }));
        }

        // Нормализованные имена из обоих каталогов сравниваются в одном множестве
        // кандидатов: совпадения в разных каталогах дают неоднозначность.
        [TestMethod]
        public void AmbiguousFallback_AcrossCataloguesIsRejected()
        {
            var main = new[] { Make("001", "шт") };
            var oneC = new[] { Make("002", "шт") };
            // The two units have different IDs in different catalogues, so the combined fallback
            // sees two candidates and rejects both.
            Assert.IsNull(UnitLookup.Find("шт.", Date, main, oneC));
        }

        [TestMethod]
        public void ExactOneCName_WinsBeforeMainCatalogueFallback()
        {
            Unit oneC = Make("002", "шт.");
            // The exact "шт." in the 1C catalogue wins over the fallback match "шт" in the main
            // catalogue.
            Assert.AreSame(oneC, UnitLookup.Find("шт.", Date, new[] { Make("001", "шт") }, new[] { oneC }));
        }

        [TestMethod]
        public void OneCFallback_DoesNotUseAliasesUnsupportedByExactSearch()
        {
            Unit oneC = Make("001", "коробка", "коробка", "шт", "шт");
            // The 1C unit has "шт" only as NameEk and NameNk, and the lookup must not find it
            // through them.
            Assert.IsNull(UnitLookup.Find("шт.", Date, new Unit[0], new[] { oneC }));
        }

        // Аббревиатура в каталоге может оканчиваться точкой.
        [TestMethod]
        public void CatalogueAbbreviation_CanHaveTheFinalDot()
        {
            Unit unit = Make("796", "шт.");
            // The dot is dropped on the catalogue side as well, so the stored "шт." matches the
            // input "шт".
            Assert.AreSame(unit, UnitLookup.Find("шт", Date, new[] { unit }, null));
        }

        [TestMethod]
        public void UnknownAbbreviation_IsNotGuessed()
        {
            Unit piece = Make("796", "шт");
            Unit kilogram = Make("166", "кг");
            // No unit is named "пак", so dropping the dot finds nothing and the lookup does not
            // pick the nearest name.
            Assert.IsNull(UnitLookup.Find("пак.", Date, new[] { piece, kilogram }, null));
        }
    }
}
