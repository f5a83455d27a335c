/*
 * Loads a Keden declaration file. It checks the extension and that the file exists, reads the
 * whole text and checks the root element name, then deserializes through NamespaceIgnoreXmlReader.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenReader {
        public XMLKedenDT Load(string fileName) {
            // Ordinal comparison on the trimmed name, so only a lowercase .xml extension passes.
            if (Path.GetExtension(fileName.Trim()) != ".xml")
                throw new InvalidOperationException("File extension is not XML");

            if (!System.IO.File.Exists(fileName)) {
                throw new FileNotFoundException("File not exists.", fileName);
            }

            var data = System.IO.File.ReadAllText(fileName);

            XmlSerializer ser = new XmlSerializer(typeof(XMLKedenDT));
            // With DtdProcessing.Prohibit, a document containing a DOCTYPE makes the reader throw
            // XmlException.
            var settings = new XmlReaderSettings() {
                IgnoreWhitespace = true,
                DtdProcessing = DtdProcessing.Prohibit
            };

            using (var tr = new StringReader(data)) {
                using (XmlReader reader = XmlReader.Create(tr, settings)) {
                    // Skips the declaration, comments and whitespace so LocalName is the root
                    // element's.
                    reader.MoveToContent();
                    if (reader.LocalName != "KedenGoodsDeclaration" && reader.LocalName != "GoodsDeclaration") {
                        throw new InvalidOperationException("Поддерживаются только XML файлы формата КЕДЕН");
                    }

                    using (var ignoreReader = new NamespaceIgnoreXmlReader(reader)) {
                        return (XMLKedenDT)ser.Deserialize(ignoreReader);
                    }
                }
            }
        }
    }
}
