/*
 * Declares storage for ExpressDT documents: list all or by LINQ predicate, fetch by Guid, fully
 * load, save to and load from a file, or read an XDocument.
 */
using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System.Xml.Linq;
using System;

namespace DALRETRO.Domain.Repository
{
    public interface IExpressDTRepository
    {
        ICollection<ExpressDT> GetDocuments();
        ICollection<ExpressDT> GetDocuments(Expression<Func<ExpressDT, bool>> predicate);
        ExpressDT GetDocumentById(Guid id);
        ExpressDT LoadDocument(ExpressDT document);
        void SaveFile(ExpressDT document, string fileName);
        ExpressDT LoadFile(string fileName);
        ExpressDT LoadXml(XDocument doc);
    }
}
