/*
 * Binds one vehicle entry of a goods item: engine and vehicle identifiers plus a value amount,
 * whose number and currency are exposed flat, as zero and null when the amount element is absent.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenG31Auto {
        [XmlElement("EngineId")]
        public string EngineId { get; set; }
        [XmlElement("VehicleId")]
        public string VIN { get; set; }
        [XmlElement("CAValueAmount")]
        public XMLKedenAmount CarCostWrapper { get; set; }
        [XmlIgnore]
        public decimal CarCost => CarCostWrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string CarCostCurrency => CarCostWrapper?.CurrencyCode;
    }
}
