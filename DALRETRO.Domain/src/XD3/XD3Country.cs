/*
 * Reads a country's Code and Name child values from an XD3 XML element, giving an empty string
 * when the element, the child or its text is missing.
 */
using System.Xml.Linq;

namespace DALRETRO.Domain.XD3 {
    public class XD3Country {
        private readonly XElement element;

        public XD3Country(XElement element) {
            this.element = element;
        }

        public string GetCode() {
            if (element != null) {
                var codeEl = element.Element("Code");
                if (codeEl != null) {
                    if (!string.IsNullOrEmpty(codeEl.Value)) {
                        return codeEl.Value;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Same lookup as GetCode but on the Name child; a child with empty text also yields an
        /// empty string.
        /// </summary>
        public string GetName() {
            if (element != null) {
                var codeEl = element.Element("Name");
                if (codeEl != null) {
                    if (!string.IsNullOrEmpty(codeEl.Value)) {
                        return codeEl.Value;
                    }
                }
            }
            return "";
        }
    }
}
