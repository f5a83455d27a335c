/*
 * Binds one package entry, keeping only its PackageKindCode text.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenPackingItem {
        [XmlElement("PackageKindCode")]
        public string PackageKindCode { get; set; }
    }
}
