/*
 * Writes a preview of duty rates for a declaration to a one-sheet workbook. Goods are ordered by
 * OrderView and passed to RatesContextProducts with the declaration's regime, document date and
 * ID. Each result is paired with the goods at the same index. A regime with Direction 2 selects
 * the export layout of two rate columns; otherwise, including a null regime, the four import
 * columns are used. Each rate cell lists every rate string found for that kind.
 */
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.AppServices.PaymentsServices.Rates;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Reports
{
    /// <summary>
    /// Preview of the duty rates of a declaration's goods: a row per goods, in display order, with
    /// the rates found for its TN VED code on the document date under its procedure.
    /// </summary>
    public class RatesReport
    {
        public void BuildReport(FormatDt formatDt, string fileName)
        {
            var products = formatDt.Items.OrderBy(p => p.OrderView).ToList();
            // The rates list is read by position, so its order has to match the products list
            // passed here.
            var rates = new RatesContextProducts(Context.SessionManager)
                .GetRatesProducts(products.Cast<IPaymentProduct>().ToList(), formatDt.GtdRegime, formatDt.DocHeader.EventDate, formatDt.ID);

            bool isExport = formatDt.GtdRegime != null && formatDt.GtdRegime.Direction == 2;
            var headers = isExport
                ? new[] { "№", "Наименование", "Код ТН ВЭД", "Вывозная пошлина", "Акциз" }
                : new[] { "№", "Наименование", "Код ТН ВЭД", "Ввозная пошлина", "Акциз", "Антидемпинговая пошлина", "Специальная пошлина" };

            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Ставки");
                for (int c = 0; c < headers.Length; c++)
                {
                    sheet.Cell(1, c + 1).Value = headers[c];
                    sheet.Cell(1, c + 1).Style.Font.Bold = true;
                }

                int row = 2;
                for (int i = 0; i < products.Count; i++)
                {
                    var product = products[i];
                    // If fewer results come back than there are goods, the extra goods rows show
                    // only number, name and code.
                    var summary = i < rates.Count ? rates[i].Rates : null;
                    sheet.Cell(row, 1).Value = i + 1;
                    sheet.Cell(row, 2).Value = product.Name;
                    // The code is written as a string value, not a number, so its digits stay
                    // exactly as given.
                    sheet.Cell(row, 3).SetValue(product.TnvedCode);
                    if (summary != null)
                    {
                        // The number of values equals the rate headers after the first three
                        // columns, so they fill columns 4 onward in header order.
                        var columns = isExport
                            ? new[] { summary.ExpTax, summary.ExpExcise }
                            : new[] { summary.ImpTax, summary.ImpExise, summary.Antideping, summary.Special };
                        for (int c = 0; c < columns.Length; c++)
                            sheet.Cell(row, 4 + c).Value = Join(columns[c]);
                    }
                    row++;
                }
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
        }

        /// <summary>
        /// A null list gives an empty cell. Several rates join with "; ", so two rates A and B show
        /// as "A; B".
        /// </summary>
        private static string Join(List<RateInfo> rates)
        {
            return rates == null ? string.Empty : string.Join("; ", rates.Select(r => r.RateString));
        }
    }
}
