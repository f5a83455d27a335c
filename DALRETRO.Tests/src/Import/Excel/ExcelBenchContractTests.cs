/*
 * Checks an Excel loader against a contract held as data. The loaded text in column A of row i is
 * judged by the expectation for bench case i, so the workbook and the loop must use the same case
 * order. The oracle tests work on the stored values and formats alone and never load a workbook.
 * Each test gathers every disagreement before asserting, so one run reports all bad cases. Lower
 * bounds on the case and probe counts keep a shrunken bench from passing trivially.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// Контракт загрузчика задан в ExcelBench как данные: на каждый случай стенда своё ожидание
    /// (BenchExpectation). Первый тест сверяет загрузчик с контрактом. Второй тест классифицирует
    /// формат каждого случая независимой моделью (NumberDisplayOracle) и сличает результат с контрактом.
    /// Третий тест подаёт обоим толкованиям заведомо верные и заведомо неверные значения.
    /// </summary>
    [TestClass]
    public class ExcelBenchContractTests
    {
        [TestMethod]
        public void Loader_MatchesContract_OnAllBenchCases()
        {
            // The cases array is read once so that the built workbook and the loop share one
            // order. Grid keys are a zero-based row index plus a column letter.
            var cases = ExcelBench.Cases;
            var grid = ExcelLoaderHarness.Load(ExcelBench.Workbook(cases).ToBytes()).Grid();

            var mismatches = new List<string>();
            for (int i = 0; i < cases.Length; i++)
            {
                var expectation = ExcelBench.ExpectationFor(cases[i]);
                // A missing cell leaves actual null instead of throwing, so the expectation itself
                // decides whether an absent value is acceptable.
                grid.TryGetValue(Tuple.Create(i, "A"), out var actual);
                if (!expectation.Accepts(cases[i], actual))
                    mismatches.Add($"{cases[i]}: ожидалось {expectation}, загружено '{actual}'");
            }

            // An empty or truncated bench would produce no mismatches, so the size floor is what
            // makes a pass meaningful.
            Assert.IsTrue(cases.Length >= 140, $"случаев стенда {cases.Length}");
            Assert.AreEqual(0, mismatches.Count,
                $"{mismatches.Count} из {cases.Length}:\r\n" + string.Join("\r\n", mismatches));
        }

        /// <summary>
        /// Независимая сверка классификации контракта: формат каждого случая разбирается
        /// NumberDisplayOracle и сличается с видом ожидания контракта. Для чисел с округлением
        /// дополнительно сравнивается допуск, посчитанный оракулом, с допуском контракта.
        /// </summary>
        [TestMethod]
        public void Oracle_ClassifiesBenchFormatsLikeContractAndExcel()
        {
            var disagreements = new List<string>();
            foreach (var c in ExcelBench.Cases)
            {
                // Only custom cases pass their format code. For built-in ids the oracle gets null
                // and must classify from NumFmtId alone.
                var oracle = NumberDisplayOracle.RuleFor(c.NumFmtId, c.Custom ? c.Format : null);
                var given = ExcelBench.ExpectationFor(c);
                bool kindMatches;
                switch (given.Mode)
                {
                    case BenchExpectation.Kind.DateText:
                        kindMatches = oracle.Kind == NumberDisplayOracle.RuleKind.Date;
                        break;
                    case BenchExpectation.Kind.ShownText:
                        kindMatches = oracle.Kind == NumberDisplayOracle.RuleKind.Shown;
                        break;
                    // An exact-number contract also matches an oracle Decimals rule when the
                    // contract marks the precision as unknown.
                    case BenchExpectation.Kind.ExactNumber:
                        kindMatches = oracle.Kind == NumberDisplayOracle.RuleKind.Exact
                            || (given.PrecisionUnknown && oracle.Kind == NumberDisplayOracle.RuleKind.Decimals);
                        break;
                    // The remaining contract kinds are rounded numbers. The oracle must see
                    // Decimals or Scientific and produce the same tolerance within a relative
                    // 1e-9, with an absolute floor of 1e-9 for tolerances below 1. For example,
                    // 0.005 allows a gap of 1e-9, and 50 allows 5e-8.
                    default:
                        double oracleTolerance = NumberDisplayOracle.Tolerance(oracle, c.Stored);
                        kindMatches = (oracle.Kind == NumberDisplayOracle.RuleKind.Decimals
                                || oracle.Kind == NumberDisplayOracle.RuleKind.Scientific)
                            && Math.Abs(oracleTolerance - given.Tolerance)
                                <= 1e-9 * Math.Max(1.0, given.Tolerance);
                        break;
                }
                if (!kindMatches)
                    disagreements.Add($"{c}: контракт {given}, оракул {oracle} ±"
                        + NumberDisplayOracle.Tolerance(oracle, c.Stored).ToString("R", CultureInfo.InvariantCulture));
            }

            Assert.AreEqual(0, disagreements.Count, string.Join("\r\n", disagreements));
        }

        /// <summary>
        /// На каждый случай стенда контракту и оракулу подаются верное значение и заведомо неверные:
        /// соседняя дата, число вместо текста, число со сдвигом выше допуска, усечённое до целого,
        /// увеличенное на 4 % и то же число, показанное как дата.
        /// </summary>
        [TestMethod]
        public void ContractAndOracle_SeparateGoodFromBadOutputs()
        {
            // Numeric probes use the current culture's formatting. Date probes use the literal
            // pattern dd.MM.yyyy, whose dots do not depend on the culture.
            var ru = CultureInfo.CurrentCulture;
            var failures = new List<string>();
            // Counts probes checked, not failures. It feeds the floor of 400 below, which at about
            // 140 cases means roughly three probes per case.
            int caught = 0;
            foreach (var c in ExcelBench.Cases)
            {
                double stored = c.Stored;
                var expectation = ExcelBench.ExpectationFor(c);
                var oracle = NumberDisplayOracle.RuleFor(c.NumFmtId, c.Custom ? c.Format : null);
                var probes = new List<KeyValuePair<string, bool>>();
                switch (expectation.Mode)
                {
                    case BenchExpectation.Kind.DateText:
                        probes.Add(new KeyValuePair<string, bool>(expectation.Text, true));
                        probes.Add(new KeyValuePair<string, bool>(
                            DateTime.FromOADate(stored + 1.0).ToString("dd.MM.yyyy"), false));
                        // The raw serial shown as a plain number must not satisfy a date or text
                        // expectation.
                        probes.Add(new KeyValuePair<string, bool>(stored.ToString(ru), false));
                        break;
                    case BenchExpectation.Kind.ShownText:
                        probes.Add(new KeyValuePair<string, bool>(expectation.Text, true));
                        probes.Add(new KeyValuePair<string, bool>(stored.ToString(ru), false));
                        break;
                    default:
                        double tolerance = expectation.Tolerance;
                        // The only accepted probe is the stored value in round-trip form, which
                        // loses no digits.
                        probes.Add(new KeyValuePair<string, bool>(stored.ToString("R", ru), true));
                        // With a known tolerance, the shift is three tolerances: 75.32 with 0.005
                        // gives 75.335. With unknown precision the tolerance is unusable, so the
                        // shift is 3·max(1,|stored|): 75.32 becomes 301.28.
                        double far = expectation.PrecisionUnknown
                            ? 3.0 * Math.Max(1.0, Math.Abs(stored)) : 3.0 * tolerance;
                        probes.Add(new KeyValuePair<string, bool>((stored + far).ToString("R", ru), false));
                        // Truncation is probed only when it moves the value by more than twice the
                        // tolerance. 75.32 with 0.005 gives the probe "75", and integers are
                        // skipped.
                        if (Math.Abs(Math.Truncate(stored) - stored) > 2.0 * tolerance)
                            probes.Add(new KeyValuePair<string, bool>(Math.Truncate(stored).ToString(ru), false));
                        // A 4 % increase is probed only when it exceeds twice the tolerance, so
                        // zero and near-zero values are skipped. For 75.32 the gap is 3.0128,
                        // giving the probe 78.3328.
                        if (0.04 * Math.Abs(stored) > 2.0 * tolerance)
                            probes.Add(new KeyValuePair<string, bool>((stored * 1.04).ToString("R", ru), false));
                        // Bounds keep FromOADate within its valid range. The stored number
                        // rendered as a date must be rejected for a numeric expectation.
                        if (stored > 0 && stored < 2958465.0)
                            probes.Add(new KeyValuePair<string, bool>(
                                DateTime.FromOADate(stored).ToString("dd.MM.yyyy"), false));
                        break;
                }
                foreach (var probe in probes)
                {
                    caught++;
                    bool byContract = expectation.Accepts(c, probe.Key);
                    // The oracle's out value is discarded. Only accept or reject is compared.
                    bool byOracle = NumberDisplayOracle.Accepts(stored, probe.Key, oracle, out _);
                    // Contract and oracle are judged separately, so one probe can add two
                    // failures.
                    if (byContract != probe.Value)
                        failures.Add(c.Id + ": контракт " + (byContract ? "принял" : "отверг")
                            + " '" + probe.Key + "'");
                    if (byOracle != probe.Value)
                        failures.Add(c.Id + ": оракул " + oracle + (byOracle ? " принял" : " отверг")
                            + " '" + probe.Key + "'");
                }
            }

            Assert.IsTrue(caught > 400, "проб " + caught);
            // The message shows the full failure count but lists only the first 40 entries.
            Assert.AreEqual(0, failures.Count, failures.Count + " ошибок на " + caught + " пробах:\r\n"
                + string.Join("\r\n", failures.Take(40)));
        }
    }
}
