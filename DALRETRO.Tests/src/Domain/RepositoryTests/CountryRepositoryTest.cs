/*
 * Declares a database-backed test class for country repository access holding one test method
 * whose body is empty, so it makes no checks.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

using DALRETRO.Domain.Models.Catalogs;
using static DALRETRO.AppServices.Context;
namespace DALRETRO.Tests.Domain.RepositoryTests
{
    [TestClass]
    public class CountryRepositoryTest : BaseDbTest
    {
        [TestMethod, TestCategory("RepositoryAccess")]
        public void CountryRepository_SortTestName2()
        {
        }


    }
}
