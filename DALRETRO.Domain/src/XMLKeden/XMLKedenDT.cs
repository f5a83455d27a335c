/*
 * Root object XmlSerializer builds from a KedenGoodsDeclaration element, carrying the goods
 * declaration and customs office code.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    [XmlRoot("KedenGoodsDeclaration")]
    public class XMLKedenDT {
        [XmlElement("GoodsDeclaration")]
        public XMLKedenGoodsDeclaration GoodsDeclaration { get; set; }
        [XmlElement("CustomsOfficeCode")] 
        public string CustomsCode { get; set; }
    }
}
