/*
 * Binds a goods item's package details: nullable cargo and part counts, which stay null when
 * absent, plus package kind entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenPacking {
        [XmlElement("CargoQuantity")]
        public int? PackageQuantity { get; set; }
        [XmlElement("CargoPartQuantity")]
        public int? PackagePartQuantity { get; set; }
        [XmlElement("PackagePalletDetails")]
        public List<XMLKedenPackingItem> PackingDetails { get; set; }
    }
}
