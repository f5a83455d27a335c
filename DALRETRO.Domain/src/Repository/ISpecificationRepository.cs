/*
 * Declares storage for Specification documents: list all or by LINQ predicate, fetch by Guid,
 * fully load a given document, save to and load from a file, and read an XDocument.
 */
using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System.Xml.Linq;
using System;

namespace DALRETRO.Domain.Repository
{
    public interface ISpecificationRepository
    {
        ICollection<Specification> GetDocuments();
        ICollection<Specification> GetDocuments(Expression<Func<Specification, bool>> predicate);
        Specification GetDocumentById(Guid id);
        Specification LoadDocument(Specification document);
        void SaveFile(Specification document, string fileName);
        Specification LoadFile(string fileName);
        Specification LoadXml(XDocument doc);
    }
}
