/*
 * Tests that the package repair step replaces malformed external-link targets with about:blank.
 * When there is nothing to repair, or the bytes are not a readable archive, it must return its
 * input stream unchanged. Packages are built with XlsxFixture, and Targets reads every
 * relationship part so that targets can be compared entry by entry before and after repair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Xml.Linq;

namespace DALRETRO.Tests.Import.Excel
{
	[TestClass]
    public class XlsxPackageRepairTests
    {
	    /// <summary>
	    /// The target the repair is expected to replace, while Good must come through unchanged.
	    /// </summary>
	    private const string Bad = "file:///\\\\https:\\tenant.example\\Docs\\BOQV02.xls";

        private const string Good = "http://supplier.example/catalog.xls";

        /// <summary>
        /// One sheet with one shared-string cell. Each target becomes one external link part, in
        /// argument order.
        /// </summary>
        static XlsxFixture Book(params string[] externalTargets)
        {
            var book = new XlsxFixture();
            book.AddSheet("Лист1").Set("A1", "x");
            book.ExternalLinkTargets.AddRange(externalTargets);
            return book;
        }

        /// <summary>
        /// Отображение от записи отношения к его адресу: идентификаторы внутри разных
        /// компонентов свои, и совпадения между ними случайны.
        /// </summary>
        static Dictionary<string, string> Targets(MemoryStream package)
        {
            const string NS = "http://schemas.openxmlformats.org/package/2006/relationships";

            var map = new Dictionary<string, string>();
            // Reads a copy made by ToArray, which neither uses nor moves the stream position, so
            // the same stream can then go to the repair. Keys join the rels entry path and the Id,
            // such as "xl/externalLinks/_rels/externalLink2.xml.rels#rId1".
            using (var zip = new ZipArchive(new MemoryStream(package.ToArray()), ZipArchiveMode.Read))
            {
                foreach (var entry in zip.Entries.Where(e => e.FullName.EndsWith(".rels")))
                {
                    using (var stream = entry.Open())
                        foreach (var relationship in XDocument.Load(stream).Root.Elements(XName.Get("Relationship", NS)))
                            map[entry.FullName + "#" + (string)relationship.Attribute("Id")] =
                                (string)relationship.Attribute("Target");
                }
            }
            return map;
        }

        [TestMethod]
        public void PackageWithoutMalformedTargets_ReturnedAsIs()
        {
            var original = new MemoryStream(Book(Good).ToBytes());

            // AreSame requires the very same instance, not an equal copy.
            Assert.AreSame(original, XlsxPackageRepair.ReplaceMalformedExternalTargets(original));
        }

        [TestMethod]
        public void OnlyMalformedExternalTargetIsReplaced()
        {
            var package = new MemoryStream(Book(Good, Bad).ToBytes());
            var before = Targets(package);
            var after = Targets(XlsxPackageRepair.ReplaceMalformedExternalTargets(package));

            // Single also asserts that Bad occurs exactly once among all relationship targets.
            var badKey = before.Single(p => p.Value == Bad).Key;
            Assert.AreEqual("about:blank", after[badKey]);

            // Compares all other entries as unordered key-value sets, before and after repair.
            CollectionAssert.AreEquivalent(before.Where(p => p.Key != badKey).ToList(),
                after.Where(p => p.Key != badKey).ToList(),
                "внутренние связи и корректные внешние адреса не меняются");
        }

        [TestMethod]
        public void NotAZip_ReturnedAsIs()
        {
            // Повреждённый пакет не разбирается: ремонт возвращает исходный поток.
            var original = new MemoryStream(new byte[] { 0x50, 0x4B, 0x03, 0x04, 1, 2, 3 });
            Assert.AreSame(original, XlsxPackageRepair.ReplaceMalformedExternalTargets(original));
        }
    }
}
