/*
 * Loads broker files into a virtual-store Document along the same path as opening a file in the
 * program. An xd3 file is written as a zip, transformed into an electronic-copy XDocument and
 * passed to SbuhLoader.LoadDTElCopy. A declaration embedded in the test assembly goes through
 * Converter.Convert to the same loader. Further checks cover a number that does not parse: with a
 * FileImportResult it is collected and the load goes on, and without one it throws
 * FormatException. Another check covers how marking codes are dealt to specification positions.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AwesomeAssertions;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using Ionic.Zip;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TemplateXform;

namespace DALRETRO.Tests.Vsklad
{
    /// <summary>
    /// Загрузка файлов брокера в документ виртуального склада: файл ДТ (*.xd3) и декларация Кеден
    /// (*.xml) проходят тот же путь, что и при открытии файла в программе.
    /// </summary>
    [TestClass]
    public class BrokerFileLoadTests
    {
        /// <summary>
        /// The resource name is the assembly's default namespace, then the Vsklad.Fixtures folder,
        /// then the file name. A wrong name gives a null stream, which becomes a plain exception
        /// here instead of a failure inside XDocument.Load.
        /// </summary>
        private static XDocument LoadFixture(string name)
        {
            string resourceName = "DALRETRO.Tests.Vsklad.Fixtures." + name;
            using (Stream stream = typeof(BrokerFileLoadTests).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null) throw new InvalidOperationException("Embedded fixture not found: " + resourceName);
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Файл ДТ в том виде, как его пишет модуль декларирования: zip с комментарием
        /// "compressed xd3" и записью "xd3". Два товара; у первого инвойс в гр. 44 и сбор в гр. 47.
        /// </summary>
        private static void WriteXd3File(string path)
        {
            // gA holds the three parts of the registration number, and g8 gives the consignee.
            // Under Goodys, g31 lists the positions, g33 gives the code and g35 the gross weight.
            // g38 gives the net weight, g45 the customs cost, g44 the documents with the invoice
            // number, and g47 the payments.
            var xd3 = new XDocument(
                new XElement("Root",
                    new XElement("gA",
                        new XElement("TO", "50526"),
                        new XElement("Date", "2026-05-08T00:00:00"),
                        new XElement("Num", "0001234")),
                    new XElement("Regime",
                        new XElement("DirectionName", "ИМ"),
                        new XElement("RegimeCode", "40")),
                    new XElement("g2", new XElement("OrganizationName", "EXAMPLE SUPPLIER LTD")),
                    new XElement("g8", new XElement("OrganizationName", "ТОО \"ПОЛУЧАТЕЛЬ\"")),
                    new XElement("Goodys",
                        new XElement("Item",
                            new XElement("GoodyNum", "1"),
                            new XElement("g31",
                                new XElement("GoodsGroupDescription",
                                    new XElement("GoodsDescription", "ЧАЙНИКИ ЭЛЕКТРИЧЕСКИЕ"),
                                    new XElement("List",
                                        new XElement("Item",
                                            new XElement("GoodsName", "ЧАЙНИК KT-1"),
                                            new XElement("Manufacturer", "EXAMPLE FACTORY"),
                                            new XElement("Quantity", "10"))))),
                            new XElement("g33", "8516108000"),
                            new XElement("g35", "25.5"),
                            new XElement("g38", "20"),
                            new XElement("g42", new XElement("Count", "300")),
                            new XElement("g45", "150000"),
                            new XElement("g44",
                                new XElement("List",
                                    new XElement("Item",
                                        new XElement("DocumentCode", "04021"),
                                        new XElement("DocumentNum", "INV-7"),
                                        new XElement("DocumentDate", "2026-04-30T00:00:00")))),
                            new XElement("g47",
                                new XElement("List",
                                    new XElement("Item",
                                        new XElement("PaymentModeCode", "1010"),
                                        new XElement("PaymentAmount", "20000"),
                                        new XElement("PaymentCode", "ИУ"))))),
                        new XElement("Item",
                            new XElement("GoodyNum", "2"),
                            new XElement("g33", "8516500000"),
                            new XElement("g35", "5"),
                            new XElement("g38", "4")))));

            // The zip carries the comment and the single "xd3" entry that the declaration module
            // writes. The entry holds the XML as text.
            using (var zip = new ZipFile())
            {
                zip.Comment = "compressed xd3";
                zip.AddEntry("xd3", xd3.ToString());
                zip.Save(path);
            }
        }

        [TestMethod]
        public void Xd3File_LoadsIntoVskladDocument()
        {
            // A GUID-based name under the temp folder. It has the .xd3 extension because
            // GetBrokerFileExtension judges the path.
            string path = Path.Combine(Path.GetTempPath(), "dalretro_" + Guid.NewGuid().ToString("N") + ".xd3");
            try
            {
                WriteXd3File(path);
                VskladContext.GetBrokerFileExtension(path).Should().Be(BrokerFileExtension.Xd3);

                // Transform reads the zip at the path. Both GetDTInfo and LoadDTElCopy work on its
                // result.
                XDocument elCopy = TransformXD3ToElCopy.Transform(path);
                DTInfo info = VskladContext.GetDTInfo(elCopy);
                // Every load call here passes the same five false flags, the space and 12.
                Document document = SbuhLoader.LoadDTElCopy(elCopy, false, false, false, false, false, " ", 12m);

                info.GtdRegistryNumber1.Should().Be("50526");
                info.GtdRegistryNumber2.Should().Be(new DateTime(2026, 5, 8));
                info.GtdRegistryNumber3.Should().Be("0001234");
                info.DocumentType.Should().Be(1);
                document.Consignee.Should().Be("ТОО \"ПОЛУЧАТЕЛЬ\"");

                // Goods rows and their position rows share one Products list, so only DT goods are
                // taken, sorted by goods number.
                var goods = document.Products.Where(p => p.ProductType == VskladProductType.DTProduct)
                    .OrderBy(p => p.DTProductNumber).ToList();
                goods.Select(p => p.Tnved).Should().Equal("8516108000", "8516500000");
                goods[0].Brutto.Should().Be(25.5m);
                goods[0].CustomsCost.Should().Be(150000m);
                goods[0].PaymentSbor.Should().Be(20000m);
                goods[0].InvoiceNumber.Should().Be("INV-7");
                // The goods name comes from the group description, not from a position's
                // GoodsName.
                goods[0].Name.Should().Be("ЧАЙНИКИ ЭЛЕКТРИЧЕСКИЕ");

                // The g31 list item becomes a child row whose ParentKey is the goods Key. Single
                // requires exactly one such row.
                Product position = document.Products.Single(p => p.ParentKey == goods[0].Key);
                position.Name.Should().Be("ЧАЙНИК KT-1");
                position.Manufacturer.Should().Be("EXAMPLE FACTORY");
                position.GoodsQuantity.Should().Be(10m);
            }
            finally
            {
                if (File.Exists(path)) File.Delete(path);
            }
        }

        /// <summary>
        /// Число файла ДТ, которое не читается, доходит до загрузки и попадает в ее ошибки.
        /// </summary>
        [TestMethod]
        public void Xd3File_BadNumber_IsReportedByTheLoad()
        {
            // A minimal Root with one goods item whose g35 gross weight is written in words
            // instead of digits. It is passed to Transform as an XDocument, with no zip file.
            var xd3 = new XDocument(new XElement("Root",
                new XElement("Goodys",
                    new XElement("Item",
                        new XElement("GoodyNum", "1"),
                        new XElement("g33", "8516108000"),
                        new XElement("g35", "двадцать один"),
                        new XElement("g38", "20")))));

            var result = new FileImportResult();
            // The overload with a FileImportResult adds the false and true flags. Errors go into
            // the result instead of stopping the load.
            Document document = SbuhLoader.LoadDTElCopy(TransformXD3ToElCopy.Transform(xd3), false, false, false, false, false, " ", 12m, false, true, result);

            // Exactly one error is recorded. Its title names GrossWeightQuantity, the element the
            // bad g35 reached, and its details quote the bad text.
            result.Errors.Should().ContainSingle();
            result.Errors[0].Title.Should().Contain("GrossWeightQuantity");
            result.Errors[0].Details.Should().Contain("двадцать один");
            // The bad gross weight does not stop the rest of the item: the g38 net weight still
            // loads as 20.
            document.Products.Single(p => p.ProductType == VskladProductType.DTProduct).Netto.Should().Be(20m);
        }

        [TestMethod]
        public void KedenDeclaration_ConvertsAndLoadsIntoVskladDocument()
        {
            XDocument keden = LoadFixture("keden_small.xml");
            // The fixture must first be recognised as a goods declaration before it is converted.
            Converter.IsKedenGoodsDeclaration(keden).Should().BeTrue();

            XDocument elCopy = Converter.Convert(keden);
            Document document = SbuhLoader.LoadDTElCopy(elCopy, false, false, false, false, false, " ", 12m);

            document.GtdRegistryNumber1.Should().Be("55301");
            document.GtdRegistryNumber2.Should().Be(new DateTime(2026, 3, 2));
            document.GtdRegistryNumber3.Should().Be("0012345");
            document.Consignor.Should().Be("EXAMPLE SUPPLIER LTD");
            document.Consignee.Should().Be("ТОО \"ДЕКЛАРАНТ\"");
            document.SpecificationID.Should().Be(new Guid("244A3774-D2EB-4BB7-9279-6C1CEF74E8E6"));

            Product goods = document.Products.Single(p => p.ProductType == VskladProductType.DTProduct);
            goods.Tnved.Should().Be("8516500000");
            goods.Netto.Should().Be(20m);
            goods.InvoiceCost.Should().Be(500m);
            goods.PaymentSbor.Should().Be(20000m);
            goods.InvoiceNumber.Should().Be("INV-100");
            // The g44 documents keep the fixture's order of document codes.
            goods.G44Data.List.Select(d => d.DocumentCode).Should().Equal("03011", "04021");

            Product position = document.Products.Single(p => p.ParentKey == goods.Key);
            position.Name.Should().Be("ПЕЧЬ МИКРОВОЛНОВАЯ");
            position.GoodsQuantity.Should().Be(2m);
            position.UnitQualifierCode.Should().Be("796");
        }

        /// <summary>
        /// Плохое число в товаре: с результатом загрузки ошибка записывается и загрузка идет
        /// дальше, без него загрузка прерывается исключением.
        /// </summary>
        [TestMethod]
        public void LoadDTElCopy_BadNumber_IsCollectedWithResultAndThrowsWithout()
        {
            // The first NetWeightQuantity is found by local name, so its namespace does not
            // matter, and its value is replaced with words.
            XDocument elCopy = Converter.Convert(LoadFixture("keden_small.xml"));
            elCopy.Descendants().First(e => e.Name.LocalName == "NetWeightQuantity").Value = "двадцать";

            var result = new FileImportResult();
            Document document = SbuhLoader.LoadDTElCopy(elCopy, false, false, false, false, false, " ", 12m, false, true, result);

            result.Errors.Should().ContainSingle();
            // The title names both the element and the goods number, here goods 1.
            result.Errors[0].Title.Should().Contain("NetWeightQuantity").And.Contain("товар №1");
            result.Errors[0].Details.Should().Contain("двадцать");
            // Gross weight 22 from the fixture still loads after the net-weight error.
            document.Products.Single(p => p.ProductType == VskladProductType.DTProduct).Brutto.Should().Be(22m);

            // The same spoiled copy, loaded without a result, has to throw FormatException.
            Action load = () => SbuhLoader.LoadDTElCopy(elCopy, false, false, false, false, false, " ", 12m);
            load.Should().Throw<FormatException>();
        }

        /// <summary>
        /// Коды маркировки товара ДТ раздаются позициям спецификации по одному, в порядке номеров
        /// товаров спецификации, а не в порядке SpecificationData.
        /// </summary>
        [TestMethod]
        public void LoadDTElCopy_DealsMarkingCodesOnePerSpecificationProductInNumberOrder()
        {
            // The root is built in the first namespace and the goods fields in the second, in the
            // shape of an electronic copy.
            XNamespace main = "urn:customs.ru:Information:CustomsDocuments:ESADout_CU:5.0.7";
            XNamespace esad = "urn:customs.ru:CUESADCommonAggregateTypesCust:5.0.7";
            // The SpecificationData processing instruction lists product 2 before product 1. The
            // marking codes follow in document order, MARK-001 then MARK-002.
            var elCopy = new XDocument(new XElement(main + "ESADout_CU",
                new XElement(main + "ESADout_CUGoodsShipment",
                    new XElement(main + "ESADout_CUGoods",
                        new XElement(esad + "GoodsNumeric", "1"),
                        new XElement(esad + "GoodsGroupDescription",
                            new XElement(esad + "GoodsDescription", "ОБУВЬ"),
                            new XElement(esad + "GoodsGroupInformation",
                                new XProcessingInstruction("SpecificationData",
                                    "<Data><Product><ProductNumber>2</ProductNumber></Product><Product><ProductNumber>1</ProductNumber></Product></Data>"),
                                new XElement(esad + "MarkingCode", "MARK-001"),
                                new XElement(esad + "MarkingCode", "MARK-002")))))));

            Document document = SbuhLoader.LoadDTElCopy(elCopy, false, false, false, false, false, " ", 12m);

            var positions = document.Products.Where(p => p.ProductType == VskladProductType.SpecificationProduct).ToList();
            // Product number 1 gets the first code and number 2 the second, even though
            // SpecificationData lists 2 first.
            positions.Single(p => p.SpecificationProductNumber == 1).MarkingCode.Should().Be("MARK-001");
            positions.Single(p => p.SpecificationProductNumber == 2).MarkingCode.Should().Be("MARK-002");
        }
    }
}
