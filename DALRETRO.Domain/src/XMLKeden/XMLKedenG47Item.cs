/*
 * Binds a customs payment entry of a goods item and exposes the payment amount and currency flat.
 * The amount reads zero and the currency null when CAPaymentNAmount is absent.
 */
using System.Xml.Serialization;

namespace DALRETRO.Domain.XMLKeden {
    public class XMLKedenG47Item {
        [XmlElement("CustomsTaxModeCode")]
        public string PaymentModeCode { get; set; }
        [XmlElement("CAPaymentNAmount")]
        public XMLKedenAmount PaymentAmountWrapper { get; set; }
        [XmlIgnore]
        public decimal PaymentAmount => PaymentAmountWrapper?.Value ?? decimal.Zero;
        [XmlIgnore]
        public string PaymentAmountCurrencyCode => PaymentAmountWrapper?.CurrencyCode;

        [XmlElement("CustomsTaxPaymentFeatureCode")]
        public string PaymentCode { get; set; }
    }
}
