/*
 * Computes the remaining parties of one CS store at the end of a day by folding every registry
 * record up to that day into a signed sum per party. A party is the combination of store code, DT
 * number, goods number and identifier. Its descriptive fields come from its receipt record, and
 * its remains are receipts minus expenses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;
using Sector.Registry;
using Sector.Registry.Models;

namespace DALRETRO.AppServices.Reports.CS
{
    /// <summary>
    /// Reads the data of the customs-warehouse reports from the CS registry.
    /// </summary>
    public class DataProviderCS
    {
        /// <summary>
        /// The parties of the store left at the end of the date; with an article, only the parties
        /// of that article (identifier).
        /// </summary>
        public List<RemainReportItem> GetRemainReportItems(DateTime date, string article, FreeStore freeStore)
        {
            DateTime end = date.Date.AddDays(1);
            string storeCode = freeStore.Code;
            // byArticle is decided before trimming, so a null, empty or whitespace-only article
            // means no filter; otherwise the trimmed article must equal the identifier.
            bool byArticle = !string.IsNullOrWhiteSpace(article);
            article = article?.Trim();

            var records = Configuration.RegistryManager().CreateCSPartRegistry().SelectRegistry(r =>
                r.Dimensions.StoreCode == storeCode && r.CreateDate < end && (!byArticle || r.Dimensions.Identifier == article));

            return records
                .GroupBy(r => new { r.Dimensions.StoreCode, r.Dimensions.NumDT, r.Dimensions.GoodyNum, r.Dimensions.Identifier })
                .Select(g =>
                {
                    // Name, TNVED code and dates come from the first receipt in the group; a group
                    // holding only expenses leaves them null.
                    var receipt = g.FirstOrDefault(r => r.MovementKind == MovementKind.Receipt);
                    return new RemainReportItem
                    {
                        StoreCode = g.Key.StoreCode,
                        ReceiptNumDT = g.Key.NumDT,
                        GoodyNum = g.Key.GoodyNum,
                        Identifier = g.Key.Identifier,
                        Name = receipt?.Attributes.Name,
                        TnvedCode = receipt?.Attributes.TnvedCode,
                        ReceiptDate = receipt?.Attributes.ReceiptDate,
                        LimitDate = receipt?.Attributes.LimitDate,
                        RemainQty = g.Sum(r => Signed(r, r.Resources.Quantity)),
                        RemainBrutto = g.Sum(r => Signed(r, r.Resources.Brutto)),
                        RemainNetto = g.Sum(r => Signed(r, r.Resources.Netto)),
                        RemainInvoiceCost = g.Sum(r => Signed(r, r.Resources.InvoiceCost))
                    };
                })
                .Where(i => i.RemainQty != 0)
                .OrderBy(i => i.ReceiptDate).ThenBy(i => i.ReceiptNumDT).ThenBy(i => i.GoodyNum).ThenBy(i => i.Identifier)
                .ToList();
        }

        private static decimal Signed(CSPartRegistry record, decimal value)
        {
            // Only a receipt adds; every other movement kind subtracts.
            return record.MovementKind == MovementKind.Receipt ? value : -value;
        }
    }
}
