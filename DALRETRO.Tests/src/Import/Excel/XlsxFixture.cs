/*
 * Builds a minimal spreadsheet package in memory from plain-text XML parts, so tests can give the
 * importer exact input that can be inspected. Callers add sheets and cells through AddSheet and
 * SheetSpec.Set, and set book-level options such as styles, number formats, external links,
 * hyperlinks and the macro flag. They then call ToBytes or WriteTo. ToBytes writes each part into
 * a zip archive and passes one shared-string list through every Worksheet call before
 * SharedStrings writes it out, so worksheets must be generated before the shared-strings part.
 * Relationship ids written into the workbook and worksheets (rIdSheetN, rIdExtN, rIdLinkN) come
 * from the same loop positions that write the matching relationship parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// Собирает минимальный .xlsx из OpenXML-частей: иначе фикстуре понадобился бы бинарный
    /// эталон внутри репозитория, а любая ошибка в нём осталась бы скрытой за согласованной парой
    /// «чтение-эталон». Здесь каждая часть строится явным текстом, и проверка видит ровно то,
    /// что лежит в файле.
    /// </summary>
    internal sealed class XlsxFixture
    {
        /// <summary>
        /// Sheets become sheet1.xml, sheet2.xml and so on in list order, and their sheetId and
        /// rIdSheet numbers are taken from that position, starting at 1.
        /// </summary>
        public readonly List<SheetSpec> Sheets = new List<SheetSpec>();

        public sealed class SheetSpec
        {
            public string Name;
            public bool Hidden;

            /// <summary>
            /// Keyed by address and sorted row-first by CellAddressComparer, so Worksheet can group
            /// consecutive entries into ascending rows. Setting the same address twice keeps only
            /// the last CellSpec.
            /// </summary>
            public readonly SortedDictionary<string, CellSpec> Cells =
                new SortedDictionary<string, CellSpec>(CellAddressComparer.Instance);

            /// <summary>
            /// Each pair maps a cell reference (Key) to an external target (Value). The Nth pair
            /// gets rIdLinkN in both the worksheet and its relationship part.
            /// </summary>
            public readonly List<KeyValuePair<string, string>> Hyperlinks =
                new List<KeyValuePair<string, string>>();

            /// <summary>
            /// Returns the same sheet so calls can be chained. RichText stays false here and can
            /// only be set on the CellSpec directly.
            /// </summary>
            public SheetSpec Set(string address, string text, CellKind kind = CellKind.SharedString,
                uint? styleIndex = null)
            {
                Cells[address] = new CellSpec { Text = text, Kind = kind, StyleIndex = styleIndex };
                return this;
            }
        }

        public sealed class CellSpec
        {
            public string Text;
            public CellKind Kind;
            public uint? StyleIndex;
            /// <summary>
            /// Read only by SharedStrings, so it has an effect only for SharedString cells whose
            /// text is longer than one character.
            /// </summary>
            public bool RichText;
        }

        public enum CellKind { SharedString, InlineString, Number }

        /// <summary>
        /// One entry of the cellXfs list. A cell's StyleIndex is written as-is and refers to a
        /// position in CellXfs.
        /// </summary>
        public sealed class CellXf
        {
            public uint? NumFmtId;
            public bool QuotePrefix;
        }

        public SheetSpec AddSheet(string name)
        {
            var sheet = new SheetSpec { Name = name };
            Sheets.Add(sheet);
            return sheet;
        }

        /// <summary>
        /// Форматы ячеек таблицы стилей. <see langword="null"/> оставляет книгу вовсе без
        /// компонента стилей.
        /// </summary>
        public List<CellXf> CellXfs;

        /// <summary>Активный лист рабочей книги.</summary>
        public uint? ActiveTab;

        /// <summary>
        /// When false, no bookViews element is written, and ActiveTab is ignored because it lives
        /// only inside that element.
        /// </summary>
        public bool WithBookViews = true;

        /// <summary>
        /// Исходные адреса внешних связей: по записи на каждую, с компонентом внешней книги и
        /// записью в таблице.
        /// </summary>
        public readonly List<string> ExternalLinkTargets = new List<string>();

        /// <summary>
        /// Пользовательские форматы чисел по идентификаторам.
        /// </summary>
        public readonly Dictionary<uint, string> NumberFormats = new Dictionary<uint, string>();

        /// <summary>
        /// Written as the workbook part's content-type override. Tests can assign one of the
        /// constants below, and the choice is independent of WithVbaProject.
        /// </summary>
        public string WorkbookContentType =
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
        public const string XlsxContentType =
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
        public const string XlsmContentType =
            "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
        public const string XltxContentType =
            "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
        public const string XltmContentType =
            "application/vnd.ms-excel.template.macroEnabled.main+xml";

        /// <summary>
        /// Компонент проекта макросов: его содержимое фиктивно, но его наличие отличает обычную
        /// книгу от макро-книги.
        /// </summary>
        public bool WithVbaProject;

        const string Xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";
        const string MainNs = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        const string RelNs = "http://schemas.openxmlformats.org/package/2006/relationships";
        const string DocRelNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        /// <summary>
        /// Ends with a slash so relationship type names such as "worksheet" are appended directly.
        /// </summary>
        const string OfficeRel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
        const string SheetMl = "application/vnd.openxmlformats-officedocument.spreadsheetml.";

        /// <summary>Упорядочивает адреса ячеек по строке, затем по столбцу.</summary>
        internal sealed class CellAddressComparer : IComparer<string>
        {
            public static readonly CellAddressComparer Instance = new CellAddressComparer();

            /// <summary>
            /// Splits an address into its leading letters and the number after them, so "AB12"
            /// gives ("AB", 12). int.Parse throws when no number follows the letters.
            /// </summary>
            public static KeyValuePair<string, int> Split(string address)
            {
                int letters = 0;
                while (letters < address.Length && char.IsLetter(address[letters])) letters++;
                return new KeyValuePair<string, int>(address.Substring(0, letters),
                    int.Parse(address.Substring(letters)));
            }

            /// <summary>
            /// Orders by row first, then puts shorter column names before longer ones, then
            /// compares ordinally. "B1" sorts before "AA1" (same row, length 1 &lt; 2), and "B1"
            /// sorts before "A2" (row 1 &lt; 2). Plain string order would put "A10" before "A2".
            /// </summary>
            public int Compare(string x, string y)
            {
                var a = Split(x);
                var b = Split(y);

                int row = a.Value.CompareTo(b.Value);
                if (row != 0) return row;

                int length = a.Key.Length.CompareTo(b.Key.Length);
                return length == 0 ? string.CompareOrdinal(a.Key, b.Key) : length;
            }
        }

        /// <summary>
        /// Creates the directory if needed, overwrites any file with that name and returns the full
        /// path.
        /// </summary>
        public string WriteTo(string directory, string fileName)
        {
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, fileName);
            File.WriteAllBytes(path, ToBytes());
            return path;
        }

        public byte[] ToBytes()
        {
            // Filled by the Worksheet calls in sheet and cell order. Each SharedString cell takes
            // the next index and no text is deduplicated.
            var shared = new List<CellSpec>();
            using (var buffer = new MemoryStream())
            {
                // leaveOpen true keeps the buffer usable after the archive is disposed. The
                // archive must be disposed before buffer.ToArray, because its central directory is
                // written on dispose.
                using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
                {
                    Write(zip, "[Content_Types].xml", ContentTypes());
                    Write(zip, "_rels/.rels", Xml + "<Relationships xmlns=\"" + RelNs + "\">" +
                        "<Relationship Id=\"rId1\" Type=\"" + OfficeRel + "officeDocument\" Target=\"xl/workbook.xml\"/>" +
                        "</Relationships>");

                    Write(zip, "xl/workbook.xml", Workbook());
                    Write(zip, "xl/_rels/workbook.xml.rels", WorkbookRels());

                    for (int s = 0; s < Sheets.Count; s++)
                    {
                        // Worksheets must be written before sharedStrings.xml because this call
                        // fills shared.
                        Write(zip, "xl/worksheets/sheet" + (s + 1) + ".xml", Worksheet(Sheets[s], shared));
                        if (Sheets[s].Hyperlinks.Count > 0)
                            Write(zip, "xl/worksheets/_rels/sheet" + (s + 1) + ".xml.rels", HyperlinkRels(Sheets[s]));
                    }

                    // Uses the same condition that makes Worksheet add entries, so the part exists
                    // exactly when shared is non-empty.
                    if (HasSharedStrings)
                        Write(zip, "xl/sharedStrings.xml", SharedStrings(shared));
                    if (CellXfs != null)
                        Write(zip, "xl/styles.xml", Styles());
                    // The entry gets fixed ASCII content; its presence together with the matching
                    // content type and relationship is what marks the book.
                    if (WithVbaProject)
                        using (var stream = zip.CreateEntry("xl/vbaProject.bin", CompressionLevel.Fastest).Open())
                        {
                            var bytes = Encoding.ASCII.GetBytes("not a real VBA project");
                            stream.Write(bytes, 0, bytes.Length);
                        }

                    // Each external link part has its own relationship part that uses rId1, since
                    // relationship ids are scoped to their source part. The target is XML-escaped
                    // and otherwise written verbatim.
                    for (int e = 0; e < ExternalLinkTargets.Count; e++)
                    {
                        Write(zip, "xl/externalLinks/externalLink" + (e + 1) + ".xml",
                            Xml + "<externalLink xmlns=\"" + MainNs + "\" xmlns:r=\"" + DocRelNs + "\">" +
                            "<externalBook r:id=\"rId1\"><sheetNames><sheetName val=\"Sheet1\"/></sheetNames>" +
                            "</externalBook></externalLink>");
                        Write(zip, "xl/externalLinks/_rels/externalLink" + (e + 1) + ".xml.rels",
                            Xml + "<Relationships xmlns=\"" + RelNs + "\">" +
                            "<Relationship Id=\"rId1\" Type=\"" + OfficeRel + "externalLinkPath\" Target=\"" +
                            SecurityElement.Escape(ExternalLinkTargets[e]) + "\" TargetMode=\"External\"/></Relationships>");
                    }
                }

                return buffer.ToArray();
            }
        }

        static void Write(ZipArchive zip, string name, string content)
        {
            using (var stream = zip.CreateEntry(name, CompressionLevel.Fastest).Open())
            {
                // Encoded as UTF-8 without a byte-order mark.
                var bytes = new UTF8Encoding(false).GetBytes(content);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Each override here is paired with a part that ToBytes writes under the same condition.
        /// Relationship parts have no override and fall under the "rels" default.
        /// </summary>
        string ContentTypes()
        {
            var sb = new StringBuilder(Xml);
            sb.Append("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">");
            sb.Append("<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>");
            sb.Append("<Default Extension=\"xml\" ContentType=\"application/xml\"/>");
            sb.Append("<Override PartName=\"/xl/workbook.xml\" ContentType=\"" + WorkbookContentType + "\"/>");
            if (WithVbaProject)
                sb.Append("<Override PartName=\"/xl/vbaProject.bin\" ContentType=\"application/vnd.ms-office.vbaProject\"/>");
            for (int s = 0; s < Sheets.Count; s++)
                sb.Append("<Override PartName=\"/xl/worksheets/sheet" + (s + 1) +
                    ".xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>");
            if (HasSharedStrings)
                sb.Append("<Override PartName=\"/xl/sharedStrings.xml\" ContentType=\"" +
                    SheetMl + "sharedStrings+xml\"/>");
            if (CellXfs != null)
                sb.Append("<Override PartName=\"/xl/styles.xml\" ContentType=\"" + SheetMl + "styles+xml\"/>");
            for (int e = 0; e < ExternalLinkTargets.Count; e++)
                sb.Append("<Override PartName=\"/xl/externalLinks/externalLink" + (e + 1) +
                    ".xml\" ContentType=\"" + SheetMl + "externalLink+xml\"/>");
            sb.Append("</Types>");
            return sb.ToString();
        }

        string Workbook()
        {
            var sb = new StringBuilder(Xml);
            sb.Append("<workbook xmlns=\"" + MainNs + "\" xmlns:r=\"" + DocRelNs + "\">");
            if (WithBookViews)
            {
                sb.Append("<bookViews><workbookView xWindow=\"0\" yWindow=\"0\" windowWidth=\"1000\"" +
                    " windowHeight=\"1000\"");
                if (ActiveTab.HasValue) sb.Append(" activeTab=\"" + ActiveTab.Value + "\"");
                sb.Append("/></bookViews>");
            }

            sb.Append("<sheets>");
            for (int s = 0; s < Sheets.Count; s++)
            {
                // sheetId and r:id both come from the sheet's position, which matches the
                // rIdSheetN ids that WorkbookRels writes.
                sb.Append("<sheet name=\"" + SecurityElement.Escape(Sheets[s].Name) + "\" sheetId=\"" + (s + 1) + "\"");
                if (Sheets[s].Hidden) sb.Append(" state=\"hidden\"");
                sb.Append(" r:id=\"rIdSheet" + (s + 1) + "\"/>");
            }

            sb.Append("</sheets>");

            /*
             * Записи external-link идут в порядке rIdExt1..rIdExtN, как и связи книги.
             */
            if (ExternalLinkTargets.Count > 0)
            {
                sb.Append("<externalReferences>");
                for (int e = 0; e < ExternalLinkTargets.Count; e++)
                    sb.Append("<externalReference r:id=\"rIdExt" + (e + 1) + "\"/>");
                sb.Append("</externalReferences>");
            }

            sb.Append("</workbook>");
            return sb.ToString();
        }

        /// <summary>
        /// Every Id here must match an r:id written by Workbook for sheets and external references.
        /// The shared-strings, styles and VBA relationships are added only under the same
        /// conditions that make ToBytes write those parts.
        /// </summary>
        string WorkbookRels()
        {
            var sb = new StringBuilder(Xml);
            sb.Append("<Relationships xmlns=\"" + RelNs + "\">");
            for (int s = 0; s < Sheets.Count; s++)
                sb.Append("<Relationship Id=\"rIdSheet" + (s + 1) + "\" Type=\"" + OfficeRel +
                    "worksheet\" Target=\"worksheets/sheet" + (s + 1) + ".xml\"/>");
            if (HasSharedStrings)
                sb.Append("<Relationship Id=\"rIdStrings\" Type=\"" + OfficeRel +
                    "sharedStrings\" Target=\"sharedStrings.xml\"/>");
            if (CellXfs != null)
                sb.Append("<Relationship Id=\"rIdStyles\" Type=\"" + OfficeRel + "styles\" Target=\"styles.xml\"/>");
            for (int e = 0; e < ExternalLinkTargets.Count; e++)
                sb.Append("<Relationship Id=\"rIdExt" + (e + 1) + "\" Type=\"" + OfficeRel +
                    "externalLink\" Target=\"externalLinks/externalLink" + (e + 1) + ".xml\"/>");
            if (WithVbaProject)
                sb.Append("<Relationship Id=\"rIdVba\" Type=\"http://schemas.microsoft.com/office/2006/relationships/vbaProject\"" +
                    " Target=\"vbaProject.bin\"/>");
            sb.Append("</Relationships>");
            return sb.ToString();
        }

        /// <summary>
        /// Остаётся <see langword="false"/> даже когда все текстовые ячейки встроенные: записи
        /// общих строк при этом не пишутся, и их присутствие несло бы о книге неверные сведения.
        /// </summary>
        bool HasSharedStrings
        {
            get
            {
                // Scans every cell of every sheet each time it is read; ToBytes, ContentTypes and
                // WorkbookRels each read it.
                foreach (var sheet in Sheets)
                    foreach (var cell in sheet.Cells.Values)
                        if (cell.Kind == CellKind.SharedString) return true;
                return false;
            }
        }

        string Worksheet(SheetSpec sheet, List<CellSpec> shared)
        {
            var sb = new StringBuilder(Xml);
            sb.Append("<worksheet xmlns=\"" + MainNs + "\" xmlns:r=\"" + DocRelNs + "\"><sheetData>");

            // GroupBy keeps first-appearance order, and the sorted dictionary already yields cells
            // row by row, so each row forms one contiguous group. For example, A1, B1, A2 give row
            // 1 with two cells, then row 2.
            foreach (var row in sheet.Cells.GroupBy(c => CellAddressComparer.Split(c.Key).Value))
            {
                // With OmitRowIndexes the row has no r attribute, leaving readers to number rows
                // by position.
                sb.Append(OmitRowIndexes ? "<row>" : "<row r=\"" + row.Key + "\">");
                foreach (var cell in row)
                {
                    sb.Append("<c");
                    if (!OmitCellReferences) sb.Append(" r=\"" + cell.Key + "\"");
                    if (cell.Value.StyleIndex.HasValue) sb.Append(" s=\"" + cell.Value.StyleIndex.Value + "\"");

                    switch (cell.Value.Kind)
                    {
                        case CellKind.InlineString:
                            sb.Append(" t=\"inlineStr\"><is><t xml:space=\"preserve\">" +
                                SecurityElement.Escape(cell.Value.Text) + "</t></is></c>");
                            break;
                        case CellKind.Number:
                            // The number text is written unchanged into v, with no parsing or
                            // formatting.
                            sb.Append("><v>" + SecurityElement.Escape(cell.Value.Text) + "</v></c>");
                            break;
                        default:
                            // The index is the list size before adding, so the first shared cell
                            // across all sheets gets 0 and the next gets 1, in the same order
                            // SharedStrings writes them.
                            sb.Append(" t=\"s\"><v>" + shared.Count + "</v></c>");
                            shared.Add(cell.Value);
                            break;
                    }
                }
                sb.Append("</row>");
            }

            sb.Append("</sheetData>");

            // The Nth hyperlink refers to rIdLinkN, which HyperlinkRels writes for the same
            // position.
            if (sheet.Hyperlinks.Count > 0)
            {
                sb.Append("<hyperlinks>");
                for (int h = 0; h < sheet.Hyperlinks.Count; h++)
                    sb.Append("<hyperlink ref=\"" + sheet.Hyperlinks[h].Key +
                        "\" r:id=\"rIdLink" + (h + 1) + "\"/>");
                sb.Append("</hyperlinks>");
            }

            sb.Append("</worksheet>");
            return sb.ToString();
        }

        /// <summary>
        /// Позволяют выгрузить ячейки без адреса и строки без индекса.
        /// </summary>
        public bool OmitCellReferences;
        /// <summary>
        /// Both flags apply to every sheet; cells are still written in sorted order.
        /// </summary>
        public bool OmitRowIndexes;

        static string HyperlinkRels(SheetSpec sheet)
        {
            var sb = new StringBuilder(Xml);
            sb.Append("<Relationships xmlns=\"" + RelNs + "\">");
            for (int h = 0; h < sheet.Hyperlinks.Count; h++)
                sb.Append("<Relationship Id=\"rIdLink" + (h + 1) + "\" Type=\"" + OfficeRel +
                    "hyperlink\" Target=\"" + SecurityElement.Escape(sheet.Hyperlinks[h].Value) +
                    "\" TargetMode=\"External\"/>");
            sb.Append("</Relationships>");
            return sb.ToString();
        }

        /// <summary>
        /// count and uniqueCount both equal the list size because duplicates are never merged.
        /// </summary>
        static string SharedStrings(List<CellSpec> shared)
        {
            var sb = new StringBuilder(Xml);
            sb.Append("<sst xmlns=\"" + MainNs + "\" count=\"" + shared.Count + "\" uniqueCount=\"" + shared.Count + "\">");
            foreach (var cell in shared)
            {
                /*
                 * Разметка записи выбирается по признаку значения: фикстура умеет писать и
                 * простой, и форматированный текст.
                 */
                if (cell.RichText && cell.Text.Length > 1)
                {
                    // For "abcde", split is 2, giving a plain run "ab" followed by a bold run
                    // "cde". One-character text takes the plain branch.
                    int split = cell.Text.Length / 2;
                    sb.Append("<si><r><t xml:space=\"preserve\">" + SecurityElement.Escape(cell.Text.Substring(0, split)) +
                        "</t></r><r><rPr><b/></rPr><t xml:space=\"preserve\">" +
                        SecurityElement.Escape(cell.Text.Substring(split)) + "</t></r></si>");
                }
                else
                    sb.Append("<si><t xml:space=\"preserve\">" + SecurityElement.Escape(cell.Text) + "</t></si>");
            }
            sb.Append("</sst>");
            return sb.ToString();
        }

        /// <summary>
        /// Called only when CellXfs is non-null, so NumberFormats are written only in that case.
        /// </summary>
        string Styles()
        {
            var sb = new StringBuilder(Xml);
            sb.Append("<styleSheet xmlns=\"" + MainNs + "\">");
            // numFmts is written only when custom formats exist, in the dictionary's enumeration
            // order.
            if (NumberFormats.Count > 0)
            {
                sb.Append("<numFmts count=\"" + NumberFormats.Count + "\">");
                foreach (var format in NumberFormats)
                    sb.Append("<numFmt numFmtId=\"" + format.Key + "\" formatCode=\"" +
                        SecurityElement.Escape(format.Value) + "\"/>");
                sb.Append("</numFmts>");
            }

            // Supplies exactly one font, fill, border and cell-style record, each at index 0.
            sb.Append("<fonts count=\"1\"><font/></fonts><fills count=\"1\"><fill/></fills><borders count=\"1\"><border/></borders>");
            sb.Append("<cellStyleXfs count=\"1\"><xf/></cellStyleXfs>");
            sb.Append("<cellXfs count=\"" + CellXfs.Count + "\">");
            foreach (var xf in CellXfs)
            {
                sb.Append("<xf");
                // When NumFmtId is null the xf gets no numFmtId attribute.
                if (xf.NumFmtId.HasValue) sb.Append(" numFmtId=\"" + xf.NumFmtId.Value + "\"");
                if (xf.QuotePrefix) sb.Append(" quotePrefix=\"1\"");
                sb.Append("/>");
            }
            sb.Append("</cellXfs></styleSheet>");
            return sb.ToString();
        }
    }
}
