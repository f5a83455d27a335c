using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// Тестовый стенд загрузчиков Excel: записывает книгу во временный каталог и загружает её.
    /// Расхождения видны как {строка × столбец} с текстом.
    /// </summary>
    internal static class ExcelLoaderHarness
    {
        /// <summary>Свой каталог для каждого теста.</summary>
        public static string NewTempDirectory()
        {
            // A fresh GUID subfolder per call keeps parallel tests and threads from sharing files;
            // the common parent folder is never removed here.
            var directory = Path.Combine(Path.GetTempPath(), "DALRETRO_excel_loader_tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);

            return directory;
        }

        /// <summary>
        /// Writes the bytes to a private folder and always deletes it, even when loading throws;
        /// the returned table must not depend on the file still existing.
        /// </summary>
        public static Loaded Load(byte[] xlsx)
        {
            var directory = NewTempDirectory();
            try
            {
                var path = Path.Combine(directory, "book.xlsx");
                File.WriteAllBytes(path, xlsx);

                // A null sheet means the loader's default sheet.
                return Load(path, null);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        /// <summary>Loads the default sheet of a workbook file.</summary>
        public static Loaded Load(string path)
        {
            return Load(path, null);
        }

        public static Loaded Load(string path, string sheet)
        {
            // The date argument is fixed so that every run loads with the same value.
            var loader = new ExcelLoader(path, new DateTime(2026, 10, 15));

            try
            {
                var loaded = new Loaded
                {
                    Sheets = loader.GetAllSheetNames(),
                    DefaultSheet = loader.GetDefaultSheetName()
                };

                // Sheet names and the default sheet are read before the table, so a failure in
                // LoadFromFile still runs Close but returns nothing.
                loaded.Table = loader.LoadFromFile(sheet ?? loaded.DefaultSheet);

                return loaded;
            }
            finally
            {
                // Close runs on success and on failure, so no test leaves the loader holding
                // files.
                loader.Close();
            }
        }

        /// <summary>
        /// «Как читает человек»: строки — по порядку появления на листе, столбцы — самим адресом.
        /// Эта сетка однозначна независимо от порядка столбцов в загруженной таблице.
        /// </summary>
        public static Dictionary<Tuple<int, string>, string> ExpectedGrid(
            XlsxFixture.SheetSpec sheet,
            Func<XlsxFixture.CellSpec, bool> include = null)
        {
            // Пронумеровать строки по порядку появления на листе — так ведёт себя загрузчик.
            var sheetRows = sheet.Cells.Keys
                .Select(k => XlsxFixture.CellAddressComparer.Split(k).Value)
                .Distinct()
                .OrderBy(r => r)
                .ToList();

            // Row keys are zero-based positions among the distinct rows present, not sheet row
            // numbers: cells in rows 1, 3 and 7 map to rows 0, 1 and 2.
            var grid = new Dictionary<Tuple<int, string>, string>();

            foreach (var pair in sheet.Cells)
            {
                // Excluded cells are dropped but still count when numbering rows, so the row
                // positions stay the same.
                if (include != null && !include(pair.Value))
                    continue;

                var address = XlsxFixture.CellAddressComparer.Split(pair.Key);
                grid[Tuple.Create(sheetRows.IndexOf(address.Value), address.Key)] = pair.Value.Text;
            }

            return grid;
        }

        public static string Describe(Dictionary<Tuple<int, string>, string> grid)
        {
            // Columns are ordered by length, then by text, so "B" comes before "AA", as on the
            // sheet.
            return string.Join("; ", grid
                .OrderBy(p => p.Key.Item1)
                .ThenBy(p => p.Key.Item2.Length)
                .ThenBy(p => p.Key.Item2)
                .Select(p => p.Key.Item2 + "[" + p.Key.Item1 + "]=" + p.Value));
        }

        internal sealed class Loaded
        {
            public List<string> Sheets;

            public string DefaultSheet;

            public ExDataTable Table;

            /// <summary>
            /// Сетка загруженной таблицы в тех же обозначениях, что и сетка эталона:
            /// {строка (0 с начала таблицы) × столбец × текст}.
            /// </summary>
            public Dictionary<Tuple<int, string>, string> Grid()
            {
                var grid = new Dictionary<Tuple<int, string>, string>();

                for (var r = 0; r < Table.Rows.Count; r++)
                {
                    foreach (DataColumn column in Table.Columns)
                    {
                        // Every cell is expected to hold a CellDataType; any other value makes
                        // this cast throw.
                        var s = ((CellDataType)Table.Rows[r][column]).StrValue;

                        // Empty cells are left out, in line with the expected grid, which only has
                        // cells that were set.
                        if (!string.IsNullOrEmpty(s))
                            grid[Tuple.Create(r, column.ColumnName)] = s;
                    }
                }

                return grid;
            }
        }
    }
}
