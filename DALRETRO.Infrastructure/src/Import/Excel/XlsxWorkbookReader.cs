/*
 * Reads an OOXML workbook held as bytes, opening its zip and resolving parts through their
 * relationship files. The constructor finds the workbook part and records the sheet names with
 * their part paths, the active tab, the 1904 date flag, and the paths of the shared strings and
 * styles parts. Each ReadRows call reopens the zip, loads the shared strings and cell formats, and
 * streams the sheet one row element at a time through CellText. CombinePath resolves relative
 * targets, and FindEntry matches them to zip entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DALRETRO.Infrastructure.Import.Utils;

namespace DALRETRO.Infrastructure.Import.Excel
{
    /// <summary>
    /// Reads an OOXML workbook straight from the zip package, without the packaging layer, so a
    /// package with malformed external links, hyperlinks or content types still loads. Elements
    /// are matched by local name, so the strict OOXML namespaces read as well.
    /// </summary>
    internal sealed class XlsxWorkbookReader : WorkbookReader
    {
        /// <summary>
        /// These are the same boolean texts the legacy reader uses, so both formats give equal cell
        /// text.
        /// </summary>
        private const string BooleanTrue = "ИСТИНА";
        private const string BooleanFalse = "ЛОЖЬ";

        private readonly byte[] content;
        private readonly List<string> sheetNames = new List<string>();
        /// <summary>
        /// Parallel to sheetNames; null where a sheet's relationship is missing, which makes
        /// ReadRows yield no rows for that sheet.
        /// </summary>
        private readonly List<string> sheetParts = new List<string>();
        private readonly int defaultSheetIndex;
        private readonly string sharedStringsPart;
        private readonly string stylesPart;
        /// <summary>
        /// Passed to the number formatting of every numeric cell of this workbook.
        /// </summary>
        private readonly bool date1904;

        public XlsxWorkbookReader(byte[] content)
        {
            this.content = content;
            using (var zip = OpenZip())
            {
                // Falls back to xl/workbook.xml when the package has no root officeDocument
                // relationship.
                var workbookPart = FindOfficeDocument(zip);
                var workbook = LoadXml(zip, workbookPart);
                // WorkbookReader.Open wraps this exception into its invalid-format message.
                if (workbook == null)
                    throw new InvalidDataException("no workbook part");

                var relationships = ReadRelationships(zip, workbookPart);
                foreach (var sheet in workbook.Root.Descendants().Where(e => e.Name.LocalName == "sheet"))
                {
                    // Any namespaced attribute named id is taken as the relationship id, so both
                    // transitional and strict namespaces work; an unqualified id is ignored.
                    var id = sheet.Attributes().FirstOrDefault(a => a.Name.LocalName == "id" && a.Name.Namespace != XNamespace.None);
                    string target = null;
                    if (id != null)
                    {
                        Tuple<string, string> relationship;
                        if (relationships.TryGetValue(id.Value, out relationship))
                            target = relationship.Item2;
                    }
                    // The name is added even without a target, keeping indices aligned with
                    // sheetParts.
                    sheetNames.Add((string)sheet.Attribute("name") ?? string.Empty);
                    sheetParts.Add(target);
                }

                var view = workbook.Root.Descendants().FirstOrDefault(e => e.Name.LocalName == "workbookView");
                long activeTab;
                // An unparsable or out-of-range activeTab, such as 3 in a two-sheet book, leaves
                // the first sheet as the default.
                if (view != null && long.TryParse((string)view.Attribute("activeTab"), NumberStyles.Integer, CultureInfo.InvariantCulture, out activeTab)
                    && activeTab >= 0 && activeTab < sheetNames.Count)
                    defaultSheetIndex = (int)activeTab;

                var properties = workbook.Root.Elements().FirstOrDefault(e => e.Name.LocalName == "workbookPr");
                var date1904Value = properties == null ? null : (string)properties.Attribute("date1904");
                // Only 1 or true, in any case, turns the flag on; 0 or a missing attribute leaves
                // it off.
                date1904 = date1904Value == "1" || string.Equals(date1904Value, "true", StringComparison.OrdinalIgnoreCase);

                // The first relationship typed as shared strings wins. Without one, the file
                // beside the workbook part is assumed: xl/workbook.xml gives xl/sharedStrings.xml.
                sharedStringsPart = relationships.Values.Where(r => r.Item1.EndsWith("/sharedStrings", StringComparison.Ordinal)).Select(r => r.Item2).FirstOrDefault()
                                    ?? CombinePath(workbookPart, "sharedStrings.xml");
                stylesPart = relationships.Values.Where(r => r.Item1.EndsWith("/styles", StringComparison.Ordinal)).Select(r => r.Item2).FirstOrDefault()
                             ?? CombinePath(workbookPart, "styles.xml");
            }
        }

        public override List<string> SheetNames
        {
            get { return sheetNames; }
        }

        public override int DefaultSheetIndex
        {
            get { return defaultSheetIndex; }
        }

        /// <summary>
        /// Deferred: the zip opens on the first MoveNext and stays open until enumeration ends or
        /// is disposed. Shared strings and styles are read again on every call.
        /// </summary>
        public override IEnumerable<SortedList<int, string>> ReadRows(int sheetIndex)
        {
            using (var zip = OpenZip())
            {
                // An index outside the sheet list throws when enumeration starts.
                var entry = FindEntry(zip, sheetParts[sheetIndex]);
                if (entry == null)
                    yield break;

                var shared = ReadSharedStrings(zip);
                List<string> formats;
                List<bool> quotePrefixes;
                // Both lists are indexed by a cell's s attribute.
                ReadStyles(zip, out formats, out quotePrefixes);

                using (var stream = entry.Open())
                using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreComments = true }))
                {
                    reader.MoveToContent();
                    while (!reader.EOF)
                    {
                        // ReadFrom consumes the whole row element and leaves the reader on the
                        // next node. That is why the loop continues without Read, which would skip
                        // an adjacent row.
                        if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "row")
                        {
                            // Only the current row is held as a tree; the sheet is never loaded
                            // whole.
                            var row = (XElement)XNode.ReadFrom(reader);
                            // Rows are yielded in file order, one per row element. The row's r
                            // attribute is not read, so rows missing from the XML leave no gap.
                            yield return ReadRow(row, shared, formats, quotePrefixes);
                            continue;
                        }
                        reader.Read();
                    }
                }
            }
        }

        private SortedList<int, string> ReadRow(XElement row, List<string> shared, List<string> formats, List<bool> quotePrefixes)
        {
            var cells = new SortedList<int, string>();
            var column = 0;
            foreach (var cell in row.Elements().Where(e => e.Name.LocalName == "c"))
            {
                var reference = (string)cell.Attribute("r");
                // A reference that gives no positive number, or no reference at all, places the
                // cell right after the previous one: a cell without r that follows column 2 lands
                // in column 3.
                var number = string.IsNullOrEmpty(reference) ? 0 : CellHelper.NumberFromExcelColumn(reference);
                column = number > 0 ? number : column + 1;

                var text = CellText(cell, shared, formats, quotePrefixes);
                // Empty texts are left out; a later cell in the same column replaces an earlier
                // one.
                if (!string.IsNullOrEmpty(text))
                    cells[column] = text;
            }
            return cells;
        }

        private string CellText(XElement cell, List<string> shared, List<string> formats, List<bool> quotePrefixes)
        {
            var type = (string)cell.Attribute("t");
            var valueElement = cell.Elements().FirstOrDefault(e => e.Name.LocalName == "v");
            var value = valueElement == null ? null : valueElement.Value;

            // Typed cells return their text here; an absent or unknown t falls through to numeric
            // handling.
            switch (type)
            {
                case "s":
                    int index;
                    // An unparsable or out-of-range shared string index yields null, so the cell
                    // is dropped.
                    if (value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out index)
                        && index >= 0 && index < shared.Count)
                        return shared[index];
                    return null;
                case "inlineStr":
                    var inline = cell.Elements().FirstOrDefault(e => e.Name.LocalName == "is");
                    // An inline string takes the runs of its is element, or the v text when there
                    // is no is element.
                    return inline != null ? RichText(inline) : value;
                case "str":
                case "e":
                    return value;
                case "b":
                    // Only 1 or true reads as true; any other value reads as false.
                    return value == null ? null : (value.Trim() == "1" || value.Trim() == "true" ? BooleanTrue : BooleanFalse);
                case "d":
                    DateTime date;
                    // An ISO date cell is rendered through ExcelNumberFormat.Date; an unparsable
                    // one keeps its raw text.
                    if (value != null && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
                        return ExcelNumberFormat.Date(date);
                    return value;
            }

            if (string.IsNullOrEmpty(value))
                return value;

            double number;
            // A value that does not parse as an invariant-culture number is returned as written.
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return value;

            var style = 0;
            var styleText = (string)cell.Attribute("s");
            // A missing s means style 0; an unparsable one becomes -1, which the next check reads
            // as General.
            if (styleText != null && !int.TryParse(styleText, NumberStyles.Integer, CultureInfo.InvariantCulture, out style))
                style = -1;
            // A style outside the table reads as General.
            if (style < 0 || style >= formats.Count)
                return ExcelNumberFormat.General(number);
            // A quote-prefixed cell is text: its value is read as written.
            if (quotePrefixes[style])
                return value;
            // Otherwise the format code of the cell's style renders the number, using the
            // workbook's 1904 flag.
            return ExcelNumberFormat.Format(number, formats[style], date1904);
        }

        /// <summary>The text of a string item: all its runs, without the phonetic hints.</summary>
        private static string RichText(XElement item)
        {
            var text = new StringBuilder();
            foreach (var t in item.Descendants().Where(e => e.Name.LocalName == "t"))
            {
                // Runs inside rPh are phonetic hints and are skipped; every other t element, plain
                // or inside a rich run, is joined in order.
                if (t.Ancestors().Any(a => a.Name.LocalName == "rPh"))
                    continue;
                text.Append(t.Value);
            }
            return text.ToString();
        }

        private List<string> ReadSharedStrings(ZipArchive zip)
        {
            var strings = new List<string>();
            // Without a shared strings part, the list is empty and every s cell reads as null.
            var entry = FindEntry(zip, sharedStringsPart);
            if (entry == null)
                return strings;

            using (var stream = entry.Open())
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreComments = true }))
            {
                reader.MoveToContent();
                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "si")
                    {
                        // Each si becomes one entry, so the list index matches the shared string
                        // index. ReadFrom has already advanced the reader, hence the continue.
                        strings.Add(RichText((XElement)XNode.ReadFrom(reader)));
                        continue;
                    }
                    reader.Read();
                }
            }
            return strings;
        }

        /// <summary>The number format code and the quote prefix of every cell format (cellXfs).</summary>
        private void ReadStyles(ZipArchive zip, out List<string> formats, out List<bool> quotePrefixes)
        {
            // Both lists grow together, one entry per xf in cellXfs order. With no styles part or
            // no cellXfs they stay empty, and every number reads as General.
            formats = new List<string>();
            quotePrefixes = new List<bool>();
            var styles = LoadXml(zip, stylesPart);
            if (styles == null)
                return;

            var custom = new Dictionary<int, string>();
            var numFmts = styles.Root.Elements().FirstOrDefault(e => e.Name.LocalName == "numFmts");
            if (numFmts != null)
            {
                foreach (var numFmt in numFmts.Elements().Where(e => e.Name.LocalName == "numFmt"))
                {
                    int id;
                    if (int.TryParse((string)numFmt.Attribute("numFmtId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                        custom[id] = (string)numFmt.Attribute("formatCode") ?? string.Empty;
                }
            }

            var cellXfs = styles.Root.Elements().FirstOrDefault(e => e.Name.LocalName == "cellXfs");
            if (cellXfs == null)
                return;
            foreach (var xf in cellXfs.Elements().Where(e => e.Name.LocalName == "xf"))
            {
                int id;
                if (!int.TryParse((string)xf.Attribute("numFmtId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    id = 0;
                string code;
                // A custom format with the same id takes precedence over the built-in code.
                formats.Add(custom.TryGetValue(id, out code) ? code : ExcelNumberFormat.BuiltInCode(id));
                var quote = (string)xf.Attribute("quotePrefix");
                quotePrefixes.Add(quote == "1" || string.Equals(quote, "true", StringComparison.OrdinalIgnoreCase));
            }
        }

        private ZipArchive OpenZip()
        {
            // Each call creates a new zip over a read-only stream of the bytes; callers dispose
            // it.
            return new ZipArchive(new MemoryStream(content, false), ZipArchiveMode.Read);
        }

        private static string FindOfficeDocument(ZipArchive zip)
        {
            // The empty part name makes ReadRelationships read the package-level _rels/.rels.
            var root = ReadRelationships(zip, string.Empty);
            var document = root.Values.FirstOrDefault(r => r.Item1.EndsWith("/officeDocument", StringComparison.Ordinal));
            return document != null ? document.Item2 : "xl/workbook.xml";
        }

        /// <summary>
        /// The internal relationships of a part: id → (type, part path). External targets are left
        /// out unread, so a malformed address cannot stop the load.
        /// </summary>
        private static Dictionary<string, Tuple<string, string>> ReadRelationships(ZipArchive zip, string part)
        {
            var result = new Dictionary<string, Tuple<string, string>>();
            // For xl/workbook.xml the folder is xl/ and the name is workbook.xml, so
            // xl/_rels/workbook.xml.rels is read.
            var folder = part.Contains("/") ? part.Substring(0, part.LastIndexOf('/') + 1) : string.Empty;
            var name = part.Substring(folder.Length);
            var relationships = LoadXml(zip, folder + "_rels/" + name + ".rels");
            if (relationships == null)
                return result;

            foreach (var relationship in relationships.Root.Elements().Where(e => e.Name.LocalName == "Relationship"))
            {
                if (string.Equals((string)relationship.Attribute("TargetMode"), "External", StringComparison.OrdinalIgnoreCase))
                    continue;
                var id = (string)relationship.Attribute("Id");
                var target = (string)relationship.Attribute("Target");
                // Relationships without an Id or Target are skipped; a repeated Id keeps the last
                // one.
                if (id == null || target == null)
                    continue;
                // The target is resolved against the part's own folder; a missing Type is stored
                // as empty.
                result[id] = Tuple.Create((string)relationship.Attribute("Type") ?? string.Empty, CombinePath(part, target));
            }
            return result;
        }

        /// <summary>The path of a target relative to the part that names it.</summary>
        private static string CombinePath(string part, string target)
        {
            target = target.Replace('\\', '/');
            var segments = new List<string>();
            // A target starting with / is taken from the package root; any other target starts in
            // the part's folder, so worksheets/sheet1.xml from xl/workbook.xml gives
            // xl/worksheets/sheet1.xml.
            if (!target.StartsWith("/", StringComparison.Ordinal) && part.Contains("/"))
                segments.AddRange(part.Substring(0, part.LastIndexOf('/')).Split('/'));
            foreach (var segment in target.Split('/'))
            {
                if (segment.Length == 0 || segment == ".")
                    continue;
                // A .. drops the last folder and is ignored at the root, so ../styles.xml from
                // xl/worksheets/sheet1.xml gives xl/styles.xml.
                if (segment == "..")
                {
                    if (segments.Count > 0)
                        segments.RemoveAt(segments.Count - 1);
                    continue;
                }
                segments.Add(segment);
            }
            return string.Join("/", segments);
        }

        private static ZipArchiveEntry FindEntry(ZipArchive zip, string part)
        {
            // A null or empty path finds nothing, which is how a sheet without a resolved target
            // ends up with no rows.
            if (string.IsNullOrEmpty(part))
                return null;
            // Percent-escaped targets, such as %20 for a space, also match the unescaped entry
            // name.
            var unescaped = Uri.UnescapeDataString(part);
            foreach (var entry in zip.Entries)
            {
                // Entry names are compared with slashes normalized, any leading slash removed and
                // case ignored; the first match wins.
                var name = entry.FullName.Replace('\\', '/').TrimStart('/');
                if (string.Equals(name, part, StringComparison.OrdinalIgnoreCase) || string.Equals(name, unescaped, StringComparison.OrdinalIgnoreCase))
                    return entry;
            }
            return null;
        }

        private static XDocument LoadXml(ZipArchive zip, string part)
        {
            var entry = FindEntry(zip, part);
            if (entry == null)
                return null;
            // The whole part is loaded at once; DTDs are ignored and no external resource is
            // resolved.
            using (var stream = entry.Open())
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                return XDocument.Load(reader);
        }
    }
}
