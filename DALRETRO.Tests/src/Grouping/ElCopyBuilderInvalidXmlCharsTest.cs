/*
 * Puts a 0x02 control character into three product fields that reach the XML export: the article,
 * the IPO registry number and a marking code. It then checks that ElCopyBuilder writes a file
 * without that character. The cleaned values must keep all other characters, and each removal must
 * leave a line in the day's log file. The log length is recorded before the build, so only lines
 * appended by this run are searched. The license stop date is moved forward by reflection and
 * restored in finally, where the temporary file is also deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Infrastructure.Logger;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.Tests.Domain;

namespace DALRETRO.Tests.Grouping
{
    [TestClass]
    public class ElCopyBuilderInvalidXmlCharsTest : BaseDbTest
    {
        [TestMethod]
        public void Build_FieldsWithInvalidXmlChars_CreatesFileWithoutThem()
        {
            FormatDt format = Context.CreateFormatDt("ElCopyBuilder_Invalid_Xml_Chars");
            format.GroupingType = FormatDTGroupType.UnGroup;

            Product product = TestDomainHelper.CreateProduct(1, "8205909000");
            product.Name = "ИНСТРУМЕНТЫ РУЧНЫЕ";
            product.GoodyName = "ИНСТРУМЕНТЫ";
            // U+0002 is not an allowed character in XML 1.0, so it cannot appear in the output
            // either raw or as a character reference.
            product.Article = "ART\u0002-1";
            product.RegNoOIS = "РОИС\u0002-123";
            product.InvoiceCost = 100;
            product.KeyId = Guid.NewGuid();
            format.Items.Add(product);

            // The marking entry is linked to the product through its KeyId. ProductNumber 1 is
            // what the log line checked below must report.
            format.MarkingItems.Add(new MarkingItem
            {
                ProductKeyId = product.KeyId.Value,
                ExportGraph = "31.13",
                ProductNumber = 1,
                MarkingCode = "0104600\u0002123"
            });

            string fileName = TestHelper.GetTempFilename(".xml");
            // The log file name is the logger's base path plus today's date in dd.MM.yyyy format
            // and ".log".
            string logPath = FileLogger.GetLogger().FilePath + string.Format("{0:dd.MM.yyyy}.log", DateTime.Now);
            // A missing log counts as length 0, and ReadAppended then returns the whole file.
            long logLength = File.Exists(logPath) ? new FileInfo(logPath).Length : 0;
            DateTime previousLicenseStopDate = GetLicenseStopDate();

            try
            {
                SetLicenseStopDate(DateTime.Today.AddYears(5));

                ElCopyBuilder.Build(format,
                    fileName,
                    new AllowVoidedDocumentsResolution(),
                    new List<Product> { product },
                    null);

                Assert.IsTrue(File.Exists(fileName), "ElCopyBuilder did not create XML file.");

                string content = File.ReadAllText(fileName);
                // This is checked on the raw text first, because XDocument.Load below would fail
                // anyway if the character were present.
                Assert.IsFalse(content.Contains("\u0002"), "XML should not contain 0x02.");

                XDocument document = XDocument.Load(fileName);
                // Single requires exactly one goods element for the one product and throws
                // otherwise.
                XElement shipmentGood = document.Descendants()
                    .Single(x => x.Name.LocalName == "ESADout_CUGoods");

                Assert.AreEqual("РОИС-123",
                    LocalValue(shipmentGood, "IPORegistryNumber"));

                Assert.AreEqual("0104600123",
                    LocalValue(shipmentGood, "MarkingCode"));

                // The specification data is stored as a processing instruction whose Data is an
                // XML fragment. That fragment is parsed below to reach Identifier.
                XProcessingInstruction goodsGroupDescription = shipmentGood
                    .DescendantNodes()
                    .OfType<XProcessingInstruction>()
                    .FirstOrDefault(x => x.Target == "SpecificationData");

                Assert.IsNotNull(goodsGroupDescription,
                    "GoodsGroupDescription should contain SpecificationData.");

                XElement specificationData = XElement.Parse(goodsGroupDescription.Data);
                Assert.AreEqual("ART-1",
                    LocalValue(specificationData, "Identifier"));

                string logTail = ReadAppended(logPath, logLength);

                // The message must name the removed character, the element path, the goods number
                // and the value after cleaning.
                StringAssert.Contains(logTail,
                    "0x02; элемент ESADout_CU/ESADout_CUGoodsShipment/ESADout_CUGoods/IPObjectRegistryNum/IPORegistryNumber; GoodsNumeric=1; значение после очистки: РОИС-123");
                StringAssert.Contains(logTail,
                    "Marking/Item/MarkingCode; ProductNumber=1");
                StringAssert.Contains(logTail,
                    "элемент Data/Product/Identifier");
            }
            finally
            {
                SetLicenseStopDate(previousLicenseStopDate);
                TestHelper.TryDeleteFile(fileName);
            }
        }

        private static string ReadAppended(string path, long offset)
        {
            // FileShare.ReadWrite allows the log to be opened while the logger may still hold it
            // for writing. Reading starts at the earlier end of the file, so only text written
            // since then is returned.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(offset, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }

        private static string LocalValue(XElement root, string localName)
        {
            // The whole subtree is searched, because values such as IPORegistryNumber sit below
            // intermediate elements.
            XElement element = root.Descendants().FirstOrDefault(x => x.Name.LocalName == localName);
            return element == null ? null : element.Value;
        }

        private static DateTime GetLicenseStopDate()
        {
            // throwOnError true makes an unresolved type throw here, instead of failing later on a
            // null reference.
            Type contextType = Type.GetType("DALRETRO.Info.LicContext, DALRETRO.Info", true);
            object data = contextType.GetProperty("LicenseData").GetValue(null);
            return (DateTime)data.GetType().GetProperty("StopDate").GetValue(data);
        }

        private static void SetLicenseStopDate(DateTime stopDate)
        {
            Type contextType = Type.GetType("DALRETRO.Info.LicContext, DALRETRO.Info", true);
            object data = contextType.GetProperty("LicenseData").GetValue(null);
            data.GetType().GetProperty("StopDate").SetValue(data, stopDate);
        }

        private sealed class AllowVoidedDocumentsResolution : IVoidedDocumentsResolution
        {
            public bool AllowAddVoidedDocuments()
            {
                return true;
            }
        }
    }
}
