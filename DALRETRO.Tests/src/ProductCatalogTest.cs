/*
 * Exercises the product catalog against a live SQL Server database. Tests build a specification
 * whose products come from TestDomainHelper, copy those products into ProductCatalog entries with
 * Assign, save the entries through ProductCatalogContext or the repository, and read them back.
 * Several tests first seed manufacturer names and manufacturers with raw SQL under fixed GUIDs,
 * then reload the session's manufacturer catalog so it sees them, and delete the same rows at the
 * end. Each seeding script deletes its rows before inserting them, so a run that stopped before
 * cleanup does not break the next one.
 */
using DALRETRO.AppServices;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Repository;
using DALRETRO.Tests.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace DALRETRO.Tests
{
    using ProductCatalog = DALRETRO.Domain.Models.Catalogs.ProductCatalog;

    [TestClass]
    public class ProductCatalogTest : BaseDbTest
    {
        /// <summary>
        /// Created anew for each test instance from the static Context; tests save and query
        /// catalog entries through it.
        /// </summary>
        readonly ProductCatalogContext productCatalogContext = Context.GetProductCatalogContext();

        [TestMethod]
        public void ProductCatalog_SaveProductCatalogTest()
        {
            // clear test data
            using (SqlCommand cmd = Context.SessionManager.Connection.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText =
                    @"delete from Documents.Products where Manufacturer = 'MFC1' and Article = 'Test1' and DocumentID is null";
                cmd.ExecuteNonQuery();
            }

            var doc = Context.CreateSpecification("Новый");
            var id1 = doc.ID;
            doc.Items.Add(TestDomainHelper.CreateProduct(1, "2208201400"));
            Context.SaveSpecification(doc);

            var cat = new ProductCatalog();
            // Assign copies the saved product's fields into the new entry; the asserts below
            // expect the product from CreateProduct(1, ...) to carry article Test1, manufacturer
            // MFC1, name Name1, brand BRAND1 and model Model.
            cat.Assign(doc.Items[0]);

            productCatalogContext.SaveProductCatalog(cat);

            var id = cat.ID;

            // Reads the entry back by ID through a fresh repository, so the checks look at what
            // was stored instead of reusing the saved object.
            using (var productCatalogRepository = Session.ProductCatalogRepository())
                cat = productCatalogRepository.GetById(id);

            Assert.AreEqual(cat.Article, "Test1");
            Assert.AreEqual(cat.Manufacturer, "MFC1");
            Assert.AreEqual(cat.Name, "Name1");
            Assert.AreEqual(cat.Brand, "BRAND1");
            Assert.AreEqual(cat.Model, "Model");

            // Reloading the specification checks that saving the catalog entry left the document
            // with exactly its one product.
            Specification docCheckAfterSave1 = Context.LoadSpecification(id1);
            Assert.AreEqual(1, docCheckAfterSave1.DocHeader.ProductCount);
            Assert.AreEqual(1, docCheckAfterSave1.DocHeader.Products.Count);
        }

        [TestMethod]
        public void ProductCatalog_GetAllProductsTest()
        {
            var doc = Context.CreateSpecification("Новый");
            doc.Items.Add(TestDomainHelper.CreateProduct(1, "2208201400"));
            Context.SaveSpecification(doc);

            var cat = new ProductCatalog();
            cat.Assign(doc.Items[0]);
            // Saves through the repository directly; SaveChanges is called before disposal so that
            // the second repository below can find the row.
            using (var productCatalogRepository = Session.ProductCatalogRepository())
            {
                productCatalogRepository.SaveObject(cat);
                productCatalogRepository.SaveChanges();
            }

            using (var productCatalogRepository = Session.ProductCatalogRepository())
                Assert.IsTrue(productCatalogRepository.GetAll(p => p.Manufacturer == "MFC1").ToList().Count > 0);
        }

        [TestMethod]
        public void ProductCatalog_SaveExistingProductCatalogTest()
        {
            var doc = Context.CreateSpecification("Новый");
            var product = TestDomainHelper.CreateProduct(1, "2208201400");
            product.Article = "12345";
            product.Manufacturer = "NewManufacturer";
            doc.Items.Add(product);
            Context.SaveSpecification(doc);

            var cat = new ProductCatalog();
            cat.Assign(product);
            productCatalogContext.SaveProductCatalog(cat);

            // Saving the same entry a second time must update it, because the check below expects
            // exactly one row with this article and manufacturer.
            productCatalogContext.SaveProductCatalog(cat);

            using (var productCatalogRepository = Session.ProductCatalogRepository())
                Assert.IsTrue(
                    productCatalogRepository.GetAll(p => p.Article == "12345" && p.Manufacturer == "NewManufacturer")
                        .ToList().Count == 1);
        }

        [TestMethod]
        public void ProductCatalog_GetProductCatalogsFilledByDocumentTest()
        {
            using (var cmd = Context.SessionManager.Connection.CreateCommand())
            {
                // Deletes run from products to manufacturers to names, the reverse of the inserts,
                // so rows that point at a manufacturer ID or name ID are removed before the row
                // they point to.
                cmd.CommandText = @"set dateformat ymd
delete [Documents].[Products] where ManufacturerID='9AE2946C-FC25-4EAD-8BC5-8F9ABADF9F6C'
delete Catalogs.Manufacturers where [ID]='9AE2946C-FC25-4EAD-8BC5-8F9ABADF9F6C'
delete Catalogs.ManufacturerNames where [ID]='088DF362-B863-4583-9BEC-6FF9C31BF3EE'

  insert Catalogs.ManufacturerNames([ID], [Name]) 
values('088DF362-B863-4583-9BEC-6FF9C31BF3EE', 'NewManufacturer')

insert Catalogs.Manufacturers([ID], [NameID])
values('9AE2946C-FC25-4EAD-8BC5-8F9ABADF9F6C', '088DF362-B863-4583-9BEC-6FF9C31BF3EE')";
                cmd.ExecuteNonQuery();
            }

            // Reloads the manufacturer catalog so the session sees the manufacturer just inserted
            // by SQL.
            Session.Catalogs.ManufacturerCatalog.Reload();

            var doc = Context.CreateSpecification("Новый");
            var product = TestDomainHelper.CreateProduct(1, "2208201400");
            product.Article = "12345";
            product.Manufacturer = "NewManufacturer";
            doc.Items.Add(product);

            var cat = new ProductCatalog();
            cat.Assign(doc.Items[0]);
            // Links the entry to the seeded manufacturer by its GUID; the cleanup below deletes
            // products by this same ID.
            cat.ManufacturerID = Guid.Parse("9AE2946C-FC25-4EAD-8BC5-8F9ABADF9F6C");
            productCatalogContext.SaveProductCatalog(cat);
            productCatalogContext.SaveProductCatalog(cat);


            // The specification is never saved here. The result is a dictionary keyed by product
            // ID, and the one product must map to an entry whose TNVED tree node has the code it
            // was created with.
            var dict = productCatalogContext.GetProductCatalogsByDocument(doc.DocHeader, false);
            Assert.IsTrue(dict.Count == 1);

            Assert.IsTrue(dict.ContainsKey(product.ID));
            ProductCatalog productCatalog = dict[product.ID];
            Assert.IsNotNull(productCatalog.TnvedTree);
            Assert.AreEqual("2208201400", productCatalog.TnvedTree.Code);

            // Cleanup runs only when every assertion above passes; otherwise the rows remain until
            // the next run's seeding script deletes them.
            using (var cmd = Context.SessionManager.Connection.CreateCommand())
            {
                cmd.CommandText = @"delete [Documents].[Products] where ManufacturerID='9AE2946C-FC25-4EAD-8BC5-8F9ABADF9F6C'
delete Catalogs.Manufacturers where [ID]='9AE2946C-FC25-4EAD-8BC5-8F9ABADF9F6C'
delete Catalogs.ManufacturerNames where [ID]='088DF362-B863-4583-9BEC-6FF9C31BF3EE'";
                cmd.ExecuteNonQuery();
            }
        }

        [TestMethod]
        public void ProductCatalog_GetProductCatalogsByDocumentTest()
        {
            using (var cmd = Context.SessionManager.Connection.CreateCommand())
            {
                cmd.CommandText = @"set dateformat ymd
delete [Documents].[Products] where ManufacturerID='B9C591F6-3B6E-4783-B2A9-016547DD875A'
delete Catalogs.Manufacturers where [ID]='B9C591F6-3B6E-4783-B2A9-016547DD875A'
delete Catalogs.ManufacturerNames where [ID]='F319BF97-D95F-4BFE-BFAC-75D6A89A5A3E'

  insert Catalogs.ManufacturerNames([ID], [Name]) 
values('F319BF97-D95F-4BFE-BFAC-75D6A89A5A3E', 'NewManufacturer5')

insert Catalogs.Manufacturers([ID], [NameID])
values('B9C591F6-3B6E-4783-B2A9-016547DD875A', 'F319BF97-D95F-4BFE-BFAC-75D6A89A5A3E')";
                cmd.ExecuteNonQuery();
            }

            Session.Catalogs.ManufacturerCatalog.Reload();

            var doc = Context.CreateSpecification("Новый");
            var product = TestDomainHelper.CreateProduct(1, "2208201400");
            product.Article = "12345";
            product.Manufacturer = "NewManufacturer5";
            doc.Items.Add(product);

            var cat = new ProductCatalog();
            cat.Assign(doc.Items[0]);
            // Same flow as the filled-by-document test, but with its own manufacturer GUIDs and
            // name so the two tests don't touch each other's rows.
            cat.ManufacturerID = Guid.Parse("B9C591F6-3B6E-4783-B2A9-016547DD875A");
            productCatalogContext.SaveProductCatalog(cat);
            productCatalogContext.SaveProductCatalog(cat);

            var dict = productCatalogContext.GetProductCatalogsByDocument(doc.DocHeader, false);
            Assert.IsTrue(dict.Count == 1);
            Assert.IsTrue(dict.ContainsKey(product.ID));

            using (var cmd = Context.SessionManager.Connection.CreateCommand())
            {
                cmd.CommandText = @"delete [Documents].[Products] where ManufacturerID='B9C591F6-3B6E-4783-B2A9-016547DD875A'
delete Catalogs.Manufacturers where [ID]='B9C591F6-3B6E-4783-B2A9-016547DD875A'
delete Catalogs.ManufacturerNames where [ID]='F319BF97-D95F-4BFE-BFAC-75D6A89A5A3E'";
                cmd.ExecuteNonQuery();
            }
        }

        [TestMethod]
        public void ProductCatalog_SaveProductCatalogsCollection()
        {
            using (var cmd = Context.SessionManager.Connection.CreateCommand())
            {
                // Seeds two manufacturers, each with its own name row, in the same
                // delete-then-insert order as the other tests.
                cmd.CommandText = @"set dateformat ymd
delete [Documents].[Products] where ManufacturerID='9EBDEEAF-D87E-4D4E-912A-00AD3D947323'
delete [Documents].[Products] where ManufacturerID='EEBAD78A-6930-440C-9D69-DD55CA1B0D50'
delete Catalogs.Manufacturers where [ID]='9EBDEEAF-D87E-4D4E-912A-00AD3D947323'
delete Catalogs.Manufacturers where [ID]='EEBAD78A-6930-440C-9D69-DD55CA1B0D50'
delete Catalogs.ManufacturerNames where [ID]='1FA59089-6971-488C-8BDB-CACDFB7E5774'
delete Catalogs.ManufacturerNames where [ID]='C2842B55-416C-46D7-8A24-7902BF84B292'

  insert Catalogs.ManufacturerNames([ID], [Name]) 
values('1FA59089-6971-488C-8BDB-CACDFB7E5774', 'NewManufacturer10')
insert Catalogs.ManufacturerNames([ID], [Name]) 
values('C2842B55-416C-46D7-8A24-7902BF84B292', 'NewManufacturer20')

insert Catalogs.Manufacturers([ID], [NameID])
values('9EBDEEAF-D87E-4D4E-912A-00AD3D947323', '1FA59089-6971-488C-8BDB-CACDFB7E5774')
insert Catalogs.Manufacturers([ID], [NameID])
values('EEBAD78A-6930-440C-9D69-DD55CA1B0D50', 'C2842B55-416C-46D7-8A24-7902BF84B292')";
                cmd.ExecuteNonQuery();
            }

            Session.Catalogs.ManufacturerCatalog.Reload();

            var doc = Context.CreateSpecification("Новый");
            var product = TestDomainHelper.CreateProduct(1, "2208201400");
            product.Article = "12345";
            product.Manufacturer = "NewManufacturer10";
            doc.Items.Add(product);

            product = TestDomainHelper.CreateProduct(1, "2208201400");
            product.Article = "54321";
            product.Manufacturer = "NewManufacturer20";
            doc.Items.Add(product);

            // The third product repeats the second's article and manufacturer and gets no catalog
            // entry of its own.
            product = TestDomainHelper.CreateProduct(1, "2208201400");
            product.Article = "54321";
            product.Manufacturer = "NewManufacturer20";
            doc.Items.Add(product);

            var cats = new List<ProductCatalog>();
            var cat = new ProductCatalog();
            cat.Assign(doc.Items[0]);
            cat.ManufacturerID = Guid.Parse("9EBDEEAF-D87E-4D4E-912A-00AD3D947323");
            cats.Add(cat);
            cat = new ProductCatalog();
            cat.Assign(doc.Items[1]);
            cat.ManufacturerID = Guid.Parse("EEBAD78A-6930-440C-9D69-DD55CA1B0D50");
            cats.Add(cat);

            // Saves both entries in one call through the collection overload.
            productCatalogContext.SaveProductCatalog(cats);

            var dict = productCatalogContext.GetProductCatalogsByDocument(doc.DocHeader, false);
            // Three entries are expected although only two were saved, so the third product must
            // be matched to a catalog entry as well, giving one entry per document product.
            Assert.IsTrue(dict.Count == 3);
            Assert.IsTrue(dict.ContainsKey(doc.Items[0].ID));

            using (var cmd = Context.SessionManager.Connection.CreateCommand())
            {
                // Removes products, then manufacturers, then names for both seeded GUID pairs.
                cmd.CommandText = @"delete [Documents].[Products] where ManufacturerID='9EBDEEAF-D87E-4D4E-912A-00AD3D947323'
delete [Documents].[Products] where ManufacturerID='EEBAD78A-6930-440C-9D69-DD55CA1B0D50'
delete Catalogs.Manufacturers where [ID]='9EBDEEAF-D87E-4D4E-912A-00AD3D947323'
delete Catalogs.Manufacturers where [ID]='EEBAD78A-6930-440C-9D69-DD55CA1B0D50'
delete Catalogs.ManufacturerNames where [ID]='1FA59089-6971-488C-8BDB-CACDFB7E5774'
delete Catalogs.ManufacturerNames where [ID]='C2842B55-416C-46D7-8A24-7902BF84B292'";
                cmd.ExecuteNonQuery();
            }
        }
    }
}
