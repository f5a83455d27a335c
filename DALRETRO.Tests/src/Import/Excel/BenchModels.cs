using System;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// Один кейс реального Excel: сохранённое в файл значение <see cref="Value"/> под числовым форматом
    /// <see cref="NumFmtId"/>/<see cref="Format"/> и то, что корректная загрузка обязана показать.
    /// </summary>
    internal sealed class BenchCase
    {
        /// <summary>Короткий номер кейса, например «B07».</summary>
        public readonly string Id;
        /// <summary>Число строкой, как оно записано в файле (хранится буквально, без округления).</summary>
        public readonly string Value;
        /// <summary>
        /// Numeric format id for the cell, stored with the case next to the format text.
        /// </summary>
        public readonly uint NumFmtId;
        /// <summary>Формат ячейки как в Excel («0%», «General», «mm/dd/yy»).</summary>
        public readonly string Format;
        /// <summary>
        /// Custom is only stored and passed through here.
        /// </summary>
        public readonly bool Custom;
        public readonly BenchExpect Expect;
        /// <summary>Группа, к которой относится кейс.</summary>
        public readonly string Group;
        /// <summary>Текст значения, показанный Excel; выводится в диагностике и не сравнивается.</summary>
        public readonly string ExcelText;

        public BenchCase(string id, string value, uint numFmtId, string format, bool custom,
            BenchExpect expect, string group, string excelText)
        {
            Id = id;
            Value = value;
            NumFmtId = numFmtId;
            Format = format;
            Custom = custom;
            Expect = expect;
            Group = group;
            ExcelText = excelText;
        }

        /// <summary>Значение как число.</summary>
        public double Stored
        {
            // Invariant culture and Float style so that "1.5" or "1E-05" parse the same way
            // whatever the machine's locale is.
            get { return double.Parse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture); }
        }

        public override string ToString()
        {
            return Id + " «" + Format + "» " + Value + " → Excel '" + ExcelText + "'";
        }
    }

    /// <summary>
    /// What a correct load must produce for one case and how a loaded result is checked against it.
    /// </summary>
    internal sealed class BenchExpectation
    {
        public enum Kind
        {
            /// <summary>Ожидается точное совпадение текста даты.</summary>
            DateText,
            /// <summary>Ожидается точное совпадение показанного текста.</summary>
            ShownText,
            /// <summary>Ожидается число в пределах допуска.</summary>
            ExactNumber,
            /// <summary>Ожидается показанное число в пределах допуска; разделители разрядов отбрасываются.</summary>
            DisplayedNumber,
        }

        public Kind Mode;
        /// <summary>Эталонный текст для текстовых режимов.</summary>
        public string Text;
        /// <summary>Для числовых режимов: допустимое отклонение от сохранённого значения.</summary>
        public double Tolerance;
        /// <summary>
        /// Only stored here; Accepts does not read it.
        /// </summary>
        public bool PrecisionUnknown;

        /// <summary>Проверка результата: строка или число в пределах допуска — Equals тут не подходит.</summary>
        public bool Accepts(BenchCase c, string output)
        {
            // Filled by GetDouble and used in the tolerance check.
            double v;
            switch (Mode)
            {
                case Kind.ExactNumber:
                case Kind.DisplayedNumber:
                    // пробелы в результате — только разделитель разрядов («1 234»).
                    return output != null && ExcelLoader.GetDouble(output.Replace(" ", "").Replace("\u00A0", ""), out v)
                        && Math.Abs(v - c.Stored) <= Tolerance;
                default:
                    // Both text modes need an exact, case-sensitive match; a null output matches
                    // only a null Text.
                    return output == Text;
            }
        }

        public override string ToString()
        {
            // Text modes show the expected text; number modes show the tolerance with "R" so it
            // prints in full in invariant culture.
            return Mode == Kind.DateText || Mode == Kind.ShownText
                ? Mode + " '" + Text + "'"
                : Mode + " ±" + Tolerance.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
