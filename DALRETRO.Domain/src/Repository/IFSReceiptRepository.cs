/*
 * Declares storage for FSReceipt documents: listing, Guid lookups, full load, file and XML input
 * and output, and XD3 and Keden-format import. It also has an existence check by three
 * registration parts that returns an isHeld result.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml.Linq;
using System;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Repository
{
    public interface IFSReceiptRepository
    {
        ICollection<FSReceipt> GetDocuments();
        ICollection<FSReceipt> GetDocuments(Expression<Func<FSReceipt, bool>> predicate);
        FSReceipt GetDocumentById(Guid id);
        FSReceipt GetDocumentByIdForXD3Merge(Guid id);
        FSReceipt LoadDocument(FSReceipt document);
        void SaveFile(FSReceipt document, string fileName);
        bool DocumentExists(string regNumber1, DateTime regNumber2, string regNumber3, out bool isHeld);
        FSReceipt LoadFile(string fileName);
        FSReceipt LoadXml(XDocument doc);
        /// <summary>
        /// The XD3 and Keden loaders share the same two flags: qtyFromG31 and the engine-ID
        /// assignment flag.
        /// </summary>
        FSReceipt LoadXD3File(string fileName, bool qtyFromG31, bool isAllowAssignEngineIdToFSIdentifier);
        FSReceipt LoadKedenFormatXml(string fileName, bool qtyFromG31, bool isAllowAssignEngineIdToFSIdentifier);
    }
}
