/*
 * Declares storage for PurchaseInvoice documents: listing and filtering, fetch by Guid, full load,
 * file save and load, and reading XML and XD3 files.
 */
using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System.Xml.Linq;
using System;

namespace DALRETRO.Domain.Repository
{
    public interface IPurchaseInvoiceRepository
    {
        /// <summary>
        /// Checks for a document by three registration parts; whether it is held comes back through
        /// the out parameter isHeld.
        /// </summary>
        bool DocumentExists(string regNum1, DateTime regNum2, string regNum3, out bool isHeld);

        ICollection<PurchaseInvoice> GetDocuments();
        ICollection<PurchaseInvoice> GetDocuments(Expression<Func<PurchaseInvoice, bool>> predicate);
        PurchaseInvoice GetDocumentById(Guid id);
        PurchaseInvoice LoadDocument(PurchaseInvoice document);
        void SaveFile(PurchaseInvoice document, string fileName);
        PurchaseInvoice LoadFile(string fileName);
        PurchaseInvoice LoadXml(XDocument doc);
        PurchaseInvoice LoadXD3File(string fileName);
    }
}
