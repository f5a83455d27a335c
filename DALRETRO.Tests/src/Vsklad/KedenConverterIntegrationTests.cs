/*
 * Integration tests for a converter that turns new-format customs declaration XML into the older
 * ESADout_CU layout, and for loading that converted XML into a Document through
 * SbuhLoader.LoadDTElCopy. Each test reads an embedded fixture, may edit it or build a synthetic
 * variant in memory, then passes it through Convert, ConvertDocument or ConvertAndLoad and checks
 * output elements or loaded Document fields. Several tests compare the converted result with an
 * expected old-format fixture, either as reflected property snapshots or after saving both
 * documents to the database and reading them back. Documents saved through SaveAndReload are
 * recorded in dbRoundTripDocumentIds, and the TestCleanup method deletes them after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AwesomeAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.Tests.Vsklad
{
    [TestClass]
    public class KedenConverterIntegrationTests : BaseDbTest
    {
        /// <summary>
        /// IDs of documents saved by SaveAndReload in the current test. An ID is added before its
        /// save call, so a save that throws partway still gets a delete attempt in cleanup.
        /// </summary>
        private readonly List<Guid> dbRoundTripDocumentIds = new List<Guid>();

        /// <summary>
        /// Fixture file names only. LoadFixture turns each one into the manifest resource name
        /// DALRETRO.Tests.Vsklad.Fixtures.&lt;name&gt;, so a file must be embedded in the test
        /// assembly under that path or LoadFixture throws.
        /// </summary>
        private const string FixtureSmall = "keden_small.xml";
        private const string FixtureSok = "keden_sok.xml";
        private const string FixtureAuto = "keden_auto.xml";
        private const string FixtureMarkFormelle = "keden_mark_formelle.xml";
        /// <summary>
        /// Bin value passed to SaveDocument for every round-trip save in this class.
        /// </summary>
        private const string DbRoundTripBin = "TEST_BIN";

        /// <summary>
        /// Runs after every test, passed or failed. It deletes each document that SaveAndReload
        /// registered, then empties the list so no ID is deleted twice.
        /// </summary>
        [TestCleanup]
        public void CleanupDbRoundTripDocuments() {
            foreach (Guid documentId in dbRoundTripDocumentIds) {
                VskladDataContext.DeleteDocumentByID(documentId);
            }
            dbRoundTripDocumentIds.Clear();
        }

        /// <summary>
        /// Every call opens the resource stream again and parses a fresh XDocument, so tests can
        /// edit the returned tree without affecting other tests or later loads of the same fixture.
        /// </summary>
        private static XDocument LoadFixture(string name)
        {
            string resourceName = $"DALRETRO.Tests.Vsklad.Fixtures.{name}";
            using (var s = typeof(KedenConverterIntegrationTests).Assembly.GetManifestResourceStream(resourceName))
            {
                // A missing or misnamed resource returns a null stream; throwing here reports the
                // full resource name instead of failing inside XDocument.Load.
                if (s == null) throw new InvalidOperationException($"Embedded fixture not found: {resourceName}");
                return XDocument.Load(s);
            }
        }

        /// <summary>
        /// Convert loads a fixture by name and converts it, and ConvertDocument converts a tree the
        /// test has already built or edited. Tests that edit new-format input use ConvertDocument,
        /// while tests that edit old-format output call Convert and then LoadDocument.
        /// </summary>
        private static XDocument Convert(string name) => TemplateXform.Converter.Convert(LoadFixture(name));
        private static XDocument ConvertDocument(XDocument document) => TemplateXform.Converter.Convert(document);
        /// <summary>
        /// ConvertAndLoad chains conversion and LoadDocument, for tests that only check fields of
        /// the loaded Document.
        /// </summary>
        private static Document ConvertAndLoad(string name) => LoadDocument(Convert(name));
        private static Document ConvertAndLoad(XDocument document) => LoadDocument(ConvertDocument(document));
        /// <summary>
        /// Each load in this class uses the same fixed loader options: every flag false,
        /// decimalSeparator a single space and tnvedPrecision 20. The snapshot comparisons rely on
        /// this, because the expected old XML and the converted XML go through exactly the same
        /// call.
        /// </summary>
        private static Document LoadDocument(XDocument xdoc) =>
            DALRETRO.AppServices.Vsklad.SbuhLoader.LoadDTElCopy(
                xdoc,
                byAll: false,
                isAnnul: false,
                isAmendment: false,
                isAnnulOrAmendmant: false,
                isDtOut: false,
                decimalSeparator: " ",
                tnvedPrecision: 20M,
                sipLoad: false);

        /// <summary>
        /// NsMain, NsCatRu and NsCatESAD match elements in the converted old-format output.
        /// NsCacdo, NsCasdo, NsCcdo and NsCsdo match elements in the new-format input, and NsCcecd
        /// matches the wrapper's item-detail elements. XName matching compares the namespace URI
        /// exactly, so these strings must equal the fixtures' URIs character for character.
        /// </summary>
        private static readonly XNamespace NsMain = "urn:customs.ru:Information:CustomsDocuments:ESADout_CU:5.0.7";
        private static readonly XNamespace NsCatRu = "urn:customs.ru:CommonAggregateTypes:5.0.7";
        private static readonly XNamespace NsCatESAD = "urn:customs.ru:CUESADCommonAggregateTypesCust:5.0.7";
        private static readonly XNamespace NsCacdo = "urn:EEC:M:CA:ComplexDataObjects:v1.8.1";
        private static readonly XNamespace NsCasdo = "urn:EEC:M:CA:SimpleDataObjects:v1.8.1";
        private static readonly XNamespace NsCcdo = "urn:EEC:M:ComplexDataObjects:v0.4.14";
        private static readonly XNamespace NsCsdo = "urn:EEC:M:SimpleDataObjects:v0.4.14";
        private static readonly XNamespace NsCcecd = "http://www.codecraft.kz/keden/ecd";

        /// <summary>
        /// Builds a wrapped input package: a copy of the small fixture's declaration, extended by
        /// EnrichSyntheticOptionalBranches and placed under an unqualified KedenGoodsDeclaration
        /// root followed by two item-detail elements. Both details use GoodsItemOrder "1". The
        /// synthetic test expects them on the first and second GoodsGroupInformation entries and
        /// products, in document order.
        /// </summary>
        private static XDocument BuildSyntheticCoverageFixture()
        {
            // The copy constructor gives a parentless element that can be nested under the new
            // root and edited without touching the loaded document.
            var declaration = new XElement(LoadFixture(FixtureSmall).Root);

            EnrichSyntheticOptionalBranches(declaration);

            // The ccecd prefix is declared on the wrapper root, so the item-detail elements
            // serialize with that prefix instead of repeating an xmlns declaration on each one.
            return new XDocument(
                new XElement(
                    "KedenGoodsDeclaration",
                    new XAttribute(XNamespace.Xmlns + "ccecd", NsCcecd.NamespaceName),
                    declaration,
                    BuildKedenGoodsItemDetails("1", "NTIN-SYN-001", "GTIN-SYN-001"),
                    BuildKedenGoodsItemDetails("1", "NTIN-SYN-002", "GTIN-SYN-002")));
        }

        /// <summary>
        /// Inserts an ExchangeRate element with value 471.23 and scaleNumber 2 directly after
        /// CAValueAmount in the first goods shipment details. The contract-rate test expects these
        /// two numbers in separate output elements. First() throws if the fixture has no
        /// GDGoodsShipmentDetails, and a missing CAValueAmount causes a NullReferenceException at
        /// AddAfterSelf.
        /// </summary>
        private static XDocument BuildContractExchangeRateFixture()
        {
            var declaration = new XElement(LoadFixture(FixtureSmall).Root);
            declaration
                .Descendants(NsCacdo + "GDGoodsShipmentDetails")
                .First()
                .Element(NsCasdo + "CAValueAmount")
                .AddAfterSelf(
                    new XElement(NsCasdo + "ExchangeRate",
                        new XAttribute("currencyCode", "USD"),
                        new XAttribute("currencyCodeListId", "2022"),
                        new XAttribute("scaleNumber", "2"),
                        "471.23"));

            return new XDocument(declaration);
        }

        /// <summary>
        /// One item-detail element carrying an item order, an Ntin and a Gtin. The synthetic test
        /// traces the Ntin and Gtin values into the output and onto products.
        /// </summary>
        private static XElement BuildKedenGoodsItemDetails(string goodsItemOrder, string ntin, string gtin)
            => new XElement(
                NsCcecd + "KedenGoodsItemDetails",
                new XElement(NsCcecd + "GoodsItemOrder", goodsItemOrder),
                new XElement(NsCcecd + "Ntincode", ntin),
                new XElement(NsCcecd + "Gtincode", gtin));

        /// <summary>
        /// Adds optional sections to the first goods item and the first shipment details.
        /// Processing containers are reused if the fixture already has them and created otherwise,
        /// so this works in both cases. The synthetic test later asserts exactly one of each added
        /// section in the fixture, so the small fixture must not already contain
        /// ProcessingProductDetails, PrecedingDocDetails, DefferedPaymentDetails or
        /// PaymentGuaranteeDetails.
        /// </summary>
        private static void EnrichSyntheticOptionalBranches(XElement declaration)
        {
            var goodsDetails = declaration.Descendants(NsCacdo + "GDGoodsItemDetails").First();
            var processingDetails = goodsDetails.Element(NsCacdo + "GoodsItemProcessingDetails");
            if (processingDetails == null) {
                processingDetails = new XElement(NsCacdo + "GoodsItemProcessingDetails");
                goodsDetails.Add(processingDetails);
            }

            var processingPlace = processingDetails.Element(NsCacdo + "ProcessingPlaceDetails");
            if (processingPlace == null) {
                processingPlace = new XElement(NsCacdo + "ProcessingPlaceDetails");
                processingDetails.Add(processingPlace);
            }
            // ReplaceNodes removes any existing content of the processing place, so the place
            // holds exactly this one synthetic address whatever the fixture had.
            processingPlace.ReplaceNodes(
                new XElement(NsCcdo + "SubjectAddressDetails",
                    new XElement(NsCsdo + "AddressKindCode", "1"),
                    new XElement(NsCsdo + "UnifiedCountryCode", new XAttribute("codeListId", "2021"), "BH"),
                    new XElement(NsCsdo + "RegionName", "СИНТЕТИЧЕСКИЙ РЕГИОН"),
                    new XElement(NsCsdo + "DistrictName", "СИНТЕТИЧЕСКИЙ РАЙОН"),
                    new XElement(NsCsdo + "CityName", "СИНТЕТИЧЕСКИЙ ГОРОД"),
                    new XElement(NsCsdo + "SettlementName", "СИНТЕТИЧЕСКИЙ ПОСЕЛОК"),
                    new XElement(NsCsdo + "StreetName", "СИНТЕТИЧЕСКАЯ УЛИЦА")));
            // Appended, not replaced, so a processing product already in the fixture would sit
            // beside this one.
            processingDetails.Add(
                new XElement(NsCacdo + "ProcessingProductDetails",
                    new XElement(NsCasdo + "InformationKindCode", "1"),
                    new XElement(NsCsdo + "CommodityCode", "0102211000"),
                    new XElement(NsCasdo + "GoodsDescriptionText", "СИНТЕТИЧЕСКИЙ ПРОДУКТ ПЕРЕРАБОТКИ"),
                    new XElement(NsCacdo + "GoodsMeasureDetails",
                        new XElement(NsCasdo + "GoodsMeasure",
                            new XAttribute("measurementUnitCode", "185"),
                            new XAttribute("measurementUnitCodeListId", "2016"),
                            "4"))));

            // Each value here is checked one-to-one after conversion. LineId 77 becomes
            // LineNumber, DocKindCode 09035 becomes PrecedingDocumentModeCode, CustomsOfficeCode,
            // DocCreationDate and CustomsDocumentId become the customs code, date and number,
            // ConsignmentItemOrdinal 4 becomes PrecedingDocumentGoodsNumeric, and the goods
            // masses, value and measure 258 with unit 796 map to their own elements.
            goodsDetails.Add(
                new XElement(NsCacdo + "PrecedingDocDetails",
                    new XElement(NsCasdo + "LineId", "77"),
                    new XElement(NsCsdo + "DocKindCode", new XAttribute("codeListId", "2009"), "09035"),
                    new XElement(NsCsdo + "DocName", "СИНТЕТИЧЕСКИЙ ПРЕДШЕСТВУЮЩИЙ ДОКУМЕНТ"),
                    new XElement(NsCacdo + "CustomsDocIdDetails",
                        new XElement(NsCsdo + "CustomsOfficeCode", "55301"),
                        new XElement(NsCsdo + "DocCreationDate", "2024-04-26"),
                        new XElement(NsCasdo + "CustomsDocumentId", "0048403")),
                    new XElement(NsCasdo + "ConsignmentItemOrdinal", "4"),
                    new XElement(NsCacdo + "PrecedingGoodsDetails",
                        new XElement(NsCsdo + "CommodityCode", "3002490001"),
                        new XElement(NsCsdo + "UnifiedNetMassMeasure",
                            new XAttribute("measurementUnitCode", "166"),
                            new XAttribute("measurementUnitCodeListId", "2016"),
                            "0.129"),
                        new XElement(NsCasdo + "PreDeclarationNetMassMeasure",
                            new XAttribute("measurementUnitCode", "166"),
                            new XAttribute("measurementUnitCodeListId", "2016"),
                            "5"),
                        new XElement(NsCasdo + "CustomsValueAmount",
                            new XAttribute("currencyCode", "KZT"),
                            new XAttribute("currencyCodeListId", "2022"),
                            "227957.36"),
                        new XElement(NsCacdo + "GoodsMeasureDetails",
                            new XElement(NsCasdo + "GoodsMeasure",
                                new XAttribute("measurementUnitCode", "796"),
                                new XAttribute("measurementUnitCodeListId", "2016"),
                                "258")))));

            // Deferred payment and guarantee sections are added to the first shipment details. The
            // synthetic test only checks that each is present once in the input and that
            // conversion and loading still succeed with them.
            declaration.Descendants(NsCacdo + "GDGoodsShipmentDetails").First().Add(
                new XElement(NsCacdo + "DefferedPaymentDetails",
                    new XElement(NsCasdo + "CustomsTaxModeCode", new XAttribute("codeListId", "2010"), "1010"),
                    new XElement(NsCsdo + "EndDate", "2026-12-31"),
                    new XElement(NsCacdo + "PaymentSheduleDetails",
                        new XElement(NsCsdo + "ObjectOrdinal", "1"),
                        new XElement(NsCsdo + "EndDate", "2026-06-30"))),
                new XElement(NsCacdo + "PaymentGuaranteeDetails",
                    new XElement(NsCasdo + "PaymentGuaranteeMethodCode", new XAttribute("codeListId", "2056"), "01"),
                    new XElement(NsCasdo + "GuaranteeAmount",
                        new XAttribute("currencyCode", "KZT"),
                        new XAttribute("currencyCodeListId", "2022"),
                        "12345.67"),
                    new XElement(NsCacdo + "GuaranteeDocDetails",
                        new XElement(NsCsdo + "DocKindCode", new XAttribute("codeListId", "2009"), "09013"),
                        new XElement(NsCsdo + "DocName", "СИНТЕТИЧЕСКАЯ ГАРАНТИЯ"),
                        new XElement(NsCsdo + "DocId", "GUAR-001"),
                        new XElement(NsCsdo + "DocCreationDate", "2026-01-15")),
                    new XElement(NsCsdo + "TaxpayerId", "123456789012"),
                    new XElement(NsCsdo + "BankId", "123456789")));
        }

        /// <summary>
        /// The wrapped fixture counts as new format: detection must look past the
        /// KedenGoodsDeclaration wrapper.
        /// </summary>
        [TestMethod]
        public void IsNewFormat_KedenWrapped_ReturnsTrue() {
            Assert.IsTrue(TemplateXform.Converter.IsNewFormatDeclaration(LoadFixture(FixtureSok)));
        }

        /// <summary>
        /// Declarations whose root is the new-format declaration itself, with no wrapper, count as
        /// new format too.
        /// </summary>
        [TestMethod]
        public void IsNewFormat_GoodsDeclarationDirect_ReturnsTrue() {
            Assert.IsTrue(TemplateXform.Converter.IsNewFormatDeclaration(LoadFixture(FixtureSmall)));
            Assert.IsTrue(TemplateXform.Converter.IsNewFormatDeclaration(LoadFixture(FixtureAuto)));
        }

        [TestMethod]
        public void IsNewFormat_OldEsadOutCu_ReturnsFalse() {
            // A bare unqualified ESADout_CU root with no content is enough to be rejected as new
            // format.
            var oldDoc = new XDocument(new XElement("ESADout_CU"));
            Assert.IsFalse(TemplateXform.Converter.IsNewFormatDeclaration(oldDoc));
        }

        /// <summary>
        /// The wrapped fixture must convert to an ESADout_CU root in the NsMain namespace, with
        /// DocumentModeID 1006107E read as an attribute.
        /// </summary>
        [TestMethod]
        public void Convert_KedenWrapped_ProducesEsadOutCuRoot() {
            var xdoc = Convert(FixtureSok);
            Assert.AreEqual("ESADout_CU", xdoc.Root.Name.LocalName);
            Assert.AreEqual(NsMain.NamespaceName, xdoc.Root.Name.NamespaceName);
            Assert.AreEqual("1006107E", (string)xdoc.Root.Attribute("DocumentModeID"));
        }

        [TestMethod]
        public void Convert_GoodsDeclarationDirect_ProducesEsadOutCuRoot() {
            var xdoc = Convert(FixtureSmall);
            Assert.AreEqual("ESADout_CU", xdoc.Root.Name.LocalName);
            // SpecificationID is carried as a processing instruction directly under the root. The
            // same GUID is expected as doc.SpecificationID in Load_KedenSmall_HeaderFields.
            Assert.AreEqual("244A3774-D2EB-4BB7-9279-6C1CEF74E8E6",
                xdoc.Root.Nodes().OfType<XProcessingInstruction>()
                    .First(pi => pi.Target == "SpecificationID").Data);
        }

        /// <summary>
        /// Edits converted old-format XML so that a non-04021 presented document has the text
        /// "04021" as its number, then makes three 04021 documents numbered INV-1, INV-2 and INV-3.
        /// Matching by number text would pick the wrong document, so only selection by mode code
        /// passes. The product of type DTProduct must list all three, and each specification
        /// product must take INV-1.
        /// </summary>
        [TestMethod]
        public void Load_OldEsadOutWithThreeInvoices_UsesFirstInvoiceForLegacyField()
        {
            var xdoc = Convert(FixtureSmall);

            var goods = xdoc.Descendants(NsMain + "ESADout_CUGoods").Single();
            // Make the first G44 document deliberately unrelated to invoice logic.
            var documents = goods.Elements(NsMain + "ESADout_CUPresentedDocument").ToList();
            // First throws if every presented document has mode code 04021, so the fixture needs
            // at least one document with another code.
            var nonInvoiceDoc = documents.First(d =>
                ((string)d.Element(NsCatESAD + "PresentedDocumentModeCode")) != "04021");
            nonInvoiceDoc.Element(NsCatRu + "PrDocumentNumber").Value = "04021";

            // Single throws unless the goods carry exactly one 04021 document before the copies
            // are added, which makes that a precondition on the small fixture.
            var invoice = goods.Elements(NsMain + "ESADout_CUPresentedDocument").Single(d =>
                ((string)d.Element(NsCatESAD + "PresentedDocumentModeCode")) == "04021");
            invoice.Element(NsCatRu + "PrDocumentNumber").Value = "INV-1";

            // XElement copies are deep. AddAfterSelf inserts them right after the original, so
            // document order is INV-1, INV-2, INV-3, and INV-1 is the first.
            var invoice2 = new XElement(invoice);
            invoice2.Element(NsCatRu + "PrDocumentNumber").Value = "INV-2";
            var invoice3 = new XElement(invoice);
            invoice3.Element(NsCatRu + "PrDocumentNumber").Value = "INV-3";
            invoice.AddAfterSelf(invoice2, invoice3);

            var document = LoadDocument(xdoc);
            var link = document.Products.Single(p => p.ProductType == VskladProductType.DTProduct);
            var products = document.Products.Where(
                p => p.ProductType == VskladProductType.SpecificationProduct).ToList();

            // The full invoice list lives on the DTProduct link. Specification products keep only
            // the first number in InvoiceNumber and an empty InvoiceDocumentsText, but
            // GetReportText still has to show all three numbers.
            Assert.AreEqual(3, G44InvoiceDocuments.GetInvoices(link).Count);
            Assert.IsTrue(products.Count > 0);
            Assert.IsTrue(products.All(p => p.InvoiceNumber == "INV-1"),
                "The legacy invoice number must not come from a preceding non-invoice document in G44.");
            Assert.IsTrue(products.All(p => p.InvoiceDocumentsText == string.Empty));
            Assert.IsTrue(products.All(p =>
                new[] { "INV-1", "INV-2", "INV-3" }.All(G44InvoiceDocuments.GetReportText(p).Contains)));
        }

        /// <summary>
        /// Same scenario as the previous test, but the three invoices are made in the new-format
        /// input by DocKindCode and DocId before conversion. The test checks that the converter
        /// passes every document through and does not merge or drop any.
        /// </summary>
        [TestMethod]
        public void Load_NewGoodsDeclarationWithThreeInvoices_ConverterKeepsAllDocuments() {
            var sourceXml = LoadFixture(FixtureSmall);
            // Single requires exactly one PresentedDocDetails with DocKindCode 04021 in the small
            // fixture.
            var invoice = sourceXml.Descendants(NsCacdo + "PresentedDocDetails")
                .Single(d => ((string)d.Element(NsCsdo + "DocKindCode")) == "04021");
            invoice.Element(NsCsdo + "DocId").Value = "INV-1";

            var invoice2 = new XElement(invoice);
            invoice2.Element(NsCsdo + "DocId").Value = "INV-2";
            var invoice3 = new XElement(invoice);
            invoice3.Element(NsCsdo + "DocId").Value = "INV-3";
            invoice.AddAfterSelf(invoice2, invoice3);

            var document = LoadDocument(ConvertDocument(sourceXml));
            var link = document.Products.Single(p => p.ProductType == VskladProductType.DTProduct);
            var products = document.Products.Where(
                p => p.ProductType == VskladProductType.SpecificationProduct).ToList();

            Assert.AreEqual(3, G44InvoiceDocuments.GetInvoices(link).Count);
            Assert.IsTrue(products.Count > 0);
            Assert.IsTrue(products.All(p => p.InvoiceNumber == "INV-1"),
                "The converted declaration must use an invoice, not the first arbitrary G44 document.");
            Assert.IsTrue(products.All(p => p.InvoiceDocumentsText == string.Empty));
            // Unlike the old-format test, the three numbers are checked in the link's
            // InvoiceDocumentsText rather than through GetReportText.
            Assert.IsTrue(new[] { "INV-1", "INV-2", "INV-3" }.All(link.InvoiceDocumentsText.Contains));
        }

        /// <summary>
        /// Reuses one converted tree for two loads. With mode code 04025 the document's number must
        /// become InvoiceNumber. After changing the code to 02021 on the same element and loading
        /// again, no product may have an invoice number, so codes outside those the loader accepts
        /// are ignored.
        /// </summary>
        [TestMethod]
        public void Load_OldEsadOut_Uses04025AndDoesNotTreatOtherDocumentsAsInvoices()
        {
            var xdoc = Convert(FixtureSmall);
            var invoice = xdoc.Descendants(NsMain + "ESADout_CUPresentedDocument").Single(d =>
                ((string)d.Element(NsCatESAD + "PresentedDocumentModeCode")) == "04021");
            invoice.Element(NsCatESAD + "PresentedDocumentModeCode").Value = "04025";
            invoice.Element(NsCatRu + "PrDocumentNumber").Value = "INV-25";

            var document = LoadDocument(xdoc);
            var products = document.Products.Where(
                p => p.ProductType == VskladProductType.SpecificationProduct).ToList();
            Assert.IsTrue(products.Count > 0);
            Assert.IsTrue(products.All(p => p.InvoiceNumber == "INV-25"));

            invoice.Element(NsCatESAD + "PresentedDocumentModeCode").Value = "02021";
            document = LoadDocument(xdoc);
            products = document.Products.Where(
                p => p.ProductType == VskladProductType.SpecificationProduct).ToList();
            Assert.IsTrue(products.All(p => string.IsNullOrEmpty(p.InvoiceNumber)));
        }

        /// <summary>
        /// Checks that the loader does not depend on the exact namespace version of old-format XML.
        /// </summary>
        [TestMethod]
        public void Load_OldEsadOutWithChangedNamespaceVersion_StillReadsInvoiceList()
        {
            var xdoc = Convert(FixtureSmall);
            var invoice = xdoc.Descendants(NsMain + "ESADout_CUPresentedDocument").Single(d =>
                ((string)d.Element(NsCatESAD + "PresentedDocumentModeCode")) == "04021");
            invoice.Element(NsCatRu + "PrDocumentNumber").Value = "INV-1";
            var invoice2 = new XElement(invoice);
            invoice2.Element(NsCatRu + "PrDocumentNumber").Value = "INV-2";
            invoice.AddAfterSelf(invoice2);

            // Text replacement changes every ":5.0.7" occurrence in the serialized XML, including
            // the NsMain, NsCatRu and NsCatESAD URIs, so none of the namespaces defined above
            // match the reparsed document any more. The loader still has to find both invoices.
            var sourceWithOldNamespaceVersion = XDocument.Parse(
                xdoc.ToString().Replace(":5.0.7", ":5.12.0"));
            var document = LoadDocument(sourceWithOldNamespaceVersion);
            var link = document.Products.Single(p => p.ProductType == VskladProductType.DTProduct);

            Assert.AreEqual(2, G44InvoiceDocuments.GetInvoices(link).Count);
            Assert.IsTrue(link.InvoiceDocumentsText.Contains("INV-1"));
            Assert.IsTrue(link.InvoiceDocumentsText.Contains("INV-2"));
        }

        [TestMethod]
        public void Convert_TwiceOnSameInput_ProducesIdenticalXml() {
            // Smoke test для идентичной работы конвертера и детерминированности нашего преобразования.
            // используем отдельный XDocument.Load каждый раз, поэтому не зависит
            // от того, что конвертер делает с входным XDocument.
            var s1 = Convert(FixtureSmall).ToString(SaveOptions.DisableFormatting);
            // A second independent load and conversion. Comparing unformatted strings makes any
            // difference in element order, attributes or text fail the test.
            var s2 = Convert(FixtureSmall).ToString(SaveOptions.DisableFormatting);
            Assert.AreEqual(s1, s2, "Conversion not deterministic");
        }

        [TestMethod]
        public void Convert_KedenSok_HasProcessingInstructions() {
            var xdoc = Convert(FixtureSok);
            // ToDictionary throws on duplicate targets, so two processing instructions with the
            // same target under the root also fail this test.
            var pis = xdoc.Root.Nodes().OfType<XProcessingInstruction>().ToDictionary(pi => pi.Target, pi => pi.Data);
            Assert.AreEqual("1", pis["DocumentType"],
                "DocumentType must stay old electronic-copy style so DocumentID is parsed as DT registry number");
            Assert.AreEqual("28BAD6CE-820C-4FB6-A59D-FB5BB6A5B741", pis["SpecificationID"]);
            Assert.AreEqual("16.04.2026", pis["SpecificationDate"]);
            Assert.AreEqual("2", pis["Version"]);
        }

        [TestMethod]
        public void Convert_KedenSok_HasTwoEsadOutGoods() {
            // The wrapped fixture has two goods items, and each must become its own
            // ESADout_CUGoods.
            var xdoc = Convert(FixtureSok);
            var goods = xdoc.Root.Descendants(NsMain + "ESADout_CUGoods").ToList();
            Assert.AreEqual(2, goods.Count);
        }

        [TestMethod]
        public void Convert_KedenSok_GoodsHavePresentedDocumentsAndPaymentCalcs()
        {
            // Checks every goods item, not just the first, so one item losing its documents or
            // payment calculations is enough to fail.
            var xdoc = Convert(FixtureSok);
            var goods = xdoc.Root.Descendants(NsMain + "ESADout_CUGoods").ToList();
            foreach (var g in goods) {
                var docs = g.Elements(NsMain + "ESADout_CUPresentedDocument").ToList();
                var calcs = g.Elements(NsMain + "ESADout_CUCustomsPaymentCalculation").ToList();
                Assert.IsTrue(docs.Count > 0, "Each goods item must carry presented documents");
                Assert.IsTrue(calcs.Count > 0, "Each goods item must carry payment calculations");
            }
        }

        [TestMethod]
        public void Convert_KedenSok_GoodsHavePreferences()
        {
            // Preferencii are counted across the whole output and must equal the two goods items.
            // Only the first item's CustomsTax and CustomsDuty values are spot-checked.
            var xdoc = Convert(FixtureSok);
            var prefs = xdoc.Root.Descendants(NsCatESAD + "Preferencii").ToList();
            Assert.AreEqual(2, prefs.Count, "One Preferencii per goods item expected");
            var first = prefs[0];
            Assert.AreEqual("ОО", (string)first.Element(NsCatESAD + "CustomsTax"));
            Assert.AreEqual("ИП", (string)first.Element(NsCatESAD + "CustomsDuty"));
        }

        [TestMethod]
        // g2 Consignor / g8 Consignee.
        public void Convert_KedenSok_HasConsignorAndConsignee()
        {
            var xdoc = Convert(FixtureSok);

            // FirstOrDefault lets a missing section reach the descriptive IsNotNull message
            // instead of throwing from First().
            var consignor = xdoc.Root.Descendants(NsMain + "ESADout_CUConsignor").FirstOrDefault();
            var consignee = xdoc.Root.Descendants(NsMain + "ESADout_CUConsignee").FirstOrDefault();

            Assert.IsNotNull(consignor, "Consignor section must be emitted (input has g2)");
            Assert.IsNotNull(consignee, "Consignee section must be emitted (input has g8)");

            // Спот-проверка по фикстуре keden_sok.xml: наименование грузополучателя
            Assert.AreEqual("ФИЛИАЛ ТОО EXAMPLE TRADING",
                (string)consignee.Element(NsCatRu + "OrganizationName"));
        }

        [TestMethod]
        public void Convert_ContractExchangeRate_WritesRateAndScaleSeparately()
        {
            // Uses the fixture that has the extra ExchangeRate: its text 471.23 must land in
            // ContractCurrencyRate and its scaleNumber attribute 2 in CurrencyQuantity, not
            // combined into one value.
            var xdoc = ConvertDocument(BuildContractExchangeRateFixture());
            var mainTerms = xdoc.Root.Descendants(NsMain + "ESADout_CUMainContractTerms").Single();

            mainTerms.Element(NsCatESAD + "ContractCurrencyRate").Value.Should().Be("471.23");
            mainTerms.Element(NsCatESAD + "CurrencyQuantity").Value.Should().Be("2");
        }

        [TestMethod]
        public void Convert_MultiGoods_KeepsPerGoodsInvoiceCustomsStatisticalCost()
        {
            // This fixture is named inline rather than through a constant and has four goods
            // items. Equal compares in order, so each goods item must keep its own invoiced,
            // customs and statistical cost in source order, not a copy or total of another item's.
            var xdoc = Convert("keden_invoice_cost.xml");
            var goods = xdoc.Root.Descendants(NsMain + "ESADout_CUGoods").ToList();

            goods.Should().HaveCount(4);
            goods.Select(g => g.Element(NsCatESAD + "InvoicedCost").Value)
                .Should().Equal("1421.00", "660.00", "3791.70", "4441.80");
            goods.Select(g => g.Element(NsCatESAD + "CustomsCost").Value)
                .Should().Equal("667212.17", "310510.16", "1783349.23", "2095638.60");
            goods.Select(g => g.Element(NsCatESAD + "StatisticalCost").Value)
                .Should().Equal("1441.47", "670.84", "3852.81", "4527.49");
        }

        // --- Loader-level проверки для DC-фикстур ----------------

        [TestMethod]
        // SbuhLoader.LoadDTElCopy отрабатывает без исключения и заполняет базовые поля документа.
        public void Load_KedenSmall_HeaderFields()
        {
            // Checks the loader on converted XML: SpecificationID comes from the processing
            // instruction GUID and CustomsProcedure from the declaration header.
            var doc = ConvertAndLoad(FixtureSmall);
            Assert.IsNotNull(doc, "Document must be created");
            Assert.AreEqual(Guid.Parse("244A3774-D2EB-4BB7-9279-6C1CEF74E8E6"), doc.SpecificationID);
            Assert.AreEqual("ИМ", doc.CustomsProcedure);
        }

        [TestMethod]
        // В полном документе Keden Small должен быть минимум один продукт с ожидаемым
        // TN VED кодом и описанием, найденный по фрагменту из input XML.
        public void Load_KedenSmall_AnyProduct_HasExpectedTnvedAndDescription()
        {
            // Searches every product, including the DTProduct link, so the test passes if any
            // product carries the code or name fragment.
            var doc = ConvertAndLoad(FixtureSmall);
            Assert.IsTrue(doc.Products.Any(p => p.Tnved == "8517620009"), "No product carries expected Tnved 8517620009");
            Assert.IsTrue(doc.Products.Any(p => !string.IsNullOrEmpty(p.Name) && p.Name.Contains("КОММУНИКАЦИОННАЯ")),
                "No product carries expected name fragment");
        }

        [TestMethod]
        public void Convert_KedenSmall_GoodsLevelWeightsPropagate()
        {
            // Проверяем: значения Brutto/Netto из input-известных на уровне GDGoodsShipmentDetails
            // должны попасть в соответствующий ESADout_CUGoods.
            var xdoc = Convert(FixtureSmall);
            // Only the first goods item is checked: gross 2.92 and net 2 must appear as the
            // element text exactly as written in the input.
            var goods = xdoc.Root.Descendants(NsMain + "ESADout_CUGoods").First();
            Assert.AreEqual("2.92", (string)goods.Element(NsCatESAD + "GrossWeightQuantity"),
                "Brutto from input UnifiedGrossMassMeasure must appear as GrossWeightQuantity in output");
            Assert.AreEqual("2", (string)goods.Element(NsCatESAD + "NetWeightQuantity"),
                "Netto from input UnifiedNetMassMeasure must appear as NetWeightQuantity in output");
        }

        [TestMethod]
        // Проверка связи количества товарных позиций в каждом из входных файлов и количества продуктов в документе.
        public void Load_KedenSmall_ProductsCount_MatchesGoodsGroupInformations()
        {
            // Loads once through ConvertAndLoad, then converts again separately to count
            // GoodsGroupInformation. This relies on conversion giving the same output each time,
            // which Convert_TwiceOnSameInput_ProducesIdenticalXml checks.
            var doc = ConvertAndLoad(FixtureSmall);

            // Number of GoodsGroupInformation in old XML = number of SpecificationProducts expected.
            var xdoc = Convert(FixtureSmall);
            int expectedProducts = xdoc.Descendants(NsCatESAD + "GoodsGroupInformation").Count();
            Assert.IsTrue(expectedProducts > 0, "Test fixture must contain at least one GoodsGroupInformation");

            // Only SpecificationProduct entries are counted, so the DTProduct link is left out of
            // the one-per-GoodsGroupInformation comparison.
            int actualProducts = doc.Products.Count(x => x.ProductType == VskladProductType.SpecificationProduct);
            Assert.AreEqual(expectedProducts, actualProducts,
                "SbuhLoader creates one SpecificationProduct per GoodsGroupInformation");
        }

        [TestMethod]
        public void Convert_SyntheticOptionalBranches_CarriesMappedDataToOldFormat()
        {
            // Loader covered the legacy consignment fields; this synthetic package covers
            // generated declaration nodes that adapters populate into V1 SBUH.
            var fixture = BuildSyntheticCoverageFixture();
            // These input checks make sure the synthetic builder produced one of each added
            // section before conversion is judged.
            fixture.Descendants(NsCcecd + "KedenGoodsItemDetails").Should().HaveCount(2);
            fixture.Descendants(NsCacdo + "ProcessingPlaceDetails").Should().ContainSingle();
            fixture.Descendants(NsCacdo + "ProcessingProductDetails").Should().ContainSingle();
            fixture.Descendants(NsCacdo + "PrecedingDocDetails").Should().ContainSingle();
            fixture.Descendants(NsCacdo + "DefferedPaymentDetails").Should().ContainSingle();
            fixture.Descendants(NsCacdo + "PaymentGuaranteeDetails").Should().ContainSingle();

            var xdoc = ConvertDocument(fixture);
            // Indexes 0 and 1 match the two item details in wrapper order, so the first
            // GoodsGroupInformation must carry NTIN-SYN-001 and GTIN-SYN-001, and the second the
            // -002 values.
            var coTrNoItems = xdoc.Root.Descendants(NsCatESAD + "GoodsGroupInformation").ToList();
            coTrNoItems.Count.Should().BeGreaterThanOrEqualTo(2);
            coTrNoItems[0].Element(NsCatESAD + "Ntin").Value.Should().Be("NTIN-SYN-001");
            coTrNoItems[0].Element(NsCatESAD + "Gtin").Value.Should().Be("GTIN-SYN-001");
            coTrNoItems[1].Element(NsCatESAD + "Ntin").Value.Should().Be("NTIN-SYN-002");
            coTrNoItems[1].Element(NsCatESAD + "Gtin").Value.Should().Be("GTIN-SYN-002");
            // Single requires exactly one preceding document in the output, the one added by
            // EnrichSyntheticOptionalBranches.
            var preceding = xdoc.Root.Descendants(NsMain + "ESADout_CUPrecedingDocument").Single();
            preceding.Element(NsCatESAD + "LineNumber").Value.Should().Be("77");
            preceding.Element(NsCatESAD + "PrecedingDocumentModeCode").Value.Should().Be("09035");
            preceding.Element(NsCatESAD + "PrecedingDocumentName").Value
                .Should().Be("СИНТЕТИЧЕСКИЙ ПРЕДШЕСТВУЮЩИЙ ДОКУМЕНТ");
            preceding.Element(NsCatESAD + "PrecedingDocumentCustomsCode").Value.Should().Be("55301");
            preceding.Element(NsCatESAD + "PrecedingDocumentDate").Value.Should().Be("2024-04-26");
            preceding.Element(NsCatESAD + "PrecedingDocumentNumber").Value.Should().Be("0048403");
            preceding.Element(NsCatESAD + "PrecedingDocumentGoodsNumeric").Value.Should().Be("4");
            preceding.Element(NsCatESAD + "PrcDocGoodsTNVEDCode").Value.Should().Be("3002490001");
            preceding.Element(NsCatESAD + "NetWeightQuantity").Value.Should().Be("0.129");
            preceding.Element(NsCatESAD + "NetWeight").Value.Should().Be("5");
            preceding.Element(NsCatESAD + "CustomsCost").Value.Should().Be("227957.36");
            // The goods measure 258 with unit code 796 becomes the quantity and unit qualifier of
            // SupplementaryGoodsQuantity.
            preceding.Element(NsCatESAD + "SupplementaryGoodsQuantity")
                .Element(NsCatRu + "GoodsQuantity").Value.Should().Be("258");
            preceding.Element(NsCatESAD + "SupplementaryGoodsQuantity")
                .Element(NsCatRu + "MeasureUnitQualifierCode").Value.Should().Be("796");

            // Converts the same fixture object a second time, this time loading it, and expects
            // the first two specification products to carry the item-detail values in the same
            // order as the XML.
            var products = ConvertAndLoad(fixture).Products
                .Where(x => x.ProductType == VskladProductType.SpecificationProduct).ToList();
            products.Count.Should().BeGreaterThanOrEqualTo(2);
            products[0].Ntin.Should().Be("NTIN-SYN-001");
            products[0].Gtin.Should().Be("GTIN-SYN-001");
            products[1].Ntin.Should().Be("NTIN-SYN-002");
            products[1].Gtin.Should().Be("GTIN-SYN-002");
        }

        [TestMethod]
        // Конкретный первый продукт Keden sok должен иметь ожидаемые Tnved, Name, Brutto, Netto, OriginCountryCode.
        public void Load_KedenSok_FirstGoodsFirstProduct_HasExpectedFields()
        {
            var doc = ConvertAndLoad(FixtureSok);
            // Sorting by DTProductNumber, then SpecificationProductNumber picks the first line of
            // the first goods item whatever order the loader fills Products in.
            var productsInOrder = doc.Products
                .Where(x => x.ProductType == VskladProductType.SpecificationProduct)
                .OrderBy(x => x.DTProductNumber)
                .ThenBy(x => x.SpecificationProductNumber)
                .ToList();
            Product p = productsInOrder.First();

            Assert.AreEqual("2106909808", p.Tnved);
            StringAssert.Contains(p.Name, "DADA");
            // Decimal literals, so Brutto and Netto must match exactly to the third decimal place.
            Assert.AreEqual(5785.794M, p.Brutto);
            Assert.AreEqual(5529.384M, p.Netto);
            Assert.AreEqual("KZ", p.OriginCountryCode);
        }

        [TestMethod]
        public void Load_KedenAuto_OutputCarriesVehicleAutomobileEntries_PerGoods() {
            // Проверка того, что в конвертированном документе присутствуют ожидаемые секции ESADout_CUAutoVehicleInformation
            // После конвертации проверяем, что каждый товар содержит этот раздел
            var xdoc = Convert(FixtureAuto);
            // The auto fixture has three goods items, and each must carry at least one
            // GoodsAutomobile entry of its own.
            var goods = xdoc.Root.Descendants(NsMain + "ESADout_CUGoods").ToList();
            Assert.AreEqual(3, goods.Count);
            foreach (var gItem in goods) {
                Assert.IsTrue(gItem.Descendants(NsMain + "GoodsAutomobile").ToList().Count > 0,
                    "Each auto-goods must carry GoodsAutomobile entries");
            }
            // VINs are gathered from all goods with empty values removed, so the test passes if
            // any vehicle entry keeps VIN 12E12.
            CollectionAssert.Contains(
                xdoc.Root.Descendants(NsMain + "GoodsAutomobile")
                        .Select(a => (string)a.Element(NsCatRu + "VINID"))
                        .Where(v => !string.IsNullOrEmpty(v))
                        .ToList(),
                "12E12", "Expected VIN '12E12' from input must propagate to output");
        }

        [TestMethod]
        public void Load_KedenAuto_FirstAutoOfFirstGoods_HasExpectedVin()
        {
            var xdoc = Convert(FixtureAuto);
            // Looks only at the first vehicle of the first goods item, so vehicle order inside and
            // across goods must follow the input.
            var firstAuto = xdoc.Root.Descendants(NsMain + "ESADout_CUGoods").First()
                                     .Descendants(NsMain + "GoodsAutomobile").First();
            Assert.AreEqual("12E12", (string)firstAuto.Element(NsCatRu + "VINID"));
            Assert.AreEqual("XCHU",  (string)firstAuto.Element(NsCatRu + "Model"));
        }

        [TestMethod]
        public void Load_KedenAuto_FirstAutoOfFirstGoods_HasEngineVolume()
        {
            var xdoc = Convert(FixtureAuto);
            var firstAuto = xdoc.Root.Descendants(NsMain + "ESADout_CUGoods").First()
                                     .Descendants(NsMain + "GoodsAutomobile").First();
            // EngineVolumeQuanity is read as text, so the value must be written as "2121" with no
            // decimal part.
            Assert.AreEqual("2121", (string)firstAuto.Element(NsCatRu + "EngineVolumeQuanity"));
        }

        [TestMethod]
        // Проверяем, что EngineVolumeQuanity из входного XML доходит до продуктов конвертированного документа.
        public void Load_KedenAuto_EngineVolumeReachesProduct()
        {
            var doc = ConvertAndLoad(FixtureAuto);
            // Unset and zero volumes are filtered out, so the assertion needs at least one product
            // whose engine volume came through from the input.
            var withEngine = doc.Products.Where(p => p.EngineVolumeQuanity.HasValue
                                                     && p.EngineVolumeQuanity.Value != 0).ToList();
            Assert.IsTrue(withEngine.Count > 0, "Engine volume must survive conversion and reach products");
            CollectionAssert.Contains(withEngine.Select(p => p.EngineVolumeQuanity.Value).ToList(), 2121);
        }

        [TestMethod]
        // Падение этого теста означает недетерминированность (порядок элементов в XML)
        // или изменение конвертера.
        public void Convert_KedenSmall_MatchesFrozenSnapshot()
        {
            // Если изменения намеренные - перегенерить keden_small_expected.xml.
            var expected = LoadFixture("keden_small_expected.xml").ToString(SaveOptions.DisableFormatting);
            // Exact unformatted comparison with the stored expected XML: any change in element
            // order, whitespace-free text or attributes fails the test.
            var actual = Convert(FixtureSmall).ToString(SaveOptions.DisableFormatting);

            Assert.AreEqual(expected, actual,
                "Conversion output drifted from frozen snapshot. Inspect diff and update snapshot intentionally.");
        }

        [TestMethod]
        public void Convert_S61168A003125_CarriesRichDeclarationSections()
        {
            // The larger fixture has 23 goods items. Each count below ties an output element to
            // that number or to the totals of presented documents (299) and payment calculations
            // (69). OnlyContain also rejects any that were emitted empty.
            var xdoc = Convert(FixtureMarkFormelle);

            // Declaration identity and aggregate counts.
            xdoc.Root.Element(NsCatRu + "DocumentID").Value.Should().Be("55302/240426/1234567");
            xdoc.Root.Descendants(NsMain + "ESADout_CUGoods").Should().HaveCount(23);
            xdoc.Root.Descendants(NsCatESAD + "GoodsGroupInformation").Should().HaveCount(23);
            xdoc.Root.Descendants(NsMain + "ESADout_CUPresentedDocument").Should().HaveCount(299);
            xdoc.Root.Descendants(NsMain + "ESADout_CUCustomsPaymentCalculation").Should().HaveCount(69);

            // Product-level fields: GD items carry product/weight/origin/invoice information.
            xdoc.Root.Descendants(NsCatESAD + "GrossWeightQuantity").Should()
                .HaveCount(23).And.OnlyContain(x => !string.IsNullOrWhiteSpace(x.Value));
            xdoc.Root.Descendants(NsCatESAD + "NetWeightQuantity").Should()
                .HaveCount(23).And.OnlyContain(x => !string.IsNullOrWhiteSpace(x.Value));
            xdoc.Root.Descendants(NsCatESAD + "OriginCountryCode").Should()
                .HaveCount(23).And.OnlyContain(x => !string.IsNullOrWhiteSpace(x.Value));
            xdoc.Root.Descendants(NsCatRu + "PrDocumentNumber").Should()
                .HaveCount(299).And.OnlyContain(x => !string.IsNullOrWhiteSpace(x.Value));
            xdoc.Root.Descendants(NsCatESAD + "PaymentAmount").Should()
                .HaveCount(69).And.OnlyContain(x => !string.IsNullOrWhiteSpace(x.Value));
            xdoc.Root.Descendants(NsCatESAD + "Preferencii").Should().HaveCount(23);
        }

        [TestMethod]
        public void Load_S61168A003125_ConvertedDocument_MatchesOldXmlDocumentSnapshot()
        {
            // The expected fixture is already in old format and is loaded without conversion.
            // Snapshots compare scalar properties of the document and of every product. With
            // ordinals included, each product is tied to its list position, so product order must
            // match too.
            var oldDocument = DocumentSnapshot.From(LoadDocument(LoadFixture("keden_mark_formelle_expected.xml")));

            DocumentSnapshot.From(ConvertAndLoad(FixtureMarkFormelle)).Should().BeEquivalentTo(oldDocument);
        }

        [TestMethod]
        public void SaveLoad_S61168A003125_OldAndConvertedNewXml_AreEquivalentAfterDatabaseRoundTrip()
        {
            // Both documents are saved under fresh IDs and read back. Ordinals are left out in the
            // comparison, so products are matched by their scalar fields alone, not by where they
            // sit in the reloaded lists.
            var oldDocument = SaveAndReload(LoadDocument(LoadFixture("keden_mark_formelle_expected.xml")));
            var convertedDocument = SaveAndReload(ConvertAndLoad(FixtureMarkFormelle));

            DocumentSnapshot.From(convertedDocument, includeProductOrdinal: false).Should().BeEquivalentTo(
                DocumentSnapshot.From(oldDocument, includeProductOrdinal: false));
        }

        /// <summary>
        /// Gives the document and each product new GUIDs and relinks every product to the document,
        /// so the two documents saved in one round-trip test never share IDs. The passed document
        /// is changed in place. The ID is registered before saving so cleanup still runs if
        /// SaveDocument throws. The return value is what LoadDocument reads back, not the object
        /// that was saved.
        /// </summary>
        private Document SaveAndReload(Document document)
        {
            document.ID = Guid.NewGuid();
            foreach (var product in document.Products) {
                product.ID = Guid.NewGuid();
                product.Document = document;
                product.DocumentID = document.ID;
            }
            dbRoundTripDocumentIds.Add(document.ID);

            VskladDataContext.SaveDocument(document, DbRoundTripBin);
            return VskladDataContext.LoadDocument(document.ID);
        }

        /// <summary>
        /// Comparable view of a Document: scalar properties keyed by name, without ID, IsChanged,
        /// the sync and cloud flags and Products, plus one ProductSnapshot per product in list
        /// order. Identity and tracking values are excluded because they differ between otherwise
        /// equal documents.
        /// </summary>
        private sealed class DocumentSnapshot
        {
            public SortedDictionary<string, object> Fields { get; set; }
            public List<ProductSnapshot> Products { get; set; }

            /// <summary>
            /// With includeProductOrdinal false every Ordinal is null, so equivalence no longer
            /// depends on product position.
            /// </summary>
            public static DocumentSnapshot From(Document document, bool includeProductOrdinal = true) =>
                new DocumentSnapshot {
                    Fields = SnapshotScalarProperties(document,
                        nameof(Document.ID),
                        nameof(Document.IsChanged),
                        "IsSync",
                        "IsCloudDocument",
                        "IsNeedCloudSave",
                        nameof(Document.Products)),
                    Products = document.Products.Select((product, index) =>
                        ProductSnapshot.From(product, includeProductOrdinal ? index : (int?)null)).ToList()
                };
        }

        /// <summary>
        /// Comparable view of a Product: its optional list index plus scalar properties without ID,
        /// the Document back-reference, DocumentID and SpecificationProductID.
        /// </summary>
        private sealed class ProductSnapshot
        {
            public int? Ordinal { get; set; }
            public SortedDictionary<string, object> Fields { get; set; }

            public static ProductSnapshot From(Product product, int? ordinal) =>
                new ProductSnapshot {
                    Ordinal = ordinal,
                    Fields = SnapshotScalarProperties(product,
                        nameof(Product.ID),
                        nameof(Product.Document),
                        nameof(Product.DocumentID),
                        nameof(Product.SpecificationProductID))
                };
        }

        /// <summary>
        /// Uses reflection to collect public instance properties with a scalar type, leaving out
        /// indexers, whose GetValue call without index arguments would throw, and any excluded
        /// name. Keys are sorted by name, so two snapshots list their fields in the same order and
        /// equivalence failures name the differing property.
        /// </summary>
        private static SortedDictionary<string, object> SnapshotScalarProperties(object instance, params string[] excludedProperties)
        {
            var excluded = new HashSet<string>(excludedProperties);
            var result = new SortedDictionary<string, object>();
            foreach (var property in instance.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Where(p => !excluded.Contains(p.Name))
                .Where(p => IsSnapshotScalar(p.PropertyType))
                .OrderBy(p => p.Name)) {
                result[property.Name] = property.GetValue(instance, null);
            }
            return result;
        }

        /// <summary>
        /// Nullable types are unwrapped first, so int? or decimal? count as scalar. Any other type,
        /// such as collections or entity references, is skipped, which also stops a snapshot from
        /// following Document and Product links into each other.
        /// </summary>
        private static bool IsSnapshotScalar(Type type)
        {
            var underlyingType = Nullable.GetUnderlyingType(type) ?? type;
            return underlyingType.IsPrimitive
                || underlyingType.IsEnum
                || underlyingType == typeof(string)
                || underlyingType == typeof(decimal)
                || underlyingType == typeof(DateTime)
                || underlyingType == typeof(Guid);
        }
    }
}
