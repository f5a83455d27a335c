using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.AppServices.FLK.Functions;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.FLK
{
    /// <summary>
    /// Format-logical control of a document before it is saved, posted or sent: runs the FLK
    /// functions over the document's products and gathers their results. The warnings of the
    /// document's errors navigator are one result that lets the user go on; the remains of an
    /// expense are those its recalculation (FSRegistryContext.RecalcFSExpense,
    /// CSRegistryContext.RecalcCSExpense) wrote to its rows before the check.
    /// </summary>
    public class FLKContext
    {
        public List<FLKResult> ExecuteFormatDT(FormatDt document, int countWarnings, SqlConnection connection)
        {
            var results = Execute(document.DocHeader, countWarnings);
            // The write-off control of a customs-storage expense: a row beyond the remains stops it.
            if (document.UseFLKCSExpense)
                AddBeyondRemains(document.Items.Where(p => !p.IsCSValidQtyAfterWriteOff), false, results);
            return results;
        }

        public List<FLKResult> ExecuteFormatDTForFSExpense(FormatDt document, FSExpense fsExpense, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader, countWarnings);
        }

        public List<FLKResult> ExecuteGoodsTS(GoodsTS document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader, countWarnings);
        }

        public List<FLKResult> ExecuteNomenclature(Nomenclature document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader, countWarnings);
        }

        public List<FLKResult> ExecuteExpressDT(ExpressDT document, int countWarnings, SqlConnection connection)
        {
            var results = Execute(document.Header1, countWarnings);
            results.AddRange(Execute(document.Header2, 0));
            return results;
        }

        public List<FLKResult> ExecuteFSReceipt(FSReceipt document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader, countWarnings);
        }

        /// <summary>
        /// A reserve (CheckRegNum3 off) has no DT number yet. The rows beyond the free-store
        /// remains are FLK2 results that let the user go on: the reserve leaves them out.
        /// </summary>
        public List<FLKResult> ExecuteFSExpense(FSExpense document, int countWarnings, SqlConnection connection, FLKConfig config = null)
        {
            var results = Execute(document.DocHeader, countWarnings);
            if ((config ?? new FLKConfig()).CheckRegNum3 && string.IsNullOrWhiteSpace(document.RegNum3))
                results.Add(new FLKResult("Не указан номер ДТ (третья часть регистрационного номера)", null, true));
            AddBeyondRemains(document.Items.Where(p => !p.IsFSValidQtyAfterWriteOff), true, results);
            return results;
        }

        /// <summary>
        /// The differences between a goods row's quantity or unit and its 31.1 rows are shown when
        /// the receipt is loaded (CSRegistryContext.GetCSReceiptQtyTranspLoadWarning) and do not
        /// block posting, so they are not results here.
        /// </summary>
        public List<FLKResult> ExecuteCSReceipt(CSReceipt document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader, countWarnings);
        }

        public List<FLKResult> ExecuteExpenseInvoice(ExpenseInvoice document, int countWarnings, SqlConnection connection)
        {
            return Execute(document.DocHeader, countWarnings);
        }

        private static List<FLKResult> Execute(DocHeader docHeader, int countWarnings)
        {
            var results = new List<FLKResult>();
            if (countWarnings > 0)
                results.Add(new FLKResult("Предупреждений в документе: " + countWarnings));
            if (docHeader == null) return results;

            FLKContainers.Execute(docHeader, results);
            return results;
        }

        private static void AddBeyondRemains(IEnumerable<Product> products, bool allowContinue, List<FLKResult> results)
        {
            var list = products.ToList();
            if (list.Count == 0) return;

            results.Add(new FLKResult("Количество списания больше остатка на складе", list) { Area = FLKArea.FLK2, AllowContinue = allowContinue });
        }
    }
}
