/*
 * Finds the measures of non-tariff regulation that apply to a document's products and writes them
 * to an Excel report. GetMNRProducts groups the products by country and sends one request per
 * group, carrying that group's distinct TN VED codes, to the session's MNR service. Each returned
 * measure that matches a product's code becomes a report row, and the short names of those
 * measures are also written into the product's MNR property. GetMNRExcelFileName builds a file
 * name from the document number, and SaveReport orders rows by the chosen grouping and writes them
 * below a title block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Models;
using ClosedXML.Excel;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;

namespace DALRETRO.AppServices.MNRServices
{
    /// <summary>
    /// Measures of non-tariff regulation for the products of a document, read from the catalog
    /// image, and their Excel report.
    /// </summary>
    public class MNRContext
    {
        private readonly SessionManager session;

        public MNRContext(SessionManager session)
        {
            this.session = session;
        }

        /// <summary>
        /// One row per product and measure that applies on the date to its code, direction and
        /// procedure, by acts of the union or of the work country. A measure with an exception for
        /// the code is left out.
        /// Each product keeps the short names of its measures.
        /// </summary>
        public List<MNRProductResult> GetMNRProducts(List<IMNRProduct> products, GtdDirectionEnum direction,
            string codeGtdRegime, DateTime date, Guid documentID)
        {
            var result = new List<MNRProductResult>();
            // Products without a country share the Guid.Empty group. The request below always uses
            // the work country, not the group's country, so the groups differ only in which codes
            // they send.
            foreach (var byCountry in products.GroupBy(p => p.Country == null ? Guid.Empty : p.Country.ID))
            {
                var request = new MNRRequest
                {
                    TnvedCodes = byCountry.Select(p => p.TnvedCode).Where(c => !string.IsNullOrEmpty(c)).Distinct().ToList(),
                    Date = date.Date,
                    CountryId = PaymentsServices.Rates.RatesContextProducts.WorkCountryId, // the work country, whose own acts apply besides the union's
                    Regime = codeGtdRegime,
                    Direction = (byte)(direction == GtdDirectionEnum.Import ? 0 : 1), // the image holds 0 for import, 1 for export
                };
                // A group whose products have no code sends no request, and those products' MNR
                // values are left as they were.
                if (request.TnvedCodes.Count == 0)
                {
                    continue;
                }

                var measures = session.MNRService.GetMNRProducts(request);
                // Holds the code and act ID of each measure marked as an exception. Any measure
                // with the same pair is dropped below, including the exception row itself.
                var excluded = new HashSet<Tuple<string, Guid?>>(measures
                    .Where(m => m.Codes != null && m.Codes.IsException == true)
                    .Select(m => Tuple.Create(m.TnvedIt, m.Codes.DocId)));

                // Products without a position come last.
                foreach (IMNRProduct product in byCountry.OrderBy(p => p.Position ?? int.MaxValue))
                {
                    // Takes the measures for the product's exact code that have a document and are
                    // not excluded, keeping only the first measure for each Codes.DocumentId. For
                    // example, two measures naming the same document give one row.
                    var rows = measures
                        .Where(m => m.TnvedIt == product.TnvedCode && m.Doc != null
                            && !(m.Codes != null && excluded.Contains(Tuple.Create(m.TnvedIt, m.Codes.DocId))))
                        .GroupBy(m => m.Codes.DocumentId)
                        .Select(g => g.First())
                        .Select(m => new MNRProductResult
                        {
                            Position = product.Position,
                            TnvedCode = product.TnvedCode,
                            Name = product.Name,
                            Article = product.Article,
                            ArticleDT = product.ArticleDT,
                            Brand = product.Brand,
                            Model = product.Model,
                            Manufacturer = product.Manufacturer,
                            CodeMera = m.Doc.ShortName,
                            RestrictiveMera = m.Doc.DocName,
                            Resolution = m.Norm == null ? null : (m.Norm.Nomer + " " + m.Norm.Name).Trim(),
                            Comment = m.Codes?.Comment,
                        })
                        .ToList();
                    // Distinct, non-empty short names joined by ", ", for example "A, B" from rows
                    // A, B, A; an empty string when the product has no rows.
                    product.MNR = string.Join(", ", rows.Select(r => r.CodeMera).Where(c => !string.IsNullOrEmpty(c)).Distinct());
                    result.AddRange(rows);
                }
            }
            return result;
        }

        public string GetMNRExcelFileName(string documentNumber)
        {
            string name = "МНР " + documentNumber;
            // Replaces each character not allowed in a file name, so document number "12/3" gives
            // "МНР 12_3.xlsx".
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name + ".xlsx";
        }

        /// <summary>
        /// Writes the rows to an Excel file, in the order of the grouping chosen.
        /// </summary>
        public void SaveReport(List<MNRProductResult> rows, string documentName, IRegime regime, DateTime date,
            MNRGroupType groupType, string fileName)
        {
            // A null list gives a report with only the title block and headers.
            IEnumerable<MNRProductResult> ordered = rows ?? new List<MNRProductResult>();
            // Any other grouping keeps the rows in the order given.
            switch (groupType)
            {
                case MNRGroupType.CodeMera:
                    ordered = ordered.OrderBy(r => r.GroupCodeMeraValue);
                    break;
                case MNRGroupType.Resolution:
                    ordered = ordered.OrderBy(r => r.Resolution);
                    break;
                case MNRGroupType.Product:
                    // Rows without a position sort before numbered ones, because OrderBy treats a
                    // null int? as the smallest value.
                    ordered = ordered.OrderBy(r => r.Position);
                    break;
            }

            using (var workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("МНР");
                sheet.Cell(1, 1).SetValue("Меры нетарифного регулирования");
                sheet.Cell(2, 1).SetValue(documentName + " от " + date.ToString("dd.MM.yyyy"));
                // The regime is written through its ToString; with no regime the cell is left
                // empty.
                sheet.Cell(3, 1).SetValue(regime == null ? string.Empty : "Режим: " + regime);
                string[] titles = { "№", "Код ТН ВЭД", "Наименование", "Артикул", "Товарный знак", "Модель", "Производитель",
                    "Мера", "Ограничительная мера", "Нормативный акт", "Примечание" };
                for (int i = 0; i < titles.Length; i++)
                {
                    sheet.Cell(5, i + 1).SetValue(titles[i]);
                }
                sheet.Row(5).Style.Font.Bold = true;

                // Data starts on row 6, just under the header row 5; row 4 stays empty.
                int row = 6;
                foreach (MNRProductResult item in ordered)
                {
                    object[] values = { item.Position, item.TnvedCode, item.Name, item.Article, item.Brand, item.Model,
                        item.Manufacturer, item.CodeMera, item.RestrictiveMera, item.Resolution, item.Comment };
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Every value, the position included, is written as text; null values
                        // become empty cells.
                        sheet.Cell(row, i + 1).SetValue(values[i] == null ? string.Empty : values[i].ToString());
                    }
                    row++;
                }
                workbook.SaveAs(fileName);
            }
        }
    }
}
