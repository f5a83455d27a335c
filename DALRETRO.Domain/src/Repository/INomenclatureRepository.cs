/*
 * Declares storage for Nomenclature documents: list all or by LINQ predicate, fetch by Guid, fully
 * load a given document, save to and load from a file, and read an XDocument.
 */
using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;
using System.Linq.Expressions;
using System.Xml.Linq;
using System;

namespace DALRETRO.Domain.Repository
{
  public interface INomenclatureRepository
  {
    ICollection<Nomenclature> GetDocuments();
    ICollection<Nomenclature> GetDocuments(Expression<Func<Nomenclature, bool>> predicate);
    Nomenclature GetDocumentById(Guid id);
    Nomenclature LoadDocument(Nomenclature document);
    void SaveFile(Nomenclature document, string fileName);
    Nomenclature LoadFile(string fileName);
    Nomenclature LoadXml(XDocument doc);
  }
}
