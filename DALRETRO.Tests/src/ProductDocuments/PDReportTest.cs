/*
 * Declares an MSTest class deriving from BaseDbTest, with one test method for product document
 * report items.
 */
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Tests;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.ProductDocuments
{
    [TestClass]
    public class PDReportTest : BaseDbTest
    {
        [TestMethod]
        public void PDReport_GetProductDocumentItemsTest()
        {
        }

    }
}
