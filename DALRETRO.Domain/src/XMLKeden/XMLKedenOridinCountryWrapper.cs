/*
 * Binds an origin country element: CACountryCode to CountryCode and ShortCountryName to
 * CountryName.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenOridinCountryWrapper {
        [XmlElement("CACountryCode")]
        public string CountryCode { get; set; }
        [XmlElement("ShortCountryName")]
        public string CountryName { get; set; }
    }
}
