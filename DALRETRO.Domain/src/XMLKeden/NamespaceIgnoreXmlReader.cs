/*
 * Wraps another XmlReader and forwards navigation and node data to it, but reports every node as
 * having no namespace URI and resolves every prefix to an empty namespace. Handing this reader to
 * XmlSerializer lets the attribute-mapped Keden classes, which declare no namespace, bind to input
 * whose elements carry one.
 */
using System.Xml;

namespace DALRETRO.Domain.XMLKeden {
    public class NamespaceIgnoreXmlReader : XmlReader {
        private readonly XmlReader _reader;
        public NamespaceIgnoreXmlReader(XmlReader reader) {
            _reader = reader;
        }
        /// <summary>
        /// XmlSerializer matches elements by local name plus namespace, so an empty URI here makes
        /// namespaced elements match the plain names in the XmlElement attributes.
        /// </summary>
        public override string NamespaceURI => string.Empty;
        public override XmlNodeType NodeType => _reader.NodeType;
        public override string LocalName => _reader.LocalName;
        public override string Name => _reader.Name;
        public override string Value => _reader.Value;
        public override int Depth => _reader.Depth;
        public override string BaseURI => _reader.BaseURI;
        public override bool IsEmptyElement => _reader.IsEmptyElement;

        public override bool Read() {
            return _reader.Read();
        }
        public override XmlNameTable NameTable => _reader.NameTable;

        public override bool MoveToElement() {
            return _reader.MoveToElement();
        }

        public override bool MoveToFirstAttribute() {
            return _reader.MoveToFirstAttribute();
        }

        public override bool MoveToNextAttribute() {
            return _reader.MoveToNextAttribute();
        }

        public override bool ReadAttributeValue() {
            return _reader.ReadAttributeValue();
        }

        public override int AttributeCount => _reader.AttributeCount;

        public override string GetAttribute(int i) {
            return _reader.GetAttribute(i);
        }
        public override string GetAttribute(string name) {
            return _reader.GetAttribute(name);
        }
        public override string GetAttribute(string name, string namespaceURI) {
            // namespaceURI is not passed on, so the attribute is looked up by name alone.
            return _reader.GetAttribute(name);
        }
        /// <summary>
        /// Every prefix maps to the empty namespace, consistent with NamespaceURI above.
        /// </summary>
        public override string LookupNamespace(string prefix) {
            return string.Empty;
        }
        public override void ResolveEntity() {
            _reader.ResolveEntity();
        }
        public override bool MoveToAttribute(string name) {
            return _reader.MoveToAttribute(name);
        }
        public override bool MoveToAttribute(string name, string ns) {
            return _reader.MoveToAttribute(name, ns);
        }
        public override ReadState ReadState => _reader.ReadState;
        public override string Prefix => _reader.Prefix;
        public override bool EOF => _reader.EOF;
    }
}
