/*
 * Declares storage for PurchaseInvoicePT documents: list all or by LINQ predicate, fetch by Guid,
 * fully load a given document, save to and load from a file, and read an XDocument.
 */
using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System.Xml.Linq;
using System;

namespace DALRETRO.Domain.Repository
{
    public interface IPurchaseInvoicePTRepository
    {
        ICollection<PurchaseInvoicePT> GetDocuments();
        ICollection<PurchaseInvoicePT> GetDocuments(Expression<Func<PurchaseInvoicePT, bool>> predicate);
        PurchaseInvoicePT GetDocumentById(Guid id);
        PurchaseInvoicePT LoadDocument(PurchaseInvoicePT document);
        void SaveFile(PurchaseInvoicePT document, string fileName);
        PurchaseInvoicePT LoadFile(string fileName);
        PurchaseInvoicePT LoadXml(XDocument doc);
    }
}
