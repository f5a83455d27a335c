/*
 * Converts an embedded fixture with Converter.Convert and checks the header of the resulting
 * ElCopy XML. It then passes that same converted XML to SbuhLoader.LoadDTElCopy and
 * VskladContext.GetDTInfo and checks that both read the registry number back as three parts. Each
 * test converts a fresh copy of the fixture from the assembly's manifest resources, so no test
 * sees another test's changes. Before loading, the load test strips the goods and adds an empty
 * G44DocsForVsklad element, so only the header takes part.
 */
using System;
using System.IO;
using System.Xml.Linq;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Enum;
using TemplateXform;

namespace DALRETRO.Tests.Vsklad
{
    /// <summary>
    /// Тесты шапки документа, преобразованного TemplateXform.Converter: номер документа,
    /// таможенный пост и дата выполнения в ElCopy и признак DeclarantEqualFlag у участников,
    /// совпавших с декларантом.
    /// </summary>
    [Microsoft.VisualStudio.TestTools.UnitTesting.TestClass]
    public class KedenConverterHeaderTests : DALRETRO.Tests.BaseTest
    {
        /// <summary>Декларант, грузоотправитель и грузополучатель в документе названы одним и тем же.</summary>
        private const string FixtureHeaderEqual = "keden_header_equal.xml";

        /// <summary>
        /// Looks the resource up by its full manifest name, which is the namespace prefix plus the
        /// file name, so the fixture must be embedded under exactly that name.
        /// </summary>
        private static XDocument LoadFixture(string name)
        {
            string resourceName = "DALRETRO.Tests.Vsklad.Fixtures." + name;
            using (Stream stream = typeof(KedenConverterHeaderTests).Assembly.GetManifestResourceStream(resourceName))
            {
                // GetManifestResourceStream gives null for an unknown name; throwing here names
                // the missing resource instead of failing later inside XDocument.Load.
                if (stream == null) throw new InvalidOperationException("Embedded fixture not found: " + resourceName);
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Every call loads and converts anew, so a test that edits the result in place, as
        /// PrepareHeaderOnlyLoad does, cannot affect other tests.
        /// </summary>
        private static XDocument Convert(string name)
        {
            return Converter.Convert(LoadFixture(name));
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void Convert_HeaderEqual_WritesRegistryNumberCustomsOfficeAndExecutionDate()
        {
            XDocument elcopy = Convert(FixtureHeaderEqual);

            // DocumentID keeps the whole slash-separated registry number, and the customs office
            // asserted next equals its first segment.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("50526/080526/1234321", (string)elcopy.Root.Element(NsCatRu + "DocumentID"));
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("50526", (string)elcopy.Root.Element(NsMain + "CustomsOffice"));
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("2026-05-08", (string)elcopy.Root.Element(NsMain + "ExecutionDate"));
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void Convert_HeaderEqual_WritesDeclarantAndEqualFlags()
        {
            // The participants are looked up under the goods shipment element, not directly under
            // the root.
            XElement shipment = Convert(FixtureHeaderEqual).Root.Element(NsMain + "ESADout_CUGoodsShipment");
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.IsNotNull(shipment);

            XElement declarant = shipment.Element(NsMain + "ESADout_CUDeclarant");
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.IsNotNull(declarant);
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("ТОО \"ПРИМЕР ТРЕЙД\"", (string)declarant.Element(NsCatRu + "OrganizationName"));

            XElement consignor = shipment.Element(NsMain + "ESADout_CUConsignor");
            XElement consignee = shipment.Element(NsMain + "ESADout_CUConsignee");
            // Both flags read "1" because the fixture gives the consignor and the consignee the
            // declarant's name.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("1", (string)consignor.Element(NsMain + "DeclarantEqualFlag"));
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("1", (string)consignee.Element(NsMain + "DeclarantEqualFlag"));
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void Load_HeaderEqual_ParsesRegistryNumberAndUsesDeclarantForEqualParties()
        {
            XDocument elcopy = Convert(FixtureHeaderEqual);
            // Edits elcopy in place before the load; the document came from its own Convert call,
            // so no other test sees the change.
            PrepareHeaderOnlyLoad(elcopy);

            // All description options are off, with a space separator and rate 20, the same
            // arguments the XD3 marking-code tests use.
            DALRETRO.Domain.Models.Vsklad.Document document = SbuhLoader.LoadDTElCopy(
                elcopy, false, false, false, false, false, " ", 20m);

            // "50526/080526/1234321" is split at the slashes: the first part goes to
            // GtdRegistryNumber1, the middle part is parsed into the date in GtdRegistryNumber2,
            // and the last part goes to GtdRegistryNumber3.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("50526", document.GtdRegistryNumber1);
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(new DateTime(2026, 5, 8), document.GtdRegistryNumber2);
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("1234321", document.GtdRegistryNumber3);
            // Both parties carry the declarant's name, which matches their DeclarantEqualFlag of
            // "1" in the converted XML.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("ТОО \"ПРИМЕР ТРЕЙД\"", document.Consignor);
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("ТОО \"ПРИМЕР ТРЕЙД\"", document.Consignee);
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void GetDTInfo_HeaderEqual_ParsesRegistryNumber()
        {
            // GetDTInfo reads the converted XML without the header-only preparation and must give
            // the same three parts as the full load.
            DTInfo info = VskladContext.GetDTInfo(Convert(FixtureHeaderEqual));

            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("50526", info.GtdRegistryNumber1);
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(new DateTime(2026, 5, 8), info.GtdRegistryNumber2);
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("1234321", info.GtdRegistryNumber3);
        }

        /// <summary>
        /// Удаляет товары документа и добавляет пустую секцию G44DocsForVsklad, чтобы
        /// загрузить только шапку документа.
        /// </summary>
        private static void PrepareHeaderOnlyLoad(XDocument converted)
        {
            // Calling Remove on the descendants sequence detaches every goods element, wherever it
            // sits in the tree.
            converted.Descendants(NsMain + "ESADout_CUGoods").Remove();
            converted.Root.Add(new XElement(NsMain + "G44DocsForVsklad"));
        }

        /// <summary>
        /// Both namespaces must match the converter's output exactly; an element looked up in any
        /// other namespace is null, and the string casts in the asserts then give null.
        /// </summary>
        private static readonly XNamespace NsMain = "urn:customs.ru:Information:CustomsDocuments:ESADout_CU:5.0.7";
        private static readonly XNamespace NsCatRu = "urn:customs.ru:CommonAggregateTypes:5.0.7";
    }
}
