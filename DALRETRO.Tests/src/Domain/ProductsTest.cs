/*
 * Tests the Product model inside specifications: adding products through Items and reading them
 * back through DocHeader.Products after a save and reload, and rejecting a Manufacturer longer
 * than the model's string limit. It also covers bulk adding and reloading with timing, and checks
 * that a new Product has no null string properties. GetMaxLength reads that limit from the Entity
 * Framework conceptual model. The bulk helpers build products with TestDomainHelper.CreateProduct
 * and attach the country catalog entry with code "004".
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Globalization;

using DALRETRO.Core;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Tests.Domain
{
    

    // Тесты модели Product
    [TestClass]
    public class ProductsTest : BaseDbTest
    {
        // Добавлений товара в состав спецификации
        [TestMethod]
        public void Products_AddDirect()
        {
            Specification specSave = AppServices.Context.CreateSpecification("Новый");
            Product newProd = new Product() { Article = "Test" };
            // The product is added through Items but asserted through DocHeader.Products after
            // reload, so the test expects both to expose one product list. No ID is set here, so
            // saving must accept a Product with its default ID.
            specSave.Items.Add(newProd);

            AppServices.Context.SaveSpecification(specSave);

            Specification spec = AppServices.Context.LoadSpecification(specSave.ID);

            Assert.AreEqual("Test", spec.DocHeader.Products.First().Article);
        }

        // Добавлений товара в состав спецификации
        [TestMethod]
        public void Products_AddByEnumerator()
        {
            Specification specSave = AppServices.Context.CreateSpecification("Новый");
            Product newProd = new Product { ID = Guid.NewGuid(), Article = "Test1" };
            specSave.Items.Add(newProd);

            AppServices.Context.SaveSpecification(specSave);

            Specification spec = AppServices.Context.LoadSpecification(specSave.ID);

            Assert.AreEqual("Test1", spec.DocHeader.Products.First().Article);
        }
        
        /// <summary>
        /// Returns the MaxLength facet of the string property named by column, on the entity type
        /// whose name matches T, or null when no such property is found. The context comes from the
        /// session's unit of work cast to UnitOfWork and is disposed when the using block ends.
        /// </summary>
        public static int? GetMaxLength<T>(DALRETRO.Domain.SessionManager sessionManager, System.Linq.Expressions.Expression<Func<T, string>> column)
        {
            int? maxLength = null;
            using (System.Data.Entity.DbContext context = ((DALRETRO.Domain.Internal.UnitOfWork)sessionManager.UnitOfWork()).Context)
            {
                Type entType = typeof(T);
                // The lambda body must be a plain member access such as x => x.Manufacturer, which
                // gives "Manufacturer"; any other expression makes this cast throw
                // InvalidCastException.
                string columnName = ((System.Linq.Expressions.MemberExpression)column.Body).Member.Name;
                var items = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.MetadataWorkspace.GetItems(System.Data.Entity.Core.Metadata.Edm.DataSpace.CSpace);
                if (items == null)
                    return null;
                // Conceptual-model entity types are scanned for properties with that name whose
                // EDM type is String and whose declaring type has the same simple name as T. The
                // MaxLength facet of each match is collected.
                var maxs = items.Where(m => m.BuiltInTypeKind == System.Data.Entity.Core.Metadata.Edm.BuiltInTypeKind.EntityType)
                    .SelectMany(meta => ((System.Data.Entity.Core.Metadata.Edm.EntityType)meta).Properties.Where(p => p.Name == columnName && p.TypeUsage.EdmType.Name == "String"))
                    .Where(p => ((System.Data.Entity.Core.Metadata.Edm.EdmType)p.DeclaringType).Name == entType.Name || entType.Name == ((System.Data.Entity.Core.Metadata.Edm.EdmType)p.DeclaringType).Name)
                    .Select(sel => (object)sel.TypeUsage.Facets["MaxLength"].Value).ToList();

                // If several properties match, only the first facet value is used.
                if (maxs.Any())
                    maxLength = Convert.ToInt32(maxs.First());
            }

            return maxLength;
        }


        // Максимальная длина строки, пишем в базу текст большей длины - ожидаем ошибку
        [TestMethod]
        public void Products_AddMaxLength()
        {
            Specification specSave = AppServices.Context.CreateSpecification("Новый");
            
            // 200 characters is above the 150 limit asserted below, so saving this product must
            // fail.
            Product newProd = new Product {ID = Guid.NewGuid(), 
                Article = "Test1" ,
                Manufacturer = new string('0', 200)}; // Слишком длинный MFC
            

            
            specSave.DocHeader.Products.Add(newProd);

            
            int? maxlen = GetMaxLength<Product>(Session, x => x.Manufacturer);
            // Confirms the model limits Manufacturer to 150 characters, so the save failure
            // expected below comes from the 200-character value.
            Assert.AreEqual<int?>(150, maxlen); // Проверяем, будет выброшено исключение
            bool fail = false;
            // Any exception type thrown by the save counts as the expected failure.
            try
            {
                AppServices.Context.SaveSpecification(specSave);
            }
            catch (Exception)
            {
                fail = true;
            }

            Assert.IsTrue(fail);
        }


        #region Массовое добавление товара
        /// <summary>
        /// Builds maxgood products, giving product i a tnved code of i padded to ten digits (i = 7
        /// gives "0000000007") and the catalog country with code "004". It then saves, reloads and
        /// checks the fields set by CreateProduct in insertion order.
        /// </summary>
        private void AddByEnumerator(int maxgood)
        {
            PerfCounter perf = new PerfCounter();
            Specification specSave = AppServices.Context.CreateSpecification("Новый");
            specSave.DocHeader.Name = "BIG";
            perf.Start();

            DALRETRO.Domain.Models.Catalogs.Country country = Session.Catalogs.Country.GetByCode("004");
            Assert.IsNotNull(country, "не удалось получить страну");
            for (int i = 0; i < maxgood; i++)
            {
                var prod = TestDomainHelper.CreateProduct(i, i.ToString(CultureInfo.InvariantCulture).PadLeft(10, '0'));
                prod.Country = country;
                specSave.DocHeader.Products.Add(prod);
            }
            // The count is checked both before and after saving, so saving must neither drop nor
            // add products in memory.
            Assert.AreEqual(maxgood, specSave.DocHeader.Products.Count, "Количество товаров не соответсвует");

            perf.Start();
            AppServices.Context.SaveSpecification(specSave);
            Assert.AreEqual(maxgood, specSave.DocHeader.Products.Count, "Количество товаров не соответсвует после сохранения");
            var finish = perf.Finish();
            string.Format("Save goods {0} sec", finish);

            Guid specID = specSave.ID;
            perf.Start();
            Specification spec = AppServices.Context.LoadSpecification(specID);
            // The loaded specification is passed to the overload that takes the object before its
            // contents are read.
            AppServices.Context.LoadSpecification(spec);
            
            Assert.AreEqual("BIG", spec.DocHeader.Name, "Имя спецификации не соответсвует");
            Assert.AreEqual(maxgood, spec.DocHeader.Products.Count, "Количество товаров не соответсвует");
            int j = 0;
            // Both the DocHeader.Products enumeration and Items indexing are checked, so both must
            // yield products in insertion order: the j-th product has Article "Test" + j and
            // Manufacturer "MFC" + j.
            foreach (Product product in spec.DocHeader.Products)
            {
                Assert.AreEqual("Test" + j, product.Article);
                Assert.AreEqual("MFC" + j, product.Manufacturer);
                // The test expects the catalog entry with code "004" to carry this name.
                Assert.AreEqual("АФГАНИСТАН", product.Country.Name);
                ++j;
            }

            for (int i = 0; i < maxgood; i++)
            {
                Assert.AreEqual("Test" + i, spec.Items[i].Article);
                Assert.AreEqual("MFC" + i, spec.Items[i].Manufacturer);
                Assert.AreEqual("АФГАНИСТАН", spec.Items[i].Country.Name);
            }

            finish = perf.Finish();
            string.Format("Load goods {0} sec", finish);

        }

        [TestMethod]
        public void Products_Add10_ByEnumerator()
        {
            AddByEnumerator(10);
        }

        [TestMethod]
        public void Products_Add50_ByEnumerator()
        {
            AddByEnumerator(50);
        }

        [TestMethod]
        public void Products_Add1000_Ext_ByEnumerator()
        {
            Specification specSave = AppServices.Context.CreateSpecification("Новый");
            specSave.DocHeader.Name = "BIG";
            PerfCounter perf = new PerfCounter();
            var country = AppServices.Context.SessionManager.Catalogs.Country.GetByCode("004");
            
            // Takes the first 1000 codes from GetAll10Ordered; if the catalog holds fewer,
            // tnveds[i] in the loop throws ArgumentOutOfRangeException.
            var tnveds = AppServices.Context.SessionManager.Catalogs.TnvedTree.GetAll10Ordered().Select(e => e.Code).Take(1000).ToList();
            
            perf.Start();
            
            Assert.IsNotNull(country, "не удалось получить страну");
            for (int i = 0; i < 1000; i++)
            {
                var prod = TestDomainHelper.CreateProduct(i, tnveds[i]);
                specSave.DocHeader.Products.Add(prod);
            }

            // Only the in-memory count is checked, read through Items after the products were
            // added through DocHeader.Products; this test does not save.
            Assert.AreEqual(1000, specSave.Items.Count, "Количество товаров не соответсвует");
        }
        
        /// <summary>
        /// Same build and save as AddByEnumerator, but the name includes the count (10 gives
        /// "BIG-10"). The reload is timed separately from the per-item field checks, so the two
        /// spans can be compared.
        /// </summary>
        private void AddDirect(int maxgood)
        {
            PerfCounter perf = new PerfCounter();
            Specification specSave = AppServices.Context.CreateSpecification("Новый");
            string baseName = string.Format("BIG-{0}", maxgood);
            specSave.DocHeader.Name = baseName;
            perf.Start();

            DALRETRO.Domain.Models.Catalogs.Country country = AppServices.Context.SessionManager.Catalogs.Country.GetByCode("004");
            Assert.IsNotNull(country, "не удалось получить страну");
            for (int i = 0; i < maxgood; i++)
            {
                var prod = TestDomainHelper.CreateProduct(i, i.ToString(CultureInfo.InvariantCulture).PadLeft(10, '0'));
                prod.Country = country;
                specSave.DocHeader.Products.Add(prod);
            }

            Assert.AreEqual(maxgood, specSave.DocHeader.Products.Count, "Количество товаров не соответсвует");
            perf.Start();
            AppServices.Context.SaveSpecification(specSave);
            Assert.AreEqual(maxgood, specSave.DocHeader.Products.Count, "Количество товаров не соответсвует после сохранения");
            var finish = perf.Finish();
            string.Format("Products {0} Save goods {1} sec", maxgood, finish);
            
            Guid specID = specSave.ID;
            
            
            perf.Start();

            // Unlike AddByEnumerator, the specification is only loaded by ID here, without the
            // second load call.
            Specification spec = AppServices.Context.LoadSpecification(specID);
            
            
            Assert.AreEqual(baseName, spec.DocHeader.Name, "Имя спецификации не соответсвует");
            Assert.AreEqual(maxgood, spec.DocHeader.Products.Count, "Количество товаров не соответсвует");
            finish = perf.Finish();
            string.Format("Products: {0} Load clean goods {1} sec", maxgood, finish);
            
            perf.Start();
            for (int i = 0; i < maxgood; i++)
            {
                Assert.AreEqual("Test" + i, spec.Items[i].Article);
                Assert.AreEqual("MFC" + i, spec.Items[i].Manufacturer);
                Assert.AreEqual("АФГАНИСТАН", spec.Items[i].Country.Name);
            }
           
            finish = perf.Finish();
            string.Format("Products: {0} Load lazy goods {1} sec", maxgood, finish);

        }

        [TestMethod]
        public void Products_Add10_Direct()
        {
            AddDirect(10);
        }

        
        #endregion

        [TestMethod]
        public void ProductNullStringProperties()
        {
            var product = new Product();
            // Reflection collects the public instance string properties whose value on a new
            // Product is null, sorted by name so the failure message lists them in a fixed order.
            var nullStrProperties = product.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(string) && p.GetValue(product, null) == null)
                .OrderBy(p => p.Name)
                .ToList();
            if (nullStrProperties.Count > 0)
            {
                var namesJoined = new System.Text.StringBuilder();
                // Names are joined with ", "; for example, nulls in Gost and Brand would be listed
                // as "Brand, Gost".
                for (int i = 0; i < nullStrProperties.Count; i++)
                {
                    if (i > 0) namesJoined.Append(", ");
                    namesJoined.Append(nullStrProperties[i].Name);
                }
                // Any null string property fails the test; if there are none, the test passes
                // without asserting.
                Assert.Fail(string.Format("После создания объекта класса Product, присутствуют свойства текстового типа со значением null: {0}",  namesJoined));
            }
        }
    }
}
