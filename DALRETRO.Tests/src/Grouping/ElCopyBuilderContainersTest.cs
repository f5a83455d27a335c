/*
 * Exports two ungrouped products to XML with ElCopyBuilder and checks the ESADContainer blocks
 * written for them. One product carries two comma-separated container numbers, with type, size and
 * part flag set on its first container entry. The other product has a single number. The license
 * stop date is moved forward by reflection for the build and restored in finally, where the
 * temporary XML file is also deleted. Elements are matched by local name, so namespaces play no
 * part in the lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.Tests.Domain;

namespace DALRETRO.Tests.Grouping
{
    /// <summary>
    /// Проверка выгрузки блока «Транспортная (товарная) упаковка» (ESADContainer),
    /// включая передачу признака «деталь» (часть целого).
    /// </summary>
    [TestClass]
    public class ElCopyBuilderContainersTest : BaseDbTest
    {
        /// <summary>
        /// Несколько номеров контейнеров у товара: по одному ContainerNumber на каждый
        /// номер и ContainerQuantity, равный числу номеров. Признак «деталь» — FullIndicator=2.
        /// </summary>
        [TestMethod]
        public void Build_ContainerFields_AreExported()
        {
            FormatDt format = Context.CreateFormatDt("ElCopyBuilder_Containers");
            // UnGroup is used so the two products are exported separately, and the test expects
            // one ESADContainer for each.
            format.GroupingType = FormatDTGroupType.UnGroup;

            // The two numbers are separated by a comma and a space. The asserts expect them as two
            // ContainerNumber elements and a ContainerQuantity of 2.
            Product productWithTwoNumbers = CreateProduct(1, "CSQU3054383, TGHU1234567");
            productWithTwoNumbers.Containers[0].TypeCode = "G1";
            productWithTwoNumbers.Containers[0].SizeCodes = "K6";
            // Only the first container entry gets parameters. The asserts expect them on
            // CSQU3054383 alone, while TGHU1234567 has no codes and a FullIndicator of 1.
            productWithTwoNumbers.Containers[0].IsPart = true;

            Product productWithOneNumber = CreateProduct(2, "MSKU7654321");
            format.Items.Add(productWithTwoNumbers);
            format.Items.Add(productWithOneNumber);

            string fileName = TestHelper.GetTempFilename(".xml");
            // The value is read before the try block, so finally restores it even when Build or an
            // assert fails.
            DateTime previousLicenseStopDate = GetLicenseStopDate();

            try
            {
                SetLicenseStopDate(DateTime.Today.AddYears(5));

                ElCopyBuilder.Build(format,
                    fileName,
                    new AllowVoidedDocumentsResolution(),
                    new List<Product> { productWithTwoNumbers, productWithOneNumber },
                    null);

                XDocument document = XDocument.Load(fileName);
                List<XElement> containers = document.Descendants()
                    .Where(x => x.Name.LocalName == "ESADContainer")
                    .ToList();

                Assert.AreEqual(2, containers.Count);

                // ContainerQuantity — по числу номеров.
                Assert.AreEqual("2", LocalValue(containers[0], "ContainerQuantity"),
                    "Количество - по числу номеров контейнеров товара");
                Assert.AreEqual("1", LocalValue(containers[1], "ContainerQuantity"));

                // ContainerKind не выгружается: код типа по Прил. 32 относится к другому классификатору.
                Assert.IsTrue(containers.All(g => LocalValue(g, "ContainerKind") == null),
                    "ContainerKind (вид упаковки) не выгружается: код типа по Прил. 32 - другой классификатор");

                // ToDictionary throws on a repeated number or a null key. So this also checks that
                // each number is written once with a ContainerIdentificaror element, and the count
                // of 3 covers the numbers of both products.
                Dictionary<string, XElement> byNumber = containers.SelectMany(g => g.Elements())
                    .Where(x => x.Name.LocalName == "ContainerNumber")
                    .ToDictionary(x => LocalValue(x, "ContainerIdentificaror"));

                Assert.AreEqual(3, byNumber.Count);

                XElement part = byNumber["CSQU3054383"];
                Assert.AreEqual("G1", LocalValue(part, "ContainerTypeCode"));
                // SizeCodes "K6" is split by character, with "K" going to the length code and "6"
                // to the height-width code. No combined ContainerSizeCode is written.
                Assert.AreEqual("K", LocalValue(part, "ContainerLengthCode"));
                Assert.AreEqual("6", LocalValue(part, "ContainerHeigthWidthCode"));
                Assert.IsNull(LocalValue(part, "ContainerSizeCode"));
                // IsPart true is exported as FullIndicator 2, and entries without the flag are
                // exported as 1.
                Assert.AreEqual("2", LocalValue(part, "FullIndicator"), "«часть» выгружается как 2");

                XElement emptyParams = byNumber["TGHU1234567"];
                Assert.IsNull(LocalValue(emptyParams, "ContainerTypeCode"));
                Assert.IsNull(LocalValue(emptyParams, "ContainerLengthCode"));
                Assert.IsNull(LocalValue(emptyParams, "ContainerHeigthWidthCode"));
                Assert.AreEqual("1", LocalValue(emptyParams, "FullIndicator"));

                Assert.AreEqual("1", LocalValue(byNumber["MSKU7654321"], "FullIndicator"));
            }
            finally
            {
                SetLicenseStopDate(previousLicenseStopDate);
                TestHelper.TryDeleteFile(fileName);
            }
        }

        private static Product CreateProduct(int index, string containerNumbers)
        {
            Product product = TestDomainHelper.CreateProduct(index, "8205909000");
            product.Name = "ИНСТРУМЕНТЫ РУЧНЫЕ";
            product.GoodyName = "ИНСТРУМЕНТЫ";
            product.InvoiceCost = 100;
            product.KeyId = Guid.NewGuid();
            product.ContainerNumbers = containerNumbers;
            return product;
        }

        /// <summary>
        /// Only direct children are searched, and the first match by local name wins. A missing
        /// element gives null, which the IsNull asserts depend on.
        /// </summary>
        private static string LocalValue(XElement root, string localName)
        {
            XElement element = root.Elements().FirstOrDefault(x => x.Name.LocalName == localName);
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
            // The StopDate is written on the object returned by the static LicenseData property,
            // through the same reflection path that GetLicenseStopDate reads.
            data.GetType().GetProperty("StopDate").SetValue(data, stopDate);
        }

        /// <summary>
        /// Answers true on every call.
        /// </summary>
        private sealed class AllowVoidedDocumentsResolution : IVoidedDocumentsResolution
        {
            public bool AllowAddVoidedDocuments()
            {
                return true;
            }
        }
    }
}
