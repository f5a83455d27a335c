/*
 * Binds a consignor element, mapping SubjectName and SubjectBriefName to full and short
 * organization names.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenConsignor {
        [XmlElement("SubjectName")]
        public string OrganizationName { get; set; }

        [XmlElement("SubjectBriefName")]
        public string OrganizationShortName { get; set; }
    }
}
