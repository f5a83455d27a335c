/*
 * Binds one declared goods item: codes, masses, counts, origin country, customs and invoice
 * values, group descriptions, vehicles, payments, packing, documents and procedure codes. Amount
 * and quantity elements are kept in wrapper objects and exposed through XmlIgnore properties that
 * give zero or null when the element is missing. G31Type sorts the item by which of its two
 * description lists, goods groups or vehicles, has entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenGoody {
        /// <summary>
        /// Nullable so a missing ConsignmentItemOrdinal leaves null.
        /// </summary>
        [XmlElement("ConsignmentItemOrdinal")]
        public int? GoodyNum { get; set; }
        [XmlElement("CommodityCode")]
        public string TnvedCodeG33 { get; set; }
        [XmlElement("UnifiedNetMassMeasure")]
        public XmlKedenQuantity NettWrapper { get; set; }
        [XmlIgnore]
        public decimal Netto => NettWrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string NettoUnitCode => NettWrapper?.UnitCode;
        [XmlElement("UnifiedGrossMassMeasure")]
        public XmlKedenQuantity BruttoWrapper { get; set; }
        [XmlIgnore]
        public decimal Brutto => BruttoWrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string BruttoUnitCode => BruttoWrapper?.UnitCode;
        /// <summary>
        /// GoodsMeasureDetails is bound directly as a quantity, so its own text and
        /// measurementUnitCode attribute feed G41Count and G41UnitCode.
        /// </summary>
        [XmlElement("GoodsMeasureDetails")]
        public XmlKedenQuantity G41Wrapper { get; set; }
        [XmlIgnore]
        public decimal G41Count => G41Wrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string G41UnitCode => G41Wrapper?.UnitCode;
        [XmlElement("OriginCountryDetails")]
        public XMLKedenOridinCountryWrapper OriginCountryWrapper { get; set; }
        [XmlIgnore]
        public string OriginCountryCodeG34 => OriginCountryWrapper?.CountryCode;
        [XmlIgnore]
        public string OriginCountryNameG34 => OriginCountryWrapper?.CountryName;
        [XmlElement("CustomsValueAmount")]
        public XMLKedenAmount CustomsCostWrapper { get; set; }
        [XmlIgnore]
        public decimal CustomsCost => CustomsCostWrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string CustomsCostCurrencyCode => CustomsCostWrapper?.CurrencyCode;

        /// <summary>
        /// Maps CAValueAmount, the same element name XMLKedenG31Auto uses for its car value, here
        /// as the item's invoice value.
        /// </summary>
        [XmlElement("CAValueAmount")]
        public XMLKedenAmount InvoiceCostWrapper { get; set; }
        [XmlIgnore]
        public decimal InvoiceCost => InvoiceCostWrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string InvoiceCostCurrencyCode => InvoiceCostWrapper?.CurrencyCode;
        
        [XmlElement("GoodsDescriptionText")]
        public string G31GoodsGroupDescription { get; set; }

        /// <summary>
        /// Null and empty lists count alike. Two goods groups and no DTAutomobileDetails give
        /// Goody, one vehicle and no groups give Auto, entries in both give Both, and none in
        /// either give Empty.
        /// </summary>
        [XmlIgnore]
        public XMLKedenG31Type G31Type {
            get {
                if ((G31GoodsGroupInformation == null || G31GoodsGroupInformation.Count == 0) && (G31Auto != null && G31Auto.Count > 0)) {
                    return XMLKedenG31Type.Auto;
                }

                if ((G31GoodsGroupInformation != null && G31GoodsGroupInformation.Count > 0) && (G31Auto == null || G31Auto.Count == 0)) {
                    return XMLKedenG31Type.Goody;
                }

                if ((G31GoodsGroupInformation != null && G31GoodsGroupInformation.Count > 0) && (G31Auto != null && G31Auto.Count > 0)) {
                    return XMLKedenG31Type.Both;
                }
                
                return XMLKedenG31Type.Empty;
            }
        }

        /// <summary>
        /// Each repeated element adds one entry. When the item has none, the list is null or empty,
        /// and G31Type treats both the same.
        /// </summary>
        [XmlElement("GoodsItemGroupDetails")]
        public List<XMLKedenG31GoodsGroupInformation> G31GoodsGroupInformation { get; set; }

        [XmlElement("DTAutomobileDetails")]
        public List<XMLKedenG31Auto> G31Auto { get; set; }

        [XmlElement("CustomsPaymentDetails")]
        public List<XMLKedenG47Item> G47Items { get; set; }

        [XmlElement("CargoPackagePalletDetails")]
        public XMLKedenPacking Packing { get; set; }

        [XmlElement("PresentedDocDetails")]
        public List<XMLKedenG44Item> G44Items { get; set; }

        [XmlElement("PrecedingDocDetails")]
        public List<XMLKedenG40Item> G40Items { get; set; }

        /// <summary>
        /// ProcedureCode, PreviousProcedureCode and GoodsMoveFeatureCode below are null when this
        /// element is absent.
        /// </summary>
        [XmlElement("CustomsProcedureDetails")]
        public XMLKedenProcedureWrapper ProcedureWrapper { get; set; }
        [XmlIgnore]
        public string ProcedureCode => ProcedureWrapper?.ProcedureCode;
        [XmlIgnore]
        public string PreviousProcedureCode => ProcedureWrapper?.PreviousProcedureCode;
        [XmlIgnore]
        public string GoodsMoveFeatureCode => ProcedureWrapper?.GoodsMoveFeatureCode;
    }

    /// <summary>
    /// Result of G31Type; Empty covers items with neither goods groups nor vehicles.
    /// </summary>
    public enum XMLKedenG31Type {
        Auto,
        Goody,
        Both,
        Empty
    }
}
