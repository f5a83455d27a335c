/*
 * Builds test XD3 declaration archives from an existing one. The XML root is read from the `xd3`
 * entry of the source zip, and a caller-supplied edit mutates it in memory. The result is packed
 * into a new, uniquely named zip in the temp directory, and that path is returned. There are two
 * output forms: a plain `xd3` archive, and a password-protected `cc` archive with the free-store
 * graphs stripped. The public mutators are meant to be composed inside the edit callback, and most
 * of them use `SetOrAdd`, so repeated runs overwrite values rather than duplicate them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Ionic.Zip;

namespace DALRETRO.Tests.XD3
{
    internal static class Xd3TestDeclarationBuilder
    {
        /// <summary>
        /// The comment and entry name pair determines the archive form. `ReadRoot` only ever reads
        /// `EntryName`, so sources must be plain `xd3` archives.
        /// </summary>
        private const string ArchiveComment = "compressed xd3";
        private const string EntryName = "xd3";
        private const string CcArchiveComment = "compressed cc";
        private const string CcEntryName = "cc";
        private const string CcPassword = "<cc-archive-password>";
        private const string R2AdditionsName = "GoodsGroupInformation_r2_Additons";

        // Графы, которые убираются из свободно-складской декларации.
        private static readonly string[] FreeStoreIgnoredGraphs =
        {
            "g9", "g14", "g18", "g19", "g20", "g21", "g24", "PrintG25",
            "PrintG26", "g29", "g30", "g30_2", "g43"
        };

        /// <summary>
        /// The edit is invoked directly by `Pack`, with no null check on this path.
        /// </summary>
        public static string Rebuild(string sourcePath, string targetFileName, Action<XElement> edit)
        {
            return Pack(sourcePath, targetFileName, edit, ArchiveComment, EntryName, null);
        }

        // Свободный склад: пакуется в архив cc с паролем,
        // графы из FreeStoreIgnoredGraphs убираются.
        public static string RebuildAsFreeStoreCc(string sourcePath, string targetFileName, Action<XElement> edit)
        {
            // The edit runs before stripping, so any listed graph the edit adds is removed as
            // well.
            return Pack(sourcePath, targetFileName, root =>
            {
                if (edit != null) { edit(root); }
                RemoveFreeStoreGraphs(root);
            }, CcArchiveComment, CcEntryName, CcPassword);
        }

        public static void RemoveFreeStoreGraphs(XElement root)
        {
            // Matches by local name at any depth, ignoring namespaces. The matches are
            // materialized first because removing nodes while lazily enumerating `Descendants`
            // would break the enumeration.
            foreach (var element in root.Descendants().Where(e => FreeStoreIgnoredGraphs.Contains(e.Name.LocalName)).ToList())
            {
                element.Remove();
            }
        }

        private static string Pack(string sourcePath, string targetFileName, Action<XElement> edit, string comment, string entryName, string password)
        {
            XElement root = ReadRoot(sourcePath);
            edit(root);
            // For example, "decl.xd3" becomes "decl-<32 hex digits>.xd3" under the temp path.
            // Nothing here deletes the file, so the caller owns it.
            string targetPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(targetFileName) + "-" + Guid.NewGuid().ToString("N") + Path.GetExtension(targetFileName));

            using (var zip = new ZipFile(Encoding.UTF8))
            {
                // The password is set before `AddEntry` because DotNetZip applies it to entries
                // added afterwards.
                if (password != null) { zip.Password = password; }
                zip.Comment = comment;
                // The XML is saved on one line without indentation, and the entry is encoded as
                // UTF-8.
                zip.AddEntry(entryName, root.ToString(SaveOptions.DisableFormatting), Encoding.UTF8);
                zip.Save(targetPath);
            }

            return targetPath;
        }

        /// <summary>
        /// Throws if the declaration has no goods list, no item, or no `SpecificationData` tag in
        /// the first item.
        /// </summary>
        public static void DuplicateFirstGoodsGroup(XElement root, string identifier, decimal brutto, decimal netto, decimal invoiceCost)
        {
            XElement goods = root.Descendants("GoodsGroupDescription").Elements("List").First();
            // The copy constructor deep-copies the first item, so edits to the copy leave the
            // original intact.
            XElement second = new XElement(goods.Elements("Item").First());
            // The product XML is stored as the text of `Value`, not as child elements. With the
            // invariant culture, a brutto of 10.5 is written as `<Brutto>10.5</Brutto>` on any
            // machine.
            second.Descendants("DalretroSecretTags").Elements("Item").Where(i => (string)i.Element("Name") == "SpecificationData").Select(i => i.Element("Value")).First().Value = string.Format(
                CultureInfo.InvariantCulture,
                "<Data><Product><Identifier>{0}</Identifier><Brutto>{1}</Brutto><Netto>{2}</Netto><InvoiceCost>{3}</InvoiceCost></Product></Data>",
                identifier,
                brutto,
                netto,
                invoiceCost);
            // The copy is appended after the existing items.
            goods.Add(second);
        }

        // Старые выгрузки обновлений содержали g31.Auto. В актуальном XD3.xsd
        // такого поля нет, а режим хранится в g31.GoodyKindMode.
        public static void ResaveByCurrentSts(XElement root)
        {
            // An `Auto` value of "1" maps to `GoodyKindMode` 1, while any other value or a missing
            // `Auto` maps to 0. An existing `GoodyKindMode` is kept as is, even though `Auto` is
            // still removed.
            foreach (var g31 in root.Descendants("g31"))
            {
                XElement auto = g31.Element("Auto");
                bool isAuto = auto != null && auto.Value == "1";
                if (auto != null) { auto.Remove(); }
                if (g31.Element("GoodyKindMode") == null)
                {
                    g31.Add(new XElement("GoodyKindMode", isAuto ? "1" : "0"));
                }
            }
        }

        public static void TransformToResolution2(XElement root)
        {
            SetOrAdd(root, "Resolution", "2");
            foreach (var item in root.Descendants("GoodsGroupDescription").Elements("List").Elements("Item"))
            {
                // Creates the additions block, carrying `VerObject` 1, only when the item lacks
                // one.
                XElement additions = item.Element(R2AdditionsName);
                if (additions == null)
                {
                    additions = new XElement(R2AdditionsName, new XElement("VerObject", "1"));
                    item.Add(additions);
                }

                // A missing or unparseable power yields 0 and skips the whole power block. For
                // example, power 150 with unit "Л.С." gives measure "150" and unit code 251. Any
                // other non-blank unit gives code 214 ("КВТ"), and a blank unit adds no unit
                // element.
                decimal power = ParseDecimal(item.Element("Power"));
                if (power > 0)
                {
                    SetOrAdd(additions, "EngineMaxPowerMeasure", power.ToString(CultureInfo.InvariantCulture));
                    string unit = (string)item.Element("PowerIzm");
                    if (!string.IsNullOrWhiteSpace(unit))
                    {
                        additions.Add(PowerUnit(unit.Trim() == "Л.С."));
                    }
                }

                // Volume follows the same rule: it is written only when it parses to a value above
                // zero.
                decimal volume = ParseDecimal(item.Element("EngineVolume"));
                if (volume > 0)
                {
                    SetOrAdd(additions, "EngineVolumeMeasure", volume.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Creates `Regime` as a direct child of the root when absent, then sets both fields inside
        /// it.
        /// </summary>
        public static void SetRegime(XElement root, string directionName, string regimeCode)
        {
            XElement regime = root.Element("Regime");
            if (regime == null)
            {
                regime = new XElement("Regime");
                root.Add(regime);
            }
            SetOrAdd(regime, "DirectionName", directionName);
            SetOrAdd(regime, "RegimeCode", regimeCode);
        }

        // Заполняет артикул в товарах.
        public static void SetArticle(XElement root, string article)
        {
            foreach (var item in root.Descendants("GoodsGroupDescription").Elements("List").Elements("Item"))
            {
                SetOrAdd(item, "GoodsMarking", article);
            }
        }

        // Оставляет в каждом списке графы 40 только первую позицию.
        public static void TrimG40ToSingleItem(XElement root)
        {
            // Keeps only the first `Item` of each list. Lists with zero or one item are left
            // unchanged.
            foreach (var list in root.Descendants("g40").Elements("List").ToList())
            {
                foreach (var extra in list.Elements("Item").Skip(1).ToList())
                {
                    extra.Remove();
                }
            }
        }

        public static void RemoveG40(XElement root)
        {
            foreach (var g40 in root.Descendants("g40").ToList())
            {
                g40.Remove();
            }
        }

        private static XElement PowerUnit(bool isHorsePower)
        {
            return new XElement("EngineMaxPowerMeasureUnit",
                new XElement("Code", isHorsePower ? "251" : "214"),
                new XElement("IsEmpty", "0"),
                new XElement("ShortName", isHorsePower ? "Л.С." : "КВТ"),
                new XElement("VerObject", "1"));
        }

        /// <summary>
        /// Updates only the first child with this name. Setting `Value` replaces that child's
        /// entire content with the text.
        /// </summary>
        private static void SetOrAdd(XElement parent, string name, string value)
        {
            XElement element = parent.Element(name);
            if (element == null)
            {
                parent.Add(new XElement(name, value));
                return;
            }
            element.Value = value;
        }

        private static decimal ParseDecimal(XElement element)
        {
            // `NumberStyles.Any` with the invariant culture treats a comma as a thousands
            // separator, so "1,500" parses to 1500. Text that cannot be parsed returns 0 rather
            // than throwing.
            if (element == null || string.IsNullOrWhiteSpace(element.Value)) { return 0; }
            decimal value;
            return decimal.TryParse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static XElement ReadRoot(string sourcePath)
        {
            // Checks the file up front so that a missing source yields a clear
            // `FileNotFoundException` carrying its path.
            if (!File.Exists(sourcePath)) { throw new FileNotFoundException("Не найден исходный файл декларации", sourcePath); }
            using (var zip = ZipFile.Read(sourcePath))
            {
                // The DotNetZip indexer returns null when the entry is absent, which is turned
                // into an explicit error here.
                ZipEntry entry = zip[EntryName];
                if (entry == null) { throw new InvalidOperationException("В архиве нет записи xd3"); }
                using (var stream = new MemoryStream())
                {
                    entry.Extract(stream);
                    // Rewinds the stream after extraction, since `XElement.Load` reads from the
                    // current position.
                    stream.Position = 0;
                    return XElement.Load(stream);
                }
            }
        }
    }
}
