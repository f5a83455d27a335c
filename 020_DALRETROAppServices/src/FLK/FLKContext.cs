using System.Collections.Generic;
using System.Data.SqlClient;
using DALRETRO.AppServices.FLK.Functions;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.FLK
{
    /// <summary>
    /// Format-logical control of a document before it is saved, posted or sent: runs the FLK
    /// functions over the document's products and gathers their results.
    /// </summary>
    public class FLKContext
    {
        public List<FLKResult> ExecuteFormatDT(FormatDt document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader);
        }

        public List<FLKResult> ExecuteFormatDTForFSExpense(FormatDt document, FSExpense fsExpense, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader);
        }

        public List<FLKResult> ExecuteGoodsTS(GoodsTS document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader);
        }

        public List<FLKResult> ExecuteNomenclature(Nomenclature document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader);
        }

        public List<FLKResult> ExecuteExpressDT(ExpressDT document, int countWarnings, SqlConnection connection)
        {
            var results = Execute(document.Header1);
            results.AddRange(Execute(document.Header2));
            return results;
        }

        public List<FLKResult> ExecuteFSReceipt(FSReceipt document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader);
        }

        public List<FLKResult> ExecuteFSExpense(FSExpense document, int countWarnings, SqlConnection connection, FLKConfig config = null)
        {
            return Execute(document.DocHeader);
        }

        /// <summary>
        /// The differences between a goods row's quantity or unit and its 31.1 rows are shown when
        /// the receipt is loaded (CSRegistryContext.GetCSReceiptQtyTranspLoadWarning) and do not
        /// block posting, so they are not results here.
        /// </summary>
        public List<FLKResult> ExecuteCSReceipt(CSReceipt document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader);
        }

        public List<FLKResult> ExecuteExpenseInvoice(ExpenseInvoice document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader);
        }

        private static List<FLKResult> Execute(DocHeader docHeader)
        {
            var results = new List<FLKResult>();
            if (docHeader == null) return results;

            FLKContainers.Execute(docHeader, results);
            return results;
        }
    }
}
