/*
 * Binds a presented-document entry of a goods item: kind code, number, creation and event dates,
 * and a presenting-details wrapper.
 */
using System;
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenG44Item {
        [XmlElement("DocKindCode")]
        public string DocumentCode { get; set; }
        /// <summary>
        /// Both dates are nullable, so absent elements leave null.
        /// </summary>
        [XmlElement("DocCreationDate")]
        public DateTime? DocumentDate { get; set; }
        [XmlElement("DocId")]
        public string DocumentNum { get; set; }
        [XmlElement("EventDate")]
        public DateTime? TemporaryImportDate { get; set; }
        [XmlElement("DocumentPresentingDetails")]
        public XMLKedenDocumentPrecendingDetailsWrapper PrecendingDetailsWrapper { get; set; }
        /// <summary>
        /// Null when DocumentPresentingDetails is absent; otherwise its DocPresentKindCode text.
        /// </summary>
        [XmlIgnore]
        public string PriznacDocNum => PrecendingDetailsWrapper?.PriznacDocNum;
    }

    public class XMLKedenDocumentPrecendingDetailsWrapper {
        [XmlElement("DocPresentKindCode")]
        public string PriznacDocNum { get; set; }
    }
}
