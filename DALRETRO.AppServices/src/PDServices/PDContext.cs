/*
 * Manages accompanying documents and their links to catalog products, and builds a report of the
 * documents that belong to the products of a customs document. Each method that reads or writes
 * the database opens its own unit of work on the stored session and disposes it before returning.
 * Reads use AsNoTracking, so the entities returned are not tracked by any context. Link methods
 * work on ProductDocuments rows, each pairing a product ID with a document ID. The report methods
 * map each product of a document to its catalog row through ProductCatalogContext, read the links
 * of those rows and the documents they name, and join everything in product order. SaveReport then
 * writes such rows to an Excel file.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Document;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.PDServices
{
    /// <summary>
    /// Accompanying documents of products (catalog Catalogs.Documents) and their links to the
    /// products of the product catalog (Documents.ProductDocuments).
    /// </summary>
    public class PDContext
    {
        /// <summary>
        /// The session used by every unit of work opened here.
        /// </summary>
        private readonly SessionManager session;

        public PDContext(SessionManager session)
        {
            this.session = session;
        }

        /// <summary>
        /// Every stored document with its document code, untracked.
        /// </summary>
        public List<Document> GetDocuments()
        {
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                return unitOfWork.GetDbContext().Set<Document>()
                    .Include(d => d.DocumentCode)
                    .AsNoTracking()
                    .ToList();
            }
        }

        /// <summary>
        /// Adds the document, or updates it when one with its ID is stored.
        /// </summary>
        public void SaveDocument(Document document)
        {
            // A new document gets its ID here, so the existence check below and the saved row use
            // the same ID.
            if (document.ID == Guid.Empty)
            {
                document.ID = Guid.NewGuid();
            }
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                DbContext context = unitOfWork.GetDbContext();
                Guid id = document.ID;
                // The check runs against the database; the state then tells the repository to
                // insert or update.
                bool exists = context.Set<Document>().Any(d => d.ID == id);
                document.State = exists ? PersistentState.Modified : PersistentState.Added;
                unitOfWork.DocumentsRepository().SaveObject(document);
                unitOfWork.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes the documents with their links to products.
        /// </summary>
        public void DeleteDocuments(List<Document> documents)
        {
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                DbContext context = unitOfWork.GetDbContext();
                List<Guid> ids = documents.Select(d => d.ID).ToList();
                // Links and documents are removed in a single SaveChanges, so no link is left
                // naming a removed document. IDs that are not stored are ignored.
                context.Set<ProductDocuments>().RemoveRange(context.Set<ProductDocuments>().Where(l => ids.Contains(l.DocumentID)));
                context.Set<Document>().RemoveRange(context.Set<Document>().Where(d => ids.Contains(d.ID)));
                context.SaveChanges();
            }
        }

        /// <summary>
        /// True when at least one product is linked to the document.
        /// </summary>
        public bool IsAttachedDocument(Document document)
        {
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                Guid id = document.ID;
                return unitOfWork.GetDbContext().Set<ProductDocuments>().Any(l => l.DocumentID == id);
            }
        }

        /// <summary>
        /// Number of link rows for the product; duplicate links are each counted.
        /// </summary>
        public int GetCountDocumentsByProduct(Guid productId)
        {
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                return unitOfWork.GetDbContext().Set<ProductDocuments>().Count(l => l.ProductID == productId);
            }
        }

        /// <summary>
        /// The documents of the list linked to the products: to any of them, or with
        /// <paramref name="commonOnly"/> to every one of them.
        /// </summary>
        public List<Document> GetDocumentsByProducts(List<Guid> productIds, IEnumerable<Document> documents, bool commonOnly)
        {
            // The links of any of the products; with an empty product list there are none, so the
            // result is empty either way.
            List<ProductDocuments> links = GetLinks(productIds);
            IEnumerable<Guid> documentIds;
            if (commonOnly)
            {
                // For example, with products A and B, document X linked to both is kept, while
                // document Y linked only to A is dropped.
                List<Guid> distinctProducts = productIds.Distinct().ToList();
                documentIds = links.GroupBy(l => l.DocumentID)
                    .Where(g => distinctProducts.All(p => g.Any(l => l.ProductID == p)))
                    .Select(g => g.Key);
            }
            else
            {
                documentIds = links.Select(l => l.DocumentID);
            }
            // The result keeps the order and the objects of the documents argument; documents not
            // in that list are never returned, even when linked.
            var ids = new HashSet<Guid>(documentIds);
            return documents.Where(d => ids.Contains(d.ID)).ToList();
        }

        /// <summary>
        /// Links every document to every product, leaving links that exist as they are.
        /// </summary>
        public void DoLinkDocumentsToProducts(List<Document> documents, List<Guid> productIds)
        {
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                DbContext context = unitOfWork.GetDbContext();
                List<Guid> documentIds = documents.Select(d => d.ID).ToList();
                // Existing links between the given products and documents are read once. ToList
                // runs the query first, so the tuples are built in memory.
                var existing = new HashSet<Tuple<Guid, Guid>>(context.Set<ProductDocuments>()
                    .Where(l => productIds.Contains(l.ProductID) && documentIds.Contains(l.DocumentID))
                    .ToList()
                    .Select(l => Tuple.Create(l.ProductID, l.DocumentID)));
                foreach (Guid productId in productIds.Distinct())
                {
                    foreach (Guid documentId in documentIds.Distinct())
                    {
                        // HashSet.Add returns false both for stored pairs and for pairs already
                        // added in this loop, so each pair is added only once. For example, 2
                        // products and 3 documents with one existing link give 5 new rows.
                        if (existing.Add(Tuple.Create(productId, documentId)))
                        {
                            context.Set<ProductDocuments>().Add(new ProductDocuments { ID = Guid.NewGuid(), ProductID = productId, DocumentID = documentId });
                        }
                    }
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Removes only links between a listed product and a listed document; other links of those
        /// products or documents stay.
        /// </summary>
        public void DoUnlinkDocuments(List<Document> documents, List<Guid> productIds)
        {
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                DbContext context = unitOfWork.GetDbContext();
                List<Guid> documentIds = documents.Select(d => d.ID).ToList();
                context.Set<ProductDocuments>().RemoveRange(context.Set<ProductDocuments>()
                    .Where(l => productIds.Contains(l.ProductID) && documentIds.Contains(l.DocumentID)));
                context.SaveChanges();
            }
        }

        /// <summary>
        /// One row per product of the document and document linked to it, in product order.
        /// Documents are linked to the product's catalog row (same article and manufacturer).
        /// </summary>
        public List<ProductDocumentItem> GetProductDocumentItems(DocHeader docHeader)
        {
            // Products sorted by position, with unnumbered ones last.
            List<Product> products = GetProducts(docHeader);
            // Keys are the document's product IDs, values their catalog row IDs.
            Dictionary<Guid, Guid> catalogIds = GetCatalogIds(docHeader);
            // Distinct, because several products of the document can share one catalog row.
            List<ProductDocuments> links = GetLinks(catalogIds.Values.Distinct().ToList());
            Dictionary<Guid, Document> documents = GetDocuments(links.Select(l => l.DocumentID).Distinct().ToList());
            return BuildItems(products, catalogIds, links, documents);
        }

        /// <summary>
        /// The products of the document that have no document linked to their catalog row.
        /// </summary>
        public List<ProductDocumentItem> GetProductDocumentItemsWoDocuments(DocHeader docHeader)
        {
            List<Product> products = GetProducts(docHeader);
            Dictionary<Guid, Guid> catalogIds = GetCatalogIds(docHeader);
            // Catalog rows with at least one link. A product is listed, with a null document, when
            // it has no catalog row or its row has no links.
            var linked = new HashSet<Guid>(GetLinks(catalogIds.Values.Distinct().ToList()).Select(l => l.ProductID));
            return products.Where(p => !catalogIds.ContainsKey(p.ID) || !linked.Contains(catalogIds[p.ID]))
                .Select(p => new ProductDocumentItem(p, null)).ToList();
        }

        /// <summary>
        /// Rows of the report from the links that were read: each product with each of the
        /// documents of its catalog row, in product order.
        /// </summary>
        private static List<ProductDocumentItem> BuildItems(List<Product> products, Dictionary<Guid, Guid> catalogIds,
            List<ProductDocuments> links, Dictionary<Guid, Document> documents)
        {
            var result = new List<ProductDocumentItem>();
            // Products without a catalog row are skipped. A product with several documents gives
            // one row per document, and a link whose document was not read adds no row.
            foreach (Product product in products.Where(p => catalogIds.ContainsKey(p.ID)))
            {
                foreach (ProductDocuments link in links.Where(l => l.ProductID == catalogIds[product.ID]))
                {
                    Document document;
                    if (documents.TryGetValue(link.DocumentID, out document))
                    {
                        result.Add(new ProductDocumentItem(product, document));
                    }
                }
            }
            return result;
        }

        public string GetExcelFileName(string documentNumber)
        {
            string name = "Документы по товарам " + documentNumber;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name + ".xlsx";
        }

        /// <summary>
        /// Writes the rows to an Excel file, in the order of the grouping chosen.
        /// </summary>
        public void SaveReport(List<ProductDocumentItem> items, string documentName, DateTime date, PDReportGroupType groupType, string fileName)
        {
            // A null list gives a report with only the title and headers.
            IEnumerable<ProductDocumentItem> rows = items ?? new List<ProductDocumentItem>();
            // Any other grouping keeps the rows in the order given.
            switch (groupType)
            {
                case PDReportGroupType.Document:
                    // Rows without a document, or whose text is null, come first, since OrderBy
                    // puts null strings before others.
                    rows = rows.OrderBy(i => i.Document?.StringValue);
                    break;
                case PDReportGroupType.DocumentCode:
                    rows = rows.OrderBy(i => i.Document?.DocumentCode?.Code);
                    break;
                case PDReportGroupType.Product:
                    // Rows whose product has no position come first.
                    rows = rows.OrderBy(i => i.Product.Position);
                    break;
            }

            using (var workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("Отчет");
                sheet.Cell(1, 1).SetValue("Документы по товарам");
                sheet.Cell(2, 1).SetValue(documentName + " от " + date.ToString("dd.MM.yyyy"));
                string[] titles = { "№", "Код ТН ВЭД", "Артикул", "Производитель", "Наименование", "Код документа", "Документ", "Комментарий" };
                for (int i = 0; i < titles.Length; i++)
                {
                    sheet.Cell(4, i + 1).SetValue(titles[i]);
                }
                sheet.Row(4).Style.Font.Bold = true;

                // Data starts on row 5, just under the header row 4.
                int row = 5;
                foreach (ProductDocumentItem item in rows)
                {
                    sheet.Cell(row, 1).SetValue(item.Product.Position);
                    sheet.Cell(row, 2).SetValue(item.Product.TnvedCode);
                    sheet.Cell(row, 3).SetValue(item.Product.Article);
                    sheet.Cell(row, 4).SetValue(item.Product.Manufacturer);
                    sheet.Cell(row, 5).SetValue(item.Product.Name);
                    // The document columns stay empty for rows of products without documents, such
                    // as those from GetProductDocumentItemsWoDocuments.
                    sheet.Cell(row, 6).SetValue(item.Document?.DocumentCode?.Code);
                    sheet.Cell(row, 7).SetValue(item.Document?.StringValue);
                    sheet.Cell(row, 8).SetValue(item.Document?.CommentValue);
                    row++;
                }
                workbook.SaveAs(fileName);
            }
        }

        private static List<Product> GetProducts(DocHeader docHeader)
        {
            // Nulls are mapped to int.MaxValue, so unnumbered products sort last.
            return docHeader.Products.OrderBy(p => p.Position ?? int.MaxValue).ToList();
        }

        /// <summary>
        /// The catalog row ID of each product of the document that has one.
        /// </summary>
        private Dictionary<Guid, Guid> GetCatalogIds(DocHeader docHeader)
        {
            // Keeps each entry's key and takes the ID of its catalog row value.
            return new ProductCatalogContext(session).GetProductCatalogsByDocument(docHeader, false)
                .ToDictionary(p => p.Key, p => p.Value.ID);
        }

        /// <summary>
        /// Untracked links whose product ID is in the list; an empty list gives none.
        /// </summary>
        private List<ProductDocuments> GetLinks(List<Guid> productIds)
        {
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                return unitOfWork.GetDbContext().Set<ProductDocuments>()
                    .Where(l => productIds.Contains(l.ProductID))
                    .AsNoTracking()
                    .ToList();
            }
        }

        private Dictionary<Guid, Document> GetDocuments(List<Guid> ids)
        {
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                // Documents keyed by ID with their codes loaded; IDs that are not stored are
                // simply missing from the result.
                return unitOfWork.GetDbContext().Set<Document>()
                    .Include(d => d.DocumentCode)
                    .Where(d => ids.Contains(d.ID))
                    .AsNoTracking()
                    .ToDictionary(d => d.ID);
            }
        }
    }
}
