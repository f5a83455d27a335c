using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALRETRO.Domain.Models.Documents;
using Sector.Registry;
using Sector.Registry.Extensions;
using Sector.Registry.Models;

namespace DALRETRO.AppServices.CSRegistry
{
    /// <summary>
    /// Customs-warehouse receipts and the registry of their parties (Sector.Registry CSParts).
    /// </summary>
    public static class CSRegistryContext
    {
        private const string ReceiptTableName = "Documents.CSReceipt";

        #region Quantity checks

        /// <summary>
        /// Compares every goods row of the declaration with its 31.1 rows: the sum of their
        /// quantities and their units. Each message is empty when nothing differs. Differences are
        /// allowed; they are shown when the receipt is loaded and do not block posting.
        /// </summary>
        public static void ValidateCSReceiptQtyTransp(CSReceipt document, out string qtyMessage, out string unitMessage)
        {
            var qty = new StringBuilder();
            var unit = new StringBuilder();

            foreach (var parent in document.Items.Where(p => p.ParentKeyId == null).OrderBy(p => p.FSGoodyNum))
            {
                var children = document.Items.Where(p => p.ParentKeyId != null && p.ParentKeyId == parent.KeyId).ToList();
                if (children.Count == 0) continue;

                decimal parentQty = parent.QtyTransp ?? 0;
                decimal childrenQty = children.Sum(p => p.QtyTransp ?? 0);
                if (parentQty != childrenQty)
                {
                    qty.AppendLine(string.Format("Товар № {0}: не сходится сумма количества строк гр. 31.1 ({1}) с количеством товара ({2})",
                        parent.FSGoodyNum, childrenQty, parentQty));
                }

                if (parent.Unit != null && children.Any(p => p.Unit != null && p.Unit.ID != parent.Unit.ID))
                {
                    unit.AppendLine(string.Format("Товар № {0}: единица измерения строк гр. 31.1 отличается от единицы измерения товара ({1})",
                        parent.FSGoodyNum, parent.Unit.Code));
                }
            }

            qtyMessage = qty.ToString().TrimEnd();
            unitMessage = unit.ToString().TrimEnd();
        }

        /// <summary>
        /// The warning shown after a receipt is loaded from a declaration; empty when the
        /// quantities and units agree.
        /// </summary>
        public static string GetCSReceiptQtyTranspLoadWarning(CSReceipt document)
        {
            ValidateCSReceiptQtyTransp(document, out var qtyMessage, out var unitMessage);
            return string.Join(Environment.NewLine, new[] { qtyMessage, unitMessage }.Where(m => !string.IsNullOrEmpty(m)));
        }

        #endregion

        #region Posting

        /// <summary>
        /// Posts a receipt: one registry party per goods row and article (identifier) of its 31.1
        /// rows, with their quantities, weights and invoice cost summed. With
        /// withoutRecalcRemains the remains are left for a later RecalcAllRemains.
        /// </summary>
        public static void PoolStackCSReceiptV2(CSReceipt document, bool withoutRecalcRemains)
        {
            bool usePackCount = Context.SessionManager.UserSettingsManager.SpecialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore;
            var records = CreateReceiptRecords(document, usePackCount);

            var registry = Configuration.RegistryManager().CreateCSPartRegistry();
            registry.PostAndRecalcScoped(records, ReceiptTableName, document.ID, GetRegistryPeriod(document.DocHeader.EventDate), withoutRecalcRemains, false);
            document.IsHeld = true;
        }

        /// <summary>
        /// Removes a receipt's parties from the registry.
        /// </summary>
        public static void UnPoolStackCSReceipt(CSReceipt document, bool withoutRecalcRemains)
        {
            var registry = Configuration.RegistryManager().CreateCSPartRegistry();
            if (withoutRecalcRemains)
                registry.Unpost(document.DocHeader.EventDate, document.DocHeader.ID, ReceiptTableName, document.ID);
            else
                registry.UnpostAndRecalcScoped(document.DocHeader.EventDate, document.DocHeader.ID, ReceiptTableName, document.ID, GetRegistryPeriod(document.DocHeader.EventDate));
            document.IsHeld = false;
        }

        /// <summary>
        /// Removes several receipts from the registry and recalculates the remains once, from the
        /// earliest of them.
        /// </summary>
        public static void UnPoolStackCSReceipts(IEnumerable<CSReceipt> documents)
        {
            DateTime? minDate = null;
            foreach (var document in documents)
            {
                UnPoolStackCSReceipt(document, true);
                if (minDate == null || document.DocHeader.EventDate < minDate) minDate = document.DocHeader.EventDate;
            }
            if (minDate != null)
                RecalcAllRemains(GetRegistryPeriod(minDate.Value), null);
        }

        /// <summary>
        /// Recalculates the totals of the registry month by month from the given period.
        /// </summary>
        public static void RecalcAllRemains(DateTime startPeriod, IProgress<double> progress)
        {
            Configuration.RegistryManager().CreateCSPartRegistry().RecalculateByMonth(startPeriod, progress);
        }

        private static DateTime GetRegistryPeriod(DateTime date)
        {
            return date.EndMonth();
        }

        private static List<CSPartRegistry> CreateReceiptRecords(CSReceipt document, bool usePackCount)
        {
            var records = new List<CSPartRegistry>();
            string numDT = document.RegNumStringValue;
            string storeCode = document.FreeStore?.Code;

            foreach (var parent in document.Items.Where(p => p.ParentKeyId == null).OrderBy(p => p.FSGoodyNum))
            {
                var children = document.Items.Where(p => p.ParentKeyId != null && p.ParentKeyId == parent.KeyId).ToList();
                if (children.Count == 0) children.Add(parent);

                foreach (var party in children.GroupBy(p => (p.ArticleDT ?? p.FSIdentifier ?? "").Trim(), StringComparer.OrdinalIgnoreCase))
                {
                    var first = party.First();
                    records.Add(new CSPartRegistry
                    {
                        CreateDate = document.DocHeader.EventDate,
                        Period = GetRegistryPeriod(document.DocHeader.EventDate),
                        RecorderId = document.DocHeader.ID,
                        RecordId = first.ID,
                        MovementKind = MovementKind.Receipt,
                        Dimensions = new CSPartDimension
                        {
                            StoreCode = storeCode,
                            NumDT = numDT,
                            GoodyNum = parent.FSGoodyNum ?? 0,
                            Identifier = party.Key
                        },
                        Resources = new CSPartResources
                        {
                            Quantity = usePackCount ? party.Sum(p => (decimal)(p.PackCount ?? 0)) : party.Sum(p => p.QtyTransp ?? 0),
                            Brutto = party.Sum(p => p.Brutto ?? 0),
                            Netto = party.Sum(p => p.Netto ?? 0),
                            InvoiceCost = party.Sum(p => p.InvoiceCost ?? 0)
                        },
                        Attributes = new CSPartAttribute
                        {
                            ReceiptProcedure = document.PrevProcedureCode,
                            Name = first.Name,
                            ReceiptDate = document.DocHeader.EventDate,
                            LimitDate = parent.CSLimitDate ?? document.LimitDate,
                            ConteinerNumber = document.ConteinerNumber,
                            IdentifierG31 = first.FSIdentifier,
                            TnvedCode = parent.TnvedCode,
                            CurrencyId = document.CurrencyID,
                            Consignor = document.Consignor,
                            Brand = first.Brand ?? parent.Brand,
                            QtyUnitId = usePackCount ? parent.QtyTranspUnitId : first.QtyTranspUnitId,
                            PackingViewId = parent.PackingViewId,
                            Manufacturer = first.Manufacturer ?? parent.Manufacturer,
                            PreviousReceiptNumDt = parent.G40NumDT,
                            OriginCountryId = first.OriginCountryId ?? parent.OriginCountryId,
                            RegNoOis = parent.RegNoOIS,
                            MnrAstana = parent.MnrAstana
                        }
                    });
                }
            }

            return records;
        }

        #endregion

        #region Expense

        private const string ExpenseTableName = "Documents.FormatDT";

        /// <summary>
        /// Fills the rows of an expense (a DT of export from the warehouse) with what is left of
        /// their parties (graph 40 DT, goods number, article) on the expense date, less what the
        /// rows above them take, and with what is left after this row. With checkProductExists the
        /// rows also say whether the DT and the party were found.
        /// </summary>
        public static void RecalcCSExpense(FormatDt document, List<Product> products, bool checkProductExists = false)
        {
            bool usePackCount = Context.SessionManager.UserSettingsManager.SpecialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore;
            string storeCode = document.FreeStore?.Code;
            DateTime end = document.DocHeader.EventDate.Date.AddDays(1);
            Guid recorderId = document.DocHeader.ID;
            var numDTs = document.Items.Select(p => p.G40NumDT).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();

            var records = Configuration.RegistryManager().CreateCSPartRegistry().SelectRegistry(r =>
                r.Dimensions.StoreCode == storeCode && r.CreateDate < end && r.RecorderId != recorderId && numDTs.Contains(r.Dimensions.NumDT));
            var parties = records.GroupBy(r => PartyKey(r.Dimensions.NumDT, r.Dimensions.GoodyNum, r.Dimensions.Identifier))
                .ToDictionary(g => g.Key, g => new CSPartResources
                {
                    Quantity = g.Sum(r => Signed(r, r.Resources.Quantity)),
                    Brutto = g.Sum(r => Signed(r, r.Resources.Brutto)),
                    Netto = g.Sum(r => Signed(r, r.Resources.Netto)),
                    InvoiceCost = g.Sum(r => Signed(r, r.Resources.InvoiceCost))
                });
            var receiptNumDTs = new HashSet<string>(records.Select(r => (r.Dimensions.NumDT ?? "").Trim().ToUpper()));

            var used = new Dictionary<string, CSPartResources>();
            var toRecalc = new HashSet<Product>(products);
            foreach (var product in document.Items.OrderBy(p => p.OrderView))
            {
                string key = PartyKey(product.G40NumDT, product.G40NumProduct ?? 0, product.ArticleDT);
                parties.TryGetValue(key, out var party);
                if (!used.TryGetValue(key, out var taken)) used[key] = taken = new CSPartResources();
                decimal qty = usePackCount ? (product.PackCount ?? 0) : (product.QtyTransp ?? 0);

                if (toRecalc.Contains(product))
                {
                    product.QtyRemainder = (party?.Quantity ?? 0) - taken.Quantity;
                    product.NettoRemainder = (party?.Netto ?? 0) - taken.Netto;
                    product.BruttoRemainder = (party?.Brutto ?? 0) - taken.Brutto;
                    product.InvoiceCostRemainder = (party?.InvoiceCost ?? 0) - taken.InvoiceCost;
                    product.QtyAfterWriteOff = product.QtyRemainder - qty;
                    product.NettoAfterWriteOff = product.NettoRemainder - (product.Netto ?? 0);
                    product.BruttoAfterWriteOff = product.BruttoRemainder - (product.Brutto ?? 0);
                    product.InvoiceCostAfterWriteOff = product.InvoiceCostRemainder - (product.InvoiceCost ?? 0);
                    if (checkProductExists)
                    {
                        product.ReceiptNumDTExists = receiptNumDTs.Contains((product.G40NumDT ?? "").Trim().ToUpper());
                        product.ReceiptIdentifierExists = party != null;
                    }
                }

                taken.Quantity += qty;
                taken.Netto += product.Netto ?? 0;
                taken.Brutto += product.Brutto ?? 0;
                taken.InvoiceCost += product.InvoiceCost ?? 0;
            }
        }

        /// <summary>
        /// Picks the receipt parties for the rows of an expense by their article, oldest receipt
        /// first: a row takes the DT number and goods number of the first party with something
        /// left; a row larger than what is left of it is split, the new row taking the rest (with
        /// the weights and cost in proportion) on to the next party. What no party covers stays
        /// on the last row.
        /// </summary>
        public static void PickUpDt(FormatDt document)
        {
            bool usePackCount = Context.SessionManager.UserSettingsManager.SpecialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore;
            string storeCode = document.FreeStore?.Code;
            DateTime end = document.DocHeader.EventDate.Date.AddDays(1);
            Guid recorderId = document.DocHeader.ID;
            var articles = document.Items.Select(p => p.ArticleDT).Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => a.Trim()).Distinct().ToList();

            var records = Configuration.RegistryManager().CreateCSPartRegistry().SelectRegistry(r =>
                r.Dimensions.StoreCode == storeCode && r.CreateDate < end && r.RecorderId != recorderId && articles.Contains(r.Dimensions.Identifier));
            var parties = records
                .GroupBy(r => PartyKey(r.Dimensions.NumDT, r.Dimensions.GoodyNum, r.Dimensions.Identifier))
                .Where(g => g.Any(r => r.MovementKind == MovementKind.Receipt))
                .Select(g =>
                {
                    var receipt = g.Where(r => r.MovementKind == MovementKind.Receipt).OrderBy(r => r.CreateDate).First();
                    return new
                    {
                        receipt.Dimensions.NumDT,
                        receipt.Dimensions.GoodyNum,
                        Article = (receipt.Dimensions.Identifier ?? "").Trim().ToUpper(),
                        receipt.CreateDate,
                        Left = new decimal[] { g.Sum(r => Signed(r, r.Resources.Quantity)) }
                    };
                })
                .Where(p => p.Left[0] > 0)
                .OrderBy(p => p.CreateDate).ThenBy(p => p.NumDT).ThenBy(p => p.GoodyNum)
                .ToList();

            foreach (var product in document.Items.OrderBy(p => p.OrderView).ToList())
            {
                string article = (product.ArticleDT ?? "").Trim().ToUpper();
                if (article.Length == 0) continue;

                var row = product;
                foreach (var party in parties.Where(p => p.Article == article && p.Left[0] > 0))
                {
                    decimal qty = usePackCount ? (row.PackCount ?? 0) : (row.QtyTransp ?? 0);
                    row.G40NumDT = party.NumDT;
                    row.G40NumProduct = party.GoodyNum;
                    if (qty <= party.Left[0])
                    {
                        party.Left[0] -= qty;
                        row = null;
                        break;
                    }

                    // The row takes what is left of this party; a new row after it carries the rest.
                    var rest = new Product();
                    rest.Assign(row);
                    document.Items.Insert(row, rest);
                    SplitQuantity(row, rest, party.Left[0], qty, usePackCount);
                    party.Left[0] = 0;
                    row = rest;
                }
            }
        }

        /// <summary>
        /// Leaves taken of qty on the row and gives the rest to the new row; the weights and the
        /// invoice cost follow in proportion, the new row taking what the rounding leaves.
        /// </summary>
        private static void SplitQuantity(Product row, Product rest, decimal taken, decimal qty, bool usePackCount)
        {
            decimal share = taken / qty;
            if (usePackCount)
            {
                row.PackCount = (int)taken;
                rest.PackCount = (int)(qty - taken);
                decimal qtyTransp = row.QtyTransp ?? 0;
                row.QtyTransp = Math.Round(qtyTransp * share, 6);
                rest.QtyTransp = qtyTransp - row.QtyTransp;
            }
            else
            {
                row.QtyTransp = taken;
                rest.QtyTransp = qty - taken;
            }

            decimal netto = row.Netto ?? 0, brutto = row.Brutto ?? 0, invoiceCost = row.InvoiceCost ?? 0;
            row.Netto = Math.Round(netto * share, 6);
            rest.Netto = netto - row.Netto;
            row.Brutto = Math.Round(brutto * share, 6);
            rest.Brutto = brutto - row.Brutto;
            row.InvoiceCost = Math.Round(invoiceCost * share, 2);
            rest.InvoiceCost = invoiceCost - row.InvoiceCost;
        }

        /// <summary>
        /// Posts an expense: an expense record of its party for every row.
        /// </summary>
        public static void PoolStackCSExpense(FormatDt document)
        {
            bool usePackCount = Context.SessionManager.UserSettingsManager.SpecialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore;
            DateTime date = document.DocHeader.EventDate;
            string procedure = document.GtdRegime == null ? null : document.GtdRegime.DirectCode + document.GtdRegime.Code;

            var records = document.Items.Where(p => !string.IsNullOrEmpty(p.G40NumDT)).Select(p => new CSPartRegistry
            {
                CreateDate = date,
                Period = GetRegistryPeriod(date),
                RecorderId = document.DocHeader.ID,
                RecordId = p.ID,
                MovementKind = MovementKind.Expense,
                Dimensions = new CSPartDimension
                {
                    StoreCode = document.FreeStore?.Code,
                    NumDT = p.G40NumDT,
                    GoodyNum = p.G40NumProduct ?? 0,
                    Identifier = p.ArticleDT
                },
                Resources = new CSPartResources
                {
                    Quantity = usePackCount ? (p.PackCount ?? 0) : (p.QtyTransp ?? 0),
                    Brutto = p.Brutto ?? 0,
                    Netto = p.Netto ?? 0,
                    InvoiceCost = p.InvoiceCost ?? 0
                },
                Attributes = new CSPartAttribute
                {
                    Name = p.Name,
                    TnvedCode = p.TnvedCode,
                    ExpenseDate = date,
                    ExpenseNumDT = document.RegNumStringValue,
                    ExpenseProcedure = procedure,
                    IdentifierG31 = p.FSIdentifier,
                    Brand = p.Brand,
                    Manufacturer = p.Manufacturer
                }
            }).ToList();

            Configuration.RegistryManager().CreateCSPartRegistry()
                .PostAndRecalcScoped(records, ExpenseTableName, document.ID, GetRegistryPeriod(date), false, false);
            document.IsHeld = true;
        }

        public static void UnPoolStackCSExpense(FormatDt document)
        {
            DateTime date = document.DocHeader.EventDate;
            Configuration.RegistryManager().CreateCSPartRegistry()
                .UnpostAndRecalcScoped(date, document.DocHeader.ID, ExpenseTableName, document.ID, GetRegistryPeriod(date));
            document.IsHeld = false;
        }

        /// <summary>
        /// Reserves the remains for an expense that has no registered DT yet: its rows are posted
        /// like a write-off.
        /// </summary>
        public static void ReserveCSExpense(FormatDt document)
        {
            PoolStackCSExpense(document);
        }

        /// <summary>
        /// Releases the reserved remains of an expense.
        /// </summary>
        public static void UnreserveCSExpense(FormatDt document)
        {
            UnPoolStackCSExpense(document);
        }

        /// <summary>
        /// Removes several expenses from the registry and recalculates the remains once, from the
        /// earliest of them.
        /// </summary>
        public static void UnPoolStackCSExpenses(IEnumerable<FormatDt> documents)
        {
            DateTime? minDate = null;
            var registry = Configuration.RegistryManager().CreateCSPartRegistry();
            foreach (var document in documents)
            {
                registry.Unpost(document.DocHeader.EventDate, document.DocHeader.ID, ExpenseTableName, document.ID);
                document.IsHeld = false;
                if (minDate == null || document.DocHeader.EventDate < minDate) minDate = document.DocHeader.EventDate;
            }
            if (minDate != null)
                RecalcAllRemains(GetRegistryPeriod(minDate.Value), null);
        }

        private static decimal Signed(CSPartRegistry record, decimal value)
        {
            return record.MovementKind == MovementKind.Receipt ? value : -value;
        }

        private static string PartyKey(string numDT, int goodyNum, string identifier)
        {
            return (numDT ?? "").Trim().ToUpper() + "|" + goodyNum + "|" + (identifier ?? "").Trim().ToUpper();
        }

        #endregion
    }
}
