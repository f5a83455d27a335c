/*
 * Checks how CombineProductsInDT merges rows of a new format DT that share a TNVED code, and what
 * it keeps of their whole and partial package counts and descriptions. Each test builds a document
 * with Context.CreateFormatDt, adds rows that differ only in PackCount, PackCountPart and
 * PackDescription, and calls CombineProductsInDT with the same two flags. It then expects exactly
 * one row to remain. The expected values show that repeated partial rows with one description are
 * not summed, while rows with different descriptions add their counts and join their descriptions.
 */
using System.Linq;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Tests.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Grouping
{
    [TestClass]
    public class CombineProductsTest : BaseDbTest
    {
        /// <summary>
        /// One whole-package row is followed by three partial rows with the same description. All
        /// four collapse into one row with PackCount 1 and PackCountPart 1, so the three partial
        /// markers count once rather than as 3.
        /// </summary>
        [TestMethod]
        public void TestPartCount()
        {
            var dt = Context.CreateFormatDt("Новый");
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCount = 1, PackCountPart = 0 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCountPart = 1 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCountPart = 1 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCountPart = 1 });

            Context.CombineProductsInDT(dt, true, false);

            Assert.AreEqual(1, dt.DocHeader.Products.Count);

            // First throws if no row carries the code, so a merge that dropped the code fails here
            // instead of at a later assert.
            var product = dt.DocHeader.Products.First(e => e.TnvedCode == "2208201400");
            Assert.AreEqual(1, product.PackCountPart, "PackCountPart");
            Assert.AreEqual(1, product.PackCount, "PackCount");
            Assert.AreEqual("КОРОБКА 1", product.PackDescription, "PackDescription");
        }

        /// <summary>
        /// This uses the same data as TestPartCount but in a different order, and adds a row with
        /// neither count set. The expected result is still 1 and 1, so neither row order nor a row
        /// with zero counts changes the totals.
        /// </summary>
        [TestMethod]
        public void TestPartCount2()
        {
            var dt = Context.CreateFormatDt("Новый");
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCountPart = 1 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCountPart = 0, PackCount = 1 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCountPart = 1 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCountPart = 0 });

            Context.CombineProductsInDT(dt, true, false);

            Assert.AreEqual(1, dt.DocHeader.Products.Count);

            var product = dt.DocHeader.Products.First(e => e.TnvedCode == "2208201400");
            Assert.AreEqual(1, product.PackCountPart, "PackCountPart");
            Assert.AreEqual(1, product.PackCount, "PackCount");
            Assert.AreEqual("КОРОБКА 1", product.PackDescription, "PackDescription");
        }

        /// <summary>
        /// Two descriptions each have one whole package and some partial rows. Each description
        /// contributes one whole and one part, so the totals become 2 and 2. The descriptions are
        /// joined with a comma and no space, in the order they were added.
        /// </summary>
        [TestMethod]
        public void TestPartCount3()
        {
            var dt = Context.CreateFormatDt("Новый");
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCount = 1 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCountPart = 1 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 1", PackCountPart = 1 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 2", PackCount = 1 });
            dt.DocHeader.Products.Add(new DALRETRO.Domain.Models.Documents.Product { TnvedCode = "2208201400", PackDescription = "КОРОБКА 2", PackCountPart = 1 });

            Context.CombineProductsInDT(dt, true, false);

            Assert.AreEqual(1, dt.DocHeader.Products.Count);

            var product = dt.DocHeader.Products.First(e => e.TnvedCode == "2208201400");
            Assert.AreEqual(2, product.PackCountPart, "PackCountPart");
            Assert.AreEqual(2, product.PackCount, "PackCount");
            Assert.AreEqual("КОРОБКА 1,КОРОБКА 2", product.PackDescription, "PackDescription");
        }
    }
}
