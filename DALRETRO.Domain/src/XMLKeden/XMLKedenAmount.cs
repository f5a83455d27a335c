/*
 * Binds an amount element: its text to Value and its currencyCode attribute to CurrencyCode.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenAmount {
        [XmlText]
        public decimal Value { get; set; }

        [XmlAttribute("currencyCode")]
        public string CurrencyCode { get; set; }
    }
}
