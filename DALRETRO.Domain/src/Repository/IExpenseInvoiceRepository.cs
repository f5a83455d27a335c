/*
 * Declares storage for ExpenseInvoice documents: listing and filtering, fetch by Guid, full load,
 * file save and load, and reading XML and XD3 files.
 */
using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System.Xml.Linq;
using System;

namespace DALRETRO.Domain.Repository
{
    public interface IExpenseInvoiceRepository
    {
        /// <summary>
        /// Checks for a document by three registration parts and a finished-product name; isHeld
        /// comes back as a second result.
        /// </summary>
        bool DocumentExists(string regNum1, DateTime regNum2, string regNum3, string nameFinishedProduct, out bool isHeld);

        ICollection<ExpenseInvoice> GetDocuments();
        ICollection<ExpenseInvoice> GetDocuments(Expression<Func<ExpenseInvoice, bool>> predicate);
        ExpenseInvoice GetDocumentById(Guid id);
        ExpenseInvoice LoadDocument(ExpenseInvoice document);
        void SaveFile(ExpenseInvoice document, string fileName);
        ExpenseInvoice LoadFile(string fileName);
        ExpenseInvoice LoadXml(XDocument doc);
        ExpenseInvoice LoadXD3File(string fileName);
    }
}
