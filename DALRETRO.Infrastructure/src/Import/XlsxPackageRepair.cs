using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace DALRETRO.Infrastructure.Import
{
    /// <summary>
    /// Mends an OOXML package whose external relationships (links to other workbooks,
    /// hyperlinks) have targets that are not well-formed addresses, such as
    /// "file:///\\https:\host\x.xls": the packaging layer refuses to open such a package. Each
    /// malformed external target becomes "about:blank"; internal relationships and well-formed
    /// addresses stay as they are.
    /// </summary>
    public static class XlsxPackageRepair
    {
        private const string Blank = "about:blank";

        /// <summary>
        /// Returns a repaired copy of the package, or the same stream when nothing is malformed or
        /// the stream is not a zip package.
        /// </summary>
        public static MemoryStream ReplaceMalformedExternalTargets(MemoryStream package)
        {
            var repaired = new Dictionary<string, byte[]>();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(package.ToArray(), false), ZipArchiveMode.Read))
                {
                    foreach (var entry in zip.Entries.Where(e => e.FullName.EndsWith(".rels", StringComparison.OrdinalIgnoreCase)))
                    {
                        XDocument relationships;
                        using (var stream = entry.Open())
                            relationships = XDocument.Load(stream, LoadOptions.PreserveWhitespace);

                        var changed = false;
                        foreach (var relationship in relationships.Root.Elements().Where(e => e.Name.LocalName == "Relationship"))
                        {
                            if (!string.Equals((string)relationship.Attribute("TargetMode"), "External", StringComparison.OrdinalIgnoreCase))
                                continue;
                            var target = relationship.Attribute("Target");
                            if (target == null || IsWellFormed(target.Value))
                                continue;
                            target.Value = Blank;
                            changed = true;
                        }

                        if (changed)
                        {
                            using (var buffer = new MemoryStream())
                            {
                                relationships.Save(buffer, SaveOptions.DisableFormatting);
                                repaired[entry.FullName] = buffer.ToArray();
                            }
                        }
                    }

                    if (repaired.Count == 0)
                        return package;

                    var result = new MemoryStream();
                    using (var copy = new ZipArchive(result, ZipArchiveMode.Create, true))
                    {
                        foreach (var entry in zip.Entries)
                        {
                            var target = copy.CreateEntry(entry.FullName, CompressionLevel.Optimal);
                            using (var output = target.Open())
                            {
                                byte[] bytes;
                                if (repaired.TryGetValue(entry.FullName, out bytes))
                                    output.Write(bytes, 0, bytes.Length);
                                else
                                    using (var input = entry.Open())
                                        input.CopyTo(output);
                            }
                        }
                    }
                    result.Position = 0;
                    return result;
                }
            }
            catch (InvalidDataException)
            {
                // Not a zip package: nothing to mend here.
                return package;
            }
            catch (System.Xml.XmlException)
            {
                return package;
            }
        }

        /// <summary>An absolute or relative address without backslashes that parses as a URI.</summary>
        private static bool IsWellFormed(string target)
        {
            if (target.IndexOf('\\') >= 0)
                return false;
            Uri uri;
            return Uri.TryCreate(target, UriKind.RelativeOrAbsolute, out uri)
                   && Uri.IsWellFormedUriString(target, UriKind.RelativeOrAbsolute);
        }
    }
}
