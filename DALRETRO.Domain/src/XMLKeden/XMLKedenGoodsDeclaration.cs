/*
 * Binds the goods declaration body and flattens consignor, goods items and the total value amount
 * from the shipment details wrapper.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenGoodsDeclaration {
        [XmlElement("DeclarationKindCode")]
        public string DirectionName { get; set; }
        [XmlElement("CustomsProcedureCode")]
        public string RegimeCode { get; set; }

        /// <summary>
        /// Not nullable, so a missing EDocDateTime leaves DateTime's default value.
        /// </summary>
        [XmlElement("EDocDateTime")]
        public DateTime DocDateTime { get; set; }

        [XmlElement("GDGoodsShipmentDetails")]
        public XMLKedenGoodsShipmentDetailsWrapper ShipmentDetailsWrapper { get; set; }
        [XmlIgnore]
        public XMLKedenConsignor Consignor => ShipmentDetailsWrapper?.Consignor;
        /// <summary>
        /// A new empty list is created on each read when the shipment details or their items are
        /// absent, so items added to it are not kept.
        /// </summary>
        [XmlIgnore]
        public List<XMLKedenGoody> Goodies => ShipmentDetailsWrapper?.Goodies ?? new List<XMLKedenGoody>();
        [XmlIgnore]
        public decimal AmountG22 => ShipmentDetailsWrapper?.AmountG22?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string AmountG22CurrencyCode => ShipmentDetailsWrapper?.AmountG22?.CurrencyCode;

    }

    public class XMLKedenGoodsShipmentDetailsWrapper {
        [XmlElement("ConsignorDetails")]
        public XMLKedenConsignor Consignor { get; set; }
        /// <summary>
        /// Each GDGoodsItemDetails element becomes one entry, in document order.
        /// </summary>
        [XmlElement("GDGoodsItemDetails")]
        public List<XMLKedenGoody> Goodies { get; set; }
        [XmlElement("CAValueAmount")]
        public XMLKedenAmount AmountG22 { get; set; }
    }
}
