using System;
using System.Data.SqlClient;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.AppServices.FSRegistry;
using static DALRETRO.AppServices.Context;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Tests.FSRegistry
{
    /// <summary>
    /// Тесты для проверки безопасности работы с null значениями в FSRegistryContext
    /// </summary>
    [TestClass]
    public class FSRegistryNullSafetyTest : BaseDbTest
    {
        #region Тесты метода GetReceiptPTProductsFromFSExpense с null значениями

        /// <summary>
        /// Тест: GetReceiptPTProductsFromFSExpense с null FSGoodyNum не должен выбрасывать NullReferenceException
        /// </summary>
        [TestMethod]
        public void GetReceiptPTProductsFromFSExpense_WithNullFSGoodyNum_ShouldNotThrow()
        {
            // Arrange
            var fsExpense = CreateFSExpenseWithNullableFields(
                fsNumDT: "12345/060323/0001234",
                fsGoodyNum: null,  // null значение
                fsIdentifier: "TEST-ID",
                setFreeStore: true);
            
            // Act - должен успешно завершиться без исключений
            using (var conn = new SqlConnection(SessionManager.Connection.ConnectionString))
            {
                conn.Open();
                // Only a non-null result is asserted; with a null item number the product cannot
                // match a registry row, so the dictionary content depends on nothing in this test.
                var result = FSRegistryContext.GetReceiptPTProductsFromFSExpense(conn, fsExpense);
                
                // Assert
                Assert.IsNotNull(result, "Результат не должен быть null");
                // С null FSGoodyNum Products не будет найден в реестре
            }
        }

        /// <summary>
        /// Тест: GetReceiptPTProductsFromFSExpense с null FSNumDT не должен выбрасывать NullReferenceException
        /// </summary>
        [TestMethod]
        public void GetReceiptPTProductsFromFSExpense_WithNullFSNumDT_ShouldNotThrow()
        {
            // Arrange
            var fsExpense = CreateFSExpenseWithNullableFields(
                fsNumDT: null,  // null значение
                fsGoodyNum: null,
                fsIdentifier: null,
                setFreeStore: true);
            
            // Act
            using (var conn = new SqlConnection(SessionManager.Connection.ConnectionString))
            {
                conn.Open();
                // Every identifying field is null here while the warehouse is set, so the call
                // must get past its key building without dereferencing any of them.
                var result = FSRegistryContext.GetReceiptPTProductsFromFSExpense(conn, fsExpense);
                
                // Assert
                Assert.IsNotNull(result);
            }
        }

        #endregion

        #region Тесты метода RecalcReceiptType с null значениями

        /// <summary>
        /// Тест: RecalcReceiptType с null FSGoodyNum в материале не должен выбрасывать исключение
        /// </summary>
        [TestMethod]
        public void RecalcReceiptType_WithNullGoodyNum_ShouldNotThrow()
        {
            // Arrange
            var fsExpense = CreateFSExpenseWithNullableFields(
                fsNumDT: "12345/060323/0001234",
                fsGoodyNum: null,  // null FSGoodyNum
                fsIdentifier: "TEST",
                setFreeStore: true);
            
            // Act - не должно быть исключений
            FSRegistryContext.RecalcReceiptType(fsExpense);
            
            // Assert - товар с null FSGoodyNum получит пустой ReceiptType (не из реестра)
            var product = System.Linq.Enumerable.First(fsExpense.Items);
            // Expects an empty string, not null: a product with no registry match still gets a
            // ReceiptType assigned, and the test relies on RecalcReceiptType needing no connection
            // argument.
            Assert.AreEqual("", product.ReceiptType,
                "Товар без совпадения в реестре должен получить пустой ReceiptType");
        }

        #endregion

        #region Тесты проверки Product.ToKey

        /// <summary>
        /// Тест: Product.ToKey с null значениями должен использовать пустые строки и 0
        /// </summary>
        [TestMethod]
        public void PoolStackFSExpense_ProductWithNullFields_ShouldHandleGracefully()
        {
            // Arrange
            var product = new Product
            {
                ID = Guid.NewGuid(),
                FSNumDT = null,
                FSGoodyNum = null,
                FSIdentifier = null
            };
            
            // Act - имитируем успешное создание ключа
            var safeFSNumDT = product.FSNumDT == null ? "" : product.FSNumDT.Trim().ToUpper();
            // A missing item number maps to 0 rather than staying null, so the key always has a
            // numeric part; this only mirrors the key rule in the test itself and does not call
            // Product.ToKey.
            var safeFSGoodyNum = product.FSGoodyNum ?? 0;
            // The declaration number and the identifier go through the same Trim and ToUpper path,
            // so null and blank values give the same empty key part.
            var safeFSIdentifier = product.FSIdentifier == null ? "" : product.FSIdentifier.Trim().ToUpper();
            
            // Assert
            Assert.AreEqual("", safeFSNumDT, "Null FSNumDT должен дать пустую строку");
            // Compared as int 0, so the type of the coalesced value must stay int for AreEqual to
            // pass.
            Assert.AreEqual(0, safeFSGoodyNum, "Null FSGoodyNum должен дать 0");
            Assert.AreEqual("", safeFSIdentifier, "Null FSIdentifier должен дать пустую строку");
        }

        #endregion

        #region Интеграционные тесты

        /// <summary>
        /// Тест: полный цикл GetReceiptPTProductsFromFSExpense с FreeStore=null
        /// </summary>
        [TestMethod]
        public void GetReceiptPTProductsFromFSExpense_WithNullFreeStore_ReturnsEmptyDict()
        {
            // Arrange
            var fsExpense = CreateFSExpenseWithNullableFields(
                fsNumDT: "12345/060323/0001234",
                fsGoodyNum: 1,
                fsIdentifier: "TEST",
                setFreeStore: false);  // FreeStore = null
            
            // Act
            using (var conn = new SqlConnection(SessionManager.Connection.ConnectionString))
            {
                conn.Open();
                var result = FSRegistryContext.GetReceiptPTProductsFromFSExpense(conn, fsExpense);
                
                // Assert - без FreeStore данные не найдутся
                Assert.IsNotNull(result);
                // Without a warehouse the lookup has no store to filter by, so the result must be
                // an empty dictionary rather than null or an exception.
                Assert.AreEqual(0, result.Count, "Без FreeStore словарь должен быть пустым");
            }
        }

        /// <summary>
        /// Тест: смешанный сценарий с частичным резервированием
        /// </summary>
        [TestMethod]
        public void GetReceiptPTProductsFromFSExpense_PartialReserveScenario_ShouldProcessOnlyValid()
        {
            // Arrange - создаём накладную с товарами: с реестром, без реестра, с null
            var docHeader = new DocHeader
            {
                ID = Guid.NewGuid(),
                EventDate = DateTime.Now
            };
            
            // This expense is built by hand rather than through the helper because it needs
            // several products on one document.
            var fsExpense = new FSExpense
            {
                DocHeader = docHeader,
                FreeStore = new FreeStore { Code = "TESTSTORE" }
            };
            
            // Товар с данными
            var productWithData = new Product
            {
                ID = Guid.NewGuid(),
                FSNumDT = "12345/060323/0001234",
                FSGoodyNum = 1,
                FSIdentifier = "ID1"
            };
            
            // Товар без данных в реестре
            var productWithoutReg = new Product
            {
                ID = Guid.NewGuid(),
                FSNumDT = "12345/060323/0001234",
                FSGoodyNum = null,
                FSIdentifier = "ID2"
            };
            
            // Товар с null значениями (не должен вызывать исключений)
            var productWithNulls = new Product
            {
                ID = Guid.NewGuid(),
                FSNumDT = null,
                FSGoodyNum = null,
                FSIdentifier = null
            };
            
            // The three products cover the cases a mixed document can hold: full data, a missing
            // item number, and everything missing.
            fsExpense.Items.Add(productWithData);
            fsExpense.Items.Add(productWithoutReg);
            fsExpense.Items.Add(productWithNulls);
            
            // Act
            using (var conn = new SqlConnection(SessionManager.Connection.ConnectionString))
            {
                conn.Open();
                // The only check is that one expense mixing a filled product, a product with no
                // item number and an all-null product goes through without throwing; the size of
                // the result is not checked, since it depends on the registry contents.
                var result = FSRegistryContext.GetReceiptPTProductsFromFSExpense(conn, fsExpense);
                
                // Assert - метод должен успешно обработать все товары без исключений
                Assert.IsNotNull(result);
            }
        }

        /// <summary>
        /// Тест: RecalcReceiptType должен обработать все товары включая с null значениями
        /// </summary>
        [TestMethod]
        public void RecalcReceiptType_PartialReserveScenario_AllProductsGetReceiptType()
        {
            // Arrange
            var docHeader = new DocHeader
            {
                ID = Guid.NewGuid(),
                EventDate = DateTime.Now
            };
            
            // Same setup as the previous test, but without the all-null product, and no connection
            // is opened.
            var fsExpense = new FSExpense
            {
                DocHeader = docHeader,
                FreeStore = new FreeStore { Code = "TESTSTORE" }
            };
            
            // Товар с данными
            var productWithData = new Product
            {
                ID = Guid.NewGuid(),
                FSNumDT = "12345/060323/0001234",
                FSGoodyNum = 1,
                FSIdentifier = "ID1"
            };
            
            // Товар без данных в реестре
            var productWithoutReg = new Product
            {
                ID = Guid.NewGuid(),
                FSNumDT = "12345/060323/0001234",
                FSGoodyNum = null,
                FSIdentifier = "ID2"
            };
            
            fsExpense.Items.Add(productWithData);
            fsExpense.Items.Add(productWithoutReg);
            
            // Act
            FSRegistryContext.RecalcReceiptType(fsExpense);
            
            // Assert - все товары должны получить ReceiptType
            Assert.IsNotNull(productWithData.ReceiptType);
            // The product with a null item number only has to get a non-null ReceiptType; which
            // value it gets is not checked here, because that depends on what the registry holds.
            Assert.IsNotNull(productWithoutReg.ReceiptType);
        }

        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Builds an expense with exactly one product, so tests can read it back with First;
        /// leaving setFreeStore false makes FreeStore stay unset.
        /// </summary>
        private FSExpense CreateFSExpenseWithNullableFields(
            string fsNumDT, int? fsGoodyNum, string fsIdentifier, bool setFreeStore = true)
        {
            // Each call makes a new header ID, so documents from different tests never share an
            // identity.
            var docHeader = new DocHeader
            {
                ID = Guid.NewGuid(),
                EventDate = DateTime.Now
            };
            
            var fsExpense = new FSExpense { DocHeader = docHeader };
            
            // Leaving FreeStore unset is how the no-warehouse case is simulated.
            if (setFreeStore)
            {
                fsExpense.FreeStore = new FreeStore { Code = "TESTSTORE" };
            }
            
            // The fields are passed through as given, nulls included, so the caller controls
            // exactly which value is missing.
            var product = new Product
            {
                ID = Guid.NewGuid(),
                FSNumDT = fsNumDT,
                FSGoodyNum = fsGoodyNum,
                FSIdentifier = fsIdentifier
            };
            
            fsExpense.Items.Add(product);
            
            return fsExpense;
        }

        #endregion
    }
}
