/*
 * Binds a goods item's procedure details: current and previous procedure codes and the goods
 * movement feature code, all as text.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenProcedureWrapper {

        [XmlElement("CustomsProcedureCode")] 
        public string ProcedureCode { get; set; }

        [XmlElement("PreviousCustomsProcedureModeCode")]
        public string PreviousProcedureCode { get; set; }

        [XmlElement("GoodsMoveFeatureCode")]
        public string GoodsMoveFeatureCode { get; set; }
    }
}
