/*
 * Binds a goods group entry of a goods item and flattens its nested detail elements into read-only
 * properties. XmlSerializer fills only the wrapper classes through the XmlElement-mapped setters.
 * The XmlIgnore properties then walk the wrappers with null-conditional access, so a missing
 * element at any level gives null, or zero for Quantity, instead of throwing.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenG31GoodsGroupInformation {
        [XmlElement("GoodsDescriptionText")]
        public string GoodsName { get; set; }
        [XmlElement("CommodityGroupItemDetails")]
        public XmlKedenCommodityGroupItemDetailsWrapper CommodityGroupItemDetailsWrapper { get; set; }
        /// <summary>
        /// Manufacturer comes from CommodityGroupItemDetails/ManufacturerDetails/SubjectName, while
        /// the descriptive properties below all read from CommodityDescriptionDetails.
        /// </summary>
        [XmlIgnore]
        public string Manufacturer => CommodityGroupItemDetailsWrapper?.ManufacturerDetailsWrapper?.Manufacturer;
        [XmlIgnore]
        public string TradeMark => CommodityGroupItemDetailsWrapper?.DescriptionDetailsWrapper?.TradeMark;
        [XmlIgnore]
        public string GoodsMark => CommodityGroupItemDetailsWrapper?.DescriptionDetailsWrapper?.GoodsMark;
        [XmlIgnore]
        public string GoodsModel => CommodityGroupItemDetailsWrapper?.DescriptionDetailsWrapper?.GoodsModel;
        [XmlIgnore]
        public string GoodsMarking => CommodityGroupItemDetailsWrapper?.DescriptionDetailsWrapper?.GoodsMarking;
        [XmlIgnore]
        public string SerialNumber => CommodityGroupItemDetailsWrapper?.DescriptionDetailsWrapper?.SerialNumber;
        [XmlIgnore]
        public string GoodsStandart => CommodityGroupItemDetailsWrapper?.DescriptionDetailsWrapper?.GoodsStandart;

        [XmlIgnore] public string GoodsSort => CommodityGroupItemDetailsWrapper?.DescriptionDetailsWrapper?.GoodsSort;

        /// <summary>
        /// Stays null when CommodityDescriptionDetails or its ManufactureDate element is absent.
        /// </summary>
        [XmlIgnore]
        public System.DateTime? DateVyp => CommodityGroupItemDetailsWrapper?.DescriptionDetailsWrapper?.DateVyp;

        /// <summary>
        /// Zero when any level up to GoodsMeasure is missing. QuantityUnitCode is then null, which
        /// separates that case from an explicit 0.
        /// </summary>
        [XmlIgnore]
        public decimal Quantity => CommodityGroupItemDetailsWrapper?.QuantityWrapper?.Quantity?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string QuantityUnitCode => CommodityGroupItemDetailsWrapper?.QuantityWrapper?.Quantity?.UnitCode;

    }

    public class XmlKedenCommodityGroupItemDetailsWrapper {
        [XmlElement("CommodityDescriptionDetails")]
        public XmlKedenDescriptionDetailsWrapper DescriptionDetailsWrapper { get; set; }

        [XmlElement("ManufacturerDetails")]
        public XmlKedenManufacturerDetailsWrapper ManufacturerDetailsWrapper { get; set; }

        [XmlElement("GoodsMeasureDetails")]
        public XmlKedenCommodityGroupQtyWrapper QuantityWrapper { get; set; }
    }

    /// <summary>
    /// Adds one level between GoodsMeasureDetails and the GoodsMeasure element that holds the value
    /// and unit.
    /// </summary>
    public class XmlKedenCommodityGroupQtyWrapper {
        [XmlElement("GoodsMeasure")]
        public XmlKedenQuantity Quantity { get; set; }
    }

    public class XmlKedenDescriptionDetailsWrapper {
        [XmlElement("TradeMarkName")]
        public string TradeMark { get; set; }

        [XmlElement("ProductMarkName")]
        public string GoodsMark { get; set; }

        [XmlElement("ProductModelName")]
        public string GoodsModel { get; set; }

        [XmlElement("ProductId")]
        public string GoodsMarking { get; set; }

        [XmlElement("ProductInstanceId")]
        public string SerialNumber { get; set; }

        [XmlElement("StandardName")]
        public string GoodsStandart { get; set; }

        [XmlElement("ProductSortName")]
        public string GoodsSort { get; set; }

        /// <summary>
        /// Nullable so an absent ManufactureDate leaves null rather than DateTime.MinValue.
        /// </summary>
        [XmlElement("ManufactureDate")]
        public System.DateTime? DateVyp { get; set; }
    }

    /// <summary>
    /// Only SubjectName of ManufacturerDetails is bound.
    /// </summary>
    public class XmlKedenManufacturerDetailsWrapper {
        [XmlElement("SubjectName")]
        public string Manufacturer { get; set; }
    }
}
