/*
 * Holds one goods line of a warehouse declaration as an entity whose stored values sit in private
 * fields and are changed only through property setters. Each stored setter returns early when
 * given a value equal to the current one. Otherwise it writes the field and calls
 * OnPropertyChanged, which this class overrides to also flag the owning Document as changed.
 * Display-only state, meaning the sequential number and the per-value status flags, is announced
 * through OnPropertyChangedWithoutState instead, so it bypasses that override. The enum views
 * (ProductType and the allocation algorithms) and the XML view G44 read and write the same backing
 * integers and the same G44Data object, so each value is held in one place only.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using DALRETRO.Domain.Enum;
using Newtonsoft.Json;

namespace DALRETRO.Domain.Models.Vsklad
{
    /// <summary>
    /// Goods line of a warehouse declaration (table Invoice.Products, see VskladProductMap): a
    /// declaration line, its total or sub-line, or a specification line linked to it through
    /// Key and ParentKey. Graph 44 documents are kept in G44Data and stored as XML in G44.
    /// </summary>
    public class Product : EntityBase
    {
        /// <summary>
        /// Text fields start as empty strings, so a new line reads back "" rather than null. The
        /// setters still accept null, and assigning null over "" counts as a change, because string
        /// equality is ordinal and null differs from the empty string.
        /// </summary>
        private string tnved = string.Empty;
        private string dopCode = string.Empty;
        private string unitQualifierCode = string.Empty;
        private string unitQualifierName = string.Empty;
        private string unitQualifierFullName = string.Empty;
        private string name = string.Empty;
        private string prefSbor = string.Empty;
        private string prefDuty = string.Empty;
        private string prefExcise = string.Empty;
        private string prefNDS = string.Empty;
        private string manufacturer = string.Empty;
        private string tradeMark = string.Empty;
        private string goodsMark = string.Empty;
        private string goodsModel = string.Empty;
        private string article = string.Empty;
        private string identifier = string.Empty;
        private string rateSbor = string.Empty;
        private string rateDuty = string.Empty;
        private string rateExcise = string.Empty;
        private string rateNDS = string.Empty;
        private string rateSafeDuty = string.Empty;
        private string rateAntidemping = string.Empty;
        private string rateSpecial = string.Empty;
        private string paymentModeCodeDuty = string.Empty;
        private string paymentModeCodeExcise = string.Empty;
        private string paymentModeCodeSafeDuty = string.Empty;
        private string paymentModeCodeAntidemping = string.Empty;
        private string paymentModeCodeSpecial = string.Empty;
        private string originCountryCode = string.Empty;
        private string originCountryName = string.Empty;
        /// <summary>
        /// Amounts, masses and quantities are nullable and start as null, which keeps "not entered"
        /// apart from an entered zero. Assigning 0 over null is therefore a change and raises a
        /// notification.
        /// </summary>
        private decimal? goodsQuantity;
        private decimal? brutto;
        private decimal? netto;
        private decimal? rateNDSGoodsTS;
        private string invoiceNumber = string.Empty;
        private string g37DT = string.Empty;
        private string rOP = string.Empty;
        private string goodsStandard = string.Empty;
        private string goodsSort = string.Empty;
        private string woodSortiment = string.Empty;
        private string woodKind = string.Empty;
        private string dimensions = string.Empty;
        private decimal? rateExiseValue;
        private string ntmD0129 = string.Empty;
        private string ntmD0122 = string.Empty;
        private string ntin = string.Empty;
        private string gtin = string.Empty;
        private string markingCode = string.Empty;
        /// <summary>
        /// Guid.Empty here means no owning declaration. The Document setter writes this field
        /// through DocumentID, so the two agree whenever the line is attached through Document.
        /// </summary>
        private Guid documentID;
        /// <summary>
        /// Backing integer for ProductType. The value is stored as an int and only cast to
        /// VskladProductType on read, so an integer with no matching enum member still round-trips
        /// unchanged.
        /// </summary>
        private int productTypeInt;
        private Guid? specificationProductID;
        private int? dTProductNumber;
        private int? specificationProductNumber;
        private decimal? invoiceCost;
        private decimal? invoiceCostNat;
        private decimal? customsCost;
        private decimal? statisticalCost;
        private string serialNumbers = string.Empty;
        private decimal? paymentSbor;
        private decimal? paymentDuty;
        private decimal? paymentExcise;
        private decimal? paymentNDS;
        private decimal? paymentSafeDuty;
        private decimal? paymentAntidemping;
        private decimal? paymentSpecial;
        /// <summary>
        /// Each allocation algorithm is kept as an int for storage. The matching
        /// AllocationAlgorithm property casts it both ways, and each Int setter below announces
        /// both names.
        /// </summary>
        private int paymentSborAllocationAlgorithmInt;
        private int paymentDutyAllocationAlgorithmInt;
        private int paymentExciseAllocationAlgorithmInt;
        private int paymentNDSAllocationAlgorithmInt;
        private int paymentSafeDutyAllocationAlgorithmInt;
        private int paymentAntidempingAllocationAlgoritmInt;
        private int paymentSpecialAllocationAlgorithmInt;
        private int customsCostAllocationAlgorithmInt;
        /// <summary>
        /// Key and ParentKey are plain integers. This class does not check that a ParentKey names
        /// an existing Key or that keys are unique; that is left to the code that assigns them.
        /// </summary>
        private int key;
        private int? parentKey;
        /// <summary>
        /// Stored form of UserFieldsObject. The two are separate members, and writing one does not
        /// update the other in this class.
        /// </summary>
        private string userFieldsXml = string.Empty;
        private int? tariffRateType;
        private decimal? additionalExpenses;
        private decimal? additionalExpenses1;
        private decimal? additionalExpenses2;
        private decimal? additionalExpenses3;
        private decimal? additionalExpenses4;
        private decimal? additionalExpenses5;
        private decimal? additionalExpenses6;
        private decimal? additionalExpenses7;
        private decimal? additionalExpenses8;
        private decimal? additionalExpenses9;
        private DateTime? invoiceDate;
        private DateTime? dateIssue;
        private decimal? engineVolumeQuanity;
        private bool? oS;
        /// <summary>
        /// Per-value status flags used for display. They are not stored, because their properties
        /// are XmlIgnore and NotMapped, and they start at the enum's zero value.
        /// </summary>
        private VskladParameterStatus productTitleStatus;
        private VskladParameterStatus unitQualifierCodeStatus;
        private VskladParameterStatus unitQualifierNameStatus;
        private VskladParameterStatus goodsQuantityStatus;
        private VskladParameterStatus bruttoStatus;
        private VskladParameterStatus nettoStatus;
        private VskladParameterStatus invoiceCostStatus;
        private VskladParameterStatus invoiceCostNatStatus;
        private VskladParameterStatus customsCostStatus;
        private VskladParameterStatus paymentSborStatus;
        private VskladParameterStatus paymentDutyStatus;
        private VskladParameterStatus paymentExciseStatus;
        private VskladParameterStatus paymentNDSStatus;
        private VskladParameterStatus paymentSafeDutyStatus;
        private VskladParameterStatus paymentAntidempingStatus;
        private VskladParameterStatus paymentSpecialStatus;
        /// <summary>
        /// Readonly, so the G44Data instance lives as long as the line. G44 loads new XML into this
        /// object instead of replacing it, so a reference taken from the G44Data property keeps
        /// seeing the current documents.
        /// </summary>
        private readonly G44Data g44Data = new G44Data();
        /// <summary>
        /// Owning declaration. It is null while the line is detached; edits made then still raise
        /// notifications but flag no declaration.
        /// </summary>
        private Document document;

        /// <summary>
        /// Setting the owning declaration also keeps DocumentID in step: a declaration yields its
        /// ID and null yields Guid.Empty. No notification is raised under the name Document itself;
        /// only a changed DocumentID notifies.
        /// </summary>
        [XmlIgnore]
        public Document Document
        {
            get { return document; }
            set
            {
                // The field is assigned before DocumentID so that, when the ID differs, the
                // OnPropertyChanged override already sees the new declaration and flags it.
                // Swapping the two lines would flag the previous declaration instead, or none if
                // there was none. Example: moving a line from declaration A to declaration B with
                // a different ID marks B changed and leaves A as it was.
                document = value;
                DocumentID = document == null ? Guid.Empty : document.ID;
            }
        }

        /// <summary>
        /// An edit of a stored value marks the declaration the line belongs to as changed.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            // The base handling runs first and the declaration is flagged after it. This override
            // is the only place in the class that ties an edit of a stored value to the
            // declaration's IsChanged.
            base.OnPropertyChanged(propertyName);
            // With no declaration attached, the edit goes only through the base call and nothing
            // else is marked.
            if (document != null)
            {
                document.IsChanged = true;
            }
        }

        /// <summary>
        /// Display numbering kept only in memory; it is not written to XML or storage.
        /// </summary>
        private int? sequentialNumber;

        /// <summary>
        /// Порядковый номер строки в дереве товаров (нумеруется при показе, не хранится).
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public int? SequentialNumber
        {
            get { return sequentialNumber; }
            // Renumbering is announced through OnPropertyChangedWithoutState rather than
            // OnPropertyChanged, so the override above that sets IsChanged is not called from
            // here. Renumbering lines for display therefore does not flag the declaration through
            // this class.
            set { if (sequentialNumber == value) return; sequentialNumber = value; OnPropertyChangedWithoutState("SequentialNumber"); }
        }

        /// <summary>
        /// Enum view over ProductTypeInt, excluded from XML and mapping so that only the integer is
        /// stored. Setting it goes through ProductTypeInt, which skips equal values and announces
        /// only the name ProductTypeInt, never ProductType.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public VskladProductType ProductType
        {
            get { return (VskladProductType)ProductTypeInt; }
            set { ProductTypeInt = (int)value; }
        }

        /// <summary>
        /// Documents of graph 44; G44 is their stored XML.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public G44Data G44Data
        {
            // Returns the single readonly instance. There is no setter, so the contents change
            // only through the object's own members or through G44.
            get { return g44Data; }
        }

        /// <summary>
        /// G44 has neither XmlIgnore nor NotMapped, so the graph 44 documents are serialized and
        /// stored as this XML string while the G44Data object itself is excluded.
        /// </summary>
        public string G44
        {
            // The XML is built from g44Data on every read. It therefore always reflects the
            // current documents, and each read builds the text again.
            get { return g44Data.GetXML(); }
            set
            {
                // Parsing replaces the contents of the shared G44Data object before the
                // notification, so listeners that read G44 in response get the new XML. Unlike the
                // other setters there is no equality check: assigning the same XML still notifies
                // and, with a declaration attached, flags it changed.
                g44Data.LoadFromXML(value);
                OnPropertyChanged("G44");
            }
        }

        /// <summary>
        /// The invoices of graph 44 of a declaration line as text; empty for other lines. Writing
        /// replaces the invoices and keeps the other documents. Not serialized: G44 carries the
        /// invoices, and writing throws for lines other than declaration lines.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        [JsonIgnore]
        public string InvoiceDocumentsText
        {
            // There is no backing field. The text is computed by G44InvoiceDocuments from this
            // line on every read.
            get { return G44InvoiceDocuments.GetSearchText(this); }
            set
            {
                // Nothing is announced when ReplaceInvoices returns false, so the declaration is
                // not flagged from here in that case. On success G44 is announced as well as this
                // property, because G44 is the serialized form of the documents this setter
                // rewrites. Both calls go through OnPropertyChanged, so an attached declaration is
                // flagged.
                if (G44InvoiceDocuments.ReplaceInvoices(this, value))
                {
                    OnPropertyChanged("G44");
                    OnPropertyChanged("InvoiceDocumentsText");
                }
            }
        }

        /// <summary>
        /// User-field object built by VskladUserFieldsHelper; UserFieldsXml is its stored form.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public object UserFieldsObject { get; set; }

        public string Tnved
        {
            get { return tnved; }
            set
            {
                // Pattern used by every stored setter below. An equal value returns before the
                // field is written, so re-assigning the same value raises nothing and leaves the
                // declaration unflagged. A different value is written first and announced after,
                // so listeners read the new value.
                if (tnved == value) return;
                tnved = value;
                OnPropertyChanged("Tnved");
            }
        }

        public string DopCode
        {
            get { return dopCode; }
            set
            {
                // Stored apart from Tnved. Changing Tnved neither clears nor recomputes DopCode.
                if (dopCode == value) return;
                dopCode = value;
                OnPropertyChanged("DopCode");
            }
        }

        public string UnitQualifierCode
        {
            get { return unitQualifierCode; }
            set
            {
                // Code, name and full name of the unit are three independent fields. Setting one
                // leaves the other two as they were.
                if (unitQualifierCode == value) return;
                unitQualifierCode = value;
                OnPropertyChanged("UnitQualifierCode");
            }
        }

        public string UnitQualifierName
        {
            get { return unitQualifierName; }
            set
            {
                if (unitQualifierName == value) return;
                unitQualifierName = value;
                OnPropertyChanged("UnitQualifierName");
            }
        }

        public string UnitQualifierFullName
        {
            get { return unitQualifierFullName; }
            set
            {
                if (unitQualifierFullName == value) return;
                unitQualifierFullName = value;
                OnPropertyChanged("UnitQualifierFullName");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                // Comparison is ordinal and case-sensitive, so a name that differs only in case or
                // trailing spaces counts as a new value and is announced.
                if (name == value) return;
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string PrefSbor
        {
            get { return prefSbor; }
            set
            {
                // Pref and Rate values are free text. The setter stores whatever string it gets
                // without parsing, so "10" and "10.0" are different values and a change between
                // them is announced.
                if (prefSbor == value) return;
                prefSbor = value;
                OnPropertyChanged("PrefSbor");
            }
        }

        public string PrefDuty
        {
            get { return prefDuty; }
            set
            {
                if (prefDuty == value) return;
                prefDuty = value;
                OnPropertyChanged("PrefDuty");
            }
        }

        public string PrefExcise
        {
            get { return prefExcise; }
            set
            {
                if (prefExcise == value) return;
                prefExcise = value;
                OnPropertyChanged("PrefExcise");
            }
        }

        public string PrefNDS
        {
            get { return prefNDS; }
            set
            {
                if (prefNDS == value) return;
                prefNDS = value;
                OnPropertyChanged("PrefNDS");
            }
        }

        public string Manufacturer
        {
            get { return manufacturer; }
            set
            {
                if (manufacturer == value) return;
                manufacturer = value;
                OnPropertyChanged("Manufacturer");
            }
        }

        public string TradeMark
        {
            get { return tradeMark; }
            set
            {
                if (tradeMark == value) return;
                tradeMark = value;
                OnPropertyChanged("TradeMark");
            }
        }

        public string GoodsMark
        {
            get { return goodsMark; }
            set
            {
                if (goodsMark == value) return;
                goodsMark = value;
                OnPropertyChanged("GoodsMark");
            }
        }

        public string GoodsModel
        {
            get { return goodsModel; }
            set
            {
                if (goodsModel == value) return;
                goodsModel = value;
                OnPropertyChanged("GoodsModel");
            }
        }

        public string Article
        {
            get { return article; }
            set
            {
                if (article == value) return;
                article = value;
                OnPropertyChanged("Article");
            }
        }

        public string Identifier
        {
            get { return identifier; }
            set
            {
                // Stored exactly as given; no trimming or format check happens here, unlike what a
                // numeric field would impose.
                if (identifier == value) return;
                identifier = value;
                OnPropertyChanged("Identifier");
            }
        }

        public string RateSbor
        {
            get { return rateSbor; }
            set
            {
                if (rateSbor == value) return;
                rateSbor = value;
                OnPropertyChanged("RateSbor");
            }
        }

        public string RateDuty
        {
            get { return rateDuty; }
            set
            {
                if (rateDuty == value) return;
                rateDuty = value;
                OnPropertyChanged("RateDuty");
            }
        }

        public string RateExcise
        {
            get { return rateExcise; }
            set
            {
                if (rateExcise == value) return;
                rateExcise = value;
                OnPropertyChanged("RateExcise");
            }
        }

        public string RateNDS
        {
            get { return rateNDS; }
            set
            {
                if (rateNDS == value) return;
                rateNDS = value;
                OnPropertyChanged("RateNDS");
            }
        }

        public string RateSafeDuty
        {
            get { return rateSafeDuty; }
            set
            {
                if (rateSafeDuty == value) return;
                rateSafeDuty = value;
                OnPropertyChanged("RateSafeDuty");
            }
        }

        public string RateAntidemping
        {
            get { return rateAntidemping; }
            set
            {
                if (rateAntidemping == value) return;
                rateAntidemping = value;
                OnPropertyChanged("RateAntidemping");
            }
        }

        public string RateSpecial
        {
            get { return rateSpecial; }
            set
            {
                if (rateSpecial == value) return;
                rateSpecial = value;
                OnPropertyChanged("RateSpecial");
            }
        }

        public string PaymentModeCodeDuty
        {
            get { return paymentModeCodeDuty; }
            set
            {
                // Payment mode codes exist only for duty, excise, safe duty, antidemping and
                // special. The sbor and NDS payments have no mode-code member in this class.
                if (paymentModeCodeDuty == value) return;
                paymentModeCodeDuty = value;
                OnPropertyChanged("PaymentModeCodeDuty");
            }
        }

        public string PaymentModeCodeExcise
        {
            get { return paymentModeCodeExcise; }
            set
            {
                if (paymentModeCodeExcise == value) return;
                paymentModeCodeExcise = value;
                OnPropertyChanged("PaymentModeCodeExcise");
            }
        }

        public string PaymentModeCodeSafeDuty
        {
            get { return paymentModeCodeSafeDuty; }
            set
            {
                if (paymentModeCodeSafeDuty == value) return;
                paymentModeCodeSafeDuty = value;
                OnPropertyChanged("PaymentModeCodeSafeDuty");
            }
        }

        public string PaymentModeCodeAntidemping
        {
            get { return paymentModeCodeAntidemping; }
            set
            {
                if (paymentModeCodeAntidemping == value) return;
                paymentModeCodeAntidemping = value;
                OnPropertyChanged("PaymentModeCodeAntidemping");
            }
        }

        public string PaymentModeCodeSpecial
        {
            get { return paymentModeCodeSpecial; }
            set
            {
                if (paymentModeCodeSpecial == value) return;
                paymentModeCodeSpecial = value;
                OnPropertyChanged("PaymentModeCodeSpecial");
            }
        }

        public string OriginCountryCode
        {
            get { return originCountryCode; }
            set
            {
                // Country code and country name are separate fields. Setting the code does not
                // look up or change the name.
                if (originCountryCode == value) return;
                originCountryCode = value;
                OnPropertyChanged("OriginCountryCode");
            }
        }

        public string OriginCountryName
        {
            get { return originCountryName; }
            set
            {
                if (originCountryName == value) return;
                originCountryName = value;
                OnPropertyChanged("OriginCountryName");
            }
        }

        public decimal? GoodsQuantity
        {
            get { return goodsQuantity; }
            set
            {
                // Decimal comparison is by value. Assigning 5.00 while 5.0 is stored counts as
                // equal and returns early, so the stored value keeps its old scale (5.0) and no
                // notification is raised.
                if (goodsQuantity == value) return;
                goodsQuantity = value;
                OnPropertyChanged("GoodsQuantity");
            }
        }

        public decimal? Brutto
        {
            get { return brutto; }
            set
            {
                // Brutto and Netto are independent nullable values; nothing here checks one
                // against the other.
                if (brutto == value) return;
                brutto = value;
                OnPropertyChanged("Brutto");
            }
        }

        public decimal? Netto
        {
            get { return netto; }
            set
            {
                if (netto == value) return;
                netto = value;
                OnPropertyChanged("Netto");
            }
        }

        public decimal? RateNDSGoodsTS
        {
            get { return rateNDSGoodsTS; }
            set
            {
                // Unlike RateNDS, which is text, this rate is a nullable decimal. The two are
                // separate fields and neither setter touches the other.
                if (rateNDSGoodsTS == value) return;
                rateNDSGoodsTS = value;
                OnPropertyChanged("RateNDSGoodsTS");
            }
        }

        public string InvoiceNumber
        {
            get { return invoiceNumber; }
            set
            {
                // The per-line invoice number and InvoiceDate are plain fields of this class, held
                // apart from the graph 44 invoices kept in G44Data.
                if (invoiceNumber == value) return;
                invoiceNumber = value;
                OnPropertyChanged("InvoiceNumber");
            }
        }

        public string G37DT
        {
            get { return g37DT; }
            set
            {
                if (g37DT == value) return;
                g37DT = value;
                OnPropertyChanged("G37DT");
            }
        }

        public string ROP
        {
            get { return rOP; }
            set
            {
                if (rOP == value) return;
                rOP = value;
                OnPropertyChanged("ROP");
            }
        }

        public string GoodsStandard
        {
            get { return goodsStandard; }
            set
            {
                if (goodsStandard == value) return;
                goodsStandard = value;
                OnPropertyChanged("GoodsStandard");
            }
        }

        public string GoodsSort
        {
            get { return goodsSort; }
            set
            {
                if (goodsSort == value) return;
                goodsSort = value;
                OnPropertyChanged("GoodsSort");
            }
        }

        public string WoodSortiment
        {
            get { return woodSortiment; }
            set
            {
                if (woodSortiment == value) return;
                woodSortiment = value;
                OnPropertyChanged("WoodSortiment");
            }
        }

        public string WoodKind
        {
            get { return woodKind; }
            set
            {
                if (woodKind == value) return;
                woodKind = value;
                OnPropertyChanged("WoodKind");
            }
        }

        public string Dimensions
        {
            get { return dimensions; }
            set
            {
                if (dimensions == value) return;
                dimensions = value;
                OnPropertyChanged("Dimensions");
            }
        }

        public decimal? RateExiseValue
        {
            get { return rateExiseValue; }
            set
            {
                // Nullable decimal held next to the text RateExcise. Both are stored, and neither
                // setter updates the other.
                if (rateExiseValue == value) return;
                rateExiseValue = value;
                OnPropertyChanged("RateExiseValue");
            }
        }

        public string NtmD0129
        {
            get { return ntmD0129; }
            set
            {
                if (ntmD0129 == value) return;
                ntmD0129 = value;
                OnPropertyChanged("NtmD0129");
            }
        }

        public string NtmD0122
        {
            get { return ntmD0122; }
            set
            {
                if (ntmD0122 == value) return;
                ntmD0122 = value;
                OnPropertyChanged("NtmD0122");
            }
        }

        public string Ntin
        {
            get { return ntin; }
            set
            {
                // Identification codes are stored as text exactly as given. This setter performs
                // no format or check-digit validation.
                if (ntin == value) return;
                ntin = value;
                OnPropertyChanged("Ntin");
            }
        }

        public string Gtin
        {
            get { return gtin; }
            set
            {
                if (gtin == value) return;
                gtin = value;
                OnPropertyChanged("Gtin");
            }
        }

        public string MarkingCode
        {
            get { return markingCode; }
            set
            {
                if (markingCode == value) return;
                markingCode = value;
                OnPropertyChanged("MarkingCode");
            }
        }

        public Guid DocumentID
        {
            get { return documentID; }
            set
            {
                // DocumentID can also be assigned directly, which leaves the Document reference as
                // it was. When a different ID is assigned while a declaration is attached, the
                // override flags that attached declaration, because it consults the document field
                // and not this ID.
                if (documentID == value) return;
                documentID = value;
                OnPropertyChanged("DocumentID");
            }
        }

        public int ProductTypeInt
        {
            get { return productTypeInt; }
            set
            {
                // Only this name is announced. A listener for ProductType has to react to
                // ProductTypeInt, since the enum view raises nothing of its own.
                if (productTypeInt == value) return;
                productTypeInt = value;
                OnPropertyChanged("ProductTypeInt");
            }
        }

        public Guid? SpecificationProductID
        {
            get { return specificationProductID; }
            set
            {
                // Null and Guid.Empty are different values of a nullable Guid, so switching
                // between them is a change and notifies.
                if (specificationProductID == value) return;
                specificationProductID = value;
                OnPropertyChanged("SpecificationProductID");
            }
        }

        public int? DTProductNumber
        {
            get { return dTProductNumber; }
            set
            {
                // DTProductNumber feeds ProductTitle together with SpecificationProductNumber and
                // ProductType. A change here announces only DTProductNumber, and ProductTitle is
                // computed again whenever it is read.
                if (dTProductNumber == value) return;
                dTProductNumber = value;
                OnPropertyChanged("DTProductNumber");
            }
        }

        public int? SpecificationProductNumber
        {
            get { return specificationProductNumber; }
            set
            {
                if (specificationProductNumber == value) return;
                specificationProductNumber = value;
                OnPropertyChanged("SpecificationProductNumber");
            }
        }

        public decimal? InvoiceCost
        {
            get { return invoiceCost; }
            set
            {
                if (invoiceCost == value) return;
                invoiceCost = value;
                OnPropertyChanged("InvoiceCost");
            }
        }

        public decimal? InvoiceCostNat
        {
            get { return invoiceCostNat; }
            set
            {
                if (invoiceCostNat == value) return;
                invoiceCostNat = value;
                OnPropertyChanged("InvoiceCostNat");
            }
        }

        public decimal? CustomsCost
        {
            get { return customsCost; }
            set
            {
                if (customsCost == value) return;
                customsCost = value;
                OnPropertyChanged("CustomsCost");
            }
        }

        public decimal? StatisticalCost
        {
            get { return statisticalCost; }
            set
            {
                if (statisticalCost == value) return;
                statisticalCost = value;
                OnPropertyChanged("StatisticalCost");
            }
        }

        public string SerialNumbers
        {
            get { return serialNumbers; }
            set
            {
                // The serial numbers are one string. This class neither splits nor counts them,
                // and nothing compares them with GoodsQuantity.
                if (serialNumbers == value) return;
                serialNumbers = value;
                OnPropertyChanged("SerialNumbers");
            }
        }

        public decimal? PaymentSbor
        {
            get { return paymentSbor; }
            set
            {
                // Each of the seven payment amounts has a matching AllocationAlgorithmInt and a
                // display status further down. They are separate fields, and setting the amount
                // leaves the other two unchanged.
                if (paymentSbor == value) return;
                paymentSbor = value;
                OnPropertyChanged("PaymentSbor");
            }
        }

        public decimal? PaymentDuty
        {
            get { return paymentDuty; }
            set
            {
                if (paymentDuty == value) return;
                paymentDuty = value;
                OnPropertyChanged("PaymentDuty");
            }
        }

        public decimal? PaymentExcise
        {
            get { return paymentExcise; }
            set
            {
                if (paymentExcise == value) return;
                paymentExcise = value;
                OnPropertyChanged("PaymentExcise");
            }
        }

        public decimal? PaymentNDS
        {
            get { return paymentNDS; }
            set
            {
                if (paymentNDS == value) return;
                paymentNDS = value;
                OnPropertyChanged("PaymentNDS");
            }
        }

        public decimal? PaymentSafeDuty
        {
            get { return paymentSafeDuty; }
            set
            {
                if (paymentSafeDuty == value) return;
                paymentSafeDuty = value;
                OnPropertyChanged("PaymentSafeDuty");
            }
        }

        public decimal? PaymentAntidemping
        {
            get { return paymentAntidemping; }
            set
            {
                if (paymentAntidemping == value) return;
                paymentAntidemping = value;
                OnPropertyChanged("PaymentAntidemping");
            }
        }

        public decimal? PaymentSpecial
        {
            get { return paymentSpecial; }
            set
            {
                if (paymentSpecial == value) return;
                paymentSpecial = value;
                OnPropertyChanged("PaymentSpecial");
            }
        }

        public int PaymentSborAllocationAlgorithmInt
        {
            get { return paymentSborAllocationAlgorithmInt; }
            set
            {
                // Two names are announced: the stored integer and its AllocationAlgorithm view, so
                // listeners on either one refresh. Writing the enum view also ends up here, so
                // both announcements happen whichever side is written.
                if (paymentSborAllocationAlgorithmInt == value) return;
                paymentSborAllocationAlgorithmInt = value;
                OnPropertyChanged("PaymentSborAllocationAlgorithmInt");
                OnPropertyChanged("PaymentSborAllocationAlgorithm");
            }
        }

        public int PaymentDutyAllocationAlgorithmInt
        {
            get { return paymentDutyAllocationAlgorithmInt; }
            set
            {
                if (paymentDutyAllocationAlgorithmInt == value) return;
                paymentDutyAllocationAlgorithmInt = value;
                OnPropertyChanged("PaymentDutyAllocationAlgorithmInt");
                OnPropertyChanged("PaymentDutyAllocationAlgorithm");
            }
        }

        public int PaymentExciseAllocationAlgorithmInt
        {
            get { return paymentExciseAllocationAlgorithmInt; }
            set
            {
                if (paymentExciseAllocationAlgorithmInt == value) return;
                paymentExciseAllocationAlgorithmInt = value;
                OnPropertyChanged("PaymentExciseAllocationAlgorithmInt");
                OnPropertyChanged("PaymentExciseAllocationAlgorithm");
            }
        }

        public int PaymentNDSAllocationAlgorithmInt
        {
            get { return paymentNDSAllocationAlgorithmInt; }
            set
            {
                if (paymentNDSAllocationAlgorithmInt == value) return;
                paymentNDSAllocationAlgorithmInt = value;
                OnPropertyChanged("PaymentNDSAllocationAlgorithmInt");
                OnPropertyChanged("PaymentNDSAllocationAlgorithm");
            }
        }

        public int PaymentSafeDutyAllocationAlgorithmInt
        {
            get { return paymentSafeDutyAllocationAlgorithmInt; }
            set
            {
                if (paymentSafeDutyAllocationAlgorithmInt == value) return;
                paymentSafeDutyAllocationAlgorithmInt = value;
                OnPropertyChanged("PaymentSafeDutyAllocationAlgorithmInt");
                OnPropertyChanged("PaymentSafeDutyAllocationAlgorithm");
            }
        }

        public int PaymentAntidempingAllocationAlgoritmInt
        {
            get { return paymentAntidempingAllocationAlgoritmInt; }
            set
            {
                if (paymentAntidempingAllocationAlgoritmInt == value) return;
                paymentAntidempingAllocationAlgoritmInt = value;
                // These announced names use the spelling Algoritm. Each string equals the name, as
                // written, of the PaymentAntidempingAllocationAlgoritmInt or
                // PaymentAntidempingAllocationAlgoritm property it belongs to.
                OnPropertyChanged("PaymentAntidempingAllocationAlgoritmInt");
                OnPropertyChanged("PaymentAntidempingAllocationAlgoritm");
            }
        }

        public int PaymentSpecialAllocationAlgorithmInt
        {
            get { return paymentSpecialAllocationAlgorithmInt; }
            set
            {
                if (paymentSpecialAllocationAlgorithmInt == value) return;
                paymentSpecialAllocationAlgorithmInt = value;
                OnPropertyChanged("PaymentSpecialAllocationAlgorithmInt");
                OnPropertyChanged("PaymentSpecialAllocationAlgorithm");
            }
        }

        public int CustomsCostAllocationAlgorithmInt
        {
            get { return customsCostAllocationAlgorithmInt; }
            set
            {
                if (customsCostAllocationAlgorithmInt == value) return;
                customsCostAllocationAlgorithmInt = value;
                // CustomsCost has an allocation algorithm like the payments. InvoiceCost,
                // InvoiceCostNat and StatisticalCost have none in this class.
                OnPropertyChanged("CustomsCostAllocationAlgorithmInt");
                OnPropertyChanged("CustomsCostAllocationAlgorithm");
            }
        }

        public int Key
        {
            get { return key; }
            set
            {
                // An int key defaults to 0, so every line whose Key was never set shares the value
                // 0.
                if (key == value) return;
                key = value;
                OnPropertyChanged("Key");
            }
        }

        public int? ParentKey
        {
            get { return parentKey; }
            set
            {
                // ParentKey is null for a line with no parent. Because this is a nullable int,
                // changing null to 0 counts as a change, so 0 and null are distinct values.
                if (parentKey == value) return;
                parentKey = value;
                OnPropertyChanged("ParentKey");
            }
        }

        public string UserFieldsXml
        {
            get { return userFieldsXml; }
            set
            {
                // The comparison is ordinal. XML that differs only in whitespace or attribute
                // order counts as a change and flags the declaration.
                if (userFieldsXml == value) return;
                userFieldsXml = value;
                OnPropertyChanged("UserFieldsXml");
            }
        }

        public int? TariffRateType
        {
            get { return tariffRateType; }
            set
            {
                if (tariffRateType == value) return;
                tariffRateType = value;
                OnPropertyChanged("TariffRateType");
            }
        }

        public decimal? AdditionalExpenses
        {
            get { return additionalExpenses; }
            set
            {
                // AdditionalExpenses and AdditionalExpenses1 to AdditionalExpenses9 are ten
                // separate nullable amounts. Nothing here sums them or ties them to InvoiceCost or
                // CustomsCost.
                if (additionalExpenses == value) return;
                additionalExpenses = value;
                OnPropertyChanged("AdditionalExpenses");
            }
        }

        public decimal? AdditionalExpenses1
        {
            get { return additionalExpenses1; }
            set
            {
                if (additionalExpenses1 == value) return;
                additionalExpenses1 = value;
                OnPropertyChanged("AdditionalExpenses1");
            }
        }

        public decimal? AdditionalExpenses2
        {
            get { return additionalExpenses2; }
            set
            {
                if (additionalExpenses2 == value) return;
                additionalExpenses2 = value;
                OnPropertyChanged("AdditionalExpenses2");
            }
        }

        public decimal? AdditionalExpenses3
        {
            get { return additionalExpenses3; }
            set
            {
                if (additionalExpenses3 == value) return;
                additionalExpenses3 = value;
                OnPropertyChanged("AdditionalExpenses3");
            }
        }

        public decimal? AdditionalExpenses4
        {
            get { return additionalExpenses4; }
            set
            {
                if (additionalExpenses4 == value) return;
                additionalExpenses4 = value;
                OnPropertyChanged("AdditionalExpenses4");
            }
        }

        public decimal? AdditionalExpenses5
        {
            get { return additionalExpenses5; }
            set
            {
                if (additionalExpenses5 == value) return;
                additionalExpenses5 = value;
                OnPropertyChanged("AdditionalExpenses5");
            }
        }

        public decimal? AdditionalExpenses6
        {
            get { return additionalExpenses6; }
            set
            {
                if (additionalExpenses6 == value) return;
                additionalExpenses6 = value;
                OnPropertyChanged("AdditionalExpenses6");
            }
        }

        public decimal? AdditionalExpenses7
        {
            get { return additionalExpenses7; }
            set
            {
                if (additionalExpenses7 == value) return;
                additionalExpenses7 = value;
                OnPropertyChanged("AdditionalExpenses7");
            }
        }

        public decimal? AdditionalExpenses8
        {
            get { return additionalExpenses8; }
            set
            {
                if (additionalExpenses8 == value) return;
                additionalExpenses8 = value;
                OnPropertyChanged("AdditionalExpenses8");
            }
        }

        public decimal? AdditionalExpenses9
        {
            get { return additionalExpenses9; }
            set
            {
                if (additionalExpenses9 == value) return;
                additionalExpenses9 = value;
                OnPropertyChanged("AdditionalExpenses9");
            }
        }

        public DateTime? InvoiceDate
        {
            get { return invoiceDate; }
            set
            {
                // Nullable DateTime equality compares ticks only and ignores DateTimeKind.
                // Assigning the same instant with a different Kind therefore returns early, and
                // the old Kind is kept.
                if (invoiceDate == value) return;
                invoiceDate = value;
                OnPropertyChanged("InvoiceDate");
            }
        }

        public DateTime? DateIssue
        {
            get { return dateIssue; }
            set
            {
                if (dateIssue == value) return;
                dateIssue = value;
                OnPropertyChanged("DateIssue");
            }
        }

        public decimal? EngineVolumeQuanity
        {
            get { return engineVolumeQuanity; }
            set
            {
                if (engineVolumeQuanity == value) return;
                engineVolumeQuanity = value;
                OnPropertyChanged("EngineVolumeQuanity");
            }
        }

        public bool? OS
        {
            get { return oS; }
            set
            {
                // Three-state flag in which null, false and true are all distinct. Clearing a
                // false value to null is therefore announced.
                if (oS == value) return;
                oS = value;
                OnPropertyChanged("OS");
            }
        }

        /// <summary>
        /// The enum views are kept out of XML and mapping, so each algorithm is serialized and
        /// stored once, as its integer.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public AllocationAlgorithm PaymentSborAllocationAlgorithm
        {
            // This is a cast, not a lookup. An integer with no AllocationAlgorithm member comes
            // back as that undefined enum value instead of being rejected, and the setter writes
            // any enum value back unchanged.
            get { return (AllocationAlgorithm)PaymentSborAllocationAlgorithmInt; }
            set { PaymentSborAllocationAlgorithmInt = (int)value; }
        }

        [XmlIgnore]
        [NotMapped]
        public AllocationAlgorithm PaymentDutyAllocationAlgorithm
        {
            get { return (AllocationAlgorithm)PaymentDutyAllocationAlgorithmInt; }
            set { PaymentDutyAllocationAlgorithmInt = (int)value; }
        }

        [XmlIgnore]
        [NotMapped]
        public AllocationAlgorithm PaymentExciseAllocationAlgorithm
        {
            get { return (AllocationAlgorithm)PaymentExciseAllocationAlgorithmInt; }
            set { PaymentExciseAllocationAlgorithmInt = (int)value; }
        }

        [XmlIgnore]
        [NotMapped]
        public AllocationAlgorithm PaymentNDSAllocationAlgorithm
        {
            get { return (AllocationAlgorithm)PaymentNDSAllocationAlgorithmInt; }
            set { PaymentNDSAllocationAlgorithmInt = (int)value; }
        }

        [XmlIgnore]
        [NotMapped]
        public AllocationAlgorithm PaymentSafeDutyAllocationAlgorithm
        {
            get { return (AllocationAlgorithm)PaymentSafeDutyAllocationAlgorithmInt; }
            set { PaymentSafeDutyAllocationAlgorithmInt = (int)value; }
        }

        [XmlIgnore]
        [NotMapped]
        public AllocationAlgorithm PaymentAntidempingAllocationAlgoritm
        {
            get { return (AllocationAlgorithm)PaymentAntidempingAllocationAlgoritmInt; }
            set { PaymentAntidempingAllocationAlgoritmInt = (int)value; }
        }

        [XmlIgnore]
        [NotMapped]
        public AllocationAlgorithm PaymentSpecialAllocationAlgorithm
        {
            get { return (AllocationAlgorithm)PaymentSpecialAllocationAlgorithmInt; }
            set { PaymentSpecialAllocationAlgorithmInt = (int)value; }
        }

        [XmlIgnore]
        [NotMapped]
        public AllocationAlgorithm CustomsCostAllocationAlgorithm
        {
            get { return (AllocationAlgorithm)CustomsCostAllocationAlgorithmInt; }
            set { CustomsCostAllocationAlgorithmInt = (int)value; }
        }

        /// <summary>
        /// Title of the line in the allocation editor: the goods number of the declaration, with
        /// the specification number after a dot for a specification line.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public string ProductTitle
        {
            get
            {
                // Both conditions are needed. A specification number on a line of another type is
                // ignored, and a specification line without a number falls back to the short form.
                // Example: DTProductNumber 3, SpecificationProductNumber 2 and type
                // SpecificationProduct give "Товар № 3.2"; the same numbers on any other type give
                // "Товар № 3". A null DTProductNumber formats as empty, giving "Товар № ".
                return SpecificationProductNumber.HasValue && ProductType == VskladProductType.SpecificationProduct
                    ? string.Format("Товар № {0}.{1}", DTProductNumber, SpecificationProductNumber)
                    : string.Format("Товар № {0}", DTProductNumber);
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus ProductTitleStatus
        {
            get { return productTitleStatus; }
            set
            {
                // Status setters skip equal values and announce through
                // OnPropertyChangedWithoutState. Marking a status therefore does not pass through
                // the override that flags the declaration.
                if (productTitleStatus == value) return;
                productTitleStatus = value;
                OnPropertyChangedWithoutState("ProductTitleStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus UnitQualifierCodeStatus
        {
            get { return unitQualifierCodeStatus; }
            set
            {
                // No setter of a value resets its status. Changing UnitQualifierCode leaves
                // UnitQualifierCodeStatus as it was, and the same holds for every status below.
                if (unitQualifierCodeStatus == value) return;
                unitQualifierCodeStatus = value;
                OnPropertyChangedWithoutState("UnitQualifierCodeStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus UnitQualifierNameStatus
        {
            get { return unitQualifierNameStatus; }
            set
            {
                if (unitQualifierNameStatus == value) return;
                unitQualifierNameStatus = value;
                OnPropertyChangedWithoutState("UnitQualifierNameStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus GoodsQuantityStatus
        {
            get { return goodsQuantityStatus; }
            set
            {
                if (goodsQuantityStatus == value) return;
                goodsQuantityStatus = value;
                OnPropertyChangedWithoutState("GoodsQuantityStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus BruttoStatus
        {
            get { return bruttoStatus; }
            set
            {
                if (bruttoStatus == value) return;
                bruttoStatus = value;
                OnPropertyChangedWithoutState("BruttoStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus NettoStatus
        {
            get { return nettoStatus; }
            set
            {
                if (nettoStatus == value) return;
                nettoStatus = value;
                OnPropertyChangedWithoutState("NettoStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus InvoiceCostStatus
        {
            get { return invoiceCostStatus; }
            set
            {
                if (invoiceCostStatus == value) return;
                invoiceCostStatus = value;
                OnPropertyChangedWithoutState("InvoiceCostStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus InvoiceCostNatStatus
        {
            get { return invoiceCostNatStatus; }
            set
            {
                if (invoiceCostNatStatus == value) return;
                invoiceCostNatStatus = value;
                OnPropertyChangedWithoutState("InvoiceCostNatStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus CustomsCostStatus
        {
            get { return customsCostStatus; }
            set
            {
                if (customsCostStatus == value) return;
                customsCostStatus = value;
                OnPropertyChangedWithoutState("CustomsCostStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus PaymentSborStatus
        {
            get { return paymentSborStatus; }
            set
            {
                // The payment status flags follow the same rule. Writing PaymentSbor leaves
                // PaymentSborStatus unchanged, and only this setter alters it.
                if (paymentSborStatus == value) return;
                paymentSborStatus = value;
                OnPropertyChangedWithoutState("PaymentSborStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus PaymentDutyStatus
        {
            get { return paymentDutyStatus; }
            set
            {
                if (paymentDutyStatus == value) return;
                paymentDutyStatus = value;
                OnPropertyChangedWithoutState("PaymentDutyStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus PaymentExciseStatus
        {
            get { return paymentExciseStatus; }
            set
            {
                if (paymentExciseStatus == value) return;
                paymentExciseStatus = value;
                OnPropertyChangedWithoutState("PaymentExciseStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus PaymentNDSStatus
        {
            get { return paymentNDSStatus; }
            set
            {
                if (paymentNDSStatus == value) return;
                paymentNDSStatus = value;
                OnPropertyChangedWithoutState("PaymentNDSStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus PaymentSafeDutyStatus
        {
            get { return paymentSafeDutyStatus; }
            set
            {
                if (paymentSafeDutyStatus == value) return;
                paymentSafeDutyStatus = value;
                OnPropertyChangedWithoutState("PaymentSafeDutyStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus PaymentAntidempingStatus
        {
            get { return paymentAntidempingStatus; }
            set
            {
                if (paymentAntidempingStatus == value) return;
                paymentAntidempingStatus = value;
                OnPropertyChangedWithoutState("PaymentAntidempingStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public VskladParameterStatus PaymentSpecialStatus
        {
            get { return paymentSpecialStatus; }
            set
            {
                // Last of the seven payment status flags. Like the others it is excluded from XML
                // and mapping and starts at the enum's zero value on every new or loaded line.
                if (paymentSpecialStatus == value) return;
                paymentSpecialStatus = value;
                OnPropertyChangedWithoutState("PaymentSpecialStatus");
            }
        }
    }
}
