/*
 * Reads the GtdRegime catalog. One test finds the entry with direction 1 and code 40 and checks
 * its name, and the other walks the ordered list requiring a non-empty name on each entry.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

using DALRETRO.Domain.Models.Catalogs;
using System.Linq;
using static DALRETRO.AppServices.Context;

namespace DALRETRO.Tests.Domain.RepositoryTests
{
    [TestClass]
    public class GtdRegimeRepositoryTest : BaseDbTest
    {
        [TestMethod, TestCategory("RepositoryAccess")]
        public void GtdRegimeRepository_GetRegime()
        {
            // SingleOrDefault throws if two entries match, so the direction and code pair must be
            // unique.
            GtdRegime regime = SessionManager.Catalogs.GtdRegime.GetAll().SingleOrDefault(e => e.Direction == 1 && e.Code == 40);
            Assert.IsNotNull(regime);
            Assert.AreEqual<int>(40, regime.Code);
            Assert.IsNotNull(regime.Name);
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void GtdRegimeRepository_GetallOrdered()
        {
            foreach(var item in SessionManager.Catalogs.GtdRegime.GetAllOrdered())
            {
                Assert.IsFalse(string.IsNullOrEmpty(item.Name));
            }
        }
    }
}
