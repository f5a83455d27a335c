/*
 * Declares storage for FormatDt documents: listing, Guid lookups, full load, file and XML input
 * and output, and a count of reserved documents on a date. It adds PrepareDocument and
 * AfterLoadXml as separate steps.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System;

namespace DALRETRO.Domain.Repository
{
    public interface IFormatDtRepository
    {
        ICollection<FormatDt> GetDocuments();
        ICollection<FormatDt> GetDocuments(Expression<Func<FormatDt, bool>> predicate);
        FormatDt GetDocumentById(Guid id);
        FormatDt GetDocumentByIdForXD3Merge(Guid id);
        FormatDt LoadDocument(FormatDt document);
        void PrepareDocument(FormatDt document);
        void SaveFile(FormatDt document, string fileName);
        FormatDt LoadFile(string fileName);
        FormatDt LoadXml(XDocument doc);
        /// <summary>
        /// Returns a FormatDt, unlike PrepareDocument, which returns nothing.
        /// </summary>
        FormatDt AfterLoadXml(FormatDt document);
        FormatDt LoadCSExpenseXD3File(string fileName, bool ignoreIm70Procedure);

        /// <summary>
        /// Количество документов на складах, по состоянию на дату
        /// </summary>
        /// <param name="date">дата необходимой информации</param>
        int CountReservedDocuments(DateTime date);
    }
}
