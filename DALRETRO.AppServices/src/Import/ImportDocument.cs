/*
 * Fills a document's product list from a checked import table. Each row from the start row on
 * becomes one product; each importable mapped column sets one parameter; a row's container columns
 * go to ContainerImportBuilder. The Create and SendTo methods only pick the target list and
 * whether to clear it, then FS documents back-fill Currency and a FormatDt may be grouped. The
 * same rows also feed presented documents and ENS TRU identifiers, one per qualifying row. Every
 * loop reports a percent per row and stops before its next row once DoInterrupt has set the shared
 * flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using DALRETRO.AppServices.Grouping;
using DALRETRO.AppServices.PDServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Document;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.AppServices.Import
{
    /// <summary>
    /// Turns the rows of an imported table into products of a document: one product per row, each
    /// column with a parameter setting that parameter from the cell's checked value; the
    /// container columns of a row make its containers.
    /// </summary>
    public class ImportDocument : IDisposable
    {
        /// <summary>
        /// Name given to the documents that CreateSpecification and CreateFormatDt make.
        /// </summary>
        private const string ImportName = "Импорт";

        /// <summary>
        /// The one table that every fill on this instance reads; its column mapping and start row
        /// decide what is imported.
        /// </summary>
        private readonly ExDataTable table;
        /// <summary>
        /// Volatile so that a loop on one thread sees a DoInterrupt from another at its next row
        /// check. The flag is never reset. After an interrupt, later fills on this instance add no
        /// rows, though a fill with isClear still empties the list.
        /// </summary>
        private volatile bool isInterrupt;

        public ImportDocument(ExDataTable table)
        {
            this.table = table;
        }

        /// <summary>
        /// Carries an integer percent of rows processed, raised once per row; Dispose drops every
        /// subscriber.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Stops filling after the row being filled.
        /// </summary>
        public void DoInterrupt()
        {
            // Takes effect at the next row check of whichever loop is running; the current row is
            // finished first.
            isInterrupt = true;
        }

        public Specification CreateSpecification()
        {
            var document = Context.CreateSpecification(ImportName);
            // The new document is empty, so there is nothing to clear.
            Fill(document.Items, false);
            return document;
        }

        public FormatDt CreateFormatDt(bool needGrouping, string schemaTag = null)
        {
            var document = Context.CreateFormatDt(ImportName);
            // No clearing, since the document is new. The tag and optional grouping are applied as
            // in SendToFormatDt.
            SendToFormatDt(document, false, needGrouping, schemaTag);
            return document;
        }

        public void SendToSpecification(Specification document, bool isClear)
        {
            Fill(document.Items, isClear);
        }

        /// <summary>
        /// With needGrouping the products are grouped into DT goods by the document's grouping
        /// type once they are in; the schema tag stays with the document for its converter.
        /// </summary>
        public void SendToFormatDt(FormatDt document, bool isClear, bool needGrouping, string schemaTag)
        {
            Fill(document.Items, isClear);
            // The tag is set after the rows are in, and before grouping runs.
            document.ImportSchemaTag = schemaTag;
            // The grouper comes from GroupManager, so repeated imports into the same document
            // share one manager.
            if (needGrouping)
                GroupManager.GetGroupManager(document).Execute(document.GroupingType);
        }

        public void SendToGoodsTS(GoodsTS document, bool isClear)
        {
            Fill(document.Items, isClear);
        }

        public void SendToNomenclature(Nomenclature document, bool isClear)
        {
            Fill(document.Items, isClear);
        }

        /// <summary>
        /// Tab 0 is the first DT of the ExpressDT, any other the second.
        /// </summary>
        public void SendToExpressDT(ExpressDT document, bool isClear, uint tab)
        {
            // Any non-zero tab goes to Items2; for example, tab 5 fills the second DT.
            Fill(tab == 0 ? document.Items1 : document.Items2, isClear);
        }

        public void SendToPurchaseInvoice(PurchaseInvoice document, bool isClear)
        {
            Fill(document.Items, isClear);
        }

        public void SendToPurchaseInvoicePT(PurchaseInvoicePT document, bool isClear)
        {
            Fill(document.Items, isClear);
        }

        public void SendToExpenseInvoice(ExpenseInvoice document, bool isClear)
        {
            Fill(document.Items, isClear);
        }

        public void SendToFSReceipt(FSReceipt document, bool isClear)
        {
            FillFS(document.Items, isClear);
        }

        public void SendToFSExpense(FSExpense document, bool isClear)
        {
            FillFS(document.Items, isClear);
        }

        public void SendToMnrProductCompliance(MnrProductComplianceCatalog document, bool isClear)
        {
            Fill(document.Items, isClear);
        }

        /// <summary>As Fill; FS rows keep the invoice currency in Currency.</summary>
        private void FillFS(ProductItems items, bool isClear)
        {
            Fill(items, isClear);
            // Runs over every product in the list, including ones kept when isClear is false.
            // Currency keeps its value when set; otherwise it takes the invoice currency.
            foreach (Product product in items) product.Currency = product.Currency ?? product.InvCurrency;
        }

        private void Fill(ProductItems items, bool isClear)
        {
            // Only columns mapped to a real parameter that ParameterInfo.IsImportable accepts are
            // read; unmapped columns are ignored.
            var columns = table.Columns.OfType<ExDataColumn>()
                .Where(c => c.ParameterInfo != null && c.ParameterInfo.ParameterType != ParameterType.None && ParameterInfo.IsImportable(c.ParameterInfo.ParameterType))
                .ToList();
            // StartRowImport is 1-based; the rows above it are headers.
            var rows = table.Rows.Cast<DataRow>().Skip(Math.Max(table.StartRowImport, 1) - 1).Where(r => r.RowState != DataRowState.Deleted).ToList();

            // The whole clear-and-add runs inside one update bracket; the finally closes it even
            // when a row throws.
            items.BeginUpdate();
            try
            {
                if (isClear) items.Clear();

                // With 0 rows nothing is added, and no progress is raised.
                for (int i = 0; i < rows.Count && !isInterrupt; i++)
                {
                    // Add() appends a new product to the list first; FillProduct then sets its
                    // values in place.
                    FillProduct(items.Add(), rows[i], columns, table);
                    // Integer percent of rows done, e.g. 3 rows give 33, 66 and 100. rows.Count is
                    // non-zero inside the loop.
                    ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((i + 1) * 100 / rows.Count, null));
                }
            }
            finally
            {
                items.EndUpdate();
            }
        }

        private static void FillProduct(Product product, DataRow row, List<ExDataColumn> columns, ExDataTable table)
        {
            // Container cells are collected across all columns and turned into containers only
            // once the row is read.
            var containerCells = new List<CellDataType>();
            foreach (var column in columns)
            {
                // Skips a cell holding no CellDataType, and any cell marked Error; other error
                // states are still imported.
                if (!(row[column] is CellDataType cell) || cell.ErrortType == ErrortType.Error) continue;

                var info = column.ParameterInfo;
                // Container parameters are never set one by one; they only go to the builder.
                if (IsContainerParameter(info.ParameterType))
                {
                    containerCells.Add(cell);
                    continue;
                }

                // The columns of a group give one value, their values joined, set by the group's
                // first column.
                var group = table.GetGroup(info.ParameterType);
                // Example: in a group of columns A and B, A sets the joined value and B is
                // skipped.
                if (group != null && group.Columns.Contains(column) && group.Columns[0] != column) continue;

                // Outside a group, the cell's own checked value is used.
                object value = group != null && group.Columns.Contains(column) ? group.GetValue(row) : cell.ValidValue;
                // A null or blank value leaves that parameter as the new product has it.
                if (value == null || value is string text && string.IsNullOrWhiteSpace(text)) continue;

                // Country, currency and unit cells (box 40's too) hold the ID of the catalog entry their
                // check found; a unit is in the units catalog or in the 1C one.
                if (info.ParameterType == ParameterType.OriginCountry)
                    product.Country = Context.SessionManager.Catalogs.Country.GetById((Guid)value);
                else if (info.ParameterType == ParameterType.G40Country)
                    product.G40Country = Context.SessionManager.Catalogs.Country.GetById((Guid)value);
                else if (info.ParameterType == ParameterType.InvoiceCostCurrency)
                    product.InvCurrency = Context.SessionManager.Catalogs.Currency.GetById((Guid)value);
                else if (info.ParameterType == ParameterType.QtyTranspUnit || info.ParameterType == ParameterType.G40Unit)
                {
                    // The casts assume the cell check stored a Guid; a unit not in the units
                    // catalog is looked up in the 1C catalog.
                    var unit = Context.SessionManager.Catalogs.Unit.ContainsKey((Guid)value) ? Context.SessionManager.Catalogs.Unit.GetById((Guid)value) : Context.SessionManager.Catalogs.Unit1C.GetById((Guid)value);
                    // One lookup serves both unit parameters; the parameter type picks the
                    // property.
                    if (info.ParameterType == ParameterType.QtyTranspUnit) product.Unit = unit; else product.G40Unit = unit;
                }
                else if (info.ParameterType == ParameterType.Cost)
                    product.Cost = (decimal?)value;
                else if (info.ParameterType == ParameterType.GoodsUserField)
                    UserFieldsHelper.SetData(product.UserFieldsObject, info.UserFieldName, value);
                else
                    product.SetValue(info.ParameterType, info.ParameterType == ParameterType.UserField ? info.UserFieldName : string.Empty, value);
            }

            var containers = ContainerImportBuilder.Build(containerCells);
            // With no container numbers in the row, SetContainers is not called at all.
            if (containers.Count > 0) product.SetContainers(containers);
        }

        private static bool IsContainerParameter(ParameterType parameterType)
        {
            // The five parameter types that FillProduct routes to ContainerImportBuilder instead
            // of setting them.
            return parameterType == ParameterType.ContainerNumber
                || parameterType == ParameterType.ContainerTypeCode
                || parameterType == ParameterType.ContainerSizeCodes
                || parameterType == ParameterType.ContainerFullIndicator
                || parameterType == ParameterType.ContainerFullIndicatorCode;
        }

        /// <summary>
        /// Adds a presented document for every row (from the start row on) that has a document
        /// code, a name and a number; the other mapped columns give its dates, comment and issue
        /// country. The documents are stored and added to the list; returns their number.
        /// </summary>
        public int AddPresentedDocuments(ICollection<Document> documents, SqlConnection connection)
        {
            // Unlike Fill, there is no IsImportable filter here; the switch below picks the
            // columns it knows.
            var columns = table.Columns.OfType<ExDataColumn>()
                .Where(c => c.ParameterInfo != null && c.ParameterInfo.ParameterType != ParameterType.None)
                .ToList();
            var rows = table.Rows.Cast<DataRow>().Skip(Math.Max(table.StartRowImport, 1) - 1).Where(r => r.RowState != DataRowState.Deleted).ToList();
            var catalogs = Context.SessionManager.Catalogs;
            // One PDContext per call saves every accepted document.
            var pdContext = new PDContext(Context.SessionManager);

            int count = 0;
            for (int i = 0; i < rows.Count && !isInterrupt; i++)
            {
                var document = new Document();
                foreach (var column in columns)
                {
                    // Also skips cells with a null checked value, so such a cell leaves that
                    // property unset.
                    if (!(rows[i][column] is CellDataType cell) || cell.ErrortType == ErrortType.Error || cell.ValidValue == null) continue;

                    object value = cell.ValidValue;
                    // The trimmed text form serves the name, number and comment, and the code and
                    // country lookups.
                    string text = Convert.ToString(value).Trim();
                    switch (column.ParameterInfo.ParameterType)
                    {
                        case ParameterType.PresentedDocumentCode:
                            // A cell may already hold a DocumentCode. Otherwise the first catalog
                            // code equal to the text is taken, and no match leaves the ID null, so
                            // the row is skipped.
                            var code = value as DocumentCode ?? catalogs.DocumentCodeCatalog.GetAllOrdered().FirstOrDefault(c => c.Code == text);
                            document.DocumentCodeID = code?.ID;
                            break;
                        case ParameterType.PresentedDocumentName:
                            document.Name = text;
                            break;
                        case ParameterType.PresentedDocumentNumber:
                            document.Number = text;
                            break;
                        case ParameterType.PresentedDocumentDate:
                            // ToDate turns a date, date text or OLE Automation number into a date;
                            // anything else gives null.
                            document.Date = ToDate(value);
                            break;
                        case ParameterType.PresentedDocumentStartDate:
                            document.StartDate = ToDate(value);
                            break;
                        case ParameterType.PresentedDocumentStopDate:
                            document.StopDate = ToDate(value);
                            break;
                        case ParameterType.PresentedDocumentComment:
                            document.Comment = text;
                            break;
                        case ParameterType.PresentedDocumentIssueCountry:
                            // A Country value is used as is; otherwise the text is looked up as a
                            // country code.
                            var country = value as Country ?? catalogs.Country.GetByCode(text);
                            document.IssueCountryID = country?.ID;
                            break;
                    }
                }

                // Progress is raised before the check below, so skipped rows still advance the
                // percent.
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((i + 1) * 100 / rows.Count, null));
                // A row lacking any of the three required values is dropped without being saved.
                if (document.DocumentCodeID == null || string.IsNullOrWhiteSpace(document.Name) || string.IsNullOrWhiteSpace(document.Number))
                    continue;

                // Saved before it is added to the list. If the save throws, the list and count
                // stay as they were.
                pdContext.SaveDocument(document);
                documents.Add(document);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Saves an ENS TRU identifier for every row (from the start row on) that has an
        /// identifier; the name and comment columns give its name and comment. An identifier
        /// already in the list is updated, a new one is added to the list. Returns the number of
        /// rows saved.
        /// </summary>
        public int AddEnsTruIdentifiers(ICollection<EnsTruIdentifier> identifiers, Action<EnsTruIdentifier> save)
        {
            // Every mapped column is read; only the three ENS TRU types are used.
            var columns = table.Columns.OfType<ExDataColumn>().Where(c => c.ParameterInfo != null).ToList();
            var rows = table.Rows.Cast<DataRow>().Skip(Math.Max(table.StartRowImport, 1) - 1).Where(r => r.RowState != DataRowState.Deleted).ToList();

            int count = 0;
            for (int i = 0; i < rows.Count && !isInterrupt; i++)
            {
                // When two columns share a type, the later column in table order wins.
                string identifier = null, name = null, comment = null;
                foreach (var column in columns)
                {
                    if (!(rows[i][column] is CellDataType cell) || cell.ErrortType == ErrortType.Error || cell.ValidValue == null) continue;

                    string text = Convert.ToString(cell.ValidValue).Trim();
                    if (column.ParameterInfo.ParameterType == ParameterType.EnsTruIdentifier)
                        identifier = text;
                    else if (column.ParameterInfo.ParameterType == ParameterType.EnsTruName)
                        name = text;
                    else if (column.ParameterInfo.ParameterType == ParameterType.EnsTruComment)
                        comment = text;
                }

                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((i + 1) * 100 / rows.Count, null));
                // A row whose identifier is missing, or empty after trimming, is counted in
                // progress but not saved.
                if (string.IsNullOrEmpty(identifier))
                    continue;

                // Matched by ordinal, case-sensitive string equality on the trimmed identifier.
                var item = identifiers.FirstOrDefault(e => e.Identifier == identifier);
                var isNew = item == null;
                if (isNew)
                    item = new EnsTruIdentifier { Identifier = identifier, Name = "", Comment = "" };
                // A missing name or comment column keeps the stored value. A new item starts with
                // empty strings, so both end up non-null.
                item.Name = name ?? item.Name;
                item.Comment = comment ?? item.Comment;

                // The caller's save runs before a new item joins the list, so a failed save leaves
                // the list unchanged.
                save(item);
                if (isNew)
                    identifiers.Add(item);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Tried in order: a DateTime value, text parsed under the current culture, then a number
        /// read as an OLE Automation date.
        /// </summary>
        private static DateTime? ToDate(object value)
        {
            if (value is DateTime date) return date;
            DateTime parsed;
            if (DateTime.TryParse(Convert.ToString(value), out parsed)) return parsed;
            double oaDate;
            if (double.TryParse(Convert.ToString(value), out oaDate)) return DateTime.FromOADate(oaDate);
            return null;
        }

        public void Dispose()
        {
            // Clears all subscribers, so no progress is reported to them afterwards.
            ProgressChanged = null;
        }
    }
}
