/*
 * Loads every stored document of one type with its products once, at construction, then filters
 * and writes them in memory. Refresh sets the filters, and GetCustomsPost, GetConsignors and
 * GetConsignees supply the choices for them. BuildReportAndOpenAsync writes one sheet row per
 * product of each matching document on a background task. It reports progress per document and
 * opens the file unless the build was cancelled. Starting a build cancels the previous one through
 * the shared cancellation field.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClosedXML.Excel;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad.Reports
{
    /// <summary>
    /// Report over the goods of all stored warehouse documents of one kind: the documents are
    /// filtered by period, status, customs post, consignor and consignee, and every goods line is
    /// written to an Excel file that is opened when done.
    /// </summary>
    public class ProductsDBReportBuilder
    {
        /// <summary>
        /// The order of these titles must match the order of the values written for each product;
        /// both hold twenty columns.
        /// </summary>
        private static readonly string[] Headers =
        {
            "Номер ДТ", "Дата ДТ", "Отправитель", "Получатель", "Статус", "№ товара", "№ спецификации",
            "Код ТНВЭД", "Наименование товара", "Кол-во", "Ед. изм.", "Вес брутто", "Вес нетто",
            "Фактурная стоимость", "Фактурная стоимость в тенге", "Таможенная стоимость",
            "Таможенный сбор", "Таможенная пошлина", "Акциз", "НДС",
        };

        /// <summary>
        /// MinValue and MaxValue mean no date bound, and LoadDocuments checks for exactly these
        /// values.
        /// </summary>
        private DateTime startDate = DateTime.MinValue;
        private DateTime stopDate = DateTime.MaxValue;
        /// <summary>
        /// An empty list means no filter on that field.
        /// </summary>
        private List<int> statusFilter = new List<int>();
        private List<string> customsPosts = new List<string>();
        private List<string> consignors = new List<string>();
        private List<string> consignees = new List<string>();
        private CancellationTokenSource cancellation;

        /// <param name="documentType">VskladDocumentType of the documents reported on.</param>
        private readonly List<Document> allDocuments;

        /// <summary>
        /// Reads every stored document of the kind with its goods.
        /// </summary>
        public ProductsDBReportBuilder(int documentType)
        {
            DocumentType = documentType;
            using (var dbContext = new VskladDbContext())
            {
                // The context is disposed right after this query, so products are read here
                // through Include. All later filtering works on this one snapshot, and documents
                // stored afterwards are not seen.
                allDocuments = dbContext.Set<Document>().Include(d => d.Products)
                    .Where(d => d.DocumentType == documentType)
                    .ToList();
            }
        }

        /// <summary>The customs posts (first part of the registry number) of the documents.</summary>
        public List<string> GetCustomsPost()
        {
            return Distinct(allDocuments.Select(d => d.GtdRegistryNumber1));
        }

        public List<string> GetConsignors()
        {
            return Distinct(allDocuments.Select(d => d.Consignor));
        }

        public List<string> GetConsignees()
        {
            return Distinct(allDocuments.Select(d => d.Consignee));
        }

        public int DocumentType { get; private set; }

        /// <summary>
        /// Percent of the documents written, 0 to 100.
        /// </summary>
        public int Progress { get; private set; }

        public event EventHandler ProgressChanged;

        public event EventHandler BuildReportComplited;

        /// <summary>
        /// Sets the filters of the next build; an empty list does not filter.
        /// </summary>
        public void Refresh(DateTime startDate, DateTime stopDate, List<int> statusFilter, List<string> customsPosts,
            List<string> consignors, List<string> consignees)
        {
            this.startDate = startDate;
            this.stopDate = stopDate;
            // A null list is stored as empty, which turns that filter off.
            this.statusFilter = statusFilter ?? new List<int>();
            this.customsPosts = customsPosts ?? new List<string>();
            this.consignors = consignors ?? new List<string>();
            this.consignees = consignees ?? new List<string>();
        }

        /// <summary>
        /// Builds the report in the background and opens the file; BuildReportComplited is
        /// raised when the file is written. The opened document is reported as it is on screen.
        /// </summary>
        public Task BuildReportAndOpenAsync(string fileName, Document openedDocument)
        {
            // A previous build that is still running sees its token cancelled and stops before its
            // next document.
            CancelBuildReport();
            // The task watches the token of this local source, so a later build replacing the
            // field does not change which token this task sees.
            var source = new CancellationTokenSource();
            cancellation = source;
            return Task.Run(() =>
            {
                if (BuildReport(fileName, openedDocument, source.Token))
                {
                    // Both calls run on the background task, so BuildReportComplited handlers are
                    // not called on the caller's thread.
                    BuildReportComplited?.Invoke(this, EventArgs.Empty);
                    Process.Start(fileName);
                }
            });
        }

        public void CancelBuildReport()
        {
            cancellation?.Cancel();
        }

        private bool BuildReport(string fileName, Document openedDocument, CancellationToken token)
        {
            List<Document> documents = LoadDocuments(openedDocument);
            using (var workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("Отчет");
                for (int i = 0; i < Headers.Length; i++)
                {
                    sheet.Cell(1, i + 1).SetValue(Headers[i]);
                }
                sheet.Row(1).Style.Font.Bold = true;
                int row = 2;
                for (int d = 0; d < documents.Count; d++)
                {
                    if (token.IsCancellationRequested)
                    {
                        // A cancelled build stops here, before saving, and writes no file.
                        return false;
                    }
                    Document document = documents[d];
                    // Products are ordered by goods item number, then by specification number.
                    foreach (Product product in document.Products.OrderBy(p => p.DTProductNumber).ThenBy(p => p.SpecificationProductNumber))
                    {
                        object[] values =
                        {
                            document.GtdRegistryNumberStringValue, document.GtdRegistryNumber2, document.Consignor, document.Consignee,
                            document.DocumentStatusInt ?? 0, product.DTProductNumber, product.SpecificationProductNumber,
                            product.Tnved, product.Name, product.GoodsQuantity, product.UnitQualifierName, product.Brutto, product.Netto,
                            product.InvoiceCost, product.InvoiceCostNat, product.CustomsCost,
                            product.PaymentSbor, product.PaymentDuty, product.PaymentExcise, product.PaymentNDS,
                        };
                        for (int i = 0; i < values.Length; i++)
                        {
                            // Values go through ReportRows.Format, so dates become dd.MM.yyyy and
                            // decimals use a dot.
                            sheet.Cell(row, i + 1).SetValue(values[i] == null ? string.Empty : ReportRows.Format(values[i]));
                        }
                        row++;
                    }
                    // Progress is an integer percent updated after each document: with three
                    // documents it reads 33, 66, then 100. With no documents the loop does not run
                    // and Progress keeps its last value.
                    Progress = (d + 1) * 100 / documents.Count;
                    ProgressChanged?.Invoke(this, EventArgs.Empty);
                }
                workbook.SaveAs(fileName);
            }
            // A cancel that arrives after the last document still leaves the saved file. The
            // method then returns false, so the file is not opened and completion is not raised.
            return !token.IsCancellationRequested;
        }

        private List<Document> LoadDocuments(Document openedDocument)
        {
            // Both bounds are cut to their date part, so the time of day passed in is ignored.
            DateTime? from = startDate == DateTime.MinValue ? (DateTime?)null : startDate.Date;
            DateTime? to = stopDate == DateTime.MaxValue ? (DateTime?)null : stopDate.Date;
            // While a date bound is set, documents without a registry date fail it, because a
            // lifted comparison with null is false. A document without a status counts as status
            // 0.
            List<Document> documents = allDocuments
                .Where(d => !from.HasValue || d.GtdRegistryNumber2 >= from)
                .Where(d => !to.HasValue || d.GtdRegistryNumber2 <= to)
                .Where(d => statusFilter.Count == 0 || statusFilter.Contains(d.DocumentStatusInt ?? 0))
                .Where(d => customsPosts.Count == 0 || customsPosts.Contains(d.GtdRegistryNumber1))
                .Where(d => consignors.Count == 0 || consignors.Contains(d.Consignor))
                .Where(d => consignees.Count == 0 || consignees.Contains(d.Consignee))
                .OrderBy(d => d.GtdRegistryNumber2).ThenBy(d => d.GtdRegistryNumber1).ThenBy(d => d.GtdRegistryNumber3)
                .ToList();
            // The opened document replaces its stored copy by ID, so unsaved edits are reported.
            // The filters above were still judged on the stored copy.
            if (openedDocument != null)
            {
                int index = documents.FindIndex(d => d.ID == openedDocument.ID);
                if (index >= 0)
                {
                    documents[index] = openedDocument;
                }
            }
            return documents;
        }

        private static List<string> Distinct(IEnumerable<string> values)
        {
            // Drops null and blank values, removes exact duplicates and sorts the rest.
            return values.Where(v => !string.IsNullOrWhiteSpace(v)).Distinct().OrderBy(v => v).ToList();
        }
    }
}
