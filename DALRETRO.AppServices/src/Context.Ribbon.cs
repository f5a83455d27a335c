using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Linq;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Ribbon commands: declaration files handed to the declaration and cost modules, the type of
    /// a saved document file, and the GoodsTS list helpers.
    /// </summary>
    public static partial class Context
    {
        /// <summary>
        /// Name of the cost-calculation status of a GoodsTS document; no status reads as not
        /// processed.
        /// </summary>
        public static string GetGoodsTSStatusName(int? documentStatus)
        {
            switch ((CostCalcDocumentStatus)(documentStatus ?? (int)CostCalcDocumentStatus.NotProcessed))
            {
                case CostCalcDocumentStatus.NotProcessed:
                    return "Не проведен";
                case CostCalcDocumentStatus.Processed:
                    return "Проведен";
                case CostCalcDocumentStatus.Debited:
                    return "Проведен с ошибками";
                case CostCalcDocumentStatus.Deleted:
                    return "Удален";
                case CostCalcDocumentStatus.ProcessedCloud:
                    return "Помещен в облако для расчетов";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A GoodsTS document, not deleted, is already stored under this delivery number and date,
        /// invoice number and correction number.
        /// </summary>
        public static bool IsGoodsTSExists(string deliveryNumber, DateTime deliveryDate, string invoiceNumber, string correctionNumber)
        {
            var date = deliveryDate.Date;
            var nextDate = date.AddDays(1);
            return AllGoodsTS(d => d.DocHeader.IsDeleted == false &&
                                   d.DeleveryNumber == deliveryNumber &&
                                   d.DeleveryDate >= date && d.DeleveryDate < nextDate &&
                                   d.InvoiceNumber == invoiceNumber &&
                                   (d.CorrectionNumber ?? "") == (correctionNumber ?? ""))
                .Any();
        }

        /// <summary>
        /// Default name of the electronic copy file of a declaration: "ДТ", the document number and
        /// its name, with characters a file name cannot hold removed.
        /// </summary>
        public static string GetDTFileName(FormatDt formatDT)
        {
            return BuildDocumentFileName("ДТ", formatDT?.DocHeader);
        }

        public static string GetExpressDTFileName(ExpressDT expressDT)
        {
            return BuildDocumentFileName("ДТЭГ", expressDT?.Header1);
        }

        private static string BuildDocumentFileName(string prefix, DocHeader header)
        {
            var parts = new List<string> { prefix };
            if (header != null)
            {
                if (header.Number != 0)
                    parts.Add(header.Number.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrWhiteSpace(header.Name))
                    parts.Add(header.Name.Trim());
            }
            var name = string.Join("_", parts);
            foreach (var c in Path.GetInvalidFileNameChars())
                name = name.Replace(c.ToString(), "");
            return name + ".xml";
        }

        /// <summary>
        /// New free-store receipt of the given receipt type (null or 0 an ordinary receipt, 1 a
        /// receipt under law 77).
        /// </summary>
        public static FSReceipt CreateFSReceipt(string name, int? receiptType)
        {
            var document = CreateFSReceipt(name);
            document.ReceiptType = receiptType;
            return document;
        }

        /// <summary>
        /// Writes the electronic copy of the declaration and opens it in the declaration module.
        /// </summary>
        public static void ExecDT(FormatDt formatDT, IVoidedDocumentsResolution voidedResolution, List<Product> products, FSExpense fsExpense)
        {
            var fileName = GetDSectorTSExchangeFileName(GetDTFileName(formatDT));
            ElCopyBuilder.Build(formatDT, fileName, voidedResolution, products, fsExpense);
            StartDSectorTS(fileName);
        }

        /// <summary>
        /// The statement variant of ExecDT: the resolution carries IsStatementDT, so the copy is
        /// built as a statement.
        /// </summary>
        public static void ExecStatementDT(FormatDt formatDT, IVoidedDocumentsResolution voidedResolution, List<Product> products, FSExpense fsExpense)
        {
            ExecDT(formatDT, voidedResolution, products, fsExpense);
        }

        public static void ExecDT(ExpressDT expressDT)
        {
            var fileName = GetDSectorTSExchangeFileName(GetExpressDTFileName(expressDT));
            ExpressDTElCopyBuilder.Build(expressDT, fileName, expressDT.Items2.ToList());
            StartDSectorTS(fileName);
        }

        /// <summary>
        /// Starts the cost-calculation module for the saved GoodsTS document with the invoice
        /// currency rate (empty when there is none).
        /// </summary>
        public static void ExecCostCalc(GoodsTS goodsTS, decimal? currencyRate)
        {
            var rate = currencyRate.HasValue ? currencyRate.Value.ToString(CultureInfo.InvariantCulture) : "";
            Process.Start(new ProcessStartInfo(GetCostCalcFileName(), $"\"{goodsTS.ID}\" \"{rate}\"")
            {
                WorkingDirectory = Path.GetDirectoryName(GetCostCalcFileName()),
                UseShellExecute = false
            });
        }

        private static string GetDSectorTSExchangeFileName(string fileName)
        {
            var dir = Path.Combine(GetAppDataPath(), "DSectorTS");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, fileName);
        }

        private static void StartDSectorTS(string fileName)
        {
            Process.Start(new ProcessStartInfo(GetDSectorTSFileName(), $"\"{fileName}\"")
            {
                WorkingDirectory = Path.GetDirectoryName(GetDSectorTSFileName()),
                UseShellExecute = false
            });
        }

        /// <summary>
        /// Splits a customs-store expense by number of goods: the document keeps its first count
        /// goods (in display order); every further count goods move into a new copy of the
        /// document, which is returned unsaved. The goods are moved on the dispatcher's thread,
        /// since the documents are bound to the screen.
        /// </summary>
        public static async Task<List<FormatDt>> SplitCSExpenseByProductCount(FormatDt document, int count, IProgress<int> progress, Dispatcher dispatcher)
        {
            var chunks = document.Items.OrderBy(p => p.OrderView)
                .Skip(count)
                .Select((product, index) => new { product, index })
                .GroupBy(x => x.index / count, x => x.product)
                .Select(g => g.ToList())
                .ToList();

            var result = new List<FormatDt>();
            int done = 0;
            foreach (var chunk in chunks)
            {
                await dispatcher.InvokeAsync(() =>
                {
                    var part = CreateDocumentCopy(document);
                    part.Items.Clear();
                    foreach (var product in chunk)
                    {
                        var moved = new Product();
                        moved.Assign(product);
                        part.Items.Add(moved);
                        document.Items.Remove(product);
                    }
                    result.Add(part);
                });
                progress?.Report(++done * 100 / chunks.Count);
            }
            return result;
        }

        /// <summary>
        /// Reads a purchase invoice (SEZ receipt) out of a declaration file; it is not saved.
        /// </summary>
        public static PurchaseInvoice LoadPurchaseInvoiceFromXD3(string fileName)
        {
            return WithUnitOfWork(u => u.PurchaseInvoiceRepository().LoadXD3File(fileName));
        }

        /// <summary>
        /// Reads an expense invoice (SEZ expense) out of a declaration file; it is not saved.
        /// </summary>
        public static ExpenseInvoice LoadExpenseInvoiceFromXD3(string fileName)
        {
            return WithUnitOfWork(u => u.ExpenseInvoiceRepository().LoadXD3File(fileName));
        }

        /// <summary>
        /// Splits the goods of a customs-store expense by sender and invoice currency: one new,
        /// unsaved expense per pair, a copy of the goods' document (or a new expense when the
        /// document is not known), holding copies of its goods, with the sender and the currency
        /// set. The goods' own document is left as it is.
        /// </summary>
        public static List<FormatDt> SplitCSExpenseByConsignorAndCurrency(List<Product> items)
        {
            var template = items.Select(p => p.DocHeader?.FormatDTs?.FirstOrDefault()).FirstOrDefault(d => d != null);
            var result = new List<FormatDt>();
            foreach (var group in items.GroupBy(p => new { p.Consignor, p.InvCostCurrencyId }))
            {
                FormatDt part;
                if (template != null)
                {
                    part = CreateDocumentCopy(template);
                    part.Items.Clear();
                }
                else
                {
                    part = new FormatDt { DocHeader = CreateHeader("Новый", DocType.CSExpense) };
                }
                foreach (var product in group.OrderBy(p => p.OrderView))
                {
                    var copy = new Product();
                    copy.Assign(product);
                    part.Items.Add(copy);
                }
                part.Consignor = group.Key.Consignor;
                part.InvCostCurrencyBind = group.First().InvCurrency;
                result.Add(part);
            }
            return result;
        }

        /// <summary>
        /// Merges the goods of a customs-store expense that fall on the same registry party (the
        /// same article and, when set, the same DT number and goods number): the first of them, in
        /// display order, takes the sums of the packages, quantity, weights and invoice cost, and
        /// the others are removed.
        /// </summary>
        public static void MergeProductsCSExpense(FormatDt document)
        {
            var groups = document.Items
                .Where(p => !string.IsNullOrWhiteSpace(p.ArticleDT))
                .GroupBy(p => new { Article = p.ArticleDT.Trim().ToUpper(), NumDT = (p.G40NumDT ?? "").Trim().ToUpper(), p.G40NumProduct })
                .Where(g => g.Count() > 1)
                .Select(g => g.OrderBy(p => p.OrderView).ToList())
                .ToList();

            foreach (var rows in groups)
            {
                var first = rows[0];
                first.PackCount = rows.Any(p => p.PackCount.HasValue) ? rows.Sum(p => p.PackCount ?? 0) : (int?)null;
                first.QtyTransp = SumOrNull(rows, p => p.QtyTransp);
                first.Netto = SumOrNull(rows, p => p.Netto);
                first.Brutto = SumOrNull(rows, p => p.Brutto);
                first.InvoiceCost = SumOrNull(rows, p => p.InvoiceCost);
                foreach (var row in rows.Skip(1))
                    document.Items.Remove(row);
            }
        }

        private static decimal? SumOrNull(List<Product> rows, Func<Product, decimal?> value)
        {
            return rows.Any(p => value(p).HasValue) ? rows.Sum(p => value(p) ?? 0) : (decimal?)null;
        }

        /// <summary>
        /// Replaces the quantity of every row of a free-store receipt that has a net weight by
        /// that weight, in kilograms (unit code 166).
        /// </summary>
        public static void ApplyQuantityKG(FSReceipt document)
        {
            var unitKg = SessionManager.Catalogs.Unit.GetByCode("166");
            foreach (var product in document.Items.Where(p => p.Netto.HasValue))
            {
                product.QtyTransp = product.Netto;
                product.Unit = unitKg;
            }
        }

        /// <summary>
        /// Type of a document saved to a file: the root element names the document class; a
        /// declaration whose header is of type CSExpense is a customs-warehouse expense. Any other
        /// file gives None.
        /// </summary>
        public static DocType GetDocTypeByXml(XDocument doc)
        {
            var root = doc?.Root;
            if (root == null)
                return DocType.None;

            switch (root.Name.LocalName)
            {
                case nameof(Specification):
                    return DocType.SpecificDocument;
                case nameof(FormatDt):
                    return int.TryParse((string)root.Element(nameof(FormatDt.DocHeader))?.Element(nameof(DocHeader.DocTypeInt)), out var headerType) && headerType == (int)DocType.CSExpense
                        ? DocType.CSExpense
                        : DocType.FormatDTDocument;
                case nameof(GoodsTS):
                    return DocType.GoodsTS;
                case nameof(Nomenclature):
                    return DocType.Nomenclature;
                case nameof(ExpressDT):
                    return DocType.ExpressDT;
                case nameof(PurchaseInvoice):
                    return DocType.PurchaseInvoice;
                case nameof(PurchaseInvoicePT):
                    return DocType.PurchaseInvoicePT;
                case nameof(ExpenseInvoice):
                    return DocType.ExpenseInvoice;
                case nameof(FSReceipt):
                    return DocType.FSReceipt;
                case nameof(FSExpense):
                    return DocType.FSExpense;
                case nameof(CSReceipt):
                    return DocType.CSReceipt;
                default:
                    return DocType.None;
            }
        }
    }
}
