using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.FSRegistry
{
    /// <summary>
    /// Detailing of expense rows that write off more than is left of their party over the other
    /// parties of the store with the same identifier, and the spread of a receipt's weights and
    /// cost over its rows.
    /// </summary>
    public static partial class FSRegistryContext
    {
        /// <summary>
        /// The date the registry is read on for a document date: remains are taken at the end of
        /// that day.
        /// </summary>
        public static DateTime GetDate(DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// For every not yet posted row that writes off more than is left of its party: the rows it
        /// would be split into, its own party first, then the other parties of the store with the
        /// same identifier in receipt order, each taking what is left of it (less what the other
        /// rows of the document take) until the write-off is covered; what no party covers stays on
        /// the last row. A row can be detailed (AllowFSDetailProduct) when another party is found.
        /// </summary>
        public static Dictionary<Product, List<Product>> GetDictDetailsMinusRemainsProducts(string storeCode, DateTime date,
            List<Product> registeredProducts, List<Product> notRegisteredProducts)
        {
            var result = new Dictionary<Product, List<Product>>();
            int key = 0;
            foreach (var product in notRegisteredProducts.Where(p => (p.QtyAfterWriteOff ?? 0) < 0).OrderBy(p => p.OrderView))
            {
                product.FSDetailKey = ++key;
                product.FSDetailParentKey = null;

                var parties = string.IsNullOrWhiteSpace(product.FSIdentifier)
                    ? new List<FSRegistryItem>()
                    : GetRemains(storeCode, date, null, null, null, product.FSIdentifier, true);
                var own = PartyKey(product.FSNumDT, product.FSGoodyNum ?? 0, product.FSIdentifier);
                var ordered = parties.Where(p => PartyKey(p.NumDT, p.GoodyNum ?? 0, p.Identifier) == own)
                    .Concat(parties.Where(p => PartyKey(p.NumDT, p.GoodyNum ?? 0, p.Identifier) != own))
                    .ToList();

                var details = new List<Product>();
                decimal rest = product.QtyWriteOff ?? 0;
                foreach (var party in ordered)
                {
                    if (rest <= 0) break;
                    string partyKey = PartyKey(party.NumDT, party.GoodyNum ?? 0, party.Identifier);
                    decimal takenByOthers = registeredProducts
                        .Where(p => p != product && PartyKey(p.FSNumDT, p.FSGoodyNum ?? 0, p.FSIdentifier) == partyKey)
                        .Sum(p => p.QtyWriteOff ?? 0);
                    decimal left = party.QtyRemainder - takenByOthers;
                    if (left <= 0) continue;

                    decimal qty = Math.Min(left, rest);
                    var detail = CreateDetail(product, party, qty, date, ++key);
                    details.Add(detail);
                    rest -= qty;
                }

                if (rest > 0 && details.Count > 0)
                {
                    var last = details[details.Count - 1];
                    last.QtyWriteOff = (last.QtyWriteOff ?? 0) + rest;
                }

                product.AllowFSDetailProduct = details.Any(d => PartyKey(d.FSNumDT, d.FSGoodyNum ?? 0, d.FSIdentifier) != own);
                product.AllowEnabledFSDetailProduct = product.AllowFSDetailProduct;
                product.FSDetailEnabled = product.AllowFSDetailProduct;
                result.Add(product, details);
            }
            return result;
        }

        private static Product CreateDetail(Product product, FSRegistryItem party, decimal qty, DateTime date, int key)
        {
            var detail = new Product();
            detail.Assign(product);
            detail.QtyWriteOff = qty;
            SetProductDataFromRegistry(detail, party, date);
            detail.FSDetailKey = key;
            detail.FSDetailParentKey = product.FSDetailKey;
            return detail;
        }

        /// <summary>
        /// The rows to show in the detailing window: each row with its detail rows under it.
        /// </summary>
        public static List<Product> GetDetailsProductsForView(Dictionary<Product, List<Product>> dictDetails)
        {
            var result = new List<Product>();
            foreach (var pair in dictDetails)
            {
                result.Add(pair.Key);
                result.AddRange(pair.Value);
            }
            return result;
        }

        /// <summary>
        /// Replaces every row chosen for detailing by its detail rows, in place, and fills the rows
        /// of the expense with their remains again.
        /// </summary>
        public static void DetailMinusRemainsProducts(Dictionary<Product, List<Product>> dictDetails, FSExpense document)
        {
            foreach (var pair in dictDetails.Where(p => p.Key.AllowFSDetailProduct && p.Key.FSDetailEnabled && p.Value.Count > 0))
            {
                var position = pair.Key;
                foreach (var detail in pair.Value)
                {
                    detail.FSDetailParentKey = null;
                    document.Items.Insert(position, detail);
                    position = detail;
                }
                document.Items.Remove(pair.Key);
            }
            RecalcFSExpense(document);
        }

        /// <summary>
        /// Spreads the net and gross weight and the customs cost of each goods of a receipt (its DT
        /// number and goods number) over its rows in proportion to their quantity; the last row
        /// takes what the rounding leaves. The goods' totals are its receipt totals when set,
        /// otherwise the sums of its rows.
        /// </summary>
        public static void RecalcFFSReceipt(FSReceipt document)
        {
            var groups = GetReceiptParties(document)
                .GroupBy(p => ((p.FSNumDT ?? "").Trim().ToUpper(), p.FSGoodyNum ?? 0))
                .Select(g => g.OrderBy(p => p.OrderView).ToList());

            foreach (var rows in groups)
            {
                decimal totalQty = rows.Sum(p => p.QtyTransp ?? 0);
                if (totalQty == 0) continue;

                var first = rows[0];
                decimal netto = first.ReceiptTotalNetto ?? rows.Sum(p => p.Netto ?? 0);
                decimal brutto = first.ReceiptTotalBrutto ?? rows.Sum(p => p.Brutto ?? 0);
                decimal customsCost = first.ReceiptTotalCustomsCost ?? rows.Sum(p => p.CustomsCost ?? 0);

                decimal nettoLeft = netto, bruttoLeft = brutto, costLeft = customsCost;
                for (int i = 0; i < rows.Count; i++)
                {
                    var row = rows[i];
                    if (i == rows.Count - 1)
                    {
                        row.Netto = nettoLeft;
                        row.Brutto = bruttoLeft;
                        row.CustomsCost = costLeft;
                        break;
                    }
                    decimal share = (row.QtyTransp ?? 0) / totalQty;
                    row.Netto = Math.Round(netto * share, 6);
                    row.Brutto = Math.Round(brutto * share, 6);
                    row.CustomsCost = Math.Round(customsCost * share, 2);
                    nettoLeft -= row.Netto.Value;
                    bruttoLeft -= row.Brutto.Value;
                    costLeft -= row.CustomsCost.Value;
                }
            }
        }
    }
}
