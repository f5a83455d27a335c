/*
 * Tests XMLKedenReader.Load on a Keden goods declaration and its rejection of a file with another
 * root element. Each test writes to a temporary file with a unique name. Cleanup deletes the file
 * if it exists.
 */
using System;
using System.IO;
using System.Linq;
using AwesomeAssertions;
using DALRETRO.Domain.XMLKeden;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    [TestClass]
    public class XMLKedenReaderTests : BaseTest
    {
        private string fileName;

        [TestInitialize]
        public void CreateFileName()
        {
            // A new name for each test keeps runs and tests from reading each other's files.
            fileName = Path.Combine(Path.GetTempPath(), "keden-" + Guid.NewGuid().ToString("N") + ".xml");
        }

        [TestCleanup]
        public void DeleteFile()
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
        }

        [TestMethod]
        public void Load_KedenDeclaration_ReadsGoodsIgnoringNamespaces()
        {
            // Keden files carry namespaces; the reader reads the elements by local name.
            File.WriteAllText(fileName,
                @"<?xml version=""1.0"" encoding=""utf-8""?>
<kdn:KedenGoodsDeclaration xmlns:kdn=""urn:keden"" xmlns:csdo=""urn:csdo"">
  <kdn:GoodsDeclaration>
    <csdo:DeclarationKindCode>ИМ</csdo:DeclarationKindCode>
    <csdo:CustomsProcedureCode>40</csdo:CustomsProcedureCode>
    <kdn:GDGoodsShipmentDetails>
      <csdo:CAValueAmount currencyCode=""USD"">1500.50</csdo:CAValueAmount>
      <kdn:GDGoodsItemDetails>
        <csdo:ConsignmentItemOrdinal>1</csdo:ConsignmentItemOrdinal>
        <csdo:CommodityCode>8471300000</csdo:CommodityCode>
        <csdo:UnifiedNetMassMeasure measurementUnitCode=""166"">12.5</csdo:UnifiedNetMassMeasure>
        <kdn:GoodsItemGroupDetails />
      </kdn:GDGoodsItemDetails>
    </kdn:GDGoodsShipmentDetails>
  </kdn:GoodsDeclaration>
</kdn:KedenGoodsDeclaration>");

            var dt = new XMLKedenReader().Load(fileName);

            dt.GoodsDeclaration.RegimeCode.Should().Be("40");
            // The amount "1500.50" uses a decimal point. Its currency comes from the currencyCode
            // attribute, not from an element.
            dt.GoodsDeclaration.AmountG22.Should().Be(1500.50m);
            dt.GoodsDeclaration.AmountG22CurrencyCode.Should().Be("USD");
            // Single also proves that the shipment yields exactly one goods item.
            var goody = dt.GoodsDeclaration.Goodies.Single();
            goody.GoodyNum.Should().Be(1);
            goody.TnvedCodeG33.Should().Be("8471300000");
            goody.Netto.Should().Be(12.5m);
            // The unit code comes from the measurementUnitCode attribute on the net mass element.
            goody.NettoUnitCode.Should().Be("166");
            goody.G31Type.Should().Be(XMLKedenG31Type.Goody);
        }

        [TestMethod]
        public void Load_OtherRootElement_IsRejected()
        {
            // The root is ESADout_CU rather than a Keden declaration, so Load must refuse the
            // file.
            File.WriteAllText(fileName, "<ESADout_CU />");

            Action load = () => new XMLKedenReader().Load(fileName);

            load.Should().Throw<InvalidOperationException>();
        }
    }
}
