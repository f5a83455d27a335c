/*
 * Tests how container data is read from import cells, assembled into containers, and stored on a
 * product. The cell-level tests build one cell with CreateCell, whose column ParameterInfo carries
 * the parameter type and a slot index. They then fill the cell's ErrortType, ErrorContent and
 * ValidValue in one of three ways: through cell.Validate, through ContainerSizeCodesValidator with
 * the two static catalogs, or directly, as TypeCell does. ContainerImportBuilder.Build takes those
 * cells and groups them by slot index into ProductContainer objects. Later tests cover the
 * product's container list in JSON, XML, GetValue and the FLK check. Class setup is handed once to
 * FormatDTGroupingUnitTest before any test runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DALRETRO.AppServices.FLK;
using DALRETRO.AppServices.FLK.Functions;
using DALRETRO.AppServices.Import;
using DALRETRO.Core;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.Validators;
using DALRETRO.Tests.Grouping;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import
{
    /// <summary>
    /// Полей контейнера стало несколько: Код типа контейнера (310), Коды размеров (309), Признак полноты (311).
    /// Поля работают попарно по слоту: распарсенное значение кладётся в ячейку слота, импорт собирает из ячеек
    /// одного слота один контейнер. Номера контейнеров (259) могут быть списком через запятую - по контейнеру на номер.
    /// Старые поля контейнера (307, 308, 257, 258, 260) оставлены, чтобы не сдвигались номера и старые схемы импорта.
    /// </summary>
    [TestClass]
    public class ContainerFieldsTests
    {
        /// <summary>
        /// Length catalog for size-code parsing: the first character of a size code must match one
        /// of these codes. Index 2 (code K, 13410 mm) is the entry the ContainerSize description
        /// test reads back.
        /// </summary>
        private static readonly List<ContainerLength> lengths = new List<ContainerLength>
        {
            new ContainerLength { Code = "0", LengthMillimeters = "0" },
            new ContainerLength { Code = "2", LengthMillimeters = "6058" },
            new ContainerLength { Code = "K", LengthMillimeters = "13410" }
        };

        /// <summary>
        /// Height/width catalog: the second character of a size code must match one of these codes.
        /// Code 0 lets "00" parse. Index 1 (code 6, width 2438 mm, height 2896 mm) feeds the
        /// description test.
        /// </summary>
        private static readonly List<ContainerHeightWidth> heightWidths = new List<ContainerHeightWidth>
        {
            new ContainerHeightWidth { Code = "0", WidthMillimeters = "2438", HeightMillimeters = "2438" },
            new ContainerHeightWidth { Code = "6", WidthMillimeters = "2438", HeightMillimeters = "2896" }
        };

        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // Hands class-level setup to FormatDTGroupingUnitTest, so this class starts from
            // whatever state that setup prepares.
            FormatDTGroupingUnitTest.ClassInitialize(context);
        }

        /// <summary>
        /// Builds one cell in a fresh one-column, one-row table, so no two cells share a table. The
        /// column's ParameterInfo carries both the parameter type and the slot index. Index 0 is
        /// the default, and the tests use it to mark a field that belongs to no numbered slot.
        /// </summary>
        private static CellDataType CreateCell(ParameterType parameterType, string value, int index = 0)
        {
            var table = new ExDataTable(DateTime.Today);
            var column = table.AddColumn();
            column.ParameterInfo = ParameterInfo.Create(parameterType, index);
            var row = table.AddRow();

            return new CellDataType(column, row, value);
        }

        /// <summary>
        /// Runs the size-code validator against the class catalogs. The validator writes its
        /// outcome into the cell, where tests read ErrortType, ErrorContent and ValidValue; on
        /// success ValidValue is a ContainerSize.
        /// </summary>
        private static CellDataType ValidateSizeCodes(string value, int index = 0)
        {
            var cell = CreateCell(ParameterType.ContainerSizeCodes, value, index);
            ContainerSizeCodesValidator.Validate(cell, lengths, heightWidths);
            return cell;
        }

        private static CellDataType Validate(ParameterType parameterType, string value, int index = 0)
        {
            var cell = CreateCell(parameterType, value, index);
            // Validate picks its parsing rule from the column's parameter type. That lets one
            // helper cover the number lists, the old part flag and the new full-indicator code.
            cell.Validate();
            return cell;
        }

        private static CellDataType TypeCell(string code, int index = 0)
        {
            var cell = CreateCell(ParameterType.ContainerTypeCode, code, index);
            // Sets ValidValue straight to the raw code with no catalog check, so the builder
            // receives the type code as a plain string exactly as given, for example "G1" or "SB".
            cell.ValidValue = code;
            return cell;
        }

        #region Имена параметров

        /// <summary>
        /// Checks the display descriptions: the new fields carry their own names, while
        /// ContainerType and ContainerFullIndicator keep their previous names.
        /// </summary>
        [TestMethod]
        public void ParameterType_ContainerFields_HaveNewNames()
        {
            Assert.AreEqual("Код типа контейнера", Enumerations.GetEnumDescription(ParameterType.ContainerTypeCode));
            Assert.AreEqual("Коды размеров контейнера", Enumerations.GetEnumDescription(ParameterType.ContainerSizeCodes));
            Assert.AreEqual("Признак полноты контейнера", Enumerations.GetEnumDescription(ParameterType.ContainerFullIndicatorCode));
            Assert.AreEqual("Номера контейнеров", Enumerations.GetEnumDescription(ParameterType.ContainerNumber));

            // старые имена оставлены как есть
            Assert.AreEqual("Тип контейнера", Enumerations.GetEnumDescription(ParameterType.ContainerType));
            Assert.AreEqual("Часть контейнера", Enumerations.GetEnumDescription(ParameterType.ContainerFullIndicator));
        }

        #endregion

        #region Коды размеров

        /// <summary>
        /// A two-character size code splits by position: "K" is looked up in the length catalog and
        /// "6" in the height/width catalog. Codes joins the two back into "K6".
        /// </summary>
        [TestMethod]
        public void SizeCodes_K6_IsSplitIntoLengthAndHeightWidth()
        {
            var cell = ValidateSizeCodes("K6");

            // Passing ErrorContent as the assertion message shows the validator's own text if the
            // code is rejected.
            Assert.AreEqual(ErrortType.Success, cell.ErrortType, cell.ErrorContent);

            // On success ValidValue holds a ContainerSize object, not the original string.
            var size = (ContainerSize)cell.ValidValue;
            Assert.AreEqual("K", size.Length.Code);
            Assert.AreEqual("6", size.HeightWidth.Code);
            Assert.AreEqual("K6", size.Codes);
        }

        [TestMethod]
        public void SizeCodes_00_LowerCaseAndSpaces_AreAccepted()
        {
            // "00" is valid because both catalogs contain code 0. Since " k6 " comes back as "K6",
            // surrounding spaces are trimmed and lower case is raised to upper before lookup.
            Assert.AreEqual("00", ((ContainerSize)ValidateSizeCodes("00").ValidValue).Codes);
            Assert.AreEqual("K6", ((ContainerSize)ValidateSizeCodes(" k6 ").ValidValue).Codes);
        }

        [TestMethod]
        public void SizeCodes_Empty_IsNotAnError()
        {
            // An empty value counts as success with a null ValidValue, so a blank size-code column
            // does not fail the row.
            var cell = ValidateSizeCodes("");

            Assert.AreEqual(ErrortType.Success, cell.ErrortType);
            Assert.IsNull(cell.ValidValue);
        }

        [TestMethod]
        public void SizeCodes_WrongValues_AreErrors()
        {
            // одна буква, три знака, неизвестный код, "45G1" - всё ошибки
            foreach (var code in new[] { "K", "K66", "Z6", "K9", "45G1" })
            {
                // Each code fails for a different reason: K has no second code, K66 has three
                // characters, Z is not a length code, 9 is not a height/width code, and 45G1 has
                // four characters. All of them share one message and leave ValidValue null.
                var cell = ValidateSizeCodes(code);

                Assert.AreEqual(ErrortType.Error, cell.ErrortType, code);
                Assert.AreEqual(
                    "Коды размеров должны состоять из кода длины (Прил. 30) и кода ширины/высоты (Прил. 31), например K6.",
                    cell.ErrorContent,
                    code);
                Assert.IsNull(cell.ValidValue, code);
            }
        }

        [TestMethod]
        public void SizeCodes_OnlySingleCharCodes_AreParsed()
        {
            // Local catalogs that also hold two-character codes, to show that the parser never
            // tries to match them.
            var lengthCodes = new List<ContainerLength>
            {
                new ContainerLength { Code = "1" },
                new ContainerLength { Code = "12" }
            };
            var widthHeightCodes = new List<ContainerHeightWidth>
            {
                new ContainerHeightWidth { Code = "2" },
                new ContainerHeightWidth { Code = "22" }
            };

            // закон: каждый код ровно из одного символа - "122" и "1222" не разбираются, хотя длинные коды есть
            Assert.IsNull(ContainerSizeCodesValidator.Parse("122", lengthCodes, widthHeightCodes));
            // "122" could be read as "12"+"2" and "1222" as "12"+"22", yet both return null. Only
            // a two-character input, one character per catalog, is accepted.
            Assert.IsNull(ContainerSizeCodesValidator.Parse("1222", lengthCodes, widthHeightCodes));

            // "12" is split into length "1" plus height/width "2", never read as the whole length
            // code "12".
            var size = ContainerSizeCodesValidator.Parse("12", lengthCodes, widthHeightCodes);
            Assert.AreEqual("1", size.Length.Code);
            Assert.AreEqual("2", size.HeightWidth.Code);

            // ProductContainer derives LengthCode from the first character of SizeCodes, here "1".
            Assert.AreEqual("1", new ProductContainer { SizeCodes = size.Codes }.LengthCode);
        }

        #endregion

        #region Состав ParameterInfo

        /// <summary>
        /// Separates two flags. The old length and height/width parameters are retired and not
        /// importable. ContainerQuantity is also not importable, yet it is not retired. An enum
        /// value outside the defined set (int.MaxValue) reports not importable instead of throwing.
        /// </summary>
        [TestMethod]
        public void ParameterInfo_UnknownAndRetiredParameters_AreNotImportable()
        {
            Assert.IsFalse(ParameterInfo.IsImportable(ParameterType.ContainerLength));
            Assert.IsFalse(ParameterInfo.IsImportable(ParameterType.ContainerHeightWidth));
            Assert.IsFalse(ParameterInfo.IsImportable(ParameterType.ContainerQuantity));
            Assert.IsFalse(ParameterInfo.IsImportable((ParameterType)int.MaxValue));

            Assert.IsTrue(ParameterInfo.IsImportable(ParameterType.ContainerSizeCodes));
            Assert.IsTrue(ParameterInfo.IsImportable(ParameterType.ContainerNumber));
            Assert.IsTrue(ParameterInfo.IsImportable(ParameterType.ContainerTypeCode));
            Assert.IsTrue(ParameterInfo.IsImportable(ParameterType.ContainerFullIndicatorCode));

            Assert.IsTrue(ParameterInfo.IsRetired(ParameterType.ContainerLength));
            Assert.IsTrue(ParameterInfo.IsRetired(ParameterType.ContainerHeightWidth));
            Assert.IsFalse(ParameterInfo.IsRetired(ParameterType.ContainerQuantity));
            Assert.IsFalse(ParameterInfo.IsRetired(ParameterType.ContainerSizeCodes));

            // номера старых параметров не сдвинуты
            Assert.AreEqual(307, (int)ParameterType.ContainerLength);
            Assert.AreEqual(308, (int)ParameterType.ContainerHeightWidth);
            Assert.AreEqual(309, (int)ParameterType.ContainerSizeCodes);
            Assert.AreEqual(310, (int)ParameterType.ContainerTypeCode);
            Assert.AreEqual(311, (int)ParameterType.ContainerFullIndicatorCode);
        }

        /// <summary>
        /// Covers the old schema fields. ContainerType is retired and dropped from import.
        /// ContainerFullIndicator stays importable and is marked legacy, which the new
        /// full-indicator code is not. The old indicator takes slot indices like the new fields,
        /// while retired ContainerType does not.
        /// </summary>
        [TestMethod]
        public void ParameterInfo_OldSchemaContainerParameters_KeepNumbersAndMeaning()
        {
            Assert.AreEqual(258, (int)ParameterType.ContainerType);
            Assert.AreEqual(259, (int)ParameterType.ContainerNumber);
            Assert.AreEqual(260, (int)ParameterType.ContainerFullIndicator);

            // вид упаковки контейнеров у товара больше не хранится - в старые схемы не подставляется
            Assert.IsFalse(ParameterInfo.IsImportable(ParameterType.ContainerType));
            Assert.IsTrue(ParameterInfo.IsRetired(ParameterType.ContainerType));

            // признак часть контейнера оставлен как был
            Assert.IsTrue(ParameterInfo.IsImportable(ParameterType.ContainerFullIndicator));
            Assert.IsFalse(ParameterInfo.IsRetired(ParameterType.ContainerFullIndicator));
            Assert.IsTrue(ParameterInfo.IsLegacy(ParameterType.ContainerFullIndicator));
            Assert.IsFalse(ParameterInfo.IsLegacy(ParameterType.ContainerFullIndicatorCode));

            // старые поля контейнера принадлежат слоту, который задаёт код типа контейнера
            Assert.IsTrue(ParameterInfo.HasSlots(ParameterType.ContainerFullIndicator));
            Assert.IsFalse(ParameterInfo.HasSlots(ParameterType.ContainerType));
        }

        #endregion

        #region Старый признак «Часть контейнера»

        /// <summary>
        /// The old part flag is a plain boolean: the first set of values reads as part of a
        /// container. Any other text, including empty, "2" and "нет", reads as false without an
        /// error.
        /// </summary>
        [TestMethod]
        public void OldSchema_PartOfContainer_KeepsOldValues()
        {
            // Here "1" means part of a container, the reverse of the new full-indicator code,
            // where "1" means the whole container.
            foreach (var value in new[] { "1", "да", "Да", "TRUE" })
            {
                var cell = Validate(ParameterType.ContainerFullIndicator, value);
                Assert.AreEqual(ErrortType.Success, cell.ErrortType, value);
                Assert.AreEqual(true, cell.ValidValue, value);
            }

            foreach (var value in new[] { "", "0", "нет", "false", "2" })
            {
                var cell = Validate(ParameterType.ContainerFullIndicator, value);
                Assert.AreEqual(ErrortType.Success, cell.ErrortType, value);
                Assert.AreEqual(false, cell.ValidValue, value);
            }
        }

        #endregion

        #region Признак полноты контейнера

        /// <summary>
        /// The new code accepts digits or words, in short or full form and in any case. 1 or весь
        /// means whole (ValidValue false); 2 or часть means part (true). Empty defaults to whole.
        /// </summary>
        [TestMethod]
        public void FullIndicator_CodesAndWords_AreParsed()
        {
            foreach (var value in new[] { "1", "весь", "Весь контейнер", "" })
            {
                var cell = Validate(ParameterType.ContainerFullIndicatorCode, value);
                Assert.AreEqual(ErrortType.Success, cell.ErrortType, value);
                Assert.AreEqual(false, cell.ValidValue, value);
            }

            foreach (var value in new[] { "2", "часть", "ЧАСТЬ КОНТЕЙНЕРА" })
            {
                var cell = Validate(ParameterType.ContainerFullIndicatorCode, value);
                Assert.AreEqual(ErrortType.Success, cell.ErrortType, value);
                Assert.AreEqual(true, cell.ValidValue, value);
            }
        }

        /// <summary>
        /// Unlike the old flag, an unknown code such as "3" is an error and leaves ValidValue null.
        /// </summary>
        [TestMethod]
        public void FullIndicator_WrongValue_IsError()
        {
            var cell = Validate(ParameterType.ContainerFullIndicatorCode, "3");

            Assert.AreEqual(ErrortType.Error, cell.ErrortType);
            Assert.IsNull(cell.ValidValue);
        }

        #endregion

        #region Номера контейнеров (список через запятую)

        /// <summary>
        /// A comma-separated list becomes a List&lt;string&gt; with each item trimmed.
        /// </summary>
        [TestMethod]
        public void Numbers_CommaSeparatedList_IsSplit()
        {
            var cell = Validate(ParameterType.ContainerNumber, "CSQU3054383, TGHU1234567");

            Assert.AreEqual(ErrortType.Success, cell.ErrortType, cell.ErrorContent);
            CollectionAssert.AreEqual(new[] { "CSQU3054383", "TGHU1234567" }, (List<string>)cell.ValidValue);
        }

        [TestMethod]
        public void Numbers_SeparatorsEmptyAndDuplicates_AreHandled()
        {
            // `;`, переносы строки и запятые любым количеством; пустые значения и повторы пропускаются
            var cell = Validate(ParameterType.ContainerNumber, " CSQU3054383;\r\nTGHU1234567,, csqu3054383 ");

            // Trace: the items are "CSQU3054383", "TGHU1234567", an empty item between the two
            // commas, and "csqu3054383". The empty item is dropped. "csqu3054383" repeats the
            // first number when case is ignored, so it is dropped and the first spelling stays.
            CollectionAssert.AreEqual(new[] { "CSQU3054383", "TGHU1234567" }, (List<string>)cell.ValidValue);
        }

        /// <summary>
        /// A slot index does not change how the list is split.
        /// </summary>
        [TestMethod]
        public void Numbers_SlotWithSeveralNumbers_AreSplit()
        {
            // списки номеров в слоте тоже разбираются
            var cell = Validate(ParameterType.ContainerNumber, "CSQU3054383, TGHU1234567", index: 3);

            Assert.AreEqual(ErrortType.Success, cell.ErrortType, cell.ErrorContent);
            CollectionAssert.AreEqual(new[] { "CSQU3054383", "TGHU1234567" }, (List<string>)cell.ValidValue);
        }

        /// <summary>
        /// One bad item fails the whole cell. ABCDEFGHIJKLMNOPQR has 18 characters, and the error
        /// text names that item.
        /// </summary>
        [TestMethod]
        public void Numbers_TooLong_IsError()
        {
            var cell = Validate(ParameterType.ContainerNumber, "CSQU3054383, ABCDEFGHIJKLMNOPQR");

            Assert.AreEqual(ErrortType.Error, cell.ErrortType);
            StringAssert.Contains(cell.ErrorContent, "ABCDEFGHIJKLMNOPQR");
        }

        #endregion

        #region Импорт - сборка контейнеров

        /// <summary>
        /// Without slots, each number in the list becomes its own container with default fields: no
        /// type code, no size codes, and not a part.
        /// </summary>
        [TestMethod]
        public void Import_CommaSeparatedNumbers_GiveContainerPerNumber()
        {
            var containers = ContainerImportBuilder.Build(new[]
            {
                Validate(ParameterType.ContainerNumber, "CSQU3054383, TGHU1234567")
            });

            CollectionAssert.AreEqual(
                new[] { "CSQU3054383", "TGHU1234567" },
                containers.Select(c => c.Number).ToList());
            Assert.IsTrue(containers.All(c => c.TypeCode == null && c.SizeCodes == null && !c.IsPart));
        }

        /// <summary>
        /// Cells of slot 1 combine into one container; the number need not come first, as the next
        /// test shows. Slot 2 has only a number, so its container keeps the defaults.
        /// </summary>
        [TestMethod]
        public void Import_Slot_FillsAllContainerFields()
        {
            // слот 1: номер, код типа, коды размеров, признак; слот 2: только второй номер
            var containers = ContainerImportBuilder.Build(new[]
            {
                TypeCell("G1", index: 1),
                ValidateSizeCodes("K6", index: 1),
                Validate(ParameterType.ContainerFullIndicatorCode, "часть", index: 1),
                Validate(ParameterType.ContainerNumber, "CSQU3054383", index: 1),
                Validate(ParameterType.ContainerNumber, "TGHU1234567", index: 2)
            });

            Assert.AreEqual(2, containers.Count);

            var first = containers[0];
            Assert.AreEqual("CSQU3054383", first.Number);
            Assert.AreEqual("G1", first.TypeCode);
            Assert.AreEqual("K6", first.SizeCodes);
            // IsPart true is emitted as full-indicator code "2"; false gives "1".
            Assert.IsTrue(first.IsPart);
            // в D-Sector признак полноты: 1 - весь контейнер, 2 - часть
            Assert.AreEqual("2", first.FullIndicatorCode, "«часть» выгружается в D-Sector как 2");

            // Slot 2 supplied only a number, so the type code stays null and the indicator code is
            // the default "1".
            var third = containers[1];
            Assert.AreEqual("TGHU1234567", third.Number);
            Assert.IsNull(third.TypeCode);
            Assert.AreEqual("1", third.FullIndicatorCode);
        }

        /// <summary>
        /// Both numbers listed in slot 1 get that slot's type, size codes and part flag. Slot 2
        /// gets only its own L5 and defaults for the rest. Containers follow slot order, then list
        /// order within a slot.
        /// </summary>
        [TestMethod]
        public void Import_SlotWithSeveralNumbers_GivesContainerPerNumberWithSlotFields()
        {
            // слот 1: два номера списком - два контейнера, оба с кодами и признаком слота
            var containers = ContainerImportBuilder.Build(new[]
            {
                Validate(ParameterType.ContainerNumber, "CSQU3054383, TGHU1234567", index: 1),
                TypeCell("G1", index: 1),
                ValidateSizeCodes("K6", index: 1),
                Validate(ParameterType.ContainerFullIndicatorCode, "2", index: 1),
                Validate(ParameterType.ContainerNumber, "MSKU7654321", index: 2),
                TypeCell("L5", index: 2)
            });

            CollectionAssert.AreEqual(
                new[] { "CSQU3054383", "TGHU1234567", "MSKU7654321" },
                containers.Select(c => c.Number).ToList());

            Assert.IsTrue(containers.Take(2).All(c => c.TypeCode == "G1" && c.SizeCodes == "K6" && c.IsPart),
                "Номера слота 1 получают его коды и признак");
            Assert.AreEqual("L5", containers[2].TypeCode);
            Assert.IsNull(containers[2].SizeCodes);
            Assert.IsFalse(containers[2].IsPart);
        }

        /// <summary>
        /// Six numbers, one without a space after its comma and one with a trailing space, all
        /// split cleanly and all take the slot's SB type. Indicator "1" means whole, so IsPart is
        /// false for each.
        /// </summary>
        [TestMethod]
        public void Import_SlotWithNumbersFromTesterFile_GivesAllContainers()
        {
            // строка из сценария тестера: список номеров + коды того же слота
            var containers = ContainerImportBuilder.Build(new[]
            {
                Validate(
                    ParameterType.ContainerNumber,
                    "TPHU25683358, TPHU25683558, TPHU25684358,TPHU15683358, TPHU25683359, TPHU25683365 ",
                    index: 1),
                TypeCell("SB", index: 1),
                Validate(ParameterType.ContainerFullIndicatorCode, "1", index: 1)
            });

            CollectionAssert.AreEqual(
                new[] { "TPHU25683358", "TPHU25683558", "TPHU25684358", "TPHU15683358", "TPHU25683359", "TPHU25683365" },
                containers.Select(c => c.Number).ToList());
            Assert.IsTrue(containers.All(c => c.TypeCode == "SB" && !c.IsPart));
        }

        /// <summary>
        /// Trace: numbers sit in slots 12, 2 and 0, and slot 5 holds only a type code. The output
        /// is A (slot 2), B (slot 12), then C (index 0): numbered slots come in ascending order and
        /// the unslotted number follows them. Slot 5 yields no container because it has no number.
        /// </summary>
        [TestMethod]
        public void Import_SlotsAreOrderedAndSlotWithoutNumberIsSkipped()
        {
            var containers = ContainerImportBuilder.Build(new[]
            {
                Validate(ParameterType.ContainerNumber, "B0000000002", index: 12),
                TypeCell("G1", index: 5),
                Validate(ParameterType.ContainerNumber, "A0000000001", index: 2),
                Validate(ParameterType.ContainerNumber, "C0000000003", index: 0)
            });

            CollectionAssert.AreEqual(
                new[] { "A0000000001", "B0000000002", "C0000000003" },
                containers.Select(c => c.Number).ToList());
        }

        /// <summary>
        /// The unslotted list and slot 1 both name CSQU3054383, in different case. They merge into
        /// one container, leaving two in total. The merged container carries slot 1's spelling and
        /// its G1 type code.
        /// </summary>
        [TestMethod]
        public void Import_SameNumberInSlotAndList_IsOneContainer()
        {
            var containers = ContainerImportBuilder.Build(new[]
            {
                Validate(ParameterType.ContainerNumber, "CSQU3054383, TGHU1234567"),
                Validate(ParameterType.ContainerNumber, "csqu3054383", index: 1),
                TypeCell("G1", index: 1)
            });

            Assert.AreEqual(2, containers.Count);
            Assert.AreEqual("G1", containers.Single(c => c.Number == "csqu3054383").TypeCode);
        }

        /// <summary>
        /// A type code and an indicator given at index 0 apply to every number from the unslotted
        /// list.
        /// </summary>
        [TestMethod]
        public void Import_FieldsWithoutSlot_ApplyToCommaSeparatedNumbers()
        {
            var containers = ContainerImportBuilder.Build(new[]
            {
                Validate(ParameterType.ContainerNumber, "CSQU3054383, TGHU1234567"),
                TypeCell("G1"),
                Validate(ParameterType.ContainerFullIndicatorCode, "2")
            });

            Assert.AreEqual(2, containers.Count);
            Assert.IsTrue(containers.All(c => c.TypeCode == "G1" && c.IsPart));
        }

        /// <summary>
        /// The old flag at index 0 applies to the list as well: its "1" means part, which is
        /// emitted as code "2".
        /// </summary>
        [TestMethod]
        public void Import_OldSchemaPartOfContainer_AppliesToCommaSeparatedNumbers()
        {
            var containers = ContainerImportBuilder.Build(new[]
            {
                Validate(ParameterType.ContainerNumber, "CSQU3054383, TGHU1234567"),
                Validate(ParameterType.ContainerFullIndicator, "1")
            });

            Assert.AreEqual(2, containers.Count);
            Assert.IsTrue(
                containers.All(c => c.IsPart && c.FullIndicatorCode == "2"),
                "1 в старой схеме - часть контейнера, в D-Sector уходит 2");
        }

        /// <summary>
        /// "да" is accepted by the old flag but not by the new code. The cell therefore fails with
        /// a null ValidValue, and the builder leaves the container at its default of whole.
        /// </summary>
        [TestMethod]
        public void Import_WrongFullIndicator_KeepsDefault()
        {
            var containers = ContainerImportBuilder.Build(new[]
            {
                Validate(ParameterType.ContainerNumber, "CSQU3054383", index: 1),
                Validate(ParameterType.ContainerFullIndicatorCode, "да", index: 1)
            });

            Assert.IsFalse(containers.Single().IsPart);
        }

        #endregion

        #region Служебное

        /// <summary>
        /// IsSame compares the parameter type together with the slot index: slot 1 matches only
        /// slot 1, not slot 2 or the default index, and null never matches. HasSlots is true for
        /// container parameters and false for an unrelated one such as Brutto.
        /// </summary>
        [TestMethod]
        public void ParameterInfo_SlotIndex_DistinguishesParameters()
        {
            var info = ParameterInfo.Create(ParameterType.ContainerTypeCode, 1);

            Assert.IsTrue(info.IsSame(ParameterInfo.Create(ParameterType.ContainerTypeCode, 1)));
            Assert.IsFalse(info.IsSame(ParameterInfo.Create(ParameterType.ContainerTypeCode, 2)));
            Assert.IsFalse(info.IsSame(ParameterInfo.Create(ParameterType.ContainerTypeCode)));
            Assert.IsFalse(info.IsSame(null));
            Assert.IsTrue(ParameterInfo.HasSlots(ParameterType.ContainerNumber));
            Assert.IsFalse(ParameterInfo.HasSlots(ParameterType.Brutto));
        }

        /// <summary>
        /// Writing XmlData from one SchemaName and assigning it to another round-trips the fields.
        /// A slot index of 12 survives, and a field saved without an index reads back as 0.
        /// </summary>
        [TestMethod]
        public void SchemaField_SlotIndex_IsSavedInSchemaXml()
        {
            var schemaName = new SchemaName();
            schemaName.SchemaFields.Add(new SchemaField { FieldName = "A", FieldType = ParameterType.ContainerTypeCode, Index = 12 });
            schemaName.SchemaFields.Add(new SchemaField { FieldName = "B", FieldType = ParameterType.ContainerNumber });

            // Assigning XmlData rebuilds SchemaFields from the XML text.
            var loaded = new SchemaName { XmlData = schemaName.XmlData };

            Assert.AreEqual(12, loaded.SchemaFields.Single(f => f.FieldName == "A").Index);
            // старые sch-файлы читаются как раньше
            Assert.AreEqual(0, loaded.SchemaFields.Single(f => f.FieldName == "B").Index);
        }

        #endregion

        #region Поля контейнеров у товара (ContainersJson)

        /// <summary>
        /// The ContainerNumbers setter reconciles the new list with the existing containers instead
        /// of rebuilding them from scratch.
        /// </summary>
        [TestMethod]
        public void Product_ContainerNumbers_KeepAttributesOfExistingNumbers()
        {
            var product = new Product { ContainerNumbers = "CSQU3054383, TGHU1234567" };
            product.Containers[0].TypeCode = "G1";
            product.Containers[0].IsPart = true;

            // меняется список номеров: общие сохраняются, новые получают пустые значения
            product.ContainerNumbers = "MSKU7654321, csqu3054383";

            // The getter returns the text as it was set, case included, and the count matches the
            // new list.
            Assert.AreEqual("MSKU7654321, csqu3054383", product.ContainerNumbers);
            Assert.AreEqual(2, product.ContainerQuantity);

            // Containers follow the new text. Index 0 is the new MSKU7654321 with empty fields.
            // Index 1 is csqu3054383, matched to CSQU3054383 ignoring case, so it keeps G1 and
            // IsPart. TGHU1234567 is dropped.
            var shared = product.Containers[1];
            Assert.AreEqual("G1", shared.TypeCode);
            Assert.IsTrue(shared.IsPart);

            Assert.IsNull(product.Containers[0].TypeCode);
            Assert.IsFalse(product.Containers[0].IsPart);
        }

        /// <summary>
        /// Editing a field on a container reached through product.Containers raises the product's
        /// PropertyChanged for ContainersJson, and the JSON then holds the new value.
        /// </summary>
        [TestMethod]
        public void Product_ContainerAttributeChange_MarksProductChanged()
        {
            var product = new Product { ContainerNumbers = "CSQU3054383" };
            var changed = new List<string>();
            product.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);

            product.Containers[0].SizeCodes = "K6";

            CollectionAssert.Contains(changed, nameof(Product.ContainersJson));
            StringAssert.Contains(product.ContainersJson, "\"SizeCodes\":\"K6\"");
        }

        /// <summary>
        /// ContainersJson alone is enough to rebuild the list: copying only that string to a new
        /// product restores both containers with every field. An unset IsPart stays false.
        /// </summary>
        [TestMethod]
        public void Product_ContainersJson_RoundTrip()
        {
            var source = new Product();
            source.SetContainers(new[]
            {
                new ProductContainer { Number = "CSQU3054383", TypeCode = "G1", SizeCodes = "K6", IsPart = true },
                new ProductContainer { Number = "TGHU1234567" }
            });

            var copy = new Product { ContainersJson = source.ContainersJson };

            Assert.AreEqual(2, copy.Containers.Count);

            var first = copy.Containers[0];
            Assert.AreEqual("CSQU3054383", first.Number);
            Assert.AreEqual("G1", first.TypeCode);
            Assert.AreEqual("K6", first.SizeCodes);
            Assert.IsTrue(first.IsPart);
            Assert.IsFalse(copy.Containers[1].IsPart);

            // в новом объекте строковые поля не null - пустая строка вместо null
            Assert.AreEqual(string.Empty, new Product().ContainersJson, "Строковые свойства нового товара не null");
        }

        [TestMethod]
        public void Product_ContainersJson_FromMigrationScript_IsRead()
        {
            // как миграция выгружает контейнеры со старых полей
            var product = new Product { ContainersJson = "[{\"Number\":\"MSKU7654321\",\"IsPart\":true}]" };

            // JSON with just Number and IsPart loads: absent fields stay at their defaults, and
            // IsPart true reads back through GetValue as indicator code "2".
            Assert.AreEqual("MSKU7654321", product.ContainerNumbers);
            Assert.AreEqual("2", product.GetValue(ParameterType.ContainerFullIndicatorCode, "", false));
        }

        /// <summary>
        /// Text that is not valid JSON yields an empty container list and no exception.
        /// </summary>
        [TestMethod]
        public void Product_ContainersJson_Invalid_GivesNoContainers()
        {
            var product = new Product { ContainersJson = "MSKU7654321" };

            Assert.AreEqual(0, product.Containers.Count);
        }

        /// <summary>
        /// Assign copies the containers as separate objects, so changing the target's type code
        /// leaves the source's G1 untouched.
        /// </summary>
        [TestMethod]
        public void Product_Assign_CopiesContainers()
        {
            var source = new Product();
            source.SetContainers(new[] { new ProductContainer { Number = "CSQU3054383", TypeCode = "G1" } });

            var target = new Product();
            target.Assign(source);
            target.Containers[0].TypeCode = "L5";

            Assert.AreEqual("G1", source.Containers[0].TypeCode, "Копия товара не должна менять контейнеры исходного");
            Assert.AreEqual("L5", target.Containers[0].TypeCode);
        }

        /// <summary>
        /// GetValue reads container fields across the whole list. With no containers, the quantity
        /// is null and the numbers are an empty string.
        /// </summary>
        [TestMethod]
        public void Product_GetValue_JoinsContainerValues()
        {
            var product = new Product();
            Assert.IsNull(product.GetValue(ParameterType.ContainerQuantity, "", false));
            Assert.AreEqual("", product.GetValue(ParameterType.ContainerNumber, "", false));

            product.SetContainers(new[]
            {
                new ProductContainer { Number = "CSQU3054383", TypeCode = "G1", SizeCodes = "K6", IsPart = true },
                new ProductContainer { Number = "TGHU1234567", TypeCode = "G1" }
            });

            // With two containers the quantity is the integer 2, and the numbers are joined with
            // ", ". The two G1 codes come out once, and the missing size code on the second
            // container is skipped. The indicators give "2, 1": part, then whole.
            Assert.AreEqual(2, product.GetValue(ParameterType.ContainerQuantity, "", false));
            Assert.AreEqual("CSQU3054383, TGHU1234567", product.GetValue(ParameterType.ContainerNumber, "", false));
            Assert.AreEqual("G1", product.GetValue(ParameterType.ContainerTypeCode, "", false));
            Assert.AreEqual("K6", product.GetValue(ParameterType.ContainerSizeCodes, "", false));
            Assert.AreEqual("2, 1", product.GetValue(ParameterType.ContainerFullIndicatorCode, "", false));
            // The old indicator parameter returns the same code string, not a boolean.
            Assert.AreEqual("2, 1", product.GetValue(ParameterType.ContainerFullIndicator, "", false), "в старых выражениях признак остаётся читаемым");
        }

        /// <summary>
        /// SetContainers detaches the product from the containers it replaces.
        /// </summary>
        [TestMethod]
        public void Product_ReplacedContainers_DoNotNotifyProduct()
        {
            var product = new Product();
            var old = new ProductContainer { Number = "CSQU3054383" };
            product.SetContainers(new[] { old });
            product.SetContainers(new[] { new ProductContainer { Number = "TGHU1234567" } });

            // Subscribing only after both SetContainers calls means any recorded event could come
            // only from the later edit to old.
            var changed = new List<string>();
            product.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);

            // товар отписался от заменённого контейнера - его изменения списка не задевают
            old.TypeCode = "G1";
            Assert.AreEqual(0, changed.Count, "Товар не должен быть подписан на заменённые контейнеры");
        }

        /// <summary>
        /// XML saved with separate old fields still loads into the container list.
        /// </summary>
        [TestMethod]
        public void Product_LegacyXml_ContainerNumberAndFullIndicator_AreRead()
        {
            // xml товара, сохранённый версиями без поля контейнеров, но со старыми полями
            var xml = Serializer.Serialize(new Product());
            // Old elements are added to the root of a serialized empty product.
            // ContainerFullIndicator "1" means part, and together the three elements produce a
            // single container.
            xml.Root.Add(new System.Xml.Linq.XElement("ContainerFullIndicator", "1"));
            xml.Root.Add(new System.Xml.Linq.XElement("ContainerNumber", "MSKU7654321"));
            xml.Root.Add(new System.Xml.Linq.XElement("ContainerQuantity", "1"));

            var product = new Product();
            Serializer.Deserialize(product, xml);

            Assert.AreEqual("MSKU7654321", product.ContainerNumbers);
            Assert.IsTrue(product.Containers.Single().IsPart);
        }

        /// <summary>
        /// Serialization writes containers only in their new form: the old elements are absent. A
        /// deserialized copy still restores the number, type, size codes and part flag.
        /// </summary>
        [TestMethod]
        public void Product_Xml_KeepsContainersWithoutLegacyElements()
        {
            var product = new Product();
            product.SetContainers(new[] { new ProductContainer { Number = "CSQU3054383", TypeCode = "G1", SizeCodes = "K6", IsPart = true } });

            var xml = Serializer.Serialize(product);

            var copy = new Product();
            Serializer.Deserialize(copy, xml);

            // старые элементы контейнера в xml товара не пишутся
            Assert.IsNull(xml.Root.Element("ContainerNumber"));
            Assert.IsNull(xml.Root.Element("ContainerFullIndicator"));

            var container = copy.Containers.Single();
            Assert.AreEqual("CSQU3054383", container.Number);
            Assert.AreEqual("G1", container.TypeCode);
            Assert.AreEqual("K6", container.SizeCodes);
            Assert.IsTrue(container.IsPart);
        }

        /// <summary>
        /// LengthCode and HeightWidthCode are the first and second characters of SizeCodes. A
        /// missing SizeCodes gives null, and "K" alone gives no height/width code.
        /// </summary>
        [TestMethod]
        public void ProductContainer_SizeCodes_SplitForDSector()
        {
            var container = new ProductContainer { SizeCodes = "K6" };

            Assert.AreEqual("K", container.LengthCode);
            Assert.AreEqual("6", container.HeightWidthCode);
            Assert.IsNull(new ProductContainer().LengthCode);
            Assert.IsNull(new ProductContainer { SizeCodes = "K" }.HeightWidthCode);
        }

        #region FLK

        /// <summary>
        /// The check adds one result for the document, listing only the bad product.
        /// ABCDEFGHIJKLMNOPQR has 18 characters, one over the 17 in the test name, while
        /// CSQU3054383 has 11.
        /// </summary>
        [TestMethod]
        public void FLKContainers_NumberLongerThan17_IsReported()
        {
            var doc = new DocHeader();
            var good = new Product { ContainerNumbers = "CSQU3054383" };
            var bad = new Product { ContainerNumbers = "CSQU3054383, ABCDEFGHIJKLMNOPQR" };
            doc.Products.Add(good);
            doc.Products.Add(bad);

            var results = new List<FLKResult>();
            FLKContainers.Execute(doc, results);

            Assert.AreEqual(1, results.Count);
            CollectionAssert.AreEquivalent(new[] { bad }, results[0].Products.ToList());
        }

        /// <summary>
        /// Valid numbers, and a product with no containers at all, add no result.
        /// </summary>
        [TestMethod]
        public void FLKContainers_ValidNumbers_AreNotReported()
        {
            var doc = new DocHeader();
            doc.Products.Add(new Product { ContainerNumbers = "CSQU3054383, TGHU1234567" });
            doc.Products.Add(new Product()); // без контейнеров
            var results = new List<FLKResult>();

            FLKContainers.Execute(doc, results);

            Assert.AreEqual(0, results.Count);
        }

        /// <summary>
        /// Retired parameters read as empty strings, even when the containers carry type and size
        /// codes.
        /// </summary>
        [TestMethod]
        public void Product_GetValue_RetiredContainerParameters_AreEmpty()
        {
            var product = new Product();
            product.SetContainers(new[] { new ProductContainer { Number = "CSQU3054383", TypeCode = "G1", SizeCodes = "K6" } });

            Assert.AreEqual("", product.GetValue(ParameterType.ContainerLength, "", false));
            Assert.AreEqual("", product.GetValue(ParameterType.ContainerHeightWidth, "", false));
            Assert.AreEqual("", product.GetValue(ParameterType.ContainerType, "", false), "вид упаковки контейнеров у товара не хранится");
        }

        #endregion

        #region Объединение и описание контейнера

        /// <summary>
        /// Union keeps the first container for each number, comparing numbers after trimming and
        /// ignoring case, and drops containers without a number. Trace: dupe matches first and is
        /// dropped, empty is dropped, so first and second remain in input order.
        /// </summary>
        [TestMethod]
        public void ProductContainer_Union_KeepsFirstPerNumber()
        {
            var first = new ProductContainer { Number = "CSQU3054383", TypeCode = "G1" };
            var dupe = new ProductContainer { Number = " csqu3054383 ", TypeCode = "L5" };
            var second = new ProductContainer { Number = "TGHU1234567" };
            var empty = new ProductContainer();

            var result = ProductContainer.Union(new[] { first, dupe, empty, second });

            CollectionAssert.AreEqual(new[] { first, second }, result);
        }

        /// <summary>
        /// ContainerSize compares by value: two separately built K6 sizes are equal, and a
        /// length-only size differs. ToString gives the codes. Description reads millimetres from
        /// the catalog entries: K gives 13410, and 6 gives a width of 2438 and a height of 2896. A
        /// missing height/width is spelled out in words.
        /// </summary>
        [TestMethod]
        public void ContainerSize_EqualityAndDescription()
        {
            var size = new ContainerSize(lengths[2], heightWidths[1]);
            var same = new ContainerSize(lengths[2], heightWidths[1]);
            var lengthOnly = new ContainerSize(lengths[2], null);

            Assert.AreEqual(size, same);
            Assert.AreNotEqual(size, lengthOnly);
            Assert.AreEqual("K6", size.ToString());
            Assert.AreEqual("длина 13410 мм; ширина 2438 мм, высота 2896 мм", size.Description);
            Assert.AreEqual("длина 13410 мм; ширина/высота не указаны", lengthOnly.Description);
        }

        #endregion



        #endregion
    }
}
