/*
 * Covers the virtual-store Document after loading. AllocatePayments spreads a DT goods row's
 * payments and customs cost over its specification positions. SaveToFile writes an .xc3 file that
 * loads back, and DetailsProduct splits one position into detail rows. Each method starts from a
 * fresh BuildDocument result and changes only the values it needs.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AwesomeAssertions;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Vsklad
{
    /// <summary>
    /// Документ виртуального склада: распределение платежей товара ДТ по позициям и файл
    /// документа (*.xc3).
    /// </summary>
    [TestClass]
    public class VskladDocumentTests
    {
        /// <summary>
        /// One DT goods row with Key 1 carries PaymentSbor 100, PaymentNDS 10 and customs cost
        /// 1000, with even allocation set only for PaymentNDS. Three positions hang under it with
        /// keys 2 to 4, specification numbers 1 to 3, invoice cost 1 each and names "ПОЗИЦИЯ n".
        /// </summary>
        private static Document BuildDocument()
        {
            var document = new Document
            {
                ID = Guid.NewGuid(),
                GtdRegistryNumber1 = "50526",
                GtdRegistryNumber2 = new DateTime(2026, 5, 8),
                GtdRegistryNumber3 = "0001234",
                Consignee = "ТОО \"ПОЛУЧАТЕЛЬ\"",
                CustomsProcedure = "ИМ",
            };
            var goods = new Product
            {
                Key = 1, ProductType = VskladProductType.DTProduct, DTProductNumber = 1, Document = document,
                PaymentSbor = 100m, PaymentNDS = 10m, CustomsCost = 1000m,
                PaymentNDSAllocationAlgorithm = AllocationAlgorithm.Evenly,
            };
            document.Products.Add(goods);
            foreach (int key in new[] { 2, 3, 4 })
            {
                document.Products.Add(new Product
                {
                    Key = key, ParentKey = 1, ProductType = VskladProductType.SpecificationProduct, DTProductNumber = 1,
                    SpecificationProductNumber = key - 1, Document = document, InvoiceCost = 1m, Name = "ПОЗИЦИЯ " + (key - 1),
                });
            }
            return document;
        }

        [TestMethod]
        public void AllocatePayments_SpreadsGoodsPaymentsOverPositionsWithoutLosingACent()
        {
            Document document = BuildDocument();

            // PaymentSbor 100 over three equal costs is 33.333… each. With equal costs,
            // ByLargerAmount puts the spare cent on the first position, and the PaymentNDS and
            // customs cost totals stay whole.
            VskladContext.AllocatePayments(document, AllocateDiffMode.ByLargerAmount);

            var positions = document.Products.Where(p => p.ParentKey == 1).OrderBy(p => p.Key).ToList();
            positions.Select(p => p.PaymentSbor).Should().Equal(33.34m, 33.33m, 33.33m);
            positions.Sum(p => p.PaymentNDS).Should().Be(10m);
            positions.Sum(p => p.CustomsCost).Should().Be(1000m);
        }

        [TestMethod]
        public void AllocatePayments_Evenly_TakesTheRoundingDifferenceFromTheFirstPositions()
        {
            Document document = BuildDocument();
            document.Products.Single(p => p.Key == 1).PaymentSbor = 0.10m;
            document.Products.Single(p => p.Key == 4).InvoiceCost = 2m;

            // 0.025, 0.025 and 0.05 round to 0.03, 0.03 and 0.05: one cent too many.
            VskladContext.AllocatePayments(document, AllocateDiffMode.Evenly);

            // Evenly takes the extra cent back from the first position, so the shares sum to 0.10
            // again.
            document.Products.Where(p => p.ParentKey == 1).OrderBy(p => p.Key).Select(p => p.PaymentSbor)
                .Should().Equal(0.02m, 0.03m, 0.05m);
        }

        [TestMethod]
        public void AllocatePayments_FeeOverAllProductsOfDT_SpreadsTheDTFeeOverEveryPositionByCost()
        {
            Document document = BuildDocument();
            // A second DT goods row with no payments, and one position under it costing 5.
            var second = new Product { Key = 5, ProductType = VskladProductType.DTProduct, DTProductNumber = 2, Document = document };
            document.Products.Add(second);
            document.Products.Add(new Product { Key = 6, ParentKey = 5, ProductType = VskladProductType.SpecificationProduct, Document = document, InvoiceCost = 5m });
            // The algorithm is set on every goods row. The first row's PaymentSbor is therefore
            // spread over the positions of both goods.
            foreach (Product goods in document.Products.Where(p => p.ProductType == VskladProductType.DTProduct))
                goods.PaymentSborAllocationAlgorithm = AllocationAlgorithm.CostAllProductsDT;

            // 100 spread over a total cost of 8: 100 × 1/8 = 12.5 for each of keys 2 to 4, and 100
            // × 5/8 = 62.5 for key 6.
            VskladContext.AllocatePayments(document, AllocateDiffMode.ByLargerAmount);

            // The fee of 100 stands on goods 1 only; the positions cost 1, 1, 1 and 5.
            document.Products.Where(p => p.ParentKey.HasValue).OrderBy(p => p.Key).Select(p => p.PaymentSbor)
                .Should().Equal(12.5m, 12.5m, 12.5m, 62.5m);
        }

        [TestMethod]
        public void SaveToFile_OpensAgainWithItsNumberAndProducts()
        {
            Document document = BuildDocument();
            // The .xc3 extension lets GetBrokerFileExtension recognise the saved file.
            string path = Path.Combine(Path.GetTempPath(), "dalretro_" + Guid.NewGuid().ToString("N") + ".xc3");
            try
            {
                VskladContext.SaveToFile(document, path);

                VskladContext.GetBrokerFileExtension(path).Should().Be(BrokerFileExtension.Xc3);
                // Reading back takes three steps: load the XDocument, read the DT header info,
                // then build the Document.
                XDocument xdoc = VskladContext.LoadXDocumentFromFile(path);
                DTInfo info = VskladContext.GetDTInfo(xdoc);
                Document loaded = VskladContext.LoadFromXDocument(xdoc);

                info.GtdRegistryNumber1.Should().Be("50526");
                info.GtdRegistryNumber2.Should().Be(new DateTime(2026, 5, 8));
                info.GtdRegistryNumber3.Should().Be("0001234");
                info.DocumentType.Should().Be(1);
                info.Consignee.Should().Be("ТОО \"ПОЛУЧАТЕЛЬ\"");
                // The ID, the product names in order and the goods PaymentSbor survive the round
                // trip. Every loaded product points to the loaded Document, not to the original.
                loaded.ID.Should().Be(document.ID);
                loaded.Products.Select(p => p.Name).Should().Equal(document.Products.Select(p => p.Name));
                loaded.Products.Single(p => p.Key == 1).PaymentSbor.Should().Be(100m);
                loaded.Products.Should().OnlyContain(p => p.Document == loaded);
            }
            finally
            {
                if (File.Exists(path)) File.Delete(path);
            }
        }

        [TestMethod]
        public void DoDetails_SplitsAPositionIntoItsDetailsByQuantity()
        {
            Document document = BuildDocument();
            Product position = document.Products.Single(p => p.Key == 2);
            position.GoodsQuantity = 3m;
            position.Netto = 10m;
            position.InvoiceCost = 9m;
            // Two string columns; Import is told their meaning by the column array below, quantity
            // first and marking code second.
            var table = new System.Data.DataTable();
            table.Columns.Add("A", typeof(string));
            table.Columns.Add("B", typeof(string));
            table.Rows.Add("1", "MARK-A");
            table.Rows.Add("2", "MARK-B");
            var details = new DetailsProduct(document, position);

            details.Import(new[] { AppServices.Renneria.DetailColumn.Quantity, AppServices.Renneria.DetailColumn.MarketingCode }, table);
            // Validate returns null when the detail quantities make up the position.
            details.Validate().Should().BeNull();
            // DoDetails removes the position and adds one row per detail.
            details.DoDetails();

            document.Products.Should().NotContain(position);
            var parts = document.Products.Where(p => p.Name == "ПОЗИЦИЯ 1").OrderBy(p => p.Key).ToList();
            parts.Select(p => p.GoodsQuantity).Should().Equal(1m, 2m);
            parts.Select(p => p.MarkingCode).Should().Equal("MARK-A", "MARK-B");
            // Net weight 10 is split by quantity 1 and 2 out of 3: 3.333… and 6.666… round to 3.33
            // and 6.67, still summing to 10. Invoice cost 9 splits into 3 and 6.
            parts.Select(p => p.Netto).Should().Equal(3.33m, 6.67m);
            parts.Select(p => p.InvoiceCost).Should().Equal(3m, 6m);
            // The detail rows stay under the same DT goods row as the position they replace.
            parts.Should().OnlyContain(p => p.ParentKey == 1);
        }

        [TestMethod]
        public void DetailsValidate_QuantitiesThatDoNotMakeThePositionAreRejected()
        {
            Document document = BuildDocument();
            Product position = document.Products.Single(p => p.Key == 2);
            position.GoodsQuantity = 3m;
            var details = new DetailsProduct(document, position);
            details.Details.Add(new ProductDetail { Quantity = 1m });
            details.Details.Add(new ProductDetail { Quantity = 1m });

            // The details total 1 + 1 = 2 while the position holds 3, so Validate returns a
            // message instead of null.
            details.Validate().Should().Contain("не равна количеству товара");
        }
    }
}
