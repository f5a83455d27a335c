using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALRETRO.AppServices.Reports.FS.ReportIdentifier;
using DALRETRO.Domain.Models.Documents;
using Sector.Registry;
using Sector.Registry.Extensions;
using Sector.Registry.Models;

namespace DALRETRO.AppServices.FSRegistry
{
    /// <summary>
    /// Free-store receipts and expenses and the registry of their parties (Sector.Registry
    /// FSParts): a party is a store, a DT number, a goods number and an identifier.
    /// </summary>
    public static partial class FSRegistryContext
    {
        private const string ReceiptTableName = "Documents.FSReceipt";
        private const string ExpenseTableName = "Documents.FSExpense";

        private static RegistryLogic<FSPartRegistry, FSPartRemain, FSPartTurnover> Registry()
        {
            return Configuration.RegistryManager().CreateFSPartRegistry();
        }

        #region Receipt

        /// <summary>
        /// Posts a receipt: every row that is a party (a 31.1 row of a receipt from a DT, a row of
        /// a balance receipt) becomes a receipt record of the registry.
        /// </summary>
        public static void PoolStackFSReceipt(FSReceipt document)
        {
            var records = new List<FSPartRegistry>();
            string storeCode = document.FreeStore?.Code;
            DateTime date = document.DocHeader.EventDate;

            foreach (var product in GetReceiptParties(document))
            {
                records.Add(new FSPartRegistry
                {
                    CreateDate = date,
                    Period = date.EndMonth(),
                    RecorderId = document.DocHeader.ID,
                    RecordId = product.ID,
                    MovementKind = MovementKind.Receipt,
                    Dimensions = new FSPartDimension
                    {
                        StoreCode = storeCode,
                        NumDT = document.ReceiptType == 0 ? product.FSNumDT : document.RegNumStringValue,
                        GoodyNum = product.FSGoodyNum ?? 0,
                        Identifier = product.FSIdentifier
                    },
                    Resources = new FSPartResources
                    {
                        Quantity = product.QtyTransp ?? 0,
                        Netto = product.Netto ?? 0,
                        Brutto = product.Brutto,
                        CustomCost = product.CustomsCost ?? 0,
                        InvoiceCost = product.InvoiceCost ?? 0
                    },
                    Attributes = new FSPartAttribute
                    {
                        Procedure = product.FSProcedure ?? document.FSProcedure ?? 0,
                        UnitCode = product.Unit?.Code,
                        UnitName = product.Unit?.Name,
                        TnvedCode = product.TnvedCode,
                        Name = product.Name,
                        Netto = product.Netto ?? 0,
                        CustomsCost = product.CustomsCost ?? 0,
                        NumInvoice = product.G44InvoiceName,
                        NumDogovor = product.G44ContractName,
                        Contractor = string.IsNullOrEmpty(product.Contractor) ? document.Contractor : product.Contractor
                    }
                });
            }

            Registry().PostAndRecalcScoped(records, ReceiptTableName, document.ID, date.EndMonth(), false, false);
            document.IsHeld = true;
        }

        public static void UnPoolStackFSReceipt(FSReceipt document)
        {
            DateTime date = document.DocHeader.EventDate;
            Registry().UnpostAndRecalcScoped(date, document.DocHeader.ID, ReceiptTableName, document.ID, date.EndMonth());
            document.IsHeld = false;
        }

        /// <summary>
        /// The rows of a receipt that are parties: rows without rows of their own under them.
        /// </summary>
        private static IEnumerable<Product> GetReceiptParties(FSReceipt document)
        {
            var parentKeys = new HashSet<Guid>(document.Items.Where(p => p.ParentKeyId != null).Select(p => p.ParentKeyId.Value));
            return document.Items.Where(p => p.KeyId == null || !parentKeys.Contains(p.KeyId.Value));
        }

        /// <summary>
        /// Compares every goods row of a receipt from a DT with its 31.1 rows: errorMessages names
        /// the goods whose rows do not sum up to its quantity (allocation by quantity is then
        /// impossible), errorMessagesKg the goods whose rows count in another unit.
        /// </summary>
        public static void ValidateFSReceiptQtyTransp(FSReceipt document, out string errorMessages, out string errorMessagesKg)
        {
            var qty = new StringBuilder();
            var unit = new StringBuilder();

            foreach (var parent in document.Items.Where(p => p.ParentKeyId == null && p.KeyId != null).OrderBy(p => p.FSGoodyNum))
            {
                var children = document.Items.Where(p => p.ParentKeyId == parent.KeyId).ToList();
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

            errorMessages = qty.ToString().TrimEnd();
            errorMessagesKg = unit.ToString().TrimEnd();
        }

        #endregion

        #region Expense

        /// <summary>
        /// Posts the write-off of the given rows of an expense: an expense record per row that
        /// names a party and a quantity to write off.
        /// </summary>
        public static void PoolStackFSExpense(FSExpense document, List<Product> products, bool isPartReserve)
        {
            var records = new List<FSPartRegistry>();
            string storeCode = document.FreeStore?.Code;
            DateTime date = document.DocHeader.EventDate;
            string numDT = document.RegNumStringValue;

            foreach (var product in products.Where(p => (p.QtyWriteOff ?? 0) != 0))
            {
                records.Add(new FSPartRegistry
                {
                    CreateDate = date,
                    Period = date.EndMonth(),
                    RecorderId = document.DocHeader.ID,
                    RecordId = product.ID,
                    MovementKind = MovementKind.Expense,
                    Dimensions = new FSPartDimension
                    {
                        StoreCode = storeCode,
                        NumDT = product.FSNumDT,
                        GoodyNum = product.FSGoodyNum ?? 0,
                        Identifier = product.FSIdentifier
                    },
                    Resources = new FSPartResources
                    {
                        Quantity = product.QtyWriteOff ?? 0,
                        RateQuantity = product.RateWriteOff ?? 0,
                        Netto = product.WeightWriteOff ?? 0,
                        Brutto = product.BruttoWriteOff,
                        CustomCost = product.CustomsCostWriteOff ?? 0,
                        InvoiceCost = (product.InvoiceCostRemainder ?? 0) - (product.InvoiceCostAfterWriteOff ?? 0)
                    },
                    Attributes = new FSPartAttribute
                    {
                        Procedure = product.FSProcedure ?? 0,
                        UnitCode = product.Unit?.Code,
                        UnitName = product.Unit?.Name,
                        TnvedCode = product.TnvedCode,
                        Name = product.Name,
                        ExpenseNumDT = numDT,
                        ExpenseTnvedCode = product.TnvedCode,
                        ExpenseName = product.Name,
                        ExpenseProcedure = product.Procedure,
                        ExpenseVinCode = product.VinCode
                    }
                });
            }

            Registry().PostAndRecalcScoped(records, ExpenseTableName, document.ID, date.EndMonth(), false, isPartReserve);
            document.IsHeld = true;
        }

        public static void UnPoolStackFSExpense(FSExpense document)
        {
            DateTime date = document.DocHeader.EventDate;
            Registry().UnpostAndRecalcScoped(date, document.DocHeader.ID, ExpenseTableName, document.ID, date.EndMonth());
            document.IsHeld = false;
        }

        /// <summary>
        /// Reserves the remains for the given rows of an expense that has no registered DT yet:
        /// they are posted like a write-off; a reserve of only part of the rows is marked on the
        /// document.
        /// </summary>
        public static void ReserveFSExpense(FSExpense document, List<Product> products, bool isPartReserve)
        {
            PoolStackFSExpense(document, products, isPartReserve);
            document.IsPartReserve = isPartReserve;
        }

        /// <summary>
        /// Releases the reserved remains of an expense.
        /// </summary>
        public static void UnreserveFSExpense(FSExpense document)
        {
            UnPoolStackFSExpense(document);
            document.IsPartReserve = false;
        }

        /// <summary>
        /// Fills every row of an expense with what is left of its party on the expense date
        /// (without the expense's own records, and after the rows above it that write off the
        /// same party) and with the weights and cost its quantity takes from it.
        /// </summary>
        public static void RecalcFSExpense(FSExpense document)
        {
            var parties = GetRemains(document.FreeStore?.Code, document.DocHeader.EventDate, document.DocHeader.ID, null, null, null, false);
            var used = new Dictionary<string, decimal>();

            foreach (var product in document.Items.OrderBy(p => p.OrderView))
            {
                string key = PartyKey(product.FSNumDT, product.FSGoodyNum ?? 0, product.FSIdentifier);
                var party = parties.FirstOrDefault(p => PartyKey(p.NumDT, p.GoodyNum ?? 0, p.Identifier) == key);
                if (party == null) continue;

                used.TryGetValue(key, out decimal usedQty);
                ApplyRemains(product, party, usedQty);
                used[key] = usedQty + (product.QtyWriteOff ?? 0);
            }
        }

        /// <summary>
        /// Gives the rows without an identifier the identifier of their party (DT number and goods
        /// number) left in the store on the date. False when a row's party is not found or the
        /// goods is received as several parties (several identifiers); such rows stay as they are.
        /// </summary>
        public static bool LookupIdentifiersFSExpense(string storeCode, DateTime date, List<Product> products)
        {
            bool allFound = true;
            foreach (var product in products.Where(p => string.IsNullOrWhiteSpace(p.FSIdentifier)))
            {
                var parties = GetRemains(storeCode, date, null, product.FSNumDT, product.FSGoodyNum, null, true);
                if (string.IsNullOrWhiteSpace(product.FSNumDT) || parties.Count != 1)
                {
                    allFound = false;
                    continue;
                }
                product.FSIdentifier = parties[0].Identifier;
            }
            return allFound;
        }

        /// <summary>
        /// Whether a row writes off more than is left of its party.
        /// </summary>
        public static bool IsExistsMinusRemains(List<Product> products)
        {
            return products.Any(p => (p.QtyAfterWriteOff ?? 0) < 0);
        }

        #endregion

        #region Search

        /// <summary>
        /// The parties of the store left on the date, by DT number and goods number or by
        /// identifier; the other rows of the document that write off a party take their quantity
        /// from it.
        /// </summary>
        public static List<FSRegistryItem> Search(FSSearchInfo info)
        {
            Guid? recorderId = info.Product?.DocHeader?.ID;
            var items = info.IsSearchByIdentifier && !string.IsNullOrWhiteSpace(info.Identifier)
                ? GetRemains(info.StoreCode, info.Date, recorderId, null, null, info.Identifier, true)
                : GetRemains(info.StoreCode, info.Date, recorderId, info.NumDT, info.GoodyNum, null, true);

            if (info.Products != null)
            {
                foreach (var item in items)
                {
                    string key = PartyKey(item.NumDT, item.GoodyNum ?? 0, item.Identifier);
                    item.QtyRemainder -= info.Products
                        .Where(p => p != info.Product && PartyKey(p.FSNumDT, p.FSGoodyNum ?? 0, p.FSIdentifier) == key)
                        .Sum(p => p.QtyWriteOff ?? 0);
                }
            }

            return items.Where(i => i.QtyRemainder > 0).ToList();
        }

        /// <summary>
        /// Gives a row the party chosen in the registry and what its write-off takes from it.
        /// </summary>
        public static void SetProductDataFromRegistry(Product product, FSRegistryItem item, DateTime date)
        {
            product.FSNumDT = item.NumDT;
            product.FSGoodyNum = item.GoodyNum;
            product.FSIdentifier = item.Identifier;
            product.FSProcedure = (byte)item.Procedure;
            product.FSDateDT = item.ReceiptDate;
            if (string.IsNullOrWhiteSpace(product.TnvedCode)) product.TnvedCode = item.TnvedCode;
            if (string.IsNullOrWhiteSpace(product.Name)) product.Name = item.Name;
            ApplyRemains(product, item, 0);
        }

        /// <summary>
        /// Finds parties by DT number and/or identifier in every store, with their movements.
        /// </summary>
        public static List<FSSearchResultItem> SearchByIdentifier(string numDT, string identifier)
        {
            numDT = numDT?.Trim();
            identifier = identifier?.Trim();
            bool byNumDT = !string.IsNullOrEmpty(numDT);
            bool byIdentifier = !string.IsNullOrEmpty(identifier);

            var records = Registry().SelectRegistry(r =>
                (!byNumDT || r.Dimensions.NumDT == numDT) && (!byIdentifier || r.Dimensions.Identifier == identifier));

            return records
                .GroupBy(r => new { r.Dimensions.StoreCode, r.Dimensions.NumDT, r.Dimensions.GoodyNum, r.Dimensions.Identifier })
                .Select(g =>
                {
                    var receipt = g.FirstOrDefault(r => r.MovementKind == MovementKind.Receipt);
                    var details = g.Select(r => new FSSearchResultDetail
                    {
                        MovementKindStr = r.MovementKind == MovementKind.Receipt ? "Приход" : "Расход",
                        Date = r.CreateDate,
                        Qty = r.Resources.Quantity,
                        QtyUnitName = r.Attributes.UnitName,
                        Netto = r.Resources.Netto,
                        CustomsCost = r.Resources.CustomCost,
                        DocType = r.MovementKind == MovementKind.Receipt ? "Приход" : "Расход",
                        DocNum = r.MovementKind == MovementKind.Receipt ? r.Dimensions.NumDT : r.Attributes.ExpenseNumDT
                    }).ToList();

                    return new FSSearchResultItem
                    {
                        StoreCode = g.Key.StoreCode,
                        NumDT = g.Key.NumDT,
                        GoodyNum = g.Key.GoodyNum,
                        Identifier = g.Key.Identifier,
                        Name = receipt?.Attributes.Name,
                        QtyUnitNameMain = receipt?.Attributes.UnitName,
                        RemainQty = g.Sum(r => Signed(r, r.Resources.Quantity)),
                        RemainNetto = g.Sum(r => Signed(r, r.Resources.Netto)),
                        RemainCustomsCost = g.Sum(r => Signed(r, r.Resources.CustomCost)),
                        Details = details,
                        DetailGroups = details
                            .GroupBy(d => new { d.MovementKindStr, d.DocType, d.DocNum })
                            .Select(d => new FSSearchResultDetail
                            {
                                MovementKindStr = d.Key.MovementKindStr,
                                DocType = d.Key.DocType,
                                DocNum = d.Key.DocNum,
                                Date = d.Min(x => x.Date),
                                QtyUnitName = d.First().QtyUnitName,
                                Qty = d.Sum(x => x.Qty),
                                Netto = d.Sum(x => x.Netto),
                                CustomsCost = d.Sum(x => x.CustomsCost)
                            }).ToList()
                    };
                })
                .OrderBy(i => i.NumDT).ThenBy(i => i.GoodyNum).ThenBy(i => i.Identifier)
                .ToList();
        }

        /// <summary>
        /// Parties received more than once into the same store.
        /// </summary>
        public static List<FSDuplicateReceipt> CheckDuplicateReceipts()
        {
            var duplicates = FSLogic.CheckDuplicateReceipts();
            var recorderIds = duplicates.SelectMany(d => d.RecorderIds).Distinct().ToList();
            var numbers = recorderIds.Count == 0
                ? new Dictionary<Guid, string>()
                : Context.AllFSReceipt(d => recorderIds.Contains(d.DocHeader.ID)).ToDictionary(d => d.DocHeader.ID, d => d.RegNumStringValue);

            return duplicates.Select(d => new FSDuplicateReceipt
            {
                StoreCode = d.StoreCode,
                NumDT = d.NumDT,
                GoodyNum = d.GoodyNum,
                Identifier = d.Identifier,
                Count = d.Count,
                RecorderIds = d.RecorderIds.ToList(),
                DocNum = string.Join(", ", d.RecorderIds.Select(id => numbers.TryGetValue(id, out var number) ? number : id.ToString()))
            }).ToList();
        }

        #endregion

        #region Posted rows

        /// <summary>
        /// The rows of a document that stand in the registry.
        /// </summary>
        public static HashSet<Guid> GetProductIdsByRecorder(Guid recorderId)
        {
            return Registry().GetProductIdsByRecorder(recorderId);
        }

        /// <summary>
        /// The given rows of a document that do not stand in the registry yet.
        /// </summary>
        public static List<Product> GetNotRegisteredProducts(Guid recorderId, List<Product> products)
        {
            var registered = GetProductIdsByRecorder(recorderId);
            return products.Where(p => !registered.Contains(p.ID)).ToList();
        }

        #endregion

        #region Remains

        private static decimal Signed(FSPartRegistry record, decimal value)
        {
            return record.MovementKind == MovementKind.Receipt ? value : -value;
        }

        private static string PartyKey(string numDT, int goodyNum, string identifier)
        {
            return (numDT ?? "").Trim().ToUpper() + "|" + goodyNum + "|" + (identifier ?? "").Trim().ToUpper();
        }

        /// <summary>
        /// The parties of a store with what is left of them at the end of the date, without the
        /// records of the excluded recorder (the document being edited).
        /// </summary>
        private static List<FSRegistryItem> GetRemains(string storeCode, DateTime date, Guid? excludeRecorderId, string numDT, int? goodyNum, string identifier, bool onlyLeft)
        {
            DateTime end = date.Date.AddDays(1);
            Guid exclude = excludeRecorderId ?? Guid.Empty;
            bool byNumDT = !string.IsNullOrWhiteSpace(numDT);
            bool byGoodyNum = byNumDT && goodyNum.HasValue;
            int goody = goodyNum ?? 0;
            bool byIdentifier = !string.IsNullOrWhiteSpace(identifier);

            var records = Registry().SelectRegistry(r => r.Dimensions.StoreCode == storeCode
                && r.CreateDate < end
                && r.RecorderId != exclude
                && (!byNumDT || r.Dimensions.NumDT == numDT)
                && (!byGoodyNum || r.Dimensions.GoodyNum == goody)
                && (!byIdentifier || r.Dimensions.Identifier == identifier));

            var items = records
                .GroupBy(r => PartyKey(r.Dimensions.NumDT, r.Dimensions.GoodyNum, r.Dimensions.Identifier))
                .Where(g => g.Any(r => r.MovementKind == MovementKind.Receipt))
                .Select(g =>
                {
                    var receipts = g.Where(r => r.MovementKind == MovementKind.Receipt).ToList();
                    var first = receipts.First();
                    return new FSRegistryItem
                    {
                        StoreCode = first.Dimensions.StoreCode,
                        NumDT = first.Dimensions.NumDT,
                        GoodyNum = first.Dimensions.GoodyNum,
                        Identifier = first.Dimensions.Identifier,
                        Name = first.Attributes.Name,
                        TnvedCode = first.Attributes.TnvedCode,
                        Procedure = first.Attributes.Procedure,
                        UnitCode = first.Attributes.UnitCode,
                        UnitName = first.Attributes.UnitName,
                        ReceiptDate = first.CreateDate,
                        ReceiptQty = receipts.Sum(r => r.Resources.Quantity),
                        ReceiptNetto = receipts.Sum(r => r.Resources.Netto),
                        ReceiptCustomsCost = receipts.Sum(r => r.Resources.CustomCost),
                        QtyRemainder = g.Sum(r => Signed(r, r.Resources.Quantity)),
                        NettoRemainder = g.Sum(r => Signed(r, r.Resources.Netto)),
                        BruttoRemainder = g.Sum(r => Signed(r, r.Resources.Brutto ?? 0)),
                        CustomsCostRemainder = g.Sum(r => Signed(r, r.Resources.CustomCost)),
                        InvoiceCostRemainder = g.Sum(r => Signed(r, r.Resources.InvoiceCost))
                    };
                });

            return (onlyLeft ? items.Where(i => i.QtyRemainder > 0) : items)
                .OrderBy(i => i.ReceiptDate).ThenBy(i => i.NumDT).ThenBy(i => i.GoodyNum)
                .ToList();
        }

        /// <summary>
        /// Fills a row with the remains of its party less the quantity already taken by rows above
        /// it, and with the share of weights and cost its quantity takes: the whole rest when it
        /// takes the whole quantity left.
        /// </summary>
        private static void ApplyRemains(Product product, FSRegistryItem party, decimal usedQty)
        {
            decimal qty = party.QtyRemainder;
            decimal ratioUsed = qty == 0 ? 0 : usedQty / qty;
            decimal qtyLeft = qty - usedQty;
            decimal netto = party.NettoRemainder - Math.Round(party.NettoRemainder * ratioUsed, 6);
            decimal brutto = party.BruttoRemainder - Math.Round(party.BruttoRemainder * ratioUsed, 6);
            decimal customsCost = party.CustomsCostRemainder - Math.Round(party.CustomsCostRemainder * ratioUsed, 2);
            decimal invoiceCost = party.InvoiceCostRemainder - Math.Round(party.InvoiceCostRemainder * ratioUsed, 2);

            product.QtyRemainder = qtyLeft;
            product.NettoRemainder = netto;
            product.BruttoRemainder = brutto;
            product.CustomsCostRemainder = customsCost;
            product.InvoiceCostRemainder = invoiceCost;

            decimal writeOff = product.QtyWriteOff ?? 0;
            decimal ratio = qtyLeft == 0 ? 0 : Math.Min(1, writeOff / qtyLeft);
            product.WeightWriteOff = ratio == 1 ? netto : Math.Round(netto * ratio, 6);
            product.BruttoWriteOff = ratio == 1 ? brutto : Math.Round(brutto * ratio, 6);
            product.CustomsCostWriteOff = ratio == 1 ? customsCost : Math.Round(customsCost * ratio, 2);

            product.QtyAfterWriteOff = qtyLeft - writeOff;
            product.NettoAfterWriteOff = netto - product.WeightWriteOff;
            product.BruttoAfterWriteOff = brutto - product.BruttoWriteOff;
            product.CustomsCostAfterWriteOff = customsCost - product.CustomsCostWriteOff;
            product.InvoiceCostAfterWriteOff = invoiceCost - (ratio == 1 ? invoiceCost : Math.Round(invoiceCost * ratio, 2));
        }

        #endregion
    }
}
