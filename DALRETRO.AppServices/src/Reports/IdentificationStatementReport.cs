/*
 * Writes a Word statement on the identification of goods for a free-store expense, using the
 * OpenXML SDK. The document has a title, header lines for the expense, and two tables. The first
 * table lists the declared goods of the expense's FormatDt. The second lists the store goods
 * written off, built by GetStoreRows. isFS chooses the seven-column layout, which adds the receipt
 * DT and goods number, over the five-column one. isGrouped merges store rows of one receipt goods
 * item. Tables are built by MakeTable, MakeRow and MakeParagraph; every cell value is a string.
 */
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Documents;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace DALRETRO.AppServices.Reports
{
    /// <summary>
    /// The statement on the identification of goods of a free-store expense, a Word document: the
    /// goods of the declaration (the FormatDt of the expense) and the goods of the store written
    /// off for them. The free-store form also names the receipt declaration and goods number of
    /// each written-off row; the grouped form sums the rows of one receipt goods item.
    /// </summary>
    public class IdentificationStatementReport
    {
        private readonly FSExpense fsExpense;
        private readonly bool isFS;
        /// <summary>
        /// Set from the constructor's third argument. It only decides whether GetStoreRows merges
        /// rows.
        /// </summary>
        private readonly bool isGrouped;

        public IdentificationStatementReport(FSExpense fsExpense, bool isFS, bool isNorlavanReport)
        {
            this.fsExpense = fsExpense;
            this.isFS = isFS;
            this.isGrouped = isNorlavanReport;
        }

        /// <summary>
        /// An intermediate row of the second table. Number is nullable, so an item without a goods
        /// number gives an empty cell.
        /// </summary>
        private class StoreRow
        {
            public string ReceiptNumDT;
            public int? Number;
            public string Name;
            public string Tnved;
            public string Identifier;
            public decimal Quantity;
        }

        public void CreatePackage(string filePath)
        {
            using (var package = WordprocessingDocument.Create(filePath, WordprocessingDocumentType.Document))
            {
                var mainPart = package.AddMainDocumentPart();
                var body = new Body();
                mainPart.Document = new Document(body);

                body.Append(MakeParagraph("Заявление об идентификации товаров", true, JustificationValues.Center));
                // When DocHeader is null, the null-conditional makes the date part of the line
                // empty instead of throwing.
                body.Append(MakeParagraph($"Расход № {fsExpense.RegNumStringValue} от {fsExpense.DocHeader?.EventDate:dd.MM.yyyy}", false, JustificationValues.Left));
                // The store line and declaration line are only written when those references are
                // present.
                if (fsExpense.FreeStore != null)
                    body.Append(MakeParagraph($"Склад: {fsExpense.FreeStore.Name}", false, JustificationValues.Left));
                if (fsExpense.FormatDt != null)
                    body.Append(MakeParagraph($"Декларация на товары: {fsExpense.FormatDt.RegNumStringValue}", false, JustificationValues.Left));

                body.Append(MakeParagraph("Товары, заявленные в декларации", true, JustificationValues.Left));
                // Without a FormatDt this table has only its header row.
                var declared = (fsExpense.FormatDt?.Items ?? Enumerable.Empty<Product>()).OrderBy(p => p.OrderView).ToList();
                // The fourth column shows VinCode, or Article when VinCode is blank. A missing
                // QtyTransp is shown as 0.
                body.Append(MakeTable(new[] { "№", "Наименование", "Код ТН ВЭД", "VIN / артикул", "Количество" },
                    declared.Select((p, i) => new[]
                    {
                        (i + 1).ToString(), p.Name, p.TnvedCode, string.IsNullOrWhiteSpace(p.VinCode) ? p.Article : p.VinCode, Format(p.QtyTransp ?? 0)
                    })));

                body.Append(MakeParagraph("Товары, использованные для изготовления (идентифицированные)", true, JustificationValues.Left));
                var rows = GetStoreRows();
                var headers = isFS
                    ? new[] { "№", "ДТ прихода", "№ товара", "Наименование", "Код ТН ВЭД", "Идентификатор", "Количество" }
                    : new[] { "№", "Наименование", "Код ТН ВЭД", "Идентификатор", "Количество" };
                // Numbering restarts at 1 in each table and counts rows after any grouping.
                body.Append(MakeTable(headers, rows.Select((r, i) => isFS
                    ? new[] { (i + 1).ToString(), r.ReceiptNumDT, r.Number?.ToString(), r.Name, r.Tnved, r.Identifier, Format(r.Quantity) }
                    : new[] { (i + 1).ToString(), r.Name, r.Tnved, r.Identifier, Format(r.Quantity) })));

                mainPart.Document.Save();
            }
        }

        /// <summary>
        /// Each expense item in OrderView order becomes a row. Quantity is QtyWriteOff, or
        /// QtyTransp when that is null, or 0 when both are null. When grouping is on, rows with
        /// equal receipt DT, number, name and TN VED merge, comparing the anonymous key by value.
        /// The merged row joins the distinct non-blank identifiers and sums the quantities.
        /// Example: identifiers "A" and "A" with quantities 2 and 1.5 give one row "A", 3.5.
        /// GroupBy keeps the order in which each key first appears.
        /// </summary>
        private List<StoreRow> GetStoreRows()
        {
            var rows = fsExpense.Items.OrderBy(p => p.OrderView).Select(p => new StoreRow
            {
                ReceiptNumDT = p.ReceiptNumDT,
                Number = p.G40NumProduct,
                Name = p.Name,
                Tnved = p.TnvedCode,
                Identifier = p.IdentifierG31,
                Quantity = p.QtyWriteOff ?? p.QtyTransp ?? 0
            }).ToList();
            if (!isGrouped)
                return rows;

            return rows.GroupBy(r => new { r.ReceiptNumDT, r.Number, r.Name, r.Tnved })
                .Select(g => new StoreRow
                {
                    ReceiptNumDT = g.Key.ReceiptNumDT,
                    Number = g.Key.Number,
                    Name = g.Key.Name,
                    Tnved = g.Key.Tnved,
                    Identifier = string.Join(", ", g.Select(r => r.Identifier).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct()),
                    Quantity = g.Sum(r => r.Quantity)
                }).ToList();
        }

        /// <summary>
        /// Up to six decimals with trailing zeros dropped, using the current culture's separator.
        /// For example, 3.500 gives "3.5" and 2 gives "2".
        /// </summary>
        private static string Format(decimal value)
        {
            return value.ToString("0.######");
        }

        /// <summary>
        /// A null text, such as a missing goods number, becomes an empty run. Preserve keeps
        /// leading and trailing spaces in the text.
        /// </summary>
        private static Paragraph MakeParagraph(string text, bool bold, JustificationValues justification)
        {
            var runProperties = new RunProperties();
            if (bold) runProperties.Append(new Bold());
            return new Paragraph(
                new ParagraphProperties(new Justification { Val = justification }),
                new Run(runProperties, new Text(text ?? string.Empty) { Space = SpaceProcessingModeValues.Preserve }));
        }

        private static Table MakeTable(string[] headers, IEnumerable<string[]> rows)
        {
            var border = new TableBorders(
                new TopBorder { Val = BorderValues.Single, Size = 4 },
                new BottomBorder { Val = BorderValues.Single, Size = 4 },
                new LeftBorder { Val = BorderValues.Single, Size = 4 },
                new RightBorder { Val = BorderValues.Single, Size = 4 },
                new InsideHorizontalBorder { Val = BorderValues.Single, Size = 4 },
                new InsideVerticalBorder { Val = BorderValues.Single, Size = 4 });
            // The pct width is in fiftieths of a percent, so 5000 spans the full page width.
            // Border sizes are in eighths of a point.
            var table = new Table(new TableProperties(border, new TableWidth { Type = TableWidthUnitValues.Pct, Width = "5000" }));
            // The header row is written bold and comes before the data rows.
            table.Append(MakeRow(headers, true));
            foreach (var row in rows)
                table.Append(MakeRow(row, false));
            return table;
        }

        private static TableRow MakeRow(string[] values, bool bold)
        {
            var row = new TableRow();
            foreach (var value in values)
                row.Append(new TableCell(MakeParagraph(value, bold, JustificationValues.Left)));
            return row;
        }
    }
}
