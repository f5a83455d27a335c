/*
 * Tests that XD3GoodGroupInformation reads the OriginalInvoiceCost child element of its item as a
 * decimal. They also check that it returns 0 when that element is absent, rather than throwing.
 */
using System.Xml.Linq;
using DALRETRO.Domain.XD3;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.XD3
{
    [TestClass]
    public class XD3GoodGroupInformationTests : BaseTest
    {
        [TestMethod]
        public void GetOriginalInvoiceCost_ReturnsParsedValue()
        {
            var info = new XD3GoodGroupInformation(
                new XElement("Item", new XElement("OriginalInvoiceCost", "1234.56")));
            Assert.AreEqual(1234.56m, info.GetOriginalInvoiceCost());
        }

        [TestMethod]
        public void GetOriginalInvoiceCost_ReturnsZero_WhenElementAbsent()
        {
            var info = new XD3GoodGroupInformation(new XElement("Item"));
            Assert.AreEqual(0m, info.GetOriginalInvoiceCost());
        }
    }
}
