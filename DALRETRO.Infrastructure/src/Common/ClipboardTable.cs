using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows.Documents;
using DALRETRO.Infrastructure.Helper;

namespace DALRETRO.Infrastructure
{
    public static partial class Common
    {
        /// <summary>
        /// A table pasted from the clipboard: rows of cell texts, taken from the richest format
        /// the clipboard holds (Excel's "XML Spreadsheet", then rich text, then tab-separated text).
        /// </summary>
        public static class ClipboardTable
        {
            private const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";

            /// <summary>
            /// The table of the clipboard, or null when it holds no table of more than one cell
            /// (a single value is pasted as a value). The RTF path needs an STA thread.
            /// </summary>
            public static List<string[]> Read(string[] formats, string text, string rtf, string xmlSpreadsheet)
            {
                List<string[]> rows = null;
                if (!string.IsNullOrEmpty(xmlSpreadsheet))
                {
                    rows = ReadSpreadsheet(xmlSpreadsheet);
                }
                if (rows == null && !string.IsNullOrEmpty(rtf))
                {
                    rows = ReadRtf(rtf);
                }
                if (rows == null && !string.IsNullOrEmpty(text) && text.Contains('\t'))
                {
                    rows = RtfLoader.SplitPastedText(text);
                }

                if (rows == null || rows.Count == 0 || rows.Count == 1 && rows[0].Length <= 1)
                    return null;
                return rows;
            }

            /// <summary>The rows of the first table of the rich text; null when it holds no table.</summary>
            private static List<string[]> ReadRtf(string rtf)
            {
                var table = RtfLoader.GetBlock(rtf) as Table;
                return table == null ? null : RtfLoader.ParseTableRows(table);
            }

            /// <summary>The rows that have at least one non-blank cell.</summary>
            public static List<string[]> WithoutBlankRows(List<string[]> rows)
            {
                return rows.Where(r => r != null && r.Any(c => !string.IsNullOrWhiteSpace(c))).ToList();
            }

            /// <summary>
            /// The text of a clipboard format: a stream (as Excel puts its "XML Spreadsheet") read
            /// as UTF-8 without the closing zero, or the string itself.
            /// </summary>
            public static string ClipboardString(object data)
            {
                var stream = data as Stream;
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        return reader.ReadToEnd().TrimEnd('\0');
                    }
                }
                return data as string;
            }

            /// <summary>
            /// The cells of the first worksheet of a SpreadsheetML document. Skipped positions
            /// (ss:Index) and the positions a merged cell covers (ss:MergeAcross) are empty cells.
            /// </summary>
            private static List<string[]> ReadSpreadsheet(string xml)
            {
                XDocument document;
                try
                {
                    document = XDocument.Parse(xml);
                }
                catch (System.Xml.XmlException)
                {
                    return null;
                }

                XNamespace ss = SpreadsheetNamespace;
                var table = document.Descendants(ss + "Table").FirstOrDefault();
                if (table == null)
                    return null;

                var rows = new List<string[]>();
                foreach (var rowElement in table.Elements(ss + "Row"))
                {
                    int rowIndex;
                    if (int.TryParse((string)rowElement.Attribute(ss + "Index"), out rowIndex))
                    {
                        while (rows.Count < rowIndex - 1)
                            rows.Add(new string[0]);
                    }

                    var cells = new List<string>();
                    foreach (var cellElement in rowElement.Elements(ss + "Cell"))
                    {
                        int index;
                        if (int.TryParse((string)cellElement.Attribute(ss + "Index"), out index))
                        {
                            while (cells.Count < index - 1)
                                cells.Add(string.Empty);
                        }
                        var data = cellElement.Element(ss + "Data");
                        cells.Add(data == null ? string.Empty : data.Value);

                        int mergeAcross;
                        if (int.TryParse((string)cellElement.Attribute(ss + "MergeAcross"), out mergeAcross))
                        {
                            for (int i = 0; i < mergeAcross; i++)
                                cells.Add(string.Empty);
                        }
                    }
                    rows.Add(cells.ToArray());
                }
                return rows;
            }
        }
    }
}
