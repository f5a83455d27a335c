/*
 * Checks, without a database, how two EF models built by private static factory methods of
 * SessionManager map the product catalog and the document product onto one store table. StoreSets
 * builds each model and flattens its store side into a lookup, and the single test compares the
 * table names and the column sets of the two entity sets.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using AwesomeAssertions;
using DALRETRO.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests
{
    /// <summary>
    /// Каталог товаров в моделях EF, как их строит SessionManager.Connect (без базы).
    /// </summary>
    [TestClass]
    public class ProductCatalogModelTest
    {
        /// <summary>
        /// Invokes the named private static method on a fresh builder and builds against the
        /// SqlClient 2008 provider manifest without connecting. Each store entity set is keyed by
        /// name to its "schema.table" and its column names, compared case-insensitively.
        /// </summary>
        private static Dictionary<string, (string Table, HashSet<string> Columns)> StoreSets(string createModel)
        {
            var builder = new DbModelBuilder(DbModelBuilderVersion.V5_0_Net4);
            typeof(SessionManager).GetMethod(createModel, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { builder });
            return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).StoreModel.Container.EntitySets
                .ToDictionary(s => s.Name, s => (s.Schema + "." + s.Table,
                    new HashSet<string>(s.ElementType.Properties.Select(p => p.Name), StringComparer.OrdinalIgnoreCase)));
        }

        [TestMethod]
        public void ProductCatalog_IsStoredInDocumentProductsWithItsColumns()
        {
            var catalog = StoreSets("CreateCatalogModel")["ProductCatalog"];
            var product = StoreSets("CreateModel")["Product"];

            catalog.Table.Should().Be("Documents.Products");
            product.Table.Should().Be(catalog.Table);
            // ManufacturerID есть в Documents.Products (его заполняет ProductDocumentsTest), но модель документа его не отображает.
            catalog.Columns.Where(c => !product.Columns.Contains(c)).Should().Equal("ManufacturerID");
        }
    }
}
