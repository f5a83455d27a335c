/*
 * Binds a measured quantity: element text to Value, measurementUnitCode attribute to UnitCode.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XmlKedenQuantity {
        [XmlText]
        public decimal Value { get; set; }
        [XmlAttribute("measurementUnitCode")]
        public string UnitCode { get; set; }
    }
}
