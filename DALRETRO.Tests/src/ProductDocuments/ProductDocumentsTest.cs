/*
 * Integration tests that check product–document catalog queries and link edits against a live
 * database. The class setup deletes and then inserts a fixed set of manufacturers, products,
 * documents and product–document links with known GUIDs, and reloads the manufacturer catalog.
 * Each test calls PDContext or ProductCatalogContext and checks the result, either against the
 * returned lists or with its own SQL on the shared session connection. In the seed data, product 1
 * is linked to documents 1 and 2, product 2 to document 1, and products 3 and 4 and documents 6
 * and 7 start with no links. The class cleanup runs the same delete script so the rows do not
 * remain after the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.AppServices.PDServices;
using DALRETRO.Domain.Models.Document;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Tests.ProductDocuments
{
    [TestClass]
    public class ProductDocumentsTest : BaseDbTest
    {
        /// <summary>
        /// Service under test for document lookup, saving, deleting and linking; it is taken from
        /// the shared Context when each test-class instance is built.
        /// </summary>
        private readonly PDContext context = Context.GetPDContext();
        /// <summary>
        /// Service under test for matching document products against the catalog by manufacturer
        /// name and article.
        /// </summary>
        private readonly ProductCatalogContext productCatalogContext = Context.GetProductCatalogContext();

        /// <summary>
        /// These GUIDs match the Documents.Products rows seeded by InsertData. Products 1 and 2
        /// have links, while products 3 and 4 are used only by the link and unlink tests.
        /// </summary>
        private readonly Guid productId1 = Guid.Parse("7D0F359B-0AA7-4F3F-96A4-31C0F1D27B87");
        private readonly Guid productId2 = Guid.Parse("59D32721-4DA3-495E-B5B3-363E62DA727C");
        private readonly Guid productId3 = Guid.Parse("3EFEDB94-73EF-4226-830C-21F6D300C103");
        private readonly Guid productId4 = Guid.Parse("391F132B-3728-45D8-8515-7CF16378A5A5");

        /// <summary>
        /// Documents 1, 2, 6 and 7 are seeded in Catalogs.Documents. Document 3 is created by
        /// SaveDocumentTest, and documents 4 and 5 are created and then removed by
        /// DeleteDocumentsTest.
        /// </summary>
        private readonly Guid documentId1 = Guid.Parse("CD7AFC24-99DB-4711-BC93-9BEA901B87A2");
        private readonly Guid documentId2 = Guid.Parse("4C459F01-3E5D-4089-8C92-46EF30978E87");
        private readonly Guid documentId3 = Guid.Parse("502EFF6D-787E-465D-80C8-AE13BACB32AE");
        private readonly Guid documentId4 = Guid.Parse("EC8C1DC4-6FD6-4641-9E33-B370AE3CEE47");
        private readonly Guid documentId5 = Guid.Parse("432EB1C5-D48E-4109-A689-31CA3D7F4F28");
        private readonly Guid documentId6 = Guid.Parse("4DEF5033-1238-4D03-9AA4-DB9A62859820");
        private readonly Guid documentId7 = Guid.Parse("F173C054-E1A8-434D-96C6-D7C93AD86B58");

        /// <summary>
        /// Removes every row the tests seed or create by its fixed GUID. Running it before
        /// InsertData lets a rerun start clean even if an earlier run stopped partway.
        /// </summary>
        private static void ClearData()
        {
            using (var cmd = Context.SessionManager.Connection.CreateCommand())
            {
                // Rows that point at other rows go first: ProductDocuments before Products and
                // Documents, and Manufacturers before the ManufacturerNames their NameID refers
                // to. Link rows for documents 6 and 7 are removed by DocumentID because the link
                // tests create them with IDs the script cannot know. The GUID for documents 4 and
                // 5 is not listed, since DeleteDocumentsTest deletes those rows itself.
                cmd.CommandText = @"delete Documents.ProductDocuments
  where ID in ('2450D0DE-F7DF-4A92-AC15-23EECD63C6F0','41B5CD0C-D501-47F6-86D7-E87D275D316D','DF24E016-551B-4508-B165-1BCABF143BB3')
  
  delete Documents.ProductDocuments
  where DocumentID in ('4DEF5033-1238-4D03-9AA4-DB9A62859820', 'F173C054-E1A8-434D-96C6-D7C93AD86B58')
  
  delete Documents.Products
  where ID in ('7D0F359B-0AA7-4F3F-96A4-31C0F1D27B87','59D32721-4DA3-495E-B5B3-363E62DA727C','3EFEDB94-73EF-4226-830C-21F6D300C103','391F132B-3728-45D8-8515-7CF16378A5A5')
  
  delete Catalogs.Documents
  where ID in ('CD7AFC24-99DB-4711-BC93-9BEA901B87A2','4C459F01-3E5D-4089-8C92-46EF30978E87', '502EFF6D-787E-465D-80C8-AE13BACB32AE','4DEF5033-1238-4D03-9AA4-DB9A62859820','F173C054-E1A8-434D-96C6-D7C93AD86B58')

delete Catalogs.Manufacturers where [ID]='1DFC9DB2-28E8-4FDE-9D7F-E85F3F8291C5'
delete Catalogs.Manufacturers where [ID]='F68C9DF7-8AFB-4860-AD36-529063AD4F89'
delete Catalogs.Manufacturers where [ID]='6AA229C1-2AA0-4B5C-AE87-1322957A549F'
delete Catalogs.Manufacturers where [ID]='F04FC793-09D2-4D13-B85D-DD07C73442F2'

delete Catalogs.ManufacturerNames where [ID]='1D69D988-87F1-4CE9-8EC6-66A30592B8E2'
delete Catalogs.ManufacturerNames where [ID]='E528FD8C-BBFE-4154-82EE-A76CE89D44D9'
delete Catalogs.ManufacturerNames where [ID]='10AADBDA-1218-446D-BBB9-712FAD89DD29'
delete Catalogs.ManufacturerNames where [ID]='03EBD0AD-3F11-4059-B562-13A3FFB68F8B'
";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Seeds the fixture in dependency order: names, then manufacturers, then products, then
        /// documents, then the three product–document links.
        /// </summary>
        private static void InsertData()
        {
            using (var cmd = Context.SessionManager.Connection.CreateCommand())
            {
                // "set dateformat ymd" makes literals such as '2013-8-20' read as year-month-day
                // whatever the session language. Each product's Manufacturer text equals the name
                // behind its ManufacturerID, so product 1 is (test_mfc_1, test_art_1). That
                // pairing is what the catalog-matching tests depend on.
                cmd.CommandText = @"set dateformat ymd
  insert Catalogs.ManufacturerNames([ID], [Name]) 
values('1D69D988-87F1-4CE9-8EC6-66A30592B8E2', 'test_mfc_1')
insert Catalogs.ManufacturerNames([ID], [Name]) 
values('E528FD8C-BBFE-4154-82EE-A76CE89D44D9', 'test_mfc_2')
insert Catalogs.ManufacturerNames([ID], [Name]) 
values('10AADBDA-1218-446D-BBB9-712FAD89DD29', 'test_mfc_3')
insert Catalogs.ManufacturerNames([ID], [Name]) 
values('03EBD0AD-3F11-4059-B562-13A3FFB68F8B', 'test_mfc_4')

insert Catalogs.Manufacturers([ID], [NameID])
values('1DFC9DB2-28E8-4FDE-9D7F-E85F3F8291C5', '1D69D988-87F1-4CE9-8EC6-66A30592B8E2')
insert Catalogs.Manufacturers([ID], [NameID])
values('F68C9DF7-8AFB-4860-AD36-529063AD4F89', 'E528FD8C-BBFE-4154-82EE-A76CE89D44D9')
insert Catalogs.Manufacturers([ID], [NameID])
values('6AA229C1-2AA0-4B5C-AE87-1322957A549F', '10AADBDA-1218-446D-BBB9-712FAD89DD29')
insert Catalogs.Manufacturers([ID], [NameID])
values('F04FC793-09D2-4D13-B85D-DD07C73442F2', '03EBD0AD-3F11-4059-B562-13A3FFB68F8B')

  insert Documents.Products(ID,Manufacturer,Article,ManufacturerID)
  values('7D0F359B-0AA7-4F3F-96A4-31C0F1D27B87','test_mfc_1', 'test_art_1', '1DFC9DB2-28E8-4FDE-9D7F-E85F3F8291C5')
  insert Documents.Products(ID,Manufacturer,Article,ManufacturerID)
  values('59D32721-4DA3-495E-B5B3-363E62DA727C','test_mfc_2', 'test_art_2', 'F68C9DF7-8AFB-4860-AD36-529063AD4F89')
  insert Documents.Products(ID,Manufacturer,Article,ManufacturerID)
  values('3EFEDB94-73EF-4226-830C-21F6D300C103','test_mfc_3', 'test_art_3', '6AA229C1-2AA0-4B5C-AE87-1322957A549F')
  insert Documents.Products(ID,Manufacturer,Article,ManufacturerID)
  values('391F132B-3728-45D8-8515-7CF16378A5A5','test_mfc_4', 'test_art_4', 'F04FC793-09D2-4D13-B85D-DD07C73442F2')
  
  insert Catalogs.Documents(ID,IconType,Number,Name,[Date],[StartDate])
  values('CD7AFC24-99DB-4711-BC93-9BEA901B87A2',1,'test_num_1','test_name_1','2013-8-20','2013-8-20')
  insert Catalogs.Documents(ID,IconType,Number,Name,[Date],[StartDate])
  values('4C459F01-3E5D-4089-8C92-46EF30978E87',1,'test_num_2','test_name_2','2013-8-20','2013-8-20')
  insert Catalogs.Documents(ID,IconType,Number,Name,[Date],[StartDate])
  values('4DEF5033-1238-4D03-9AA4-DB9A62859820',1,'test_num_6','test_name_6','2013-8-20','2013-8-20')
  insert Catalogs.Documents(ID,IconType,Number,Name,[Date],[StartDate])
  values('F173C054-E1A8-434D-96C6-D7C93AD86B58',1,'test_num_7','test_name_7','2013-8-20','2013-8-20')
  
  insert Documents.ProductDocuments(ID,ProductID,DocumentID)
  values('2450D0DE-F7DF-4A92-AC15-23EECD63C6F0','7D0F359B-0AA7-4F3F-96A4-31C0F1D27B87','CD7AFC24-99DB-4711-BC93-9BEA901B87A2')
  insert Documents.ProductDocuments(ID,ProductID,DocumentID)
  values('41B5CD0C-D501-47F6-86D7-E87D275D316D','7D0F359B-0AA7-4F3F-96A4-31C0F1D27B87','4C459F01-3E5D-4089-8C92-46EF30978E87')
  insert Documents.ProductDocuments(ID,ProductID,DocumentID)
  values('DF24E016-551B-4508-B165-1BCABF143BB3','59D32721-4DA3-495E-B5B3-363E62DA727C','CD7AFC24-99DB-4711-BC93-9BEA901B87A2')";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs once before any test in the class. Clearing comes before inserting so that leftover
        /// rows with the same GUIDs cannot cause duplicate-key inserts.
        /// </summary>
        [ClassInitialize]
        public static void MyClassInitialize(TestContext testContext)
        {
            ClearData();
            InsertData();
            // The manufacturer catalog kept on the session is reloaded only after the new
            // Manufacturers rows exist, so later lookups by manufacturer name can find test_mfc_1
            // to test_mfc_4.
            Context.SessionManager.Catalogs.ManufacturerCatalog.Reload();
        }

        /// <summary>
        /// Runs once after all tests in the class and removes the seeded rows and any links made to
        /// documents 6 and 7.
        /// </summary>
        [ClassCleanup]
        public static void MyClassCleanup()
        {
            ClearData();
        }

        /// <summary>
        /// Calls GetProductsFromCatalog with every mix of a header filter (null or a header with
        /// products) and a document filter (null or a list). Each time it checks how many results
        /// carry product 1 and product 2.
        /// </summary>
        [TestMethod]
        public void GetProductsFromCatalogTest()
        {
            var docs = new List<Document>();
            var h = new DocHeader();

            // With both filters null, the result must include the seeded products 1 and 2, each
            // exactly once.
            var res = productCatalogContext.GetProductsFromCatalog(null, null);
            if (res.Count(p => p.ID.Equals(productId1)) != 1
                || res.Count(p => p.ID.Equals(productId2)) != 1)
                Assert.Fail("Должны присутствовать productId1 и productId2");

            // Document 1 is linked to both product 1 and product 2, so filtering by it should
            // still return both.
            docs.Add(new Document() { ID = documentId1 });
            res = productCatalogContext.GetProductsFromCatalog(null, docs);
            if (res.Count(p => p.ID.Equals(productId1)) != 1
                || res.Count(p => p.ID.Equals(productId2)) != 1)
                Assert.Fail("Должны присутствовать productId1 и productId2");

            // Adding document 2 widens the filter. Both products stay in the result because
            // product 1 is linked to both documents.
            docs.Add(new Document() { ID = documentId2 });
            res = productCatalogContext.GetProductsFromCatalog(null, docs);
            if (res.Count(p => p.ID.Equals(productId1)) != 1
                || res.Count(p => p.ID.Equals(productId2)) != 1)
                Assert.Fail("Должны присутствовать productId1 и productId2");

            // Clearing and filtering by document 2 alone should leave only product 1, since
            // product 2 is linked to document 1 only.
            docs.Clear();
            docs.Add(new Document() { ID = documentId2 });
            res = productCatalogContext.GetProductsFromCatalog(null, docs);
            if (res.Count(p => p.ID.Equals(productId1)) != 1
                && res.Count(p => p.ID.Equals(productId2)) != 0)
                Assert.Fail("Должн присутствовать только productId1");

            // A header product matching (test_mfc_1, test_art_1) selects product 1 by manufacturer
            // and article; product 2 must not be returned.
            h.Products.Add(new Product() { Manufacturer = "test_mfc_1", Article = "test_art_1" });
            res = productCatalogContext.GetProductsFromCatalog(h, null);
            if (res.Count(p => p.ID.Equals(productId1)) != 1
                || res.Count(p => p.ID.Equals(productId2)) != 0)
                Assert.Fail("Должн присутствовать только productId1");

            // Adding (test_mfc_2, test_art_2) to the header brings product 2 into the result as
            // well.
            h.Products.Add(new Product() { Manufacturer = "test_mfc_2", Article = "test_art_2" });
            res = productCatalogContext.GetProductsFromCatalog(h, null);
            if (res.Count(p => p.ID.Equals(productId1)) != 1
                || res.Count(p => p.ID.Equals(productId2)) != 1)
                Assert.Fail("Должны присутствовать productId1 и productId2");

            // Header and document filters are now combined. Both header products are linked to
            // document 1, so both are expected.
            docs.Clear();
            docs.Add(new Document() { ID = documentId1 });
            res = productCatalogContext.GetProductsFromCatalog(h, docs);
            if (res.Count(p => p.ID.Equals(productId1)) != 1
                || res.Count(p => p.ID.Equals(productId2)) != 1)
                Assert.Fail("Должны присутствовать productId1 и productId2");

            docs.Add(new Document() { ID = documentId2 });
            res = productCatalogContext.GetProductsFromCatalog(h, docs);
            if (res.Count(p => p.ID.Equals(productId1)) != 1
                || res.Count(p => p.ID.Equals(productId2)) != 1)
                Assert.Fail("Должны присутствовать productId1 и productId2");

            // The header still names both products, but document 2 is linked only to product 1.
            docs.Clear();
            docs.Add(new Document() { ID = documentId2 });
            res = productCatalogContext.GetProductsFromCatalog(h, docs);
            if (res.Count(p => p.ID.Equals(productId1)) != 1
                && res.Count(p => p.ID.Equals(productId2)) != 0)
                Assert.Fail("Должн присутствовать только productId1");
        }

        /// <summary>
        /// Checks that IsAllProductsMatchesCatalog returns true only when every header product
        /// matches a catalog row by manufacturer and article.
        /// </summary>
        [TestMethod]
        public void IsAllProductsMatchesCatalogTest()
        {
            var h = new DocHeader();
            h.Products.Add(new Product() { Manufacturer = "test_mfc_1", Article = "test_art_1" });
            h.Products.Add(new Product() { Manufacturer = "test_mfc_2", Article = "test_art_2" });

            // Both pairs equal seeded products, so the check must pass.
            if (!productCatalogContext.IsAllProductsMatchesCatalog(h))
                Assert.Fail("IsAllProductsMatchesCatalog должен был вернуть true");

            // test_art_3 belongs to the product whose manufacturer is test_mfc_3. The pair
            // (test_mfc_2, test_art_3) therefore matches no row, and one unmatched product must
            // make the whole check false.
            h.Products.Add(new Product() { Manufacturer = "test_mfc_2", Article = "test_art_3" });

            if (productCatalogContext.IsAllProductsMatchesCatalog(h))
                Assert.Fail("IsAllProductsMatchesCatalog должен был вернуть false");
        }

        /// <summary>
        /// GetDocuments must return at least the seeded documents 1 and 2. Other documents in the
        /// database are ignored.
        /// </summary>
        [TestMethod]
        public void GetDocumentsTest()
        {
            var docs = context.GetDocuments();
            if (!docs.Any(d => d.ID.Equals(documentId1))
                || !docs.Any(d => d.ID.Equals(documentId2)))
                Assert.Fail("Должны присутствовать documentId1 и documentId2");
        }

        /// <summary>
        /// Saves a new document, then saves it again with a changed comment, and checks the table
        /// directly after each call.
        /// </summary>
        [TestMethod]
        public void SaveDocumentTest()
        {
            var doc = new Document()
            {
                ID = documentId3,
                Number = "test_num_3",
                Name = "test_name_3",
                Date = new DateTime(2013, 8, 20),
                StartDate = new DateTime(2013, 8, 20),
                StopDate = new DateTime(2014, 8, 20),
                Comment = "test comment 3"
            };

            // The first save must insert. The count query afterwards expects exactly one row with
            // this ID.
            context.SaveDocument(doc);
            using (var cmd = Session.Connection.CreateCommand())
            {
                cmd.CommandText = @"select count(id) from Catalogs.Documents where id=@id";
                cmd.Parameters.AddWithValue("@id", documentId3);
                if ((int)cmd.ExecuteScalar() != 1)
                    Assert.Fail("Документ не сохранен.");
            }

            // The second save reuses the same ID. Reading the comment back proves the row was
            // updated in place rather than duplicated or left unchanged.
            doc.Comment = "comment 3";
            context.SaveDocument(doc);
            using (var cmd = Session.Connection.CreateCommand())
            {
                cmd.CommandText = @"select top 1 comment from Catalogs.Documents where id=@id";
                cmd.Parameters.AddWithValue("@id", documentId3);
                using (var reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                        Assert.Fail("Документ не найден.");
                    // The column is read by name from the SQL result and cast to string, then
                    // compared with the new comment value.
                    if ((string)reader["Comment"] != "comment 3")
                        Assert.Fail("Документ не сохранен.");
                }
            }
        }

        /// <summary>
        /// Creates two documents through SaveDocument and removes both with one DeleteDocuments
        /// call. No rows with either ID may remain.
        /// </summary>
        [TestMethod]
        public void DeleteDocumentsTest()
        {
            var doc1 = new Document()
            {
                ID = documentId4,
                Number = "test_num_4",
                Name = "test_name_4",
                Date = new DateTime(2013, 8, 20),
                StartDate = new DateTime(2013, 8, 20),
                StopDate = new DateTime(2014, 8, 20),
                Comment = "test comment 4"
            };

            context.SaveDocument(doc1);

            var doc2 = new Document()
            {
                ID = documentId5,
                Number = "test_num_5",
                Name = "test_name_5",
                Date = new DateTime(2013, 8, 20),
                StartDate = new DateTime(2013, 8, 20),
                StopDate = new DateTime(2014, 8, 20),
                Comment = "test comment 5"
            };

            context.SaveDocument(doc2);

            var docs = new List<Document>() { doc1, doc2 };
            // DeleteDocuments receives the same Document objects that were saved, so the deletion
            // relies on their IDs.
            context.DeleteDocuments(docs);
            using (var cmd = Session.Connection.CreateCommand())
            {
                cmd.CommandText = @"select count(id) from Catalogs.Documents where id in (@id1, @id2)";
                cmd.Parameters.AddWithValue("@id1", documentId4);
                cmd.Parameters.AddWithValue("@id2", documentId5);
                if ((int)cmd.ExecuteScalar() != 0)
                    Assert.Fail("Документы не удалены.");
            }
        }

        /// <summary>
        /// Looks up the documents linked to a list of product IDs, using the full document list
        /// from GetDocuments as the source. Product 1 alone should yield documents 1 and 2.
        /// </summary>
        [TestMethod]
        public void GetDocumentsByProductsTest()
        {
            var productId = new List<Guid>() { productId1 };
            var dbDocs = context.GetDocuments();

            var docs = context.GetDocumentsByProducts(productId, dbDocs, false);
            if (docs.Count != 2
                && !docs.Any(d => d.ID.Equals(documentId1))
                && !docs.Any(d => d.ID.Equals(documentId2)))
                Assert.Fail("Должны содержаться documentId1 и documentId2");

            // Adding product 2 should not add new documents, because product 2's only link is to
            // document 1.
            productId.Add(productId2);
            docs = context.GetDocumentsByProducts(productId, dbDocs, false);
            if (docs.Count != 2
                && !docs.Any(d => d.ID.Equals(documentId1))
                && !docs.Any(d => d.ID.Equals(documentId2)))
                Assert.Fail("Должны содержаться documentId1 и documentId2");

            // The local result list is cleared and product 2 is added to the ID list again, so
            // productId2 now appears twice before the next lookup.
            docs.Clear();
            productId.Add(productId2);
            docs = context.GetDocumentsByProducts(productId, dbDocs, false);
            if (docs.Count != 1
                && !docs.Any(d => d.ID.Equals(documentId1)))
                Assert.Fail("Должны содержаться documentId1 и documentId2");
        }

        /// <summary>
        /// Counts the link rows per product. The seed data gives product 1 two documents and
        /// product 2 one.
        /// </summary>
        [TestMethod]
        public void GetCountDocumentsByProduct()
        {
            if (context.GetCountDocumentsByProduct(productId1) != 2)
                Assert.Fail("Документов должно быть 2");

            if (context.GetCountDocumentsByProduct(productId2) != 1)
                Assert.Fail("Документов должно быть 1");
        }

        /// <summary>
        /// The report finds a product's documents through its catalog row (same article and
        /// manufacturer): the first product is productId1 with documentId1 and documentId2, the
        /// second has no catalog row and so no documents.
        /// </summary>
        [TestMethod]
        public void GetProductDocumentItemsTest()
        {
            // The first product matches seeded product 1. The second uses a manufacturer and
            // article that are not in the catalog.
            var first = new Product() { Position = 1, Manufacturer = "test_mfc_1", Article = "test_art_1" };
            var second = new Product() { Position = 2, Manufacturer = "test_mfc_x", Article = "test_art_x" };
            var h = new DocHeader();
            h.Products.Add(first);
            h.Products.Add(second);

            var items = context.GetProductDocumentItems(h);
            // Both items must refer to the first product and together cover documents 1 and 2.
            if (items.Count != 2 || items.Any(i => i.Product != first)
                || !items.Any(i => i.Document.ID == documentId1) || !items.Any(i => i.Document.ID == documentId2))
                Assert.Fail("Должны быть documentId1 и documentId2 первого товара");

            // The complementary call returns the header products that received no documents; here
            // that is the second product only.
            var woDocs = context.GetProductDocumentItemsWoDocuments(h);
            if (woDocs.Count != 1 || woDocs[0].Product != second)
                Assert.Fail("Без документов должен быть только второй товар");
        }

        /// <summary>
        /// First links documents 6 and 7 to product 3 and reads back the link rows. It then deletes
        /// those links and links both documents to products 3 and 4, checking each of the four
        /// pairs.
        /// </summary>
        [TestMethod]
        public void DoLinkDocumentsToProducts()
        {
            var productId = new List<Guid>();
            var docs = new List<Document>();

            productId.Add(productId3);
            docs.Add(new Document(){ ID = documentId6 });
            docs.Add(new Document(){ ID = documentId7 });
            context.DoLinkDocumentsToProducts(docs, productId);

            // Scans the link rows for product 3 and the two documents. It counts the rows in i and
            // records which document IDs were seen.
            using (var cmd = Session.Connection.CreateCommand())
            {
                var doc1 = false;
                var doc2 = false;
                var i = 0;

                cmd.CommandText = "select * from Documents.ProductDocuments where ProductID=@ProductID and DocumentID in (@DocumentID1, @DocumentID2)";
                cmd.Parameters.AddWithValue("@ProductID", productId3);
                cmd.Parameters.AddWithValue("@DocumentID1", documentId6);
                cmd.Parameters.AddWithValue("@DocumentID2", documentId7);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        i++;
                        // DocumentID is read as a uniqueidentifier column and cast to Guid so it
                        // can be compared with the expected IDs.
                        var doc = (Guid)reader["DocumentID"];
                        if (doc.Equals(documentId6))
                            doc1 = true;
                        else if (doc.Equals(documentId7))
                            doc2 = true;
                    }
                }

                // The links are deleted before the assertion. They are removed even when the check
                // fails, and the second phase starts with no links for documents 6 and 7.
                cmd.CommandText = "delete Documents.ProductDocuments where DocumentID in ('4DEF5033-1238-4D03-9AA4-DB9A62859820', 'F173C054-E1A8-434D-96C6-D7C93AD86B58')";
                cmd.ExecuteNonQuery();

                if (i != 2 && !doc1 && !doc2)
                    Assert.Fail("Не правильно происходит привязка документов.");
            }

            // The product list now holds products 3 and 4, and the same two documents are passed
            // again. This should create one link for each of the four product–document pairs.
            productId.Add(productId4);
            context.DoLinkDocumentsToProducts(docs, productId);

            using (var cmd = Session.Connection.CreateCommand())
            {
                // The same command is reused for every pair, and each query expects exactly one
                // link row for its pair.
                cmd.CommandText = "select count(id) from Documents.ProductDocuments where ProductID=@ProductID and DocumentID=@DocumentID";
                cmd.Parameters.AddWithValue("@ProductID", productId3);
                cmd.Parameters.AddWithValue("@DocumentID", documentId6);
                if ((int)cmd.ExecuteScalar() != 1)
                    Assert.Fail("Не найден productId3 с документом documentId6");

                // Parameters are cleared before the same names are added again, because
                // AddWithValue appends a new parameter instead of replacing the old value.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ProductID", productId3);
                cmd.Parameters.AddWithValue("@DocumentID", documentId7);
                if ((int)cmd.ExecuteScalar() != 1)
                    Assert.Fail("Не найден productId3 с документом documentId7");

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ProductID", productId4);
                cmd.Parameters.AddWithValue("@DocumentID", documentId6);
                if ((int)cmd.ExecuteScalar() != 1)
                    Assert.Fail("Не найден productId4 с документом documentId6");

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ProductID", productId4);
                cmd.Parameters.AddWithValue("@DocumentID", documentId7);
                if ((int)cmd.ExecuteScalar() != 1)
                    Assert.Fail("Не найден productId4 с документом documentId7");
            }
        }
        
        /// <summary>
        /// Creates all four links between products 3 and 4 and documents 6 and 7, then unlinks them
        /// with the same lists. No link row may remain for any of the four pairs.
        /// </summary>
        [TestMethod]
        public void DoUnlinkDocumentsTest()
        {
            var productId = new List<Guid>();
            var docs = new List<Document>();

            productId.Add(productId3);
            productId.Add(productId4);
            docs.Add(new Document() { ID = documentId6 });
            docs.Add(new Document() { ID = documentId7 });

            context.DoLinkDocumentsToProducts(docs, productId);
            // DoUnlinkDocuments gets the same document and product lists as the link call, so
            // every pair just linked is a target for removal.
            context.DoUnlinkDocuments(docs, productId);

            using (var cmd = Session.Connection.CreateCommand())
            {
                // Each check expects a count of 0 for its pair. The command and its parameter
                // names are reused after each Parameters.Clear.
                cmd.CommandText = "select count(id) from Documents.ProductDocuments where ProductID=@ProductID and DocumentID=@DocumentID";
                cmd.Parameters.AddWithValue("@ProductID", productId3);
                cmd.Parameters.AddWithValue("@DocumentID", documentId6);
                if ((int)cmd.ExecuteScalar() != 0)
                    Assert.Fail("Документ productId3 не отвязался от документа documentId6");

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ProductID", productId3);
                cmd.Parameters.AddWithValue("@DocumentID", documentId7);
                if ((int)cmd.ExecuteScalar() != 0)
                    Assert.Fail("Документ productId3 не отвязался от документа documentId7");

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ProductID", productId4);
                cmd.Parameters.AddWithValue("@DocumentID", documentId6);
                if ((int)cmd.ExecuteScalar() != 0)
                    Assert.Fail("Документ productId4 не отвязался от документа documentId6");

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ProductID", productId4);
                cmd.Parameters.AddWithValue("@DocumentID", documentId7);
                if ((int)cmd.ExecuteScalar() != 0)
                    Assert.Fail("Документ productId4 не отвязался от документа documentId7");
            }
        }
    }
}
