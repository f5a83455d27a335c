/*
 * Binds a preceding-document entry of a goods item: the customs document identity and the
 * preceding goods details, each held in a wrapper class. The XmlIgnore properties read through
 * those wrappers with null-conditional access. They give null for absent strings and dates and
 * zero for absent amounts or quantities, so a caller reads one flat object whatever parts of the
 * XML exist.
 */
using System;
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenG40Item {
        [XmlElement("CustomsDocIdDetails")]
        public XMLKedenCustomDocIdDetailsWrapper DocIdDetailsWrapper { get; set; }
        [XmlIgnore]
        public string CodeCustom => DocIdDetailsWrapper?.CodeCustom;
        [XmlIgnore]
        public DateTime? DocDate => DocIdDetailsWrapper?.DocDate;
        [XmlIgnore]
        public string DocNumber => DocIdDetailsWrapper?.DocNumber;
        /// <summary>
        /// Kept as text here, so its content is not parsed as a number.
        /// </summary>
        [XmlElement("ConsignmentItemOrdinal")]
        public string GoodNumber { get; set; }
        [XmlElement("PrecedingGoodsDetails")]
        public XMLKedenPrecendingGoodsDetailsWrapper PrecendingGoodsDetailsWrapper { get; set; }
        /// <summary>
        /// Path is PrecedingGoodsDetails/UnifiedNetMassMeasure; the value is zero and the unit code
        /// null when either level is missing.
        /// </summary>
        [XmlIgnore]
        public decimal NettoWeightQuantity => PrecendingGoodsDetailsWrapper?.NettoWeightWrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string NettoWeightQuantityUnitCode => PrecendingGoodsDetailsWrapper?.NettoWeightWrapper?.UnitCode;
        [XmlIgnore]
        public string TnvedCode => PrecendingGoodsDetailsWrapper?.TnvedCode;
        /// <summary>
        /// Same shape as NettoWeightQuantity but read from PreDeclarationNetMassMeasure.
        /// </summary>
        [XmlIgnore]
        public decimal NettoPrevDTWeightQuantity => PrecendingGoodsDetailsWrapper?.NettoPrevDTWeightWrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string NettoPrevDTWeightQuantityUnitCode => PrecendingGoodsDetailsWrapper?.NettoPrevDTWeightWrapper?.UnitCode;
        [XmlIgnore]
        public decimal CustomsCostPrevDT => PrecendingGoodsDetailsWrapper?.CustomsCostPrevDTWrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string CustomsCostPrevDTCurrencyCode => PrecendingGoodsDetailsWrapper?.CustomsCostPrevDTWrapper?.CurrencyCode;
        /// <summary>
        /// Goes one level deeper, through GoodsMeasureDetails to its GoodsMeasure child.
        /// </summary>
        [XmlIgnore]
        public decimal QuantityGoods => PrecendingGoodsDetailsWrapper?.MeasureDetailsWrapper?.QuantityGoods?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string QuantityGoodsUnitCode => PrecendingGoodsDetailsWrapper?.MeasureDetailsWrapper?.QuantityGoods?.UnitCode;
    }
    
    /// <summary>
    /// DocDate is nullable, so a missing DocCreationDate leaves null.
    /// </summary>
    public class XMLKedenCustomDocIdDetailsWrapper
    {
        [XmlElement("CustomsOfficeCode")]
        public string CodeCustom { get; set; }
        [XmlElement("DocCreationDate")]
        public DateTime? DocDate { get; set; }
        [XmlElement("CustomsDocumentId")]
        public string DocNumber { get; set; }
    }

    /// <summary>
    /// All five children are optional; XmlSerializer leaves each unmatched property null.
    /// </summary>
    public class XMLKedenPrecendingGoodsDetailsWrapper {
        [XmlElement("UnifiedNetMassMeasure")]
        public XmlKedenQuantity NettoWeightWrapper { get; set; }
        [XmlElement("PreDeclarationNetMassMeasure")]
        public XmlKedenQuantity NettoPrevDTWeightWrapper { get; set; }
        [XmlElement("CustomsValueAmount")]
        public XMLKedenAmount CustomsCostPrevDTWrapper { get; set; }
        [XmlElement("GoodsMeasureDetails")]
        public PrecendingGoodMeasureDetailsWrapper MeasureDetailsWrapper { get; set; }
        [XmlElement("CommodityCode")]
        public string TnvedCode { get; set; }
    }

    /// <summary>
    /// Wraps the single GoodsMeasure element under GoodsMeasureDetails.
    /// </summary>
    public class PrecendingGoodMeasureDetailsWrapper
    {
        [XmlElement("GoodsMeasure")]
        public XmlKedenQuantity QuantityGoods { get; set; }
    }
}
