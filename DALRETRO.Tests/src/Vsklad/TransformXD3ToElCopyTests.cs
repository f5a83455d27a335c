/*
 * Builds minimal XD3 markup in code, runs it through TransformXD3ToElCopy.Transform and inspects
 * the namespaced result. The focus is where the engine volume ends up. With the Auto flag it goes
 * into a GoodsAutomobile element, and the legacy EngineVolume element takes precedence over the
 * additions block. Without the flag no GoodsAutomobile is produced and the volume goes into
 * GoodsGroupInformation. Two tests also pass the result to SbuhLoader.LoadDTElCopy: one checks
 * that the volume reaches a product, the other that invoice links from g44 stay separate from
 * those named in specification data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.Tests.Vsklad
{
    [TestClass]
    public class TransformXD3ToElCopyTests : BaseDbTest
    {
        /// <summary>
        /// BuildXD3 writes unqualified names, but the transformed output is namespace-qualified.
        /// Every query into a converted document must therefore combine one of these namespaces
        /// with the local name: GoodsAutomobile under NsMain, its EngineVolumeQuanity under
        /// NsCatRu, and GoodsGroupInformation and its EngineVolumeQuanity under NsCatEsadCu.
        /// </summary>
        private static readonly XNamespace NsMain = "urn:customs.ru:Information:CustomsDocuments:ESADout_CU:5.0.7";
        private static readonly XNamespace NsCatRu = "urn:customs.ru:CommonAggregateTypes:5.0.7";
        private static readonly XNamespace NsCatEsadCu = "urn:customs.ru:CUESADCommonAggregateTypesCust:5.0.7";

        /// <summary>
        /// Markup of a minimal XD3 item. The engine volume is placed in the
        /// legacy EngineVolume element and/or in
        /// GoodsGroupInformation_r2_Additons/EngineVolumeMeasure.
        /// </summary>
        private static XDocument BuildXD3(string auto, string engineVolume, string engineVolumeMeasure)
        {
            // Identifying vehicle fields always come first. The engine volume elements are
            // appended after them only when a non-null value is passed.
            XElement list = new XElement("Item",
                new XElement("GoodsName", "АВТОМОБИЛЬ TOYOTA CAMRY (БЕНЗИН; 4+1)"),
                new XElement("GoodsModel", "TOYOTA CAMRY (БЕНЗИН; 4+1)"),
                new XElement("GoodsMark", "TOYOTA"),
                new XElement("VIN", "JTNA1BCKX03077964"),
                new XElement("EngineId", "A250G86765"));

            // Null means the element is omitted. An empty string would still emit an empty
            // EngineVolume element.
            if (engineVolume != null)
            {
                list.Add(new XElement("EngineVolume", engineVolume));
            }

            if (engineVolumeMeasure != null)
            {
                // Whenever a measure is given, it is wrapped together with a fixed unit code and
                // short name, so the additions block never has a measure without a unit.
                list.Add(new XElement("GoodsGroupInformation_r2_Additons",
                    new XElement("EngineVolumeMeasure", engineVolumeMeasure),
                    new XElement("EngineVolumeMeasureUnit",
                        new XElement("Code", "111"),
                        new XElement("ShortName", "СМ3"))));
            }

            XElement goodsGroupDescription = new XElement("g31",
                new XElement("GoodsGroupDescription",
                    new XElement("GoodsDescription", "АВТОМОБИЛЬ TOYOTA CAMRY (БЕНЗИН; 4+1)"),
                    new XElement("List", list)));

            // AddFirst places Auto before GoodsGroupDescription inside g31. Passing null drops the
            // flag entirely, which is how the tests reach the non-automobile path.
            if (auto != null)
            {
                goodsGroupDescription.AddFirst(new XElement("Auto", auto));
            }

            // The document has exactly one goods item, so each test can expect a single
            // description and a single main product.
            return new XDocument(
                new XElement("Root",
                    new XAttribute("DocumentType", "1"),
                    new XAttribute("Version", "4"),
                    new XAttribute("FileType", "2"),
                    new XElement("Goodys",
                        new XElement("Item",
                            new XElement("ID", "3624ed88-232b-4f3e-9751-93c15d51b1ac"),
                            new XElement("GoodyNum", "1"),
                            goodsGroupDescription,
                            new XElement("g33", "8703231982")))));
        }

        /// <summary>The quantity of the first generated GoodsAutomobile, if any.</summary>
        private static string EngineVolumeQuanityOfFirstAuto(XDocument converted)
        {
            // The method returns null both when no GoodsAutomobile exists and when one exists
            // without the element, so a null result does not say which case occurred.
            XElement autoElement = converted.Root.Descendants(NsMain + "GoodsAutomobile").FirstOrDefault();
            return autoElement == null
                ? null
                : (string)autoElement.Element(NsCatRu + "EngineVolumeQuanity");
        }

        [TestMethod]
        public void Transform_EngineVolumeInLegacyElement_IsCarriedOver()
        {
            // Only the legacy element is filled, with 2487, and that value must appear unchanged
            // in GoodsAutomobile.
            XDocument converted = TransformXD3ToElCopy.Transform(BuildXD3("1", "2487", null));

            Assert.AreEqual("2487", EngineVolumeQuanityOfFirstAuto(converted));
        }

        [TestMethod]
        public void Transform_EngineVolumeInAdditons_IsCarriedOver()
        {
            // Only the additions measure is filled, and the same 2487 must arrive in
            // GoodsAutomobile.
            XDocument converted = TransformXD3ToElCopy.Transform(BuildXD3("1", null, "2487"));

            Assert.AreEqual("2487", EngineVolumeQuanityOfFirstAuto(converted));
        }

        [TestMethod]
        public void Transform_BothLocationsFilled_LegacyWins()
        {
            // The two sources carry different values, 1998 and 2487, so the result shows which one
            // was chosen. The expected 1998 comes from the legacy element.
            XDocument converted = TransformXD3ToElCopy.Transform(BuildXD3("1", "1998", "2487"));

            Assert.AreEqual("1998", EngineVolumeQuanityOfFirstAuto(converted));
        }

        [TestMethod]
        public void Transform_WithoutAutoFlag_EmitsNoGoodsAutomobile()
        {
            // A volume is supplied here, so the zero count shows that the Auto flag alone decides
            // whether GoodsAutomobile is emitted.
            XDocument converted = TransformXD3ToElCopy.Transform(BuildXD3(null, null, "2487"));

            Assert.AreEqual(0, converted.Root.Descendants(NsMain + "GoodsAutomobile").Count());
        }

        [TestMethod]
        public void Transform_WithoutAutoFlag_CarriesEngineVolumeInGoodsGroupInformation()
        {
            // Single also asserts that exactly one GoodsGroupInformation exists for the one goods
            // item. The volume is read from the NsCatEsadCu namespace, not NsCatRu.
            XDocument converted = TransformXD3ToElCopy.Transform(BuildXD3(null, null, "2487"));
            XElement groupInformation = converted.Root
                .Descendants(NsCatEsadCu + "GoodsGroupInformation")
                .Single();

            Assert.AreEqual("2487", (string)groupInformation.Element(NsCatEsadCu + "EngineVolumeQuanity"));
        }

        [TestMethod]
        public void Transform_WithoutAutoFlagAndWithoutEngineVolume_OmitsElement()
        {
            // With no volume anywhere, the element must be absent rather than present and empty;
            // Element returns null only in the absent case.
            XDocument converted = TransformXD3ToElCopy.Transform(BuildXD3(null, null, null));
            XElement groupInformation = converted.Root
                .Descendants(NsCatEsadCu + "GoodsGroupInformation")
                .Single();

            Assert.IsNull(groupInformation.Element(NsCatEsadCu + "EngineVolumeQuanity"));
        }

        /// <summary>
        /// Full path through the loader: the value must reach the loaded
        /// <see cref="Product"/>.
        /// </summary>
        [TestMethod]
        public void LoadFromXD3_WithoutAutoFlag_EngineVolumeReachesProduct()
        {
            XDocument converted = TransformXD3ToElCopy.Transform(BuildXD3(null, null, "2487"));
            // The assertion only requires some product to carry 2487, so it does not depend on how
            // many products the loader creates.
            Document document = SbuhLoader.LoadDTElCopy(converted, false, false, false, false, false, " ", 20m, false, false, null);

            CollectionAssert.Contains(
                document.Products.Where(p => p.EngineVolumeQuanity.HasValue)
                    .Select(p => p.EngineVolumeQuanity.Value).ToList(),
                2487,
                "Объем двигателя должен доехать до товара");
        }

        [TestMethod]
        public void LoadFromXD3_DalretroSpecificationInvoiceLinksRemainSeparateFromFullDtList()
        {
            // Extra markup is added to the raw XD3 before it is transformed, starting from a
            // document with no Auto flag and no engine volume.
            XDocument converted = BuildXD3(null, null, null);
            XElement item = converted.Root.Element("Goodys").Element("Item");
            // The g44 list names three invoices, INV-1, INV-2 and INV-3, each with its own date.
            item.Add(new XElement("g44",
                new XElement("List",
                    new XElement("Item",
                        new XElement("DocumentCode", "04021"),
                        new XElement("DocumentNum", "INV-1"),
                        new XElement("DocumentDate", "2025-03-04T00:00:00")),
                    new XElement("Item",
                        new XElement("DocumentCode", "04021"),
                        new XElement("DocumentNum", "INV-2"),
                        new XElement("DocumentDate", "2025-03-05T00:00:00")),
                    new XElement("Item",
                        new XElement("DocumentCode", "04021"),
                        new XElement("DocumentNum", "INV-3"),
                        new XElement("DocumentDate", "2025-03-06T00:00:00")))));
            // Single finds the one List item that BuildXD3 created. Its Quantity of 2 matches the
            // two specification entries of quantity 1 added below.
            XElement goodsDescription = item.Descendants("GoodsGroupDescription").Descendants("Item").Single();
            goodsDescription.Add(new XElement("Quantity", "2"));
            // The specification data travels as an escaped XML string inside a name/value tag. Its
            // two products refer to INV-2 and INV-3; INV-1 is named by neither.
            goodsDescription.Add(new XElement("DalretroSecretTags",
                new XElement("Item",
                    new XElement("Name", "SpecificationData"),
                    new XElement("Value", "<SpecificationData>" +
                        "<Product><ProductNumber>1</ProductNumber><GoodsQuantity>1</GoodsQuantity><InvoiceNumber>INV-2</InvoiceNumber><InvoiceDate>2025-03-05</InvoiceDate></Product>" +
                        "<Product><ProductNumber>2</ProductNumber><GoodsQuantity>1</GoodsQuantity><InvoiceNumber>INV-3</InvoiceNumber><InvoiceDate>2025-03-06</InvoiceDate></Product>" +
                        "</SpecificationData>"))));

            Document document = SbuhLoader.LoadDTElCopy(TransformXD3ToElCopy.Transform(converted), false, false, false, false, false, " ", 20m, false, false, null);
            // Single asserts that the load produced exactly one main DT product alongside the
            // specification products.
            Product main = document.Products.Single(p => p.ProductType == VskladProductType.DTProduct);
            // Ordering by SpecificationProductNumber lines up indexes 0 and 1 with ProductNumber 1
            // and 2 in the specification data.
            List<Product> specificationProducts = document.Products
                .Where(p => p.ProductType == VskladProductType.SpecificationProduct)
                .OrderBy(p => p.SpecificationProductNumber)
                .ToList();

            // The main product keeps all three g44 invoices, not only the two referenced by the
            // specification.
            Assert.AreEqual(3, G44InvoiceDocuments.GetInvoices(main).Count);
            Assert.AreEqual(2, specificationProducts.Count);
            // Each specification product gets only the invoice number and date from its own entry.
            // The date-only text is read back as midnight of that day.
            Assert.AreEqual("INV-2", specificationProducts[0].InvoiceNumber);
            Assert.AreEqual(new DateTime(2025, 3, 5), specificationProducts[0].InvoiceDate);
            Assert.AreEqual("INV-3", specificationProducts[1].InvoiceNumber);
            Assert.AreEqual(new DateTime(2025, 3, 6), specificationProducts[1].InvoiceDate);
            // The report text still contains INV-1, which neither specification entry names, while
            // InvoiceDocumentsText stays empty. The text must therefore draw on more than the
            // product's own invoice fields.
            Assert.IsTrue(specificationProducts.All(p => p.InvoiceDocumentsText == string.Empty));
            Assert.IsTrue(specificationProducts.All(p => G44InvoiceDocuments.GetReportText(p).Contains("INV-1")));
        }
    }
}
