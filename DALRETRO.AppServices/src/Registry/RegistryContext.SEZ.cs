using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.ViewModels.Registry;
using Sector.Registry;
using Sector.Registry.Extensions;
using Sector.Registry.Models;

namespace DALRETRO.AppServices.Registry
{
    /// <summary>
    /// Posting of SEZ receipts (purchase and PT invoices) and expenses (expense invoices) in the
    /// general part registry (Registries.Parts, all stores together) and the detail part registry
    /// (Registries.DetailParts, by store), and the remains, pick-up and detailing of expense rows.
    /// A party is one goods row of a posted receipt: its document number (the registration number
    /// of a purchase invoice, the PT number of the row of a PT invoice), the row number
    /// (OrderView) and the identifier (graph 31). An expense row names its party by ReceiptNumDT,
    /// G40NumProduct and its identifier.
    /// </summary>
    public static partial class RegistryContext
    {
        private const string PurchaseInvoiceTableName = "Documents.PurchaseInvoice";
        private const string PurchaseInvoicePTTableName = "Documents.PurchaseInvoicePT";
        private const string ExpenseInvoiceTableName = "Documents.ExpenseInvoice";

        /// <summary>
        /// Key fields and resources of one record before it is written to either registry.
        /// </summary>
        private class PartRecord
        {
            public Guid RecordId;
            public MovementKind Kind;
            public string StoreCode;
            public string Document;
            public int Number;
            public string Identifier;
            public decimal Quantity, Brutto, Netto, CustomCost, InvoiceCost;
            public string Name, Tnved, UnitCode, CurrencyCode, CustomsProcedure, CustomsModeCode, Comment;
            public decimal CurrencyRate;
        }

        #region Posting

        public static void PoolStackPurchaseInvoice(PurchaseInvoice document)
        {
            var records = document.Items.OrderBy(p => p.OrderView)
                .Select(p => ReceiptRecord(p, document.RegNumStringValue, document.FreeStore?.Code, document.Currency?.Alpha3, document.CurrencyRate,
                    document.Regime?.DirectCode, document.Regime?.Code.ToString()))
                .ToList();
            Post(records, PurchaseInvoiceTableName, document.ID, document.DocHeader);
            document.IsHeld = true;
        }

        public static void UnPoolStackPurchaseInvoice(PurchaseInvoice document)
        {
            Unpost(PurchaseInvoiceTableName, document.ID, document.DocHeader);
            document.IsHeld = false;
        }

        public static void PoolStackPurchaseInvoicePT(PurchaseInvoicePT document)
        {
            var records = document.Items.OrderBy(p => p.OrderView)
                .Select(p => ReceiptRecord(p, p.NumPT, document.FreeStore?.Code, null, null, null, null))
                .ToList();
            Post(records, PurchaseInvoicePTTableName, document.ID, document.DocHeader);
            document.IsHeld = true;
        }

        public static void UnPoolStackPurchaseInvoicePT(PurchaseInvoicePT document)
        {
            Unpost(PurchaseInvoicePTTableName, document.ID, document.DocHeader);
            document.IsHeld = false;
        }

        /// <summary>
        /// Posts the rows that name their party as expenses of the store; with a destination store
        /// the same quantities are received into it (the general registry sees no movement then).
        /// </summary>
        public static void PoolStackExpenseInvoice(ExpenseInvoice document)
        {
            string store = document.FreeStore?.Code;
            var records = new List<PartRecord>();
            foreach (var product in document.Items.OrderBy(p => p.OrderView).Where(p => !string.IsNullOrWhiteSpace(p.ReceiptNumDT)))
            {
                var expense = ExpenseRecord(product, store);
                records.Add(expense);
                if (document.DestFreeStore != null)
                {
                    var receipt = ExpenseRecord(product, document.DestFreeStore.Code);
                    receipt.Kind = MovementKind.Receipt;
                    records.Add(receipt);
                }
            }

            DateTime date = document.DocHeader.EventDate;
            Guid recorder = document.DocHeader.ID;
            var general = document.DestFreeStore == null ? records.Select(r => ToPart(r, date, recorder)).ToList() : new List<PartRegistry>();
            Configuration.RegistryManager().CreatePartRegistry()
                .PostAndRecalcScoped(general, ExpenseInvoiceTableName, document.ID, date.EndMonth(), false, false);
            Configuration.RegistryManager().CreateDetailPartRegistry()
                .PostAndRecalcScoped(records.Select(r => ToDetail(r, date, recorder)).ToList(), ExpenseInvoiceTableName, document.ID, date.EndMonth(), false, false);
            document.IsHeld = true;
        }

        public static void UnPoolStackExpenseInvoice(ExpenseInvoice document)
        {
            Unpost(ExpenseInvoiceTableName, document.ID, document.DocHeader);
            document.IsHeld = false;
        }

        /// <summary>
        /// Removes the records of documents that are no longer in the database or are deleted, so
        /// a recalculation of the registries does not count them.
        /// </summary>
        public static void FixBagRecords()
        {
            using (var context = new Sector.Registry.Data.StockContext())
            {
                foreach (var table in new[] { "Registries.Parts", "Registries.DetailParts" })
                {
                    context.Database.ExecuteSqlCommand(
                        $"DELETE FROM {table} WHERE RecorderId NOT IN (SELECT ID FROM Documents.DocHeaders WHERE IsDeleted = 0)");
                }
            }
        }

        private static PartRecord ReceiptRecord(Product p, string document, string store, string currencyCode, decimal? currencyRate,
            string procedure, string mode)
        {
            return new PartRecord
            {
                RecordId = p.ID,
                Kind = MovementKind.Receipt,
                StoreCode = store,
                Document = document,
                Number = p.OrderView,
                Identifier = p.IdentifierG31,
                Quantity = p.QtyTransp ?? 0,
                Brutto = p.Brutto ?? 0,
                Netto = p.Netto ?? 0,
                CustomCost = p.CustomsCost ?? 0,
                InvoiceCost = p.InvoiceCost ?? 0,
                Name = p.Name,
                Tnved = p.TnvedCode,
                UnitCode = p.Unit?.Code,
                CurrencyCode = currencyCode,
                CurrencyRate = currencyRate ?? 0,
                CustomsProcedure = procedure,
                CustomsModeCode = mode
            };
        }

        private static PartRecord ExpenseRecord(Product p, string store)
        {
            return new PartRecord
            {
                RecordId = p.ID,
                Kind = MovementKind.Expense,
                StoreCode = store,
                Document = p.ReceiptNumDT,
                Number = p.G40NumProduct ?? 0,
                Identifier = p.IdentifierG31,
                Quantity = WriteOffQty(p),
                Brutto = p.BruttoWriteOff ?? 0,
                Netto = p.WeightWriteOff ?? 0,
                CustomCost = p.CustomsCostWriteOff ?? 0,
                Name = p.Name,
                Tnved = p.TnvedCode,
                UnitCode = p.Unit?.Code
            };
        }

        private static decimal WriteOffQty(Product p)
        {
            return p.QtyWriteOff ?? p.QtyTransp ?? 0;
        }

        private static void Post(List<PartRecord> records, string table, Guid docId, DocHeader header)
        {
            DateTime date = header.EventDate;
            Configuration.RegistryManager().CreatePartRegistry()
                .PostAndRecalcScoped(records.Select(r => ToPart(r, date, header.ID)).ToList(), table, docId, date.EndMonth(), false, false);
            Configuration.RegistryManager().CreateDetailPartRegistry()
                .PostAndRecalcScoped(records.Select(r => ToDetail(r, date, header.ID)).ToList(), table, docId, date.EndMonth(), false, false);
        }

        private static void Unpost(string table, Guid docId, DocHeader header)
        {
            DateTime date = header.EventDate;
            Configuration.RegistryManager().CreatePartRegistry().UnpostAndRecalcScoped(date, header.ID, table, docId, date.EndMonth());
            Configuration.RegistryManager().CreateDetailPartRegistry().UnpostAndRecalcScoped(date, header.ID, table, docId, date.EndMonth());
        }

        private static PartRegistry ToPart(PartRecord r, DateTime date, Guid recorderId)
        {
            return new PartRegistry
            {
                CreateDate = date,
                Period = date.EndMonth(),
                RecorderId = recorderId,
                RecordId = r.RecordId,
                MovementKind = r.Kind,
                Dimensions = new PartDimension { Document = Norm(r.Document), Number = r.Number, Identifier = Norm(r.Identifier) },
                Resources = new PartResources { Quantity = r.Quantity, Brutto = r.Brutto, Netto = r.Netto, CustomCost = r.CustomCost, InvoiceCost = r.InvoiceCost },
                Attributes = new PartAttribute
                {
                    ReceiptDT = r.Document, ReceiptDTName = r.Name, ReceiptDTTnved = r.Tnved, Product = r.Name, TNVED = r.Tnved, UnitCode = r.UnitCode,
                    CurencyCode = r.CurrencyCode, CurencyRate = r.CurrencyRate, CustomsProcedure = r.CustomsProcedure, CustomsModeCode = r.CustomsModeCode, Comment = r.Comment
                }
            };
        }

        private static DetailPartRegistry ToDetail(PartRecord r, DateTime date, Guid recorderId)
        {
            return new DetailPartRegistry
            {
                CreateDate = date,
                Period = date.EndMonth(),
                RecorderId = recorderId,
                RecordId = r.RecordId,
                MovementKind = r.Kind,
                Dimensions = new DetailPartDimension { Document = Norm(r.Document), Number = r.Number, Identifier = Norm(r.Identifier), StoreCode = Norm(r.StoreCode) },
                Resources = new DetailPartResources { Quantity = r.Quantity, Brutto = r.Brutto, Netto = r.Netto, CustomCost = r.CustomCost, InvoiceCost = r.InvoiceCost },
                Attributes = new DetailPartAttribute
                {
                    ReceiptDT = r.Document, Product = r.Name, TNVED = r.Tnved, UnitCode = r.UnitCode,
                    CurencyCode = r.CurrencyCode, CurencyRate = r.CurrencyRate, CustomsProcedure = r.CustomsProcedure, CustomsModeCode = r.CustomsModeCode, Comment = r.Comment
                }
            };
        }

        private static string Norm(string value)
        {
            return (value ?? string.Empty).Trim().ToUpper();
        }

        #endregion

        #region Remains

        /// <summary>
        /// A party of a store with what is left of it.
        /// </summary>
        private class Party
        {
            public string Document;
            public int Number;
            public string Identifier;
            public DateTime ReceiptDate;
            public string Name;
            public string Tnved;
            public decimal Left;
            public decimal LeftNetto, LeftBrutto, LeftCustomCost, LeftInvoiceCost;
            public decimal ReceiptQty, ReceiptNetto, ReceiptBrutto, ReceiptCustomsCost;
        }

        private static string PartyKey(string document, int number, string identifier)
        {
            return Norm(document) + "|" + number + "|" + Norm(identifier);
        }

        private static decimal Signed(MovementKind kind, decimal value)
        {
            return kind == MovementKind.Receipt ? value : -value;
        }

        /// <summary>
        /// The parties of a store on the end of the date, without the records of the excluded
        /// document, oldest receipt first.
        /// </summary>
        private static List<Party> GetStoreParties(string storeCode, DateTime date, Guid excludeRecorderId, string identifier)
        {
            string store = Norm(storeCode);
            DateTime end = date.Date.AddDays(1);
            bool byIdentifier = !string.IsNullOrWhiteSpace(identifier);
            string id = Norm(identifier);
            var records = Configuration.RegistryManager().CreateDetailPartRegistry().SelectRegistry(r =>
                r.Dimensions.StoreCode == store && r.CreateDate < end && r.RecorderId != excludeRecorderId && (!byIdentifier || r.Dimensions.Identifier == id));
            return records
                .GroupBy(r => PartyKey(r.Dimensions.Document, r.Dimensions.Number, r.Dimensions.Identifier))
                .Where(g => g.Any(r => r.MovementKind == MovementKind.Receipt))
                .Select(g =>
                {
                    var receipts = g.Where(r => r.MovementKind == MovementKind.Receipt).OrderBy(r => r.CreateDate).ToList();
                    var first = receipts.First();
                    return new Party
                    {
                        Document = first.Dimensions.Document,
                        Number = first.Dimensions.Number,
                        Identifier = first.Dimensions.Identifier,
                        ReceiptDate = first.CreateDate,
                        Name = first.Attributes.Product,
                        Tnved = first.Attributes.TNVED,
                        Left = g.Sum(r => Signed(r.MovementKind, r.Resources.Quantity)),
                        LeftNetto = g.Sum(r => Signed(r.MovementKind, r.Resources.Netto)),
                        LeftBrutto = g.Sum(r => Signed(r.MovementKind, r.Resources.Brutto)),
                        LeftCustomCost = g.Sum(r => Signed(r.MovementKind, r.Resources.CustomCost)),
                        LeftInvoiceCost = g.Sum(r => Signed(r.MovementKind, r.Resources.InvoiceCost)),
                        ReceiptQty = receipts.Sum(r => r.Resources.Quantity),
                        ReceiptNetto = receipts.Sum(r => r.Resources.Netto),
                        ReceiptBrutto = receipts.Sum(r => r.Resources.Brutto),
                        ReceiptCustomsCost = receipts.Sum(r => r.Resources.CustomCost)
                    };
                })
                .OrderBy(p => p.ReceiptDate).ThenBy(p => p.Document).ThenBy(p => p.Number)
                .ToList();
        }

        /// <summary>
        /// What is left of the receipt goods (document and row number) in all stores on the end of
        /// the date, without the excluded document.
        /// </summary>
        private static Dictionary<string, decimal> GetTotalRemains(IEnumerable<Product> products, DateTime date, Guid excludeRecorderId)
        {
            DateTime end = date.Date.AddDays(1);
            var documents = products.Select(p => Norm(p.ReceiptNumDT)).Where(d => d.Length > 0).Distinct().ToList();
            var records = Configuration.RegistryManager().CreatePartRegistry().SelectRegistry(r =>
                documents.Contains(r.Dimensions.Document) && r.CreateDate < end && r.RecorderId != excludeRecorderId);
            return records
                .GroupBy(r => Norm(r.Dimensions.Document) + "|" + r.Dimensions.Number)
                .ToDictionary(g => g.Key, g => g.Sum(r => Signed(r.MovementKind, r.Resources.Quantity)));
        }

        /// <summary>
        /// Fills every row of an expense that names its party with what is left after it is
        /// written off: of the receipt goods in all stores (RemainTotalQty) and of the party in the
        /// store (RemainDetailQty), after the rows above it that write off the same, and with the
        /// totals and name of the receipt goods.
        /// </summary>
        public static void CalcRemains(ExpenseInvoice document, RegistryProgress progress)
        {
            var rows = document.Items.OrderBy(p => p.OrderView).Where(p => !string.IsNullOrWhiteSpace(p.ReceiptNumDT)).ToList();
            DateTime date = document.DocHeader.EventDate;
            Guid recorder = document.DocHeader.ID;
            Report(progress, "Расчет остатков...", 0);

            var parties = GetStoreParties(document.FreeStore?.Code, date, recorder, null)
                .ToDictionary(p => PartyKey(p.Document, p.Number, p.Identifier));
            var totals = GetTotalRemains(rows, date, recorder);
            var usedDetail = new Dictionary<string, decimal>();
            var usedTotal = new Dictionary<string, decimal>();

            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                decimal qty = WriteOffQty(row);
                string partyKey = PartyKey(row.ReceiptNumDT, row.G40NumProduct ?? 0, row.IdentifierG31);
                string totalKey = Norm(row.ReceiptNumDT) + "|" + (row.G40NumProduct ?? 0);

                usedDetail.TryGetValue(partyKey, out decimal detailUsed);
                usedTotal.TryGetValue(totalKey, out decimal totalUsed);
                usedDetail[partyKey] = detailUsed + qty;
                usedTotal[totalKey] = totalUsed + qty;

                parties.TryGetValue(partyKey, out Party party);
                totals.TryGetValue(totalKey, out decimal totalLeft);
                row.RemainDetailQty = (party?.Left ?? 0) - detailUsed - qty;
                row.RemainTotalQty = totalLeft - totalUsed - qty;
                if (party != null)
                {
                    row.ReceiptName = party.Name;
                    row.ReceiptTotalNetto = party.ReceiptNetto;
                    row.ReceiptTotalBrutto = party.ReceiptBrutto;
                    row.ReceiptTotalCustomsCost = party.ReceiptCustomsCost;
                }
                Report(progress, "Расчет остатков...", (i + 1) * 100 / rows.Count);
            }
        }

        private static void Report(RegistryProgress progress, string state, int percent)
        {
            if (progress == null) return;
            progress.State = state;
            progress.Percent = percent;
        }

        #endregion

        #region Choice of a party

        /// <summary>
        /// The parties of the store with the identifier that have something left on the date,
        /// less what the given rows of the document already write off of them, oldest first.
        /// </summary>
        public static List<RegistryGroupItem> SearchRegistryGroupItemByIdentifier(List<Product> products, string identifier, DateTime date, string storeCode)
        {
            var taken = products.Where(p => !string.IsNullOrWhiteSpace(p.ReceiptNumDT))
                .GroupBy(p => PartyKey(p.ReceiptNumDT, p.G40NumProduct ?? 0, p.IdentifierG31))
                .ToDictionary(g => g.Key, g => g.Sum(WriteOffQty));

            var result = new List<RegistryGroupItem>();
            foreach (var party in GetStoreParties(storeCode, date, Guid.Empty, identifier))
            {
                taken.TryGetValue(PartyKey(party.Document, party.Number, party.Identifier), out decimal used);
                decimal left = party.Left - used;
                if (left <= 0) continue;
                result.Add(new RegistryGroupItem
                {
                    RegistryKey = new PartDimension { Document = party.Document, Number = party.Number, Identifier = party.Identifier },
                    Remain = new PartResources { Quantity = left, Netto = party.LeftNetto, Brutto = party.LeftBrutto, CustomCost = party.LeftCustomCost, InvoiceCost = party.LeftInvoiceCost },
                    Attributes = new PartAttribute { ReceiptDT = party.Document, Product = party.Name, TNVED = party.Tnved }
                });
            }
            return result;
        }

        /// <summary>
        /// Makes the row write off the chosen party; an empty name or code is taken from the
        /// receipt.
        /// </summary>
        public static void SetDataProductFromRegistry(Product product, RegistryGroupItem item, DateTime date)
        {
            product.ReceiptNumDT = item.RegistryKey.Document;
            product.G40NumProduct = item.RegistryKey.Number;
            if (string.IsNullOrWhiteSpace(product.IdentifierG31)) product.IdentifierG31 = item.RegistryKey.Identifier;
            if (string.IsNullOrWhiteSpace(product.Name)) product.Name = item.Attributes?.Product;
            if (string.IsNullOrWhiteSpace(product.TnvedCode)) product.TnvedCode = item.Attributes?.TNVED;
            product.ReceiptName = item.Attributes?.Product;
        }

        #endregion

        #region Pick-up and detailing

        /// <summary>
        /// Gives every row with an identifier and no party the parties of the store with that
        /// identifier, oldest first: a row takes the first party with something left; a row that
        /// writes off more than is left of it is split, the new row taking the rest on to the next
        /// party. What no party covers stays on the last row. The remains are filled afterwards.
        /// </summary>
        public static void PickUpDT(ExpenseInvoice document, RegistryProgress progress)
        {
            Report(progress, "Подбор партий...", 0);
            var rows = document.Items.OrderBy(p => p.OrderView)
                .Where(p => string.IsNullOrWhiteSpace(p.ReceiptNumDT) && !string.IsNullOrWhiteSpace(p.IdentifierG31))
                .ToList();
            var parties = GetStoreParties(document.FreeStore?.Code, document.DocHeader.EventDate, document.DocHeader.ID, null)
                .Where(p => p.Left > 0).ToList();
            var taken = document.Items.Where(p => !string.IsNullOrWhiteSpace(p.ReceiptNumDT))
                .GroupBy(p => PartyKey(p.ReceiptNumDT, p.G40NumProduct ?? 0, p.IdentifierG31))
                .ToDictionary(g => g.Key, g => g.Sum(WriteOffQty));
            foreach (var party in parties)
            {
                if (taken.TryGetValue(PartyKey(party.Document, party.Number, party.Identifier), out decimal used))
                    party.Left -= used;
            }

            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                string identifier = Norm(row.IdentifierG31);
                foreach (var party in parties.Where(p => Norm(p.Identifier) == identifier && p.Left > 0))
                {
                    decimal qty = WriteOffQty(row);
                    SetParty(row, party);
                    if (qty <= party.Left)
                    {
                        party.Left -= qty;
                        row = null;
                        break;
                    }

                    var rest = new Product();
                    rest.Assign(row);
                    document.Items.Insert(row, rest);
                    SetWriteOffQty(row, party.Left);
                    SetWriteOffQty(rest, qty - party.Left);
                    party.Left = 0;
                    row = rest;
                }
                Report(progress, "Подбор партий...", (i + 1) * 100 / rows.Count);
            }

            CalcRemains(document, progress);
        }

        private static void SetParty(Product row, Party party)
        {
            row.ReceiptNumDT = party.Document;
            row.G40NumProduct = party.Number;
        }

        private static void SetWriteOffQty(Product row, decimal qty)
        {
            if (row.QtyWriteOff.HasValue)
                row.QtyWriteOff = qty;
            else
                row.QtyTransp = qty;
        }

        /// <summary>
        /// The key and parent key of each detailed row as they were before the detailing window
        /// rebuilt them into a tree.
        /// </summary>
        private static readonly ConditionalWeakTable<Product, Tuple<Guid?, Guid?>> detailedKeys = new ConditionalWeakTable<Product, Tuple<Guid?, Guid?>>();

        /// <summary>
        /// For every row that writes off more than is left of its party in the store: the rows it
        /// would be split into, its own party first, then the other parties of the store with the
        /// same identifier, oldest first, each taking what is left of it. Only rows that another
        /// party can help are returned.
        /// </summary>
        public static Dictionary<Product, List<Product>> DetailProducts(ExpenseInvoice document, RegistryProgress progress)
        {
            CalcRemains(document, progress);
            Report(progress, "Детализация...", 0);

            var result = new Dictionary<Product, List<Product>>();
            var rows = document.Items.OrderBy(p => p.OrderView)
                .Where(p => !string.IsNullOrWhiteSpace(p.ReceiptNumDT) && (p.RemainDetailQty ?? 0) < 0)
                .ToList();
            var parties = GetStoreParties(document.FreeStore?.Code, document.DocHeader.EventDate, document.DocHeader.ID, null).ToList();
            foreach (var party in parties)
            {
                string key = PartyKey(party.Document, party.Number, party.Identifier);
                party.Left -= document.Items.Where(p => PartyKey(p.ReceiptNumDT, p.G40NumProduct ?? 0, p.IdentifierG31) == key).Sum(WriteOffQty);
            }

            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                string own = PartyKey(row.ReceiptNumDT, row.G40NumProduct ?? 0, row.IdentifierG31);
                var ownParty = parties.FirstOrDefault(p => PartyKey(p.Document, p.Number, p.Identifier) == own);
                // What the row can keep of its own party: what is left of it plus the row's own
                // write-off, which was taken off above.
                decimal ownLeft = (ownParty?.Left ?? 0) + WriteOffQty(row);
                decimal rest = WriteOffQty(row);
                var details = new List<Product>();
                if (ownLeft > 0)
                {
                    decimal qty = Math.Min(ownLeft, rest);
                    details.Add(CreateDetail(row, row.ReceiptNumDT, row.G40NumProduct ?? 0, qty));
                    rest -= qty;
                }
                foreach (var party in parties.Where(p => PartyKey(p.Document, p.Number, p.Identifier) != own
                                                         && Norm(p.Identifier) == Norm(row.IdentifierG31) && p.Left > 0))
                {
                    if (rest <= 0) break;
                    decimal qty = Math.Min(party.Left, rest);
                    details.Add(CreateDetail(row, party.Document, party.Number, qty));
                    party.Left -= qty;
                    rest -= qty;
                }

                if (details.Any(d => PartyKey(d.ReceiptNumDT, d.G40NumProduct ?? 0, d.IdentifierG31) != own))
                {
                    if (rest > 0)
                        SetWriteOffQty(details[details.Count - 1], WriteOffQty(details[details.Count - 1]) + rest);
                    detailedKeys.Remove(row);
                    detailedKeys.Add(row, Tuple.Create(row.KeyId, row.ParentKeyId));
                    result.Add(row, details);
                }
                Report(progress, "Детализация...", (i + 1) * 100 / rows.Count);
            }
            return result;
        }

        private static Product CreateDetail(Product row, string document, int number, decimal qty)
        {
            var detail = new Product();
            detail.Assign(row);
            detail.ReceiptNumDT = document;
            detail.G40NumProduct = number;
            SetWriteOffQty(detail, qty);
            return detail;
        }

        /// <summary>
        /// Replaces every detailed row by its detail rows, in place, and fills the remains again.
        /// </summary>
        public static void ApplyDetails(ExpenseInvoice document, Dictionary<Product, List<Product>> details)
        {
            foreach (var pair in details)
            {
                var original = RestoreKeys(pair.Key);
                var position = pair.Key;
                foreach (var detail in pair.Value)
                {
                    detail.KeyId = null;
                    detail.ParentKeyId = original?.Item2;
                    document.Items.Insert(position, detail);
                    position = detail;
                }
                document.Items.Remove(pair.Key);
            }
            CalcRemains(document, null);
        }

        /// <summary>
        /// Leaves the document as it was: the detailed rows get back the keys the detailing window
        /// replaced.
        /// </summary>
        public static void CancelDetails(ExpenseInvoice document, Dictionary<Product, List<Product>> details)
        {
            foreach (var row in details.Keys)
                RestoreKeys(row);
        }

        private static Tuple<Guid?, Guid?> RestoreKeys(Product row)
        {
            if (!detailedKeys.TryGetValue(row, out var keys))
                return null;
            row.KeyId = keys.Item1;
            row.ParentKeyId = keys.Item2;
            detailedKeys.Remove(row);
            return keys;
        }

        #endregion
    }
}
