/*
 * Declares how CSReceipt documents are listed (all or by LINQ predicate), fetched by Guid and
 * fully loaded. It also covers saving them to files and reading them from files, XML and XD3
 * files.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System;

namespace DALRETRO.Domain.Repository
{
    public interface ICSReceiptRepository
    {
        ICollection<CSReceipt> GetDocuments();
        ICollection<CSReceipt> GetDocuments(Expression<Func<CSReceipt, bool>> predicate);
        CSReceipt GetDocumentById(Guid id);
        CSReceipt LoadDocument(CSReceipt document);
        void SaveFile(CSReceipt document, string fileName);
        CSReceipt LoadFile(string fileName);
        CSReceipt LoadXml(XDocument doc);
        /// <summary>
        /// Obsolete with error set to true, so any call to it fails to compile.
        /// </summary>
        [Obsolete("LoadXD3File не поддерживает структуру parent/child. Используйте LoadXD3FileV2.", true)]
        CSReceipt LoadXD3File(string fileName);
        CSReceipt LoadXD3FileV2(string fileName, bool isAllowAssignEngineIdToFSIdentifier);
    }
}
