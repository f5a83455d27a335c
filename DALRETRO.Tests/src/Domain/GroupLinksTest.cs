/*
 * Exercises saving and reloading FormatDt documents whose products are grouped by key or include
 * virtual products. Each test creates and saves its own two-product document through CreateDt,
 * reloads it by ID, changes it, saves it with GroupingType set to UseGroupAttribute and reloads it
 * again. The checks rely on Items holding only the non-virtual products after a reload, while
 * GroupItems also holds the virtual ones. Context comes from BaseDbTest and is shared by every
 * test.
 */
using System;
using System.Linq;

using DALRETRO.AppServices;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    [TestClass]
    public class GroupLinksTest : BaseDbTest
    {
        /// <summary>
        /// создание dt
        /// заполнение данными
        /// сохранение
        /// </summary>
        private static Guid CreateDt()
        {
            // Builds a FormatDt with two products that have their own IDs and articles, saves it,
            // and returns its ID so the caller can reload it from storage.
            var dt = Context.CreateFormatDt("Новый");

            var product = new DALRETRO.Domain.Models.Documents.Product()
            {
                ID = Guid.NewGuid(),
                Article = "Test1"
            };

            dt.Items.Add(product);
            // A product added through Items.Add with no flag set must not be marked virtual.
            Assert.IsFalse(product.IsVirtual);

            var product2 = new DALRETRO.Domain.Models.Documents.Product()
            {
                ID = Guid.NewGuid(),
                Article = "Test2"
            };
            dt.Items.Add(product2);
            Context.SaveFormatDt(dt);
            return dt.ID;
        }

        private static Guid CreateSpec()
        {
            // Same two-product setup as CreateDt, but saved as a Specification.
            var spec = Context.CreateSpecification("Новый");

            var product = new DALRETRO.Domain.Models.Documents.Product()
            {
                ID = Guid.NewGuid(),
                Article = "Test1"
            };

            spec.Items.Add(product);
            Assert.IsFalse(product.IsVirtual);

            var product2 = new DALRETRO.Domain.Models.Documents.Product()
            {
                ID = Guid.NewGuid(),
                Article = "Test2"
            };
            spec.Items.Add(product2);
            Context.SaveSpecification(spec);
            return spec.ID;
        }

        /// <summary>
        /// обычное сохранение
        /// загрузка
        /// 
        /// группировка
        /// сравнение
        /// </summary>
        [TestMethod]
        public void Group_ProductKey_SaveTest()
        {
            //создание dt
            var dtId = CreateDt();

            //загрузка
            var loaded = Context.LoadFormatDt(dtId);
            // The reload must return both saved products before any change is made.
            Assert.AreEqual(2, loaded.Items.Count);

            //добавление ключа
            var productKey = Guid.NewGuid();
            // The first product becomes the group key, and the second product plus a new virtual
            // product point to it as their parent.
            loaded.Items[0].KeyId = productKey;
            loaded.Items[1].ParentKeyId = productKey;
            loaded.Items.AddVirtual().ParentKeyId = productKey;
            // The grouping type is set to UseGroupAttribute before saving.
            loaded.GroupingType = DALRETRO.Domain.Enum.FormatDTGroupType.UseGroupAttribute;

            Context.SaveFormatDt(loaded);

            //перезагружаем dt
            var loaded2 = Context.LoadFormatDt(dtId);

            //сравнение
            //видимые должны остаться prod 1 и prod2 без увеличения и уменьшения
            Assert.AreEqual(2, loaded2.Items.Count, "Должно быть невиртуальных {0} товаров, а их {1}", 2, loaded2.Items.Count);
            // Items keeps the two real products while GroupItems has three, the two real ones plus
            // the virtual product from AddVirtual.
            Assert.AreEqual(3, loaded2.GroupItems.Count);

            // Key and parent-key links must survive the save and reload.
            Assert.AreEqual(productKey, loaded2.Items[0].KeyId);
            Assert.AreEqual(productKey, loaded2.Items[1].ParentKeyId);
            Assert.AreEqual(productKey, loaded.GroupItems[2].ParentKeyId); // третий товар прогрусили а он виртуальный
        }

        [TestMethod]
        public void Group_VirtualProductDeleteTest()
        {
            //создание dt
            var dtId = CreateDt();

            //загрузка
            var loaded = Context.LoadFormatDt(dtId);
            Assert.AreEqual(2, loaded.Items.Count);

            var virtualProduct = new DALRETRO.Domain.Models.Documents.Product()
            {
                ID = Guid.NewGuid(),
                Article = "I am VIRTUALITY, Baby",
                IsVirtual = true
            };
            // Adding a product with IsVirtual = true through Items.Add must, after the save and
            // reload, place it only in GroupItems.
            loaded.Items.Add(virtualProduct);
            loaded.GroupingType = DALRETRO.Domain.Enum.FormatDTGroupType.UseGroupAttribute;
            Context.SaveFormatDt(loaded);

            //перезагрузка
            var loaded2 = Context.LoadFormatDt(dtId);

            //проверка
            //видимые должны остаться prod 1 и prod2 без увеличения и уменьшения
            Assert.AreEqual(2, loaded2.Items.Count);
            // Two real products plus one virtual one give three group items.
            Assert.AreEqual(3, loaded2.GroupItems.Count);

            //удаление всех
            loaded2.Items.Clear();
            // Both lists are cleared so that the save has to remove the virtual product as well as
            // the real ones.
            loaded2.GroupItems.Clear();
            Context.SaveFormatDt(loaded2);

            //перезагрузка
            var loaded3 = Context.LoadFormatDt(dtId);
            // After the reload both lists must be empty, which shows that the virtual row was
            // deleted and not only hidden.
            Assert.AreEqual(0, loaded3.Items.Count);
            Assert.AreEqual(0, loaded3.GroupItems.Count);
        }

        [TestMethod]
        public void Group_VirtualProductSaveTest()
        {
            //создание dt
            var dtId = CreateDt();

            //загрузка
            var loaded = Context.LoadFormatDt(dtId);
            Assert.AreEqual(2, loaded.Items.Count);

            var virtualProduct = new DALRETRO.Domain.Models.Documents.Product()
            {
                ID = Guid.NewGuid(),
                Article = "I am VIRTUALITY, Baby",
                IsVirtual = true
            };
            loaded.Items.Add(virtualProduct);
            loaded.GroupingType = DALRETRO.Domain.Enum.FormatDTGroupType.UseGroupAttribute;
            Context.SaveFormatDt(loaded);

            {
                // A fresh load inside its own block checks the stored state separately from the
                // instance that was saved.
                var loaded1 = Context.LoadFormatDt(dtId);

                //проверка
                //видимые должны остаться prod 1 и prod2 без увеличения и уменьшения
                Assert.AreEqual(2, loaded1.Items.Count);
                Assert.AreEqual(3, loaded1.GroupItems.Count);
            }
        }
    }
}
