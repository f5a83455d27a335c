using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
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
        private const string ImportName = "Импорт";

        private readonly ExDataTable table;
        private volatile bool isInterrupt;

        public ImportDocument(ExDataTable table)
        {
            this.table = table;
        }

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Stops filling after the row being filled.
        /// </summary>
        public void DoInterrupt()
        {
            isInterrupt = true;
        }

        public Specification CreateSpecification()
        {
            var document = Context.CreateSpecification(ImportName);
            Fill(document.Items, false);
            return document;
        }

        public FormatDt CreateFormatDt(bool needGrouping, string schemaTag)
        {
            var document = Context.CreateFormatDt(ImportName);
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
            document.ImportSchemaTag = schemaTag;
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
            Fill(document.Items, isClear);
        }

        public void SendToFSExpense(FSExpense document, bool isClear)
        {
            Fill(document.Items, isClear);
        }

        public void SendToMnrProductCompliance(MnrProductComplianceCatalog document, bool isClear)
        {
            Fill(document.Items, isClear);
        }

        private void Fill(ProductItems items, bool isClear)
        {
            var columns = table.Columns.OfType<ExDataColumn>()
                .Where(c => c.ParameterInfo != null && c.ParameterInfo.ParameterType != ParameterType.None)
                .ToList();
            // StartRowImport is 1-based; the rows above it are headers.
            var rows = table.Rows.Cast<DataRow>().Skip(Math.Max(table.StartRowImport, 1) - 1).Where(r => r.RowState != DataRowState.Deleted).ToList();

            items.BeginUpdate();
            try
            {
                if (isClear) items.Clear();

                for (int i = 0; i < rows.Count && !isInterrupt; i++)
                {
                    FillProduct(items.Add(), rows[i], columns);
                    ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((i + 1) * 100 / rows.Count, null));
                }
            }
            finally
            {
                items.EndUpdate();
            }
        }

        private static void FillProduct(Product product, DataRow row, List<ExDataColumn> columns)
        {
            var containerCells = new List<CellDataType>();
            foreach (var column in columns)
            {
                if (!(row[column] is CellDataType cell) || cell.ErrortType == ErrortType.Error) continue;

                var info = column.ParameterInfo;
                if (IsContainerParameter(info.ParameterType))
                {
                    containerCells.Add(cell);
                    continue;
                }

                object value = cell.ValidValue;
                if (value == null || value is string text && string.IsNullOrWhiteSpace(text)) continue;

                product.SetValue(info.ParameterType, info.ParameterType == ParameterType.UserField ? info.UserFieldName : string.Empty, value);
            }

            var containers = ContainerImportBuilder.Build(containerCells);
            if (containers.Count > 0) product.SetContainers(containers);
        }

        private static bool IsContainerParameter(ParameterType parameterType)
        {
            return parameterType == ParameterType.ContainerNumber
                || parameterType == ParameterType.ContainerTypeCode
                || parameterType == ParameterType.ContainerSizeCodes
                || parameterType == ParameterType.ContainerFullIndicator
                || parameterType == ParameterType.ContainerFullIndicatorCode;
        }

        public void Dispose()
        {
            ProgressChanged = null;
        }
    }
}
