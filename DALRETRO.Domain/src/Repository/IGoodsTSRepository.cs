/*
 * Declares storage for GoodsTS documents: list all or by LINQ predicate, fetch by Guid, fully load
 * a given document, save to and load from a file, and read an XDocument.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System;

namespace DALRETRO.Domain.Repository
{
    public interface IGoodsTSRepository
    {
        ICollection<GoodsTS> GetDocuments();
        ICollection<GoodsTS> GetDocuments(Expression<Func<GoodsTS, bool>> predicate);
        GoodsTS GetDocumentById(Guid id);
        GoodsTS LoadDocument(GoodsTS document);
        void SaveFile(GoodsTS document, string fileName);
        GoodsTS LoadFile(string fileName);
        GoodsTS LoadXml(XDocument doc);
    }
}
