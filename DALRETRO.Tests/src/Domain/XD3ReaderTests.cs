/*
 * Tests XD3Reader.Load on a zip-packed declaration and its rejection of a file that is not a zip.
 * Each test gets its own temporary folder, created in TestInitialize and deleted with its contents
 * in TestCleanup. That way the tests share no files.
 */
using System;
using System.IO;
using System.Xml.Linq;
using AwesomeAssertions;
using DALRETRO.Domain.XD3;
using Ionic.Zip;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    [TestClass]
    public class XD3ReaderTests : BaseTest
    {
        private string folder;

        [TestInitialize]
        public void CreateFolder()
        {
            folder = Path.Combine(Path.GetTempPath(), "xd3-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
        }

        [TestCleanup]
        public void DeleteFolder()
        {
            Directory.Delete(folder, true);
        }

        [TestMethod]
        public void Load_CompressedXd3_ReadsRegNumAndRegime()
        {
            // gA holds the registration number parts read by GetRegNum. Regime holds the code read
            // by GetRegime, and g22 holds the currency read by GetCurrencyG22.
            var declaration = new XDocument(
                new XElement("Declaration",
                    new XElement("gA",
                        new XElement("TO", "55201"),
                        new XElement("Date", "2026-03-15"),
                        new XElement("Num", "0012345")),
                    new XElement("Regime",
                        new XElement("DirectionName", "ИМ"),
                        new XElement("RegimeCode", "40")),
                    new XElement("g22",
                        new XElement("Currency", new XElement("Code", "USD")))));
            var fileName = Path.Combine(folder, "declaration.xd3");
            using (var zip = new ZipFile())
            {
                // The reader picks the entry by the archive comment.
                zip.Comment = "compressed xd3";
                // The declaration XML is stored as plain text in an entry named "xd3".
                zip.AddEntry("xd3", declaration.ToString());
                zip.Save(fileName);
            }

            var reader = new XD3Reader();
            reader.Load(fileName);

            var regNum = reader.GetRegNum();
            regNum.TO.Should().Be("55201");
            regNum.Num.Should().Be("0012345");
            // The text "2026-03-15" in Date must be parsed into a DateTime.
            regNum.Date.Should().Be(new DateTime(2026, 3, 15));
            reader.GetRegime().RegimeCode.Should().Be("40");
            reader.GetCurrencyG22().Should().Be("USD");
        }

        [TestMethod]
        public void Load_FileThatIsNotZip_Throws()
        {
            var fileName = Path.Combine(folder, "declaration.xd3");
            // The file has the .xd3 extension but holds plain XML. Load must fail on the zip check
            // with this exact message, not on the XML.
            File.WriteAllText(fileName, "<Declaration />");

            Action load = () => new XD3Reader().Load(fileName);

            load.Should().Throw<Exception>().WithMessage("File is not zip.");
        }
    }
}
