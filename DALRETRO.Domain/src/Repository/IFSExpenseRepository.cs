/*
 * Declares storage for FSExpense documents, with listing, Guid lookups, full load, and file and
 * XML input and output. It adds XD3 and Keden-format import and a count of reserved documents on a
 * given date.
 */
using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System.Xml.Linq;
using System;

namespace DALRETRO.Domain.Repository
{
    public interface IFSExpenseRepository
    {
        /// <summary>
        /// Returns whether the document exists and reports isHeld through an out parameter.
        /// </summary>
        bool DocumentExists(string regNum1, DateTime regNum2, string regNum3, out bool isHeld);

        ICollection<FSExpense> GetDocuments();
        ICollection<FSExpense> GetDocuments(Expression<Func<FSExpense, bool>> predicate);
        FSExpense             GetDocumentById(Guid id);
        FSExpense             GetDocumentByIdForXD3Merge(Guid id);
        FSExpense             LoadDocument(FSExpense document);
        void SaveFile(FSExpense document, string fileName);
        FSExpense LoadFile(string fileName);
        FSExpense LoadXml(XDocument doc);
        /// <summary>
        /// The XD3 and Keden loaders take the same flag on assigning the article to the identifier.
        /// </summary>
        FSExpense LoadXD3File(string fileName, bool isAllowAssignArticleToFSIdentifier);
        FSExpense LoadKedenFormatXml(string fileName, bool isAllowAssignArticleToFSIdentifier);

        /// <summary>
        /// Количество документов на складах, по состоянию на дату
        /// </summary>
        /// <param name="date">дата необходимой информации</param>
        int CountReservedDocuments(DateTime date);
    }
}
