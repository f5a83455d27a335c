/*
 * Reads an .xlsx package directly through ZipArchive and LINQ to XML, giving each cell's stored
 * value, its declared type and its style index straight from the sheet XML. Each public method
 * opens the file anew and disposes it when done. Cells finds the worksheet part by name through
 * workbook.xml and its relationships, loads the shared strings, then walks rows and cells.
 * CellNumberFormats and CustomNumberFormats let a cell's s attribute be traced to a numFmtId and,
 * for custom ids, to its format code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace DALRETRO.Tests.Import.Excel;

/// <summary>
/// Независимое чтение XLSX: ячейки берутся прямо из XML листа с их собственным типом и индексом стиля.
/// </summary>
internal static class RawSheetReader
{
    /// <summary>
    /// XML element and attribute names in these parts are namespaced, so every lookup goes through
    /// one of these three namespaces.
    /// </summary>
    private static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
    private static readonly XNamespace DocRel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    private static readonly XNamespace PkgRel = "http://schemas.openxmlformats.org/package/2006/relationships";

    internal enum RawKind { Text, Number, Other }

    /// <summary>
    /// RowPosition is the zero-based order of the row element in sheetData, while RowNumber is the
    /// row's r attribute, or RowPosition + 1 when it is absent; Column keeps only the leading
    /// letters of the cell reference, so "AB12" gives "AB".
    /// </summary>
    internal sealed class RawCell
    {
        public int RowPosition;
        public int RowNumber;
        public string Column;
        public string? Value;
        public RawKind Kind;
        public uint? StyleIndex;
    }

    public static List<string> SheetNames(string path)
    {
        using var zip = OpenZip(path);
        // Names come back in the order the sheet elements appear in workbook.xml.
        return Load(zip, "xl/workbook.xml").Root!.Element(Main + "sheets")!.Elements(Main + "sheet").Select(sheet => (string)sheet.Attribute("name")).ToList();
    }

    /// <summary>Пользовательские форматы ячеек (numFmtId 164+) и их коды.</summary>
    public static Dictionary<uint, string> CustomNumberFormats(string path)
    {
        using var zip = OpenZip(path);
        // A missing styles part or numFmts element yields an empty map; a repeated numFmtId would
        // make ToDictionary throw.
        var formats = TryLoad(zip, "xl/styles.xml")?.Root?.Element(Main + "numFmts");
        return formats is null
            ? new Dictionary<uint, string>()
            : formats.Elements(Main + "numFmt").ToDictionary(f => (uint)f.Attribute("numFmtId")!, f => (string)f.Attribute("formatCode"));
    }

    /// <summary>numFmtId стилей ячеек (cellXfs) по порядку: позиция в списке — индекс стиля,
    /// на который ссылается ячейка атрибутом s.</summary>
    public static List<uint> CellNumberFormats(string path)
    {
        using var zip = OpenZip(path);
        var xfs = TryLoad(zip, "xl/styles.xml")?.Root?.Element(Main + "cellXfs");
        // An xf without numFmtId counts as 0, the General format.
        return xfs is null ? new List<uint>() : xfs.Elements(Main + "xf").Select(x => (uint?)x.Attribute("numFmtId") ?? 0).ToList();
    }

    public static List<RawCell> Cells(string path, string sheetName)
    {
        using var zip = OpenZip(path);
        // Single throws when no sheet, or more than one, has the requested name.
        var sheet = Load(zip, "xl/workbook.xml").Root!.Element(Main + "sheets")!
            .Elements(Main + "sheet").Single(s => (string?)s.Attribute("name") == sheetName);
        var relId = (string)sheet.Attribute(DocRel + "id")!;
        var target = (string)Load(zip, "xl/_rels/workbook.xml.rels").Root!
            .Elements(PkgRel + "Relationship").Single(r => (string?)r.Attribute("Id") == relId)!.Attribute("Target")!;
        // A relationship target is relative to xl/ unless it starts with '/', so
        // "worksheets/sheet1.xml" becomes "xl/worksheets/sheet1.xml".
        var sheetPath = target.StartsWith("/") ? target.TrimStart('/') : "xl/" + target;

        var sharedStrings = new List<string>();
        var sharedXml = TryLoad(zip, "xl/sharedStrings.xml");
        if (sharedXml is not null)
        {
            // <si> может содержать rPh (фонетическую подсказку) — её текст в значение не входит.
            sharedStrings = sharedXml.Root!.Elements(Main + "si").Select(si => string.Concat(si.Descendants(Main + "t").Where(t => t.Parent!.Name != Main + "rPh").Select(t => t.Value))).ToList();
        }

        var result = new List<RawCell>();
        var rowPosition = 0;
        foreach (var row in Load(zip, sheetPath).Root!.Element(Main + "sheetData")!.Elements(Main + "row"))
        {
            foreach (var cell in row.Elements(Main + "c"))
            {
                var type = (string?)cell.Attribute("t");
                var raw = (string?)cell.Element(Main + "v");
                var value = new RawCell
                {
                    RowPosition = rowPosition,
                    RowNumber = (int?)row.Attribute("r") ?? (rowPosition + 1),
                    Column = new string(((string)cell.Attribute("r")!).TakeWhile(char.IsLetter).ToArray()),
                    StyleIndex = (uint?)cell.Attribute("s"),
                };
                switch (type)
                {
                    case "s":
                        value.Kind = RawKind.Text;
                        // Общие строки — словарь книги, в ячейке лежит индекс строки.
                        value.Value = raw is null ? null : sharedStrings[int.Parse(raw, CultureInfo.InvariantCulture)];
                        break;
                    case "inlineStr":
                        // Inline-строки читаются наравне с общими.
                        value.Kind = RawKind.Text;
                        var inline = cell.Element(Main + "is");
                        value.Value = inline is null ? null : string.Concat(inline.Descendants(Main + "t").Select(t => t.Value));
                        break;
                    case "str":
                        value.Kind = RawKind.Text;
                        value.Value = raw;
                        break;
                    case "n":
                    // A cell with no t attribute is numeric under the OOXML default, the same as
                    // t="n".
                    case null:
                        value.Kind = RawKind.Number;
                        value.Value = raw;
                        break;
                    // Other types, such as booleans and errors, keep their raw v text.
                    default:
                        value.Kind = RawKind.Other;
                        value.Value = raw;
                        break;
                }
                // Cells with no value or an empty one are left out, though their row still
                // advances rowPosition.
                if (!string.IsNullOrEmpty(value.Value))
                {
                    result.Add(value);
                }
            }
            rowPosition++;
        }
        return result;
    }

    /// <summary>
    /// The ZipArchive owns the file stream and closes it when disposed.
    /// </summary>
    private static ZipArchive OpenZip(string path) => new(File.OpenRead(path), ZipArchiveMode.Read);

    private static XDocument Load(ZipArchive zip, string part) => TryLoad(zip, part) ?? throw new FileNotFoundException("в пакете нет части " + part);

    private static XDocument? TryLoad(ZipArchive zip, string part)
    {
        // Part names are matched ignoring case; a missing part gives null here and an exception
        // through Load.
        var entry = zip.Entries.FirstOrDefault(e => string.Equals(e.FullName, part, StringComparison.OrdinalIgnoreCase));
        if (entry is null)
        {
            return null;
        }
        using var stream = entry.Open();
        return XDocument.Load(stream);
    }
}
