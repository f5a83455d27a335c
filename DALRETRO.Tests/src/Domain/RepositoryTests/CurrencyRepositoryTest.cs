/*
 * Reads the currency catalog through the shared SessionManager and checks that the currency with
 * code 840 exists and carries one of two accepted names.
 */
using static DALRETRO.AppServices.Context;
using DALRETRO.Domain.Catalog.Internal;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Repository;
using DALRETRO.Tests;
using DALRETRO.Tests.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;

namespace DALRETRO.Tests.Domain.RepositoryTests
{
    [TestClass]
    public class CurrencyRepositoryTest : BaseDbTest
    {
        [TestMethod]
        [TestCategory("RepositoryAccess")]
        public void CurrencyRepository_GetAllOrdered()
        {
            // The OrderBy does not change the result. SingleOrDefault returns null when no
            // currency has code 840, which fails the next assert, and it throws when two or more
            // share that code.
            var e = SessionManager.Catalogs.Currency.GetAll().OrderBy(c => c.Name).SingleOrDefault(x => x.Code == "840");
            Assert.IsNotNull(e);
            Assert.AreEqual("840", e.Code);
            Assert.IsNotNull(e.Name);
            bool b1 = e.Name.Equals("ДОЛЛАРЫ США");
            bool b2 = e.Name.Equals("ДОЛЛАР США");
            Assert.IsTrue(b1 || b2);
        }
    }
}
