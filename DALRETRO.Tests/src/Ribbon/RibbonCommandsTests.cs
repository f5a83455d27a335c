/*
 * Exercises ribbon commands that act on documents in memory or in temporary files. They tell a
 * document's type from its serialized XML and a file's broker extension. They also merge
 * customs-store expense rows, spread a free-store receipt's totals over its rows, and tell local
 * SQL Server names from network ones. A class initializer sets private static fields of
 * UserFieldsHelper by reflection once for the whole class, so products can be created without a
 * real user-field type.
 */
using System;
using System.Linq;
using System.Reflection;
using AwesomeAssertions;
using DALRETRO.AppServices;
using DALRETRO.AppServices.FSRegistry;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Ribbon
{
    /// <summary>
    /// Ribbon commands that work on documents in memory: the type of a saved document file, the
    /// merge of customs-store expense goods and the spread of a free-store receipt's weights.
    /// </summary>
    [TestClass]
    public class RibbonCommandsTests : BaseTest
    {
        /// <summary>
        /// Runs once before any method of the class. It returns early if the helper is already
        /// initialized, so fields set up elsewhere are not overwritten.
        /// </summary>
        [ClassInitialize]
        public static void InitUserFields(TestContext context)
        {
            // Products need the user-field type; an empty one is enough here.
            if (UserFieldsHelper.IsInitialized)
                return;

            // The private fields are looked up by name. If one is renamed, GetField returns null
            // and the SetValue call on it throws.
            Type helperType = typeof(UserFieldsHelper);
            helperType.GetField("userFieldsType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(object));
            helperType.GetField("fields", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new FieldInfo[0]);
            // The flag is set last, after the type and the empty field array are in place.
            helperType.GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        [TestMethod]
        public void GetDocTypeByXml_TellsSavedDeclarationFromCustomsStoreExpense()
        {
            // Both are FormatDt files (the way the repository saves them); only the header type
            // tells a customs-store expense from a declaration.
            var declaration = new FormatDt { DocHeader = new DocHeader { DocType = DocType.FormatDTDocument } };
            // Same FormatDt class as the declaration; only the DocType in the header differs.
            var csExpense = new FormatDt { DocHeader = new DocHeader { DocType = DocType.CSExpense } };

            Context.GetDocTypeByXml(Serializer.Serialize(declaration)).Should().Be(DocType.FormatDTDocument);
            Context.GetDocTypeByXml(Serializer.Serialize(csExpense)).Should().Be(DocType.CSExpense);
            // A GoodsTS with an empty header still maps to GoodsTS. A root element the method does
            // not know maps to DocType.None.
            Context.GetDocTypeByXml(Serializer.Serialize(new GoodsTS { DocHeader = new DocHeader() })).Should().Be(DocType.GoodsTS);
            Context.GetDocTypeByXml(new System.Xml.Linq.XDocument(new System.Xml.Linq.XElement("Other"))).Should().Be(DocType.None);
        }

        [TestMethod]
        public void OpenFile_TheProgramsOwnSpecFileIsNoBrokerFile()
        {
            // The way the repository saves a document to a file; "Открыть" reads the extension
            // first and only a non-broker file reaches the type of the document.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dalretro_" + Guid.NewGuid().ToString("N") + ".spec");
            try
            {
                // The .spec file holds the serializer's XML output for a Specification.
                Serializer.Serialize(new Specification { DocHeader = new DocHeader { DocType = DocType.SpecificDocument } }).Save(path);

                // .spec is not a broker extension, so the type has to come from the XML, which
                // yields SpecificationDocument.
                VskladContext.GetBrokerFileExtension(path).Should().Be(BrokerFileExtension.None);
                Context.GetDocTypeByXml(System.Xml.Linq.XDocument.Load(path)).Should().Be(DocType.SpecificDocument);
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }

        [TestMethod]
        public void MergeProductsCSExpense_SumsRowsOfOneParty()
        {
            // The article of the second row differs from the first only in case and surrounding
            // spaces.
            var document = new FormatDt { DocHeader = new DocHeader { DocType = DocType.CSExpense } };
            AddRow(document, "art-1", 2, 1.5m);
            AddRow(document, " ART-1 ", 3, 2.5m);
            AddRow(document, "ART-2", 4, 1m);

            Context.MergeProductsCSExpense(document);

            var rows = document.Items.OrderBy(p => p.OrderView).ToList();
            rows.Should().HaveCount(2);
            // The two art-1 rows merge: quantity 2 + 3 = 5 and net weight 1.5 + 2.5 = 4. The ART-2
            // row keeps quantity 4.
            rows[0].QtyTransp.Should().Be(5);
            rows[0].Netto.Should().Be(4m);
            rows[1].QtyTransp.Should().Be(4);
        }

        [TestMethod]
        public void RecalcFFSReceipt_SpreadsGoodsTotalsByQuantityWithoutLoss()
        {
            // Both rows share one DT number and goods number, with quantities 1 and 2. Only the
            // first row carries the goods totals.
            var document = new FSReceipt { DocHeader = new DocHeader { DocType = DocType.FSReceipt } };
            var first = AddReceiptRow(document, 1m);
            var second = AddReceiptRow(document, 2m);
            first.ReceiptTotalNetto = 10m;
            first.ReceiptTotalCustomsCost = 100m;

            FSRegistryContext.RecalcFFSReceipt(document);

            // Net weight is 10 × 1/3 = 3.3333…, kept to six decimals as 3.333333, and the second
            // row takes the rest, 6.666667. Customs cost is 100 × 1/3, rounded to cents as 33.33,
            // with 66.67 left for the second row.
            first.Netto.Should().Be(3.333333m);
            (first.Netto + second.Netto).Should().Be(10m);
            first.CustomsCost.Should().Be(33.33m);
            (first.CustomsCost + second.CustomsCost).Should().Be(100m);
        }

        [TestMethod]
        public void IsLocalDB_TellsServerOnThisComputerFromNetworkServer()
        {
            // A network server gets the manual-backup warning before a merge; a local one does not.
            Sys3Service.IsLocalDB(@".\SQLEXPRESS").Should().BeTrue();
            // A dot, localhost with a port, LocalDB and this machine's own name all count as
            // local. Any other host does not, with an instance name or with a port.
            Sys3Service.IsLocalDB("tcp:localhost,1433").Should().BeTrue();
            Sys3Service.IsLocalDB(@"(localdb)\MSSQLLocalDB").Should().BeTrue();
            Sys3Service.IsLocalDB(Environment.MachineName + @"\SQL2019").Should().BeTrue();
            Sys3Service.IsLocalDB(@"srv-db01\SQLEXPRESS").Should().BeFalse();
            Sys3Service.IsLocalDB("db.example,1433").Should().BeFalse();
        }

        /// <summary>
        /// Adds a FormatDt row with only its article, quantity and net weight set.
        /// </summary>
        private static void AddRow(FormatDt document, string article, decimal qty, decimal netto)
        {
            var product = document.Items.Add();
            product.ArticleDT = article;
            product.QtyTransp = qty;
            product.Netto = netto;
        }

        /// <summary>
        /// Every receipt row gets the same DT number and goods number 1, so the recalculation
        /// treats all of them as one goods item.
        /// </summary>
        private static Product AddReceiptRow(FSReceipt document, decimal qty)
        {
            var product = document.Items.Add();
            product.FSNumDT = "10000/010125/0000001";
            product.FSGoodyNum = 1;
            product.QtyTransp = qty;
            return product;
        }
    }
}
