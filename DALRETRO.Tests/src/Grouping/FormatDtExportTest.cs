/*
 * Tests the export of a format DT to an .se1 XML file after its rows are grouped by TNVED code.
 * Both tests build the same five-row document: three rows with one code and two with another, all
 * with the same country, price and currency. They run GroupManager with FormatDTGroupType.Tnved
 * and only then call FormatDTExport.CreateSe1File. The first test checks that the file appears,
 * and the second reads it back and checks the grouped goods.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Tests.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Grouping
{
    [TestClass]
    public class FormatDtExportTest : BaseDbTest
    {
        [TestMethod]
        public void FormatDTExportTest_CreateSe1File()
        {
            var dt = Context.CreateFormatDt("Новый");
            var country = Session.Catalogs.Country.GetByCode("004");
            // The test uses whichever currency the catalog lists first. Every row gets the same
            // one, so the rows differ only in their number and code.
            var currency = Session.Catalogs.Currency.GetAllOrdered().First();
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2710197100", country, 10.00m, currency));
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2710197100", country, 10.00m, currency));
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2710197100", country, 10.00m, currency));
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "2208201400", country, 10.00m, currency));
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(5, "2208201400", country, 10.00m, currency));
            // Grouping must run before export. With two distinct codes it leaves two groups.
            GroupManager.GetGroupManager(dt).Execute(FormatDTGroupType.Tnved);

            var filename = TestHelper.GetTempFilename(".se1");
            // выгрузка XML файла
            FormatDTExport.CreateSe1File(dt, filename);

            Assert.IsTrue(File.Exists(filename), "Файл не создан!");
            // Removes the temporary file once the existence check has passed.
            TestHelper.DeleteFile(filename);
        }
    
        [TestMethod]
        
        public void FormatDTExportTest_CreateSe1Detail()
        {
            var dt = Context.CreateFormatDt("Новый");
            var country = Session.Catalogs.Country.GetByCode("004");
            var currency = Session.Catalogs.Currency.GetAllOrdered().First();
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2710197100", country, 10.00m, currency));
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2710197100", country, 10.00m, currency));
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2710197100", country, 10.00m, currency));
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "2208201400", country, 10.00m, currency));
            dt.DocHeader.Products.Add(TestDomainHelper.CreateProduct(5, "2208201400", country, 10.00m, currency));
            // This is the same grouping step as in the first test. Its two groups are what the XML
            // checks below count.
            GroupManager.GetGroupManager(dt).Execute(FormatDTGroupType.Tnved);

            var filename = TestHelper.GetTempFilename(".se1");
            // выгрузка XML файла
            FormatDTExport.CreateSe1File(dt, filename);

            // перечитаем
            Assert.IsTrue(File.Exists(filename), "Файл не создан!");
            var doc = XDocument.Load(filename);

            var goodsElements = doc.Descendants("goods").ToList();
            // Five rows with two distinct codes must export as two goods elements, one per group.
            Assert.AreEqual(2, goodsElements.Count);
            var goodsElement = goodsElements[0];
            // Each goods element carries its code under G33/code. The expected order matches the
            // order in which the codes first appear in the rows, so 2710197100 comes before
            // 2208201400.
            Assert.AreEqual("2710197100", goodsElement.Descendants("G33").Descendants("code").First().Value);
            goodsElement = goodsElements[1];
            Assert.AreEqual("2208201400", goodsElement.Descendants("G33").Descendants("code").First().Value);

            TestHelper.DeleteFile(filename);
        }
    }
}
