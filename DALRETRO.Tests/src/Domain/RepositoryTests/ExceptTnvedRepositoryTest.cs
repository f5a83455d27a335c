/*
 * Loads every ExceptTnved catalog entry through SessionManager and requires a non-empty list whose
 * first entry has a code; unlike the other classes here, it derives from BaseTest.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

using DALRETRO.Domain.Models.Catalogs;
using static DALRETRO.AppServices.Context;
namespace DALRETRO.Tests.Domain.RepositoryTests
{
    [TestClass]
    public class ExceptTnvedRepositoryTest : BaseTest
    {
        [TestMethod, TestCategory("RepositoryAccess")]
        public void ExceptTnvedRepository_GetValues()
        {
            var exc = SessionManager.Catalogs.ExceptTnved.GetAll();
            Assert.IsNotNull(exc);
            // A failing assertion throws, so exc[0] is only read once the list is known to hold at
            // least one entry.
            Assert.IsTrue(exc.Count > 0);
            Assert.IsNotNull(exc[0].Code);
        }
    }
}
