/*
 * Holds one goods line's stored values as properties that notify on change, and ties each change
 * to the owning document. Nearly every value setter follows one pattern. It returns when the new
 * value equals the stored one; otherwise it stores the value, raises OnPropertyChanged with the
 * property name as a string literal and calls DocumentHeaderUpdate so the header learns that its
 * lines changed. Catalog-object properties (units, countries, document codes, packings,
 * preferences and the like) store the object and pass its ID, or null, to the matching key
 * property, which does the notifying. The constructor sets up the container collection and a
 * user-field object whose own changes are reported as UserFieldsMap changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.UserField;
using Unit = DALRETRO.Domain.Models.Catalogs.Unit;

namespace DALRETRO.Domain.Models.Documents
{
    /// <summary>
    /// Main part of the goods line: the stored columns of Documents.Products (see ProductMap), the
    /// catalog objects their keys point to, and the change notification that the other parts use.
    /// </summary>
    public partial class Product : EntityBase, IMNRProduct, IPaymentProduct, IProductDocs
    {
        #region Fields

        /// <summary>
        /// Fields back the properties below and other members of the class. Each Guid? key next to
        /// a catalog object field is what the object's setter writes.
        /// </summary>
        private Currency _carCostCurrency;
        private Guid? _carCostCurrencyID;
        private decimal? _carryingCapacity;
        private Unit _carryingCapacityUnit;
        private Guid? _carryingCapacityUnitID;
        private decimal? _dimensionsHeight;
        private decimal? _dimensionsLength;
        private IUnit _dimensionsUnit;
        private Guid? _dimensionsUnitID;
        private int? _dimensionsUnitSprType;
        private decimal? _dimensionsWidth;
        private Unit _mileageUnit;
        private Guid? _mileageUnitID;
        private decimal? _traceableGoodsQty;
        private IUnit _traceableGoodsUnit;
        private Guid? _traceableGoodsUnitID;
        private int? _traceableGoodsUnitSprType;
        /// <summary>
        /// Text fields start as string.Empty, so a new line reads "" rather than null. Storing null
        /// later is a change, because "" and null are not equal under ==.
        /// </summary>
        private string bodyNumber = string.Empty;
        private decimal? brutto;
        private decimal? bruttoAfterWriteOff;
        private decimal? bruttoPrevDT;
        private decimal? bruttoRemainder;
        private string cabinNumber = string.Empty;
        private int? calcInG47;
        private decimal? carCost;
        private string carIdNumber = string.Empty;
        private string chassisNumber = string.Empty;
        private string consignee = string.Empty;
        private string consigneeCity = string.Empty;
        private Country consigneeCountry;
        private Guid? consigneeCountryId;
        private string consigneeRegion = string.Empty;
        private string consigneeStreetHouse = string.Empty;
        private string consignor = string.Empty;
        private string consignorCity = string.Empty;
        private string consignorRegion = string.Empty;
        private string consignorStreetHouse = string.Empty;
        /// <summary>
        /// Created once in the constructor with Containers_CollectionChanged attached, so every
        /// add, remove or reset on it reaches that handler.
        /// </summary>
        private ObservableCollection<ProductContainer> containers;
        private bool containersUpdating;
        private string conteinerNumber = string.Empty;
        private Country country;
        private DateTime? csLimitDate;
        private Currency currency;
        private decimal? customsCostAfterWriteOff;
        private decimal? customsCostRemainder;
        private string dimension = string.Empty;
        private DocHeader docHeader;
        private string dopCode = string.Empty;
        private string energyEdIzm = string.Empty;
        private string energyType = string.Empty;
        private decimal? energyValue;
        private string engineNumber = string.Empty;
        private decimal? engineVolume;
        private string exciseFirstNumber = string.Empty;
        private string exciseLastNumber = string.Empty;
        private string exciseSeries = string.Empty;
        private DateTime? fsDateDT;
        private DateTime? fsDateWriteOff;
        private int? fsGoodyNum;
        private string fsIdentifier = string.Empty;
        private string fsNumDT = string.Empty;
        private string fsNumStatement = string.Empty;
        private byte? fsProcedure;
        private Country g40Country;
        private Guid? g40CountryID;
        private string g40Tnved = string.Empty;
        private string goodyName = string.Empty;
        private string gost = string.Empty;
        private string grade = string.Empty;
        private string grades4403 = string.Empty;
        private string groupAttr = string.Empty;
        private Guid? gtdRegimeId;
        private string gtin = string.Empty;
        private int? indivPackCount;
        private Guid? indivPackId;
        private string intellectPropertySign = string.Empty;
        private Guid? invCostCurrencyId;
        private decimal? invoiceCostAfterWriteOff;
        private decimal? invoiceCostNat;
        private decimal? invoiceCostRemainder;
        private bool? isEquipment;
        private byte? isPacking;
        private string kindOfWood = string.Empty;
        private bool legacyIsPart;
        private string markingCodes = string.Empty;
        private int? mdpPartNumber;
        private decimal? mileage;
        private string modelAutomoile = string.Empty;
        private decimal? nettoAfterWriteOff;
        private decimal? nettoPrevDT;
        private decimal? nettoRemainder;
        private decimal? nettoWp;
        private string ntin = string.Empty;
        private string numPrevDT = string.Empty;
        private int? orderNum;
        private bool? os;
        private int? packCount;
        private int? packCountPart;
        private string packDescription = string.Empty;
        private decimal? paymentNDS;
        private decimal? physicalQty1;
        private decimal? physicalQty2;
        private Unit physicalQtyUnit1;
        private Unit physicalQtyUnit2;
        private Guid? physicalQtyUnitID1;
        private Guid? physicalQtyUnitID2;
        private Guid? prefDutyId;
        private Guid? prefExciseId;
        private Guid? prefNdsId;
        private Guid? prefSborId;
        private string procPrevDT = string.Empty;
        private decimal? processingProductsCost;
        private decimal? qtyAfterWriteOff;
        private decimal? qtyRemainder;
        private decimal? qtyTransp;
        private Guid? qtyTranspUnitId;
        private decimal? rateNDS;
        private ReadOnlyObservableCollection<ProductContainer> readOnlyContainers;
        private bool? receiptIdentifierExists;
        private string receiptName = string.Empty;
        private bool? receiptNumDTExists;
        private DateTime? releaseDate;
        private string restrictionSign = string.Empty;
        private decimal? sborPrevDT;
        private string serialNum = string.Empty;
        private string shortName = string.Empty;
        private string tnvedCode = string.Empty;
        private TempPack tp;
        private string trademark = string.Empty;
        private Guid? unitId;
        private GroupingFieldMask unmatchedFieldsGrouping;
        private string vinCode = string.Empty;
        private DateTime? yearOfConstruct;
        private decimal? сustomsCostPrevDT;
        private decimal? addExpenses1;
        private decimal? addExpenses2;
        private decimal? addExpenses3;
        private decimal? addExpenses4;
        private decimal? addExpenses5;
        private decimal? addExpenses6;
        private decimal? addExpenses7;
        private decimal? addExpenses8;
        private decimal? addExpenses9;
        private decimal? addExpenses10;
        private string antidempingRate = string.Empty;
        private decimal? antidempingSum;
        private string article = string.Empty;
        private string articleDT = string.Empty;
        private string brand = string.Empty;
        private decimal? bruttoWriteOff;
        private PackingView codePack;
        private Guid? codePackID;
        private string contractor = string.Empty;
        private decimal? cost;
        private Guid? costCurrencyId;
        private int countDocuments;
        private decimal? currencyRate;
        private decimal? customsCost;
        private decimal? customsCostWriteOff;
        private int? dtGoodsNumeric;
        private int? dtListNumeric;
        private DateTime? datePT;
        private DocumentCode doc1;
        private DocumentCode doc2;
        private DocumentCode doc3;
        private DocumentCode doc4;
        private DocumentCode doc5;
        private DocumentCode doc6;
        private DocumentCode doc7;
        private DocumentCode doc8;
        private DocumentCode doc9;
        private DocumentCode doc10;
        private Guid? docID1;
        private Guid? docID2;
        private Guid? docID3;
        private Guid? docID4;
        private Guid? docID5;
        private Guid? docID6;
        private Guid? docID7;
        private Guid? docID8;
        private Guid? docID9;
        private Guid? docID10;
        private Country documentCountry1;
        private Country documentCountry2;
        private Country documentCountry3;
        private Country documentCountry4;
        private Country documentCountry5;
        private Country documentCountry6;
        private Country documentCountry7;
        private Country documentCountry8;
        private Country documentCountry9;
        private Country documentCountry10;
        private Guid? documentCountryId1;
        private Guid? documentCountryId2;
        private Guid? documentCountryId3;
        private Guid? documentCountryId4;
        private Guid? documentCountryId5;
        private Guid? documentCountryId6;
        private Guid? documentCountryId7;
        private Guid? documentCountryId8;
        private Guid? documentCountryId9;
        private Guid? documentCountryId10;
        private DateTime? documentDate1;
        private DateTime? documentDate2;
        private DateTime? documentDate3;
        private DateTime? documentDate4;
        private DateTime? documentDate5;
        private DateTime? documentDate6;
        private DateTime? documentDate7;
        private DateTime? documentDate8;
        private DateTime? documentDate9;
        private DateTime? documentDate10;
        private Guid documentId;
        private string documentNumber1 = string.Empty;
        private string documentNumber2 = string.Empty;
        private string documentNumber3 = string.Empty;
        private string documentNumber4 = string.Empty;
        private string documentNumber5 = string.Empty;
        private string documentNumber6 = string.Empty;
        private string documentNumber7 = string.Empty;
        private string documentNumber8 = string.Empty;
        private string documentNumber9 = string.Empty;
        private string documentNumber10 = string.Empty;
        private DateTime? documentPresentingDate1;
        private DateTime? documentPresentingDate2;
        private DateTime? documentPresentingDate3;
        private DateTime? documentPresentingDate4;
        private DateTime? documentPresentingDate5;
        private DateTime? documentPresentingDate6;
        private DateTime? documentPresentingDate7;
        private DateTime? documentPresentingDate8;
        private DateTime? documentPresentingDate9;
        private DateTime? documentPresentingDate10;
        private DateTime? documentStartDate1;
        private DateTime? documentStartDate2;
        private DateTime? documentStartDate3;
        private DateTime? documentStartDate4;
        private DateTime? documentStartDate5;
        private DateTime? documentStartDate6;
        private DateTime? documentStartDate7;
        private DateTime? documentStartDate8;
        private DateTime? documentStartDate9;
        private DateTime? documentStartDate10;
        private DateTime? documentStopDate1;
        private DateTime? documentStopDate2;
        private DateTime? documentStopDate3;
        private DateTime? documentStopDate4;
        private DateTime? documentStopDate5;
        private DateTime? documentStopDate6;
        private DateTime? documentStopDate7;
        private DateTime? documentStopDate8;
        private DateTime? documentStopDate9;
        private DateTime? documentStopDate10;
        private string dutyRate = string.Empty;
        private decimal? dutySum;
        private decimal? g15;
        private decimal? g16;
        private decimal? g17;
        private decimal? g18;
        private decimal? g19;
        private decimal? g21;
        private decimal? g22;
        private decimal? g23;
        private decimal? g13a;
        private decimal? g13b;
        private decimal? g14a;
        private decimal? g14b;
        private decimal? g14g;
        private decimal? g14v;
        private DocumentCode g40Doc;
        private Guid? g40DocID;
        private decimal? g40Netto;
        private decimal? g40NettoWriteOff;
        private string g40NumDT = string.Empty;
        private int? g40NumProduct;
        private decimal? g40Qty;
        private Unit g40Unit;
        private Guid? g40UnitId;
        private DateTime? g44ContractDate;
        private string g44ContractName = string.Empty;
        private DateTime? g44InvoiceDate;
        private string g44InvoiceName = string.Empty;
        private GtdRegime gtdRegime;
        private string identifierG31 = string.Empty;
        private PackingView indivPack;
        private Currency invCurrency;
        private decimal? invoiceCost;
        private DateTime? invoiceDate;
        private string invoiceNumber = string.Empty;
        private bool isExistsInNomenclature;
        private bool isVirtual;
        private bool isWarning;
        private Guid? keyId;
        private string mNR = string.Empty;
        private bool? madeInKaz;
        private string manufacturer = string.Empty;
        private string mnrAstana = string.Empty;
        private string model = string.Empty;
        private string nDSRate = string.Empty;
        private decimal? nDSSum;
        private string name = string.Empty;
        private decimal? netto;
        private string numDogovor = string.Empty;
        private string numPT = string.Empty;
        private string oldIdentifier = string.Empty;
        private int orderView;
        private Guid? originCountryId;
        private PackingView packingView;
        private Guid? packingViewId;
        private string palleteDescription = string.Empty;
        private Guid? palleteID;
        private PackingView palletePack;
        private int? palleteQuantity;
        private Guid? parentKeyId;
        private int? position;
        private Preference preferenceDuty;
        private Preference preferenceExcice;
        private Preference preferenceNds;
        private Preference preferenceSbor;
        /// <summary>
        /// Unlike the other fields this one is internal, so code elsewhere in the assembly can
        /// write it directly and skip the PriceWriteOff notice and the header update.
        /// </summary>
        internal decimal? priceWriteOff;
        private string procedure = string.Empty;
        private ProductCatalog productCatalogRef;
        private int productTypeInt;
        private decimal? qtyDefect;
        private decimal? qtyWriteOff;
        private decimal? rateWriteOff;
        private string receiptNumDT = string.Empty;
        private decimal? receiptTotalBrutto;
        private decimal? receiptTotalCustomsCost;
        private decimal? receiptTotalNetto;
        /// <summary>
        /// Starts as null, not string.Empty like most text fields, so ReceiptType reads null on a
        /// new line.
        /// </summary>
        private string receiptType;
        private string regNoOIS = string.Empty;
        private decimal? remainDetailQty;
        private decimal? remainTotalQty;
        private decimal? sbor;
        private Supplier supplier;
        private Guid? supplierId;
        private string tariffRateAttribute = string.Empty;
        private TnvedDopCode tnvedDopCode;
        private TnvedTree tnvedTree;
        private Unit tnvedUnit;
        private decimal? tnvedUnitQty;
        private decimal? tnvedUnityQtyRaw;
        private decimal? totalInvoicePrice;
        private TransportMark transportMark;
        private Guid? transportMarkID;
        private Unit unit;
        private decimal? weightWriteOff;
        /// <summary>
        /// Readonly and assigned only in the constructor, so UserFieldsMap always reads and writes
        /// the same object for the life of the line.
        /// </summary>
        private readonly object userFieldsObject;

        #endregion Fields

        /// <summary>
        /// Every new line starts with an empty container list and a fresh user-field object from
        /// UserFieldsHelper.CreateObject.
        /// </summary>
        public Product()
        {
            containers = new ObservableCollection<ProductContainer>();
            // Subscribed before anything can be added, so no change to the list escapes the
            // handler.
            containers.CollectionChanged += Containers_CollectionChanged;

            // The user-field object lives as long as the line; a change inside it is a change of
            // the line.
            userFieldsObject = UserFieldsHelper.CreateObject();
            // The as-cast gives null when the created object does not implement
            // INotifyPropertyChanged. Then edits inside it raise nothing here, and only writes
            // through UserFieldsMap notify.
            var userFields = userFieldsObject as INotifyPropertyChanged;
            if (userFields != null)
                userFields.PropertyChanged += (sender, e) =>
                {
                    // Any user-field property, whatever its name, is reported as UserFieldsMap,
                    // since its XML form is what changed; the header is then told.
                    OnPropertyChanged("UserFieldsMap");
                    DocumentHeaderUpdate();
                };
        }

        /// <summary>
        /// Tells the owning header that its lines changed, so the document shows as changed.
        /// </summary>
        private void DocumentHeaderUpdate()
        {
            // A line with no header yet (docHeader null) reports nothing, so changes made before
            // it is attached reach no header.
            if (docHeader != null)
                docHeader.DocHeaderUpdated();
        }

        /// <summary>
        /// Kind of line, stored as ProductTypeInt.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public ProductType ProductType
        {
            // A plain enum cast with no check, so an unknown number such as 99 round-trips as
            // (ProductType)99 without error.
            get { return (ProductType)ProductTypeInt; }
            // Goes through ProductTypeInt, so that property's guard, notice and header update
            // apply; no notice named ProductType is raised.
            set { ProductTypeInt = (int)value; }
        }

        /// <summary>
        /// Name of the TN VED unit, or an empty string when there is none.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public string TnvedUnitStr
        {
            // Reads the field. When the unit changes, TnvedUnit raises only its own name, and no
            // notice named TnvedUnitStr follows.
            get { return tnvedUnit == null ? string.Empty : tnvedUnit.Name; }
        }

        [XmlIgnore]
        [NotMapped]
        public object UserFieldsObject
        {
            // The live object whose state UserFieldsMap serializes; its type comes from
            // UserFieldsHelper.
            get { return userFieldsObject; }
        }

        /// <summary>
        /// The user fields as XML (column UserFields); reading serializes the user-field object,
        /// writing fills it.
        /// </summary>
        public string UserFieldsMap
        {
            // Serialized afresh on every read; no text is cached, so the result always reflects
            // the object as it is now.
            get { return UserFieldsHelper.GetXmlObject(userFieldsObject); }
            set
            {
                // There is no equality guard, so the notice below fires on every write, even of
                // identical XML. If loading sets properties on an object that notifies, the
                // constructor's handler also raises UserFieldsMap and calls DocumentHeaderUpdate
                // for each such change.
                UserFieldsHelper.LoadObjectFromXml(userFieldsObject, value);
                OnPropertyChanged("UserFieldsMap");
            }
        }

        public decimal? AddExpenses1
        {
            get { return addExpenses1; }
            set
            {
                // Decimal equality ignores scale. With 10.5 stored, setting 10.50 returns here,
                // raises nothing and keeps 10.5; null against 0 is a real change.
                if (addExpenses1 == value) return;
                addExpenses1 = value;
                // Every setter of this kind stores, then notifies the line's listeners, then tells
                // the header. The notice name is a string literal, so renaming the property
                // without this text would send notices under the old name.
                OnPropertyChanged("AddExpenses1");
                DocumentHeaderUpdate();
            }
        }

        public decimal? AddExpenses2
        {
            get { return addExpenses2; }
            set
            {
                if (addExpenses2 == value) return;
                addExpenses2 = value;
                OnPropertyChanged("AddExpenses2");
                DocumentHeaderUpdate();
            }
        }

        public decimal? AddExpenses3
        {
            get { return addExpenses3; }
            set
            {
                if (addExpenses3 == value) return;
                addExpenses3 = value;
                OnPropertyChanged("AddExpenses3");
                DocumentHeaderUpdate();
            }
        }

        public decimal? AddExpenses4
        {
            get { return addExpenses4; }
            set
            {
                if (addExpenses4 == value) return;
                addExpenses4 = value;
                OnPropertyChanged("AddExpenses4");
                DocumentHeaderUpdate();
            }
        }

        public decimal? AddExpenses5
        {
            get { return addExpenses5; }
            set
            {
                if (addExpenses5 == value) return;
                addExpenses5 = value;
                OnPropertyChanged("AddExpenses5");
                DocumentHeaderUpdate();
            }
        }

        public decimal? AddExpenses6
        {
            get { return addExpenses6; }
            set
            {
                if (addExpenses6 == value) return;
                addExpenses6 = value;
                OnPropertyChanged("AddExpenses6");
                DocumentHeaderUpdate();
            }
        }

        public decimal? AddExpenses7
        {
            get { return addExpenses7; }
            set
            {
                if (addExpenses7 == value) return;
                addExpenses7 = value;
                OnPropertyChanged("AddExpenses7");
                DocumentHeaderUpdate();
            }
        }

        public decimal? AddExpenses8
        {
            get { return addExpenses8; }
            set
            {
                if (addExpenses8 == value) return;
                addExpenses8 = value;
                OnPropertyChanged("AddExpenses8");
                DocumentHeaderUpdate();
            }
        }

        public decimal? AddExpenses9
        {
            get { return addExpenses9; }
            set
            {
                if (addExpenses9 == value) return;
                addExpenses9 = value;
                OnPropertyChanged("AddExpenses9");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// The last of ten numbered expense slots; each slot has its own field, and no setter sums
        /// or checks them against each other.
        /// </summary>
        public decimal? AddExpenses10
        {
            get { return addExpenses10; }
            set
            {
                if (addExpenses10 == value) return;
                addExpenses10 = value;
                OnPropertyChanged("AddExpenses10");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// A rate kept as text. The comparison is ordinal and case-sensitive, so changing "5%" to
        /// "5 %" counts as a change.
        /// </summary>
        public string AntidempingRate
        {
            get { return antidempingRate; }
            set
            {
                if (antidempingRate == value) return;
                antidempingRate = value;
                OnPropertyChanged("AntidempingRate");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored as given; nothing here derives it from AntidempingRate, and changing either one
        /// leaves the other untouched.
        /// </summary>
        public decimal? AntidempingSum
        {
            get { return antidempingSum; }
            set
            {
                if (antidempingSum == value) return;
                antidempingSum = value;
                OnPropertyChanged("AntidempingSum");
                DocumentHeaderUpdate();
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
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Separate from Article: setting one leaves the other unchanged, and each raises only its
        /// own name.
        /// </summary>
        public string ArticleDT
        {
            get { return articleDT; }
            set
            {
                if (articleDT == value) return;
                articleDT = value;
                OnPropertyChanged("ArticleDT");
                DocumentHeaderUpdate();
            }
        }

        public string Brand
        {
            get { return brand; }
            set
            {
                if (brand == value) return;
                brand = value;
                OnPropertyChanged("Brand");
                DocumentHeaderUpdate();
            }
        }

        public decimal? BruttoWriteOff
        {
            get { return bruttoWriteOff; }
            set
            {
                // null and 0 are different here: going from null to 0 passes the guard, raises
                // BruttoWriteOff and updates the header.
                if (bruttoWriteOff == value) return;
                bruttoWriteOff = value;
                OnPropertyChanged("BruttoWriteOff");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// There is no guard and no notice of its own: the object is stored every time, and only
        /// CodePackID reports, and only when the ID differs. Assigning another PackingView with the
        /// same ID swaps the object silently; null clears the key.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public PackingView CodePack
        {
            get { return codePack; }
            set
            {
                codePack = value;
                // Written through the property, not the field, so CodePackID's guard, notice and
                // header update run.
                CodePackID = codePack == null ? (Guid?)null : codePack.ID;
            }
        }

        /// <summary>
        /// A direct write here leaves codePack as it was, so CodePack can return an object whose ID
        /// no longer matches this key until CodePack is set again.
        /// </summary>
        public Guid? CodePackID
        {
            get { return codePackID; }
            set
            {
                if (codePackID == value) return;
                codePackID = value;
                OnPropertyChanged("CodePackID");
                DocumentHeaderUpdate();
            }
        }

        public string Contractor
        {
            get { return contractor; }
            set
            {
                if (contractor == value) return;
                contractor = value;
                OnPropertyChanged("Contractor");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored as given; no setter in this class keeps Cost in step with InvoiceCost or
        /// CustomsCost.
        /// </summary>
        public decimal? Cost
        {
            get { return cost; }
            set
            {
                if (cost == value) return;
                cost = value;
                OnPropertyChanged("Cost");
                DocumentHeaderUpdate();
            }
        }

        public Guid? CostCurrencyId
        {
            get { return costCurrencyId; }
            set
            {
                if (costCurrencyId == value) return;
                costCurrencyId = value;
                OnPropertyChanged("CostCurrencyId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// A non-nullable int, so a new line starts at 0, and setting 0 first raises nothing.
        /// </summary>
        public int CountDocuments
        {
            get { return countDocuments; }
            set
            {
                if (countDocuments == value) return;
                countDocuments = value;
                OnPropertyChanged("CountDocuments");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// The line's own rate. Setting GoodsTS.CurrencyRate on the document does not write this
        /// value, and the two can differ.
        /// </summary>
        public decimal? CurrencyRate
        {
            get { return currencyRate; }
            set
            {
                if (currencyRate == value) return;
                currencyRate = value;
                OnPropertyChanged("CurrencyRate");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored as given and not recomputed from write-off or remainder values.
        /// </summary>
        public decimal? CustomsCost
        {
            get { return customsCost; }
            set
            {
                if (customsCost == value) return;
                customsCost = value;
                OnPropertyChanged("CustomsCost");
                DocumentHeaderUpdate();
            }
        }

        public decimal? CustomsCostWriteOff
        {
            get { return customsCostWriteOff; }
            set
            {
                if (customsCostWriteOff == value) return;
                customsCostWriteOff = value;
                OnPropertyChanged("CustomsCostWriteOff");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// int? here: null means unset, and moving from null to 0 is a change that raises a notice.
        /// </summary>
        public int? DTGoodsNumeric
        {
            get { return dtGoodsNumeric; }
            set
            {
                if (dtGoodsNumeric == value) return;
                dtGoodsNumeric = value;
                OnPropertyChanged("DTGoodsNumeric");
                DocumentHeaderUpdate();
            }
        }

        public int? DTListNumeric
        {
            get { return dtListNumeric; }
            set
            {
                if (dtListNumeric == value) return;
                dtListNumeric = value;
                OnPropertyChanged("DTListNumeric");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// DateTime comparison ignores Kind, so a Utc and a Local value with equal ticks return at
        /// the guard, and the stored Kind is kept.
        /// </summary>
        public DateTime? DatePT
        {
            get { return datePT; }
            set
            {
                if (datePT == value) return;
                datePT = value;
                OnPropertyChanged("DatePT");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// The first of ten document-code slots. Like the other object properties, it stores the
        /// object and passes its ID, or null, to DocID1, whose setter does the notifying.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc1
        {
            get { return doc1; }
            set
            {
                doc1 = value;
                // Goes through DocID1, so assigning another DocumentCode with the same ID raises
                // nothing.
                DocID1 = doc1 == null ? (Guid?)null : doc1.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc2
        {
            get { return doc2; }
            set
            {
                doc2 = value;
                DocID2 = doc2 == null ? (Guid?)null : doc2.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc3
        {
            get { return doc3; }
            set
            {
                doc3 = value;
                DocID3 = doc3 == null ? (Guid?)null : doc3.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc4
        {
            get { return doc4; }
            set
            {
                doc4 = value;
                DocID4 = doc4 == null ? (Guid?)null : doc4.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc5
        {
            get { return doc5; }
            set
            {
                doc5 = value;
                DocID5 = doc5 == null ? (Guid?)null : doc5.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc6
        {
            get { return doc6; }
            set
            {
                doc6 = value;
                DocID6 = doc6 == null ? (Guid?)null : doc6.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc7
        {
            get { return doc7; }
            set
            {
                doc7 = value;
                DocID7 = doc7 == null ? (Guid?)null : doc7.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc8
        {
            get { return doc8; }
            set
            {
                doc8 = value;
                DocID8 = doc8 == null ? (Guid?)null : doc8.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc9
        {
            get { return doc9; }
            set
            {
                doc9 = value;
                DocID9 = doc9 == null ? (Guid?)null : doc9.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DocumentCode Doc10
        {
            get { return doc10; }
            set
            {
                doc10 = value;
                DocID10 = doc10 == null ? (Guid?)null : doc10.ID;
            }
        }

        /// <summary>
        /// Written by Doc1 or directly. A direct write does not reload doc1, so Doc1 may still
        /// return the earlier object.
        /// </summary>
        public Guid? DocID1
        {
            get { return docID1; }
            set
            {
                if (docID1 == value) return;
                docID1 = value;
                OnPropertyChanged("DocID1");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocID2
        {
            get { return docID2; }
            set
            {
                if (docID2 == value) return;
                docID2 = value;
                OnPropertyChanged("DocID2");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocID3
        {
            get { return docID3; }
            set
            {
                if (docID3 == value) return;
                docID3 = value;
                OnPropertyChanged("DocID3");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocID4
        {
            get { return docID4; }
            set
            {
                if (docID4 == value) return;
                docID4 = value;
                OnPropertyChanged("DocID4");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocID5
        {
            get { return docID5; }
            set
            {
                if (docID5 == value) return;
                docID5 = value;
                OnPropertyChanged("DocID5");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocID6
        {
            get { return docID6; }
            set
            {
                if (docID6 == value) return;
                docID6 = value;
                OnPropertyChanged("DocID6");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocID7
        {
            get { return docID7; }
            set
            {
                if (docID7 == value) return;
                docID7 = value;
                OnPropertyChanged("DocID7");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocID8
        {
            get { return docID8; }
            set
            {
                if (docID8 == value) return;
                docID8 = value;
                OnPropertyChanged("DocID8");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocID9
        {
            get { return docID9; }
            set
            {
                if (docID9 == value) return;
                docID9 = value;
                OnPropertyChanged("DocID9");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocID10
        {
            get { return docID10; }
            set
            {
                if (docID10 == value) return;
                docID10 = value;
                OnPropertyChanged("DocID10");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Same object-and-key pairing for the country of document slot 1: null clears
        /// DocumentCountryId1, and an object with the ID already stored raises nothing.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry1
        {
            get { return documentCountry1; }
            set
            {
                documentCountry1 = value;
                DocumentCountryId1 = documentCountry1 == null ? (Guid?)null : documentCountry1.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry2
        {
            get { return documentCountry2; }
            set
            {
                documentCountry2 = value;
                DocumentCountryId2 = documentCountry2 == null ? (Guid?)null : documentCountry2.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry3
        {
            get { return documentCountry3; }
            set
            {
                documentCountry3 = value;
                DocumentCountryId3 = documentCountry3 == null ? (Guid?)null : documentCountry3.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry4
        {
            get { return documentCountry4; }
            set
            {
                documentCountry4 = value;
                DocumentCountryId4 = documentCountry4 == null ? (Guid?)null : documentCountry4.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry5
        {
            get { return documentCountry5; }
            set
            {
                documentCountry5 = value;
                DocumentCountryId5 = documentCountry5 == null ? (Guid?)null : documentCountry5.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry6
        {
            get { return documentCountry6; }
            set
            {
                documentCountry6 = value;
                DocumentCountryId6 = documentCountry6 == null ? (Guid?)null : documentCountry6.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry7
        {
            get { return documentCountry7; }
            set
            {
                documentCountry7 = value;
                DocumentCountryId7 = documentCountry7 == null ? (Guid?)null : documentCountry7.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry8
        {
            get { return documentCountry8; }
            set
            {
                documentCountry8 = value;
                DocumentCountryId8 = documentCountry8 == null ? (Guid?)null : documentCountry8.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry9
        {
            get { return documentCountry9; }
            set
            {
                documentCountry9 = value;
                DocumentCountryId9 = documentCountry9 == null ? (Guid?)null : documentCountry9.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DocumentCountry10
        {
            get { return documentCountry10; }
            set
            {
                documentCountry10 = value;
                DocumentCountryId10 = documentCountry10 == null ? (Guid?)null : documentCountry10.ID;
            }
        }

        /// <summary>
        /// Guid? equality: two nulls are equal, and Guid.Empty is a real value distinct from null,
        /// so setting Guid.Empty onto null raises a notice.
        /// </summary>
        public Guid? DocumentCountryId1
        {
            get { return documentCountryId1; }
            set
            {
                if (documentCountryId1 == value) return;
                documentCountryId1 = value;
                OnPropertyChanged("DocumentCountryId1");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocumentCountryId2
        {
            get { return documentCountryId2; }
            set
            {
                if (documentCountryId2 == value) return;
                documentCountryId2 = value;
                OnPropertyChanged("DocumentCountryId2");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocumentCountryId3
        {
            get { return documentCountryId3; }
            set
            {
                if (documentCountryId3 == value) return;
                documentCountryId3 = value;
                OnPropertyChanged("DocumentCountryId3");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocumentCountryId4
        {
            get { return documentCountryId4; }
            set
            {
                if (documentCountryId4 == value) return;
                documentCountryId4 = value;
                OnPropertyChanged("DocumentCountryId4");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocumentCountryId5
        {
            get { return documentCountryId5; }
            set
            {
                if (documentCountryId5 == value) return;
                documentCountryId5 = value;
                OnPropertyChanged("DocumentCountryId5");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocumentCountryId6
        {
            get { return documentCountryId6; }
            set
            {
                if (documentCountryId6 == value) return;
                documentCountryId6 = value;
                OnPropertyChanged("DocumentCountryId6");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocumentCountryId7
        {
            get { return documentCountryId7; }
            set
            {
                if (documentCountryId7 == value) return;
                documentCountryId7 = value;
                OnPropertyChanged("DocumentCountryId7");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocumentCountryId8
        {
            get { return documentCountryId8; }
            set
            {
                if (documentCountryId8 == value) return;
                documentCountryId8 = value;
                OnPropertyChanged("DocumentCountryId8");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocumentCountryId9
        {
            get { return documentCountryId9; }
            set
            {
                if (documentCountryId9 == value) return;
                documentCountryId9 = value;
                OnPropertyChanged("DocumentCountryId9");
                DocumentHeaderUpdate();
            }
        }

        public Guid? DocumentCountryId10
        {
            get { return documentCountryId10; }
            set
            {
                if (documentCountryId10 == value) return;
                documentCountryId10 = value;
                OnPropertyChanged("DocumentCountryId10");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// The date of document slot 1. The slot's number, country, presenting, start and stop
        /// dates sit in the properties with the same index, and each is set on its own with no
        /// checks across them.
        /// </summary>
        public DateTime? DocumentDate1
        {
            get { return documentDate1; }
            set
            {
                if (documentDate1 == value) return;
                documentDate1 = value;
                OnPropertyChanged("DocumentDate1");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentDate2
        {
            get { return documentDate2; }
            set
            {
                if (documentDate2 == value) return;
                documentDate2 = value;
                OnPropertyChanged("DocumentDate2");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentDate3
        {
            get { return documentDate3; }
            set
            {
                if (documentDate3 == value) return;
                documentDate3 = value;
                OnPropertyChanged("DocumentDate3");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentDate4
        {
            get { return documentDate4; }
            set
            {
                if (documentDate4 == value) return;
                documentDate4 = value;
                OnPropertyChanged("DocumentDate4");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentDate5
        {
            get { return documentDate5; }
            set
            {
                if (documentDate5 == value) return;
                documentDate5 = value;
                OnPropertyChanged("DocumentDate5");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentDate6
        {
            get { return documentDate6; }
            set
            {
                if (documentDate6 == value) return;
                documentDate6 = value;
                OnPropertyChanged("DocumentDate6");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentDate7
        {
            get { return documentDate7; }
            set
            {
                if (documentDate7 == value) return;
                documentDate7 = value;
                OnPropertyChanged("DocumentDate7");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentDate8
        {
            get { return documentDate8; }
            set
            {
                if (documentDate8 == value) return;
                documentDate8 = value;
                OnPropertyChanged("DocumentDate8");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentDate9
        {
            get { return documentDate9; }
            set
            {
                if (documentDate9 == value) return;
                documentDate9 = value;
                OnPropertyChanged("DocumentDate9");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentDate10
        {
            get { return documentDate10; }
            set
            {
                if (documentDate10 == value) return;
                documentDate10 = value;
                OnPropertyChanged("DocumentDate10");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// A non-nullable Guid starting as Guid.Empty, so assigning Guid.Empty on a new line is no
        /// change and raises nothing.
        /// </summary>
        public Guid DocumentId
        {
            get { return documentId; }
            set
            {
                if (documentId == value) return;
                documentId = value;
                OnPropertyChanged("DocumentId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Starts as ""; the slot count is fixed at ten by these ten properties, with no list or
        /// array behind them.
        /// </summary>
        public string DocumentNumber1
        {
            get { return documentNumber1; }
            set
            {
                if (documentNumber1 == value) return;
                documentNumber1 = value;
                OnPropertyChanged("DocumentNumber1");
                DocumentHeaderUpdate();
            }
        }

        public string DocumentNumber2
        {
            get { return documentNumber2; }
            set
            {
                if (documentNumber2 == value) return;
                documentNumber2 = value;
                OnPropertyChanged("DocumentNumber2");
                DocumentHeaderUpdate();
            }
        }

        public string DocumentNumber3
        {
            get { return documentNumber3; }
            set
            {
                if (documentNumber3 == value) return;
                documentNumber3 = value;
                OnPropertyChanged("DocumentNumber3");
                DocumentHeaderUpdate();
            }
        }

        public string DocumentNumber4
        {
            get { return documentNumber4; }
            set
            {
                if (documentNumber4 == value) return;
                documentNumber4 = value;
                OnPropertyChanged("DocumentNumber4");
                DocumentHeaderUpdate();
            }
        }

        public string DocumentNumber5
        {
            get { return documentNumber5; }
            set
            {
                if (documentNumber5 == value) return;
                documentNumber5 = value;
                OnPropertyChanged("DocumentNumber5");
                DocumentHeaderUpdate();
            }
        }

        public string DocumentNumber6
        {
            get { return documentNumber6; }
            set
            {
                if (documentNumber6 == value) return;
                documentNumber6 = value;
                OnPropertyChanged("DocumentNumber6");
                DocumentHeaderUpdate();
            }
        }

        public string DocumentNumber7
        {
            get { return documentNumber7; }
            set
            {
                if (documentNumber7 == value) return;
                documentNumber7 = value;
                OnPropertyChanged("DocumentNumber7");
                DocumentHeaderUpdate();
            }
        }

        public string DocumentNumber8
        {
            get { return documentNumber8; }
            set
            {
                if (documentNumber8 == value) return;
                documentNumber8 = value;
                OnPropertyChanged("DocumentNumber8");
                DocumentHeaderUpdate();
            }
        }

        public string DocumentNumber9
        {
            get { return documentNumber9; }
            set
            {
                if (documentNumber9 == value) return;
                documentNumber9 = value;
                OnPropertyChanged("DocumentNumber9");
                DocumentHeaderUpdate();
            }
        }

        public string DocumentNumber10
        {
            get { return documentNumber10; }
            set
            {
                if (documentNumber10 == value) return;
                documentNumber10 = value;
                OnPropertyChanged("DocumentNumber10");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored independently of DocumentDate1; no ordering between the two dates is enforced.
        /// </summary>
        public DateTime? DocumentPresentingDate1
        {
            get { return documentPresentingDate1; }
            set
            {
                if (documentPresentingDate1 == value) return;
                documentPresentingDate1 = value;
                OnPropertyChanged("DocumentPresentingDate1");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentPresentingDate2
        {
            get { return documentPresentingDate2; }
            set
            {
                if (documentPresentingDate2 == value) return;
                documentPresentingDate2 = value;
                OnPropertyChanged("DocumentPresentingDate2");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentPresentingDate3
        {
            get { return documentPresentingDate3; }
            set
            {
                if (documentPresentingDate3 == value) return;
                documentPresentingDate3 = value;
                OnPropertyChanged("DocumentPresentingDate3");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentPresentingDate4
        {
            get { return documentPresentingDate4; }
            set
            {
                if (documentPresentingDate4 == value) return;
                documentPresentingDate4 = value;
                OnPropertyChanged("DocumentPresentingDate4");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentPresentingDate5
        {
            get { return documentPresentingDate5; }
            set
            {
                if (documentPresentingDate5 == value) return;
                documentPresentingDate5 = value;
                OnPropertyChanged("DocumentPresentingDate5");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentPresentingDate6
        {
            get { return documentPresentingDate6; }
            set
            {
                if (documentPresentingDate6 == value) return;
                documentPresentingDate6 = value;
                OnPropertyChanged("DocumentPresentingDate6");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentPresentingDate7
        {
            get { return documentPresentingDate7; }
            set
            {
                if (documentPresentingDate7 == value) return;
                documentPresentingDate7 = value;
                OnPropertyChanged("DocumentPresentingDate7");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentPresentingDate8
        {
            get { return documentPresentingDate8; }
            set
            {
                if (documentPresentingDate8 == value) return;
                documentPresentingDate8 = value;
                OnPropertyChanged("DocumentPresentingDate8");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentPresentingDate9
        {
            get { return documentPresentingDate9; }
            set
            {
                if (documentPresentingDate9 == value) return;
                documentPresentingDate9 = value;
                OnPropertyChanged("DocumentPresentingDate9");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentPresentingDate10
        {
            get { return documentPresentingDate10; }
            set
            {
                if (documentPresentingDate10 == value) return;
                documentPresentingDate10 = value;
                OnPropertyChanged("DocumentPresentingDate10");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate1
        {
            get { return documentStartDate1; }
            set
            {
                if (documentStartDate1 == value) return;
                documentStartDate1 = value;
                OnPropertyChanged("DocumentStartDate1");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate2
        {
            get { return documentStartDate2; }
            set
            {
                if (documentStartDate2 == value) return;
                documentStartDate2 = value;
                OnPropertyChanged("DocumentStartDate2");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate3
        {
            get { return documentStartDate3; }
            set
            {
                if (documentStartDate3 == value) return;
                documentStartDate3 = value;
                OnPropertyChanged("DocumentStartDate3");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate4
        {
            get { return documentStartDate4; }
            set
            {
                if (documentStartDate4 == value) return;
                documentStartDate4 = value;
                OnPropertyChanged("DocumentStartDate4");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate5
        {
            get { return documentStartDate5; }
            set
            {
                if (documentStartDate5 == value) return;
                documentStartDate5 = value;
                OnPropertyChanged("DocumentStartDate5");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate6
        {
            get { return documentStartDate6; }
            set
            {
                if (documentStartDate6 == value) return;
                documentStartDate6 = value;
                OnPropertyChanged("DocumentStartDate6");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate7
        {
            get { return documentStartDate7; }
            set
            {
                if (documentStartDate7 == value) return;
                documentStartDate7 = value;
                OnPropertyChanged("DocumentStartDate7");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate8
        {
            get { return documentStartDate8; }
            set
            {
                if (documentStartDate8 == value) return;
                documentStartDate8 = value;
                OnPropertyChanged("DocumentStartDate8");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate9
        {
            get { return documentStartDate9; }
            set
            {
                if (documentStartDate9 == value) return;
                documentStartDate9 = value;
                OnPropertyChanged("DocumentStartDate9");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStartDate10
        {
            get { return documentStartDate10; }
            set
            {
                if (documentStartDate10 == value) return;
                documentStartDate10 = value;
                OnPropertyChanged("DocumentStartDate10");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Not checked against DocumentStartDate1, so a stop date earlier than the start date is
        /// stored as given.
        /// </summary>
        public DateTime? DocumentStopDate1
        {
            get { return documentStopDate1; }
            set
            {
                if (documentStopDate1 == value) return;
                documentStopDate1 = value;
                OnPropertyChanged("DocumentStopDate1");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStopDate2
        {
            get { return documentStopDate2; }
            set
            {
                if (documentStopDate2 == value) return;
                documentStopDate2 = value;
                OnPropertyChanged("DocumentStopDate2");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStopDate3
        {
            get { return documentStopDate3; }
            set
            {
                if (documentStopDate3 == value) return;
                documentStopDate3 = value;
                OnPropertyChanged("DocumentStopDate3");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStopDate4
        {
            get { return documentStopDate4; }
            set
            {
                if (documentStopDate4 == value) return;
                documentStopDate4 = value;
                OnPropertyChanged("DocumentStopDate4");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStopDate5
        {
            get { return documentStopDate5; }
            set
            {
                if (documentStopDate5 == value) return;
                documentStopDate5 = value;
                OnPropertyChanged("DocumentStopDate5");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStopDate6
        {
            get { return documentStopDate6; }
            set
            {
                if (documentStopDate6 == value) return;
                documentStopDate6 = value;
                OnPropertyChanged("DocumentStopDate6");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStopDate7
        {
            get { return documentStopDate7; }
            set
            {
                if (documentStopDate7 == value) return;
                documentStopDate7 = value;
                OnPropertyChanged("DocumentStopDate7");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStopDate8
        {
            get { return documentStopDate8; }
            set
            {
                if (documentStopDate8 == value) return;
                documentStopDate8 = value;
                OnPropertyChanged("DocumentStopDate8");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStopDate9
        {
            get { return documentStopDate9; }
            set
            {
                if (documentStopDate9 == value) return;
                documentStopDate9 = value;
                OnPropertyChanged("DocumentStopDate9");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? DocumentStopDate10
        {
            get { return documentStopDate10; }
            set
            {
                if (documentStopDate10 == value) return;
                documentStopDate10 = value;
                OnPropertyChanged("DocumentStopDate10");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Rate text only; DutySum is not recomputed when it changes.
        /// </summary>
        public string DutyRate
        {
            get { return dutyRate; }
            set
            {
                if (dutyRate == value) return;
                dutyRate = value;
                OnPropertyChanged("DutyRate");
                DocumentHeaderUpdate();
            }
        }

        public decimal? DutySum
        {
            get { return dutySum; }
            set
            {
                if (dutySum == value) return;
                dutySum = value;
                OnPropertyChanged("DutySum");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// The graph values G13a to G23 follow the same decimal? pattern, each under its own
        /// literal notice name.
        /// </summary>
        public decimal? G15
        {
            get { return g15; }
            set
            {
                if (g15 == value) return;
                g15 = value;
                OnPropertyChanged("G15");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G16
        {
            get { return g16; }
            set
            {
                if (g16 == value) return;
                g16 = value;
                OnPropertyChanged("G16");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G17
        {
            get { return g17; }
            set
            {
                if (g17 == value) return;
                g17 = value;
                OnPropertyChanged("G17");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G18
        {
            get { return g18; }
            set
            {
                if (g18 == value) return;
                g18 = value;
                OnPropertyChanged("G18");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G19
        {
            get { return g19; }
            set
            {
                if (g19 == value) return;
                g19 = value;
                OnPropertyChanged("G19");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G21
        {
            get { return g21; }
            set
            {
                if (g21 == value) return;
                g21 = value;
                OnPropertyChanged("G21");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G22
        {
            get { return g22; }
            set
            {
                if (g22 == value) return;
                g22 = value;
                OnPropertyChanged("G22");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G23
        {
            get { return g23; }
            set
            {
                if (g23 == value) return;
                g23 = value;
                OnPropertyChanged("G23");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G13a
        {
            get { return g13a; }
            set
            {
                if (g13a == value) return;
                g13a = value;
                OnPropertyChanged("G13a");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G13b
        {
            get { return g13b; }
            set
            {
                if (g13b == value) return;
                g13b = value;
                OnPropertyChanged("G13b");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G14a
        {
            get { return g14a; }
            set
            {
                if (g14a == value) return;
                g14a = value;
                OnPropertyChanged("G14a");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G14b
        {
            get { return g14b; }
            set
            {
                if (g14b == value) return;
                g14b = value;
                OnPropertyChanged("G14b");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G14g
        {
            get { return g14g; }
            set
            {
                if (g14g == value) return;
                g14g = value;
                OnPropertyChanged("G14g");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G14v
        {
            get { return g14v; }
            set
            {
                if (g14v == value) return;
                g14v = value;
                OnPropertyChanged("G14v");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stores the document code for graph 40 and passes its ID, or null, to G40DocID; an object
        /// with the ID already stored raises nothing.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public DocumentCode G40Doc
        {
            get { return g40Doc; }
            set
            {
                g40Doc = value;
                G40DocID = g40Doc == null ? (Guid?)null : g40Doc.ID;
            }
        }

        public Guid? G40DocID
        {
            get { return g40DocID; }
            set
            {
                if (g40DocID == value) return;
                g40DocID = value;
                OnPropertyChanged("G40DocID");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored as given; G40NettoWriteOff is a separate value and does not follow it.
        /// </summary>
        public decimal? G40Netto
        {
            get { return g40Netto; }
            set
            {
                if (g40Netto == value) return;
                g40Netto = value;
                OnPropertyChanged("G40Netto");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G40NettoWriteOff
        {
            get { return g40NettoWriteOff; }
            set
            {
                if (g40NettoWriteOff == value) return;
                g40NettoWriteOff = value;
                OnPropertyChanged("G40NettoWriteOff");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Compared ordinally as text, so "0012" and "12" are different values.
        /// </summary>
        public string G40NumDT
        {
            get { return g40NumDT; }
            set
            {
                if (g40NumDT == value) return;
                g40NumDT = value;
                OnPropertyChanged("G40NumDT");
                DocumentHeaderUpdate();
            }
        }

        public int? G40NumProduct
        {
            get { return g40NumProduct; }
            set
            {
                if (g40NumProduct == value) return;
                g40NumProduct = value;
                OnPropertyChanged("G40NumProduct");
                DocumentHeaderUpdate();
            }
        }

        public decimal? G40Qty
        {
            get { return g40Qty; }
            set
            {
                if (g40Qty == value) return;
                g40Qty = value;
                OnPropertyChanged("G40Qty");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Passes the unit's ID, or null, to G40UnitId; the unit object itself raises no notice.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Unit G40Unit
        {
            get { return g40Unit; }
            set
            {
                g40Unit = value;
                G40UnitId = g40Unit == null ? (Guid?)null : g40Unit.ID;
            }
        }

        public Guid? G40UnitId
        {
            get { return g40UnitId; }
            set
            {
                if (g40UnitId == value) return;
                g40UnitId = value;
                OnPropertyChanged("G40UnitId");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? G44ContractDate
        {
            get { return g44ContractDate; }
            set
            {
                if (g44ContractDate == value) return;
                g44ContractDate = value;
                OnPropertyChanged("G44ContractDate");
                DocumentHeaderUpdate();
            }
        }

        public string G44ContractName
        {
            get { return g44ContractName; }
            set
            {
                if (g44ContractName == value) return;
                g44ContractName = value;
                OnPropertyChanged("G44ContractName");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? G44InvoiceDate
        {
            get { return g44InvoiceDate; }
            set
            {
                if (g44InvoiceDate == value) return;
                g44InvoiceDate = value;
                OnPropertyChanged("G44InvoiceDate");
                DocumentHeaderUpdate();
            }
        }

        public string G44InvoiceName
        {
            get { return g44InvoiceName; }
            set
            {
                if (g44InvoiceName == value) return;
                g44InvoiceName = value;
                OnPropertyChanged("G44InvoiceName");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Passes the ID, or null, to GtdRegimeId; whatever guard and notice that key's setter has
        /// are what report the change.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public GtdRegime GtdRegime
        {
            get { return gtdRegime; }
            set
            {
                gtdRegime = value;
                GtdRegimeId = gtdRegime == null ? (Guid?)null : gtdRegime.ID;
            }
        }

        public string IdentifierG31
        {
            get { return identifierG31; }
            set
            {
                if (identifierG31 == value) return;
                identifierG31 = value;
                OnPropertyChanged("IdentifierG31");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Passes the ID, or null, to IndivPackId, a key that is separate from CodePackID and
        /// PackingViewId.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public PackingView IndivPack
        {
            get { return indivPack; }
            set
            {
                indivPack = value;
                IndivPackId = indivPack == null ? (Guid?)null : indivPack.ID;
            }
        }

        /// <summary>
        /// Writes InvCostCurrencyId, the key kept for this currency. GoodsTS.SetCurrencyOnProducts
        /// assigns InvCurrency on each item of its Items.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Currency InvCurrency
        {
            get { return invCurrency; }
            set
            {
                invCurrency = value;
                InvCostCurrencyId = invCurrency == null ? (Guid?)null : invCurrency.ID;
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
                DocumentHeaderUpdate();
            }
        }

        public DateTime? InvoiceDate
        {
            get { return invoiceDate; }
            set
            {
                if (invoiceDate == value) return;
                invoiceDate = value;
                OnPropertyChanged("InvoiceDate");
                DocumentHeaderUpdate();
            }
        }

        public string InvoiceNumber
        {
            get { return invoiceNumber; }
            set
            {
                if (invoiceNumber == value) return;
                invoiceNumber = value;
                OnPropertyChanged("InvoiceNumber");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// NotMapped, yet it still calls DocumentHeaderUpdate, so flipping this flag reports the
        /// header as updated. Without XmlIgnore it is still written by XmlSerializer.
        /// </summary>
        [NotMapped]
        public bool IsExistsInNomenclature
        {
            get { return isExistsInNomenclature; }
            set
            {
                if (isExistsInNomenclature == value) return;
                isExistsInNomenclature = value;
                OnPropertyChanged("IsExistsInNomenclature");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Mapped, with the usual guard, notice and header update; a bool starts as false.
        /// </summary>
        public bool IsVirtual
        {
            get { return isVirtual; }
            set
            {
                if (isVirtual == value) return;
                isVirtual = value;
                OnPropertyChanged("IsVirtual");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// NotMapped like IsExistsInNomenclature, and it too marks the header as updated when it
        /// changes.
        /// </summary>
        [NotMapped]
        public bool IsWarning
        {
            get { return isWarning; }
            set
            {
                if (isWarning == value) return;
                isWarning = value;
                OnPropertyChanged("IsWarning");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Neither KeyId nor ParentKeyId is validated here; any value, including one equal to the
        /// other, is stored.
        /// </summary>
        public Guid? KeyId
        {
            get { return keyId; }
            set
            {
                if (keyId == value) return;
                keyId = value;
                OnPropertyChanged("KeyId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// NotMapped text that still triggers the header update on change; its comparison is
        /// ordinal.
        /// </summary>
        [NotMapped]
        public string MNR
        {
            get { return mNR; }
            set
            {
                if (mNR == value) return;
                mNR = value;
                OnPropertyChanged("MNR");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// A bool? with three states, so null to false is a change that raises a notice.
        /// </summary>
        public bool? MadeInKaz
        {
            get { return madeInKaz; }
            set
            {
                if (madeInKaz == value) return;
                madeInKaz = value;
                OnPropertyChanged("MadeInKaz");
                DocumentHeaderUpdate();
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
                DocumentHeaderUpdate();
            }
        }

        public string MnrAstana
        {
            get { return mnrAstana; }
            set
            {
                if (mnrAstana == value) return;
                mnrAstana = value;
                OnPropertyChanged("MnrAstana");
                DocumentHeaderUpdate();
            }
        }

        public string Model
        {
            get { return model; }
            set
            {
                if (model == value) return;
                model = value;
                OnPropertyChanged("Model");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// A rate kept as text; NDSSum is not derived from it here.
        /// </summary>
        public string NDSRate
        {
            get { return nDSRate; }
            set
            {
                if (nDSRate == value) return;
                nDSRate = value;
                OnPropertyChanged("NDSRate");
                DocumentHeaderUpdate();
            }
        }

        public decimal? NDSSum
        {
            get { return nDSSum; }
            set
            {
                if (nDSSum == value) return;
                nDSSum = value;
                OnPropertyChanged("NDSSum");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison: changing only letter case is a change, and notices
        /// and the header update follow.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name == value) return;
                name = value;
                OnPropertyChanged("Name");
                DocumentHeaderUpdate();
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
                DocumentHeaderUpdate();
            }
        }

        public string NumDogovor
        {
            get { return numDogovor; }
            set
            {
                if (numDogovor == value) return;
                numDogovor = value;
                OnPropertyChanged("NumDogovor");
                DocumentHeaderUpdate();
            }
        }

        public string NumPT
        {
            get { return numPT; }
            set
            {
                if (numPT == value) return;
                numPT = value;
                OnPropertyChanged("NumPT");
                DocumentHeaderUpdate();
            }
        }

        public string OldIdentifier
        {
            get { return oldIdentifier; }
            set
            {
                if (oldIdentifier == value) return;
                oldIdentifier = value;
                OnPropertyChanged("OldIdentifier");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// A non-nullable int starting at 0. The setter changes only this line and does not
        /// renumber other lines.
        /// </summary>
        public int OrderView
        {
            get { return orderView; }
            set
            {
                if (orderView == value) return;
                orderView = value;
                OnPropertyChanged("OrderView");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Only a key; no object property in this class writes it.
        /// </summary>
        public Guid? OriginCountryId
        {
            get { return originCountryId; }
            set
            {
                if (originCountryId == value) return;
                originCountryId = value;
                OnPropertyChanged("OriginCountryId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Passes the ID, or null, to PackingViewId; the object has no notice of its own.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public PackingView PackingView
        {
            get { return packingView; }
            set
            {
                packingView = value;
                PackingViewId = packingView == null ? (Guid?)null : packingView.ID;
            }
        }

        public Guid? PackingViewId
        {
            get { return packingViewId; }
            set
            {
                if (packingViewId == value) return;
                packingViewId = value;
                OnPropertyChanged("PackingViewId");
                DocumentHeaderUpdate();
            }
        }

        public string PalleteDescription
        {
            get { return palleteDescription; }
            set
            {
                if (palleteDescription == value) return;
                palleteDescription = value;
                OnPropertyChanged("PalleteDescription");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Written both directly and by PalletePack; a direct write leaves palletePack as it was.
        /// </summary>
        public Guid? PalleteID
        {
            get { return palleteID; }
            set
            {
                if (palleteID == value) return;
                palleteID = value;
                OnPropertyChanged("PalleteID");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Passes the pallet packing's ID, or null, to PalleteID; an object with the ID already
        /// stored raises nothing.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public PackingView PalletePack
        {
            get { return palletePack; }
            set
            {
                palletePack = value;
                PalleteID = palletePack == null ? (Guid?)null : palletePack.ID;
            }
        }

        /// <summary>
        /// An int? stored as given; negative values are not rejected.
        /// </summary>
        public int? PalleteQuantity
        {
            get { return palleteQuantity; }
            set
            {
                if (palleteQuantity == value) return;
                palleteQuantity = value;
                OnPropertyChanged("PalleteQuantity");
                DocumentHeaderUpdate();
            }
        }

        public Guid? ParentKeyId
        {
            get { return parentKeyId; }
            set
            {
                if (parentKeyId == value) return;
                parentKeyId = value;
                OnPropertyChanged("ParentKeyId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// NotMapped and separate from OrderView: setting one leaves the other unchanged, and both
        /// report to the header.
        /// </summary>
        [NotMapped]
        public int? Position
        {
            get { return position; }
            set
            {
                if (position == value) return;
                position = value;
                OnPropertyChanged("Position");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Passes the ID, or null, to PrefDutyId. The other three preference properties do the same
        /// with PrefExciseId, PrefNdsId and PrefSborId.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Preference PreferenceDuty
        {
            get { return preferenceDuty; }
            set
            {
                preferenceDuty = value;
                PrefDutyId = preferenceDuty == null ? (Guid?)null : preferenceDuty.ID;
            }
        }

        /// <summary>
        /// Writes PrefExciseId, so code that reads the excise preference key must use that name.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Preference PreferenceExcice
        {
            get { return preferenceExcice; }
            set
            {
                preferenceExcice = value;
                PrefExciseId = preferenceExcice == null ? (Guid?)null : preferenceExcice.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Preference PreferenceNds
        {
            get { return preferenceNds; }
            set
            {
                preferenceNds = value;
                PrefNdsId = preferenceNds == null ? (Guid?)null : preferenceNds.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Preference PreferenceSbor
        {
            get { return preferenceSbor; }
            set
            {
                preferenceSbor = value;
                PrefSborId = preferenceSbor == null ? (Guid?)null : preferenceSbor.ID;
            }
        }

        /// <summary>
        /// The backing field is internal, so a direct write from elsewhere in the assembly bypasses
        /// this guard, its notice and the header update.
        /// </summary>
        public decimal? PriceWriteOff
        {
            get { return priceWriteOff; }
            set
            {
                if (priceWriteOff == value) return;
                priceWriteOff = value;
                OnPropertyChanged("PriceWriteOff");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// The line's own procedure text; GoodsTS.CustomsProcedure is separate and is not written
        /// here.
        /// </summary>
        public string Procedure
        {
            get { return procedure; }
            set
            {
                if (procedure == value) return;
                procedure = value;
                OnPropertyChanged("Procedure");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Guarded and notified, but with no DocumentHeaderUpdate and no key, and it is neither
        /// mapped nor written to XML, so a new reference does not mark the header.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public ProductCatalog ProductCatalogRef
        {
            get { return productCatalogRef; }
            set
            {
                if (productCatalogRef == value) return;
                productCatalogRef = value;
                OnPropertyChanged("ProductCatalogRef");
            }
        }

        /// <summary>
        /// The stored form of ProductType; any int is accepted, and writes through ProductType
        /// arrive here.
        /// </summary>
        public int ProductTypeInt
        {
            get { return productTypeInt; }
            set
            {
                if (productTypeInt == value) return;
                productTypeInt = value;
                OnPropertyChanged("ProductTypeInt");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// NotMapped, yet still reported to the header when it changes.
        /// </summary>
        [NotMapped]
        public decimal? QtyDefect
        {
            get { return qtyDefect; }
            set
            {
                if (qtyDefect == value) return;
                qtyDefect = value;
                OnPropertyChanged("QtyDefect");
                DocumentHeaderUpdate();
            }
        }

        public decimal? QtyTransp
        {
            get { return qtyTransp; }
            set
            {
                if (qtyTransp == value) return;
                qtyTransp = value;
                OnPropertyChanged("QtyTransp");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored as given; QtyRemainder and QtyAfterWriteOff are separate fields and are not
        /// updated from it here.
        /// </summary>
        public decimal? QtyWriteOff
        {
            get { return qtyWriteOff; }
            set
            {
                if (qtyWriteOff == value) return;
                qtyWriteOff = value;
                OnPropertyChanged("QtyWriteOff");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored as given; nothing here multiplies it with quantities or prices.
        /// </summary>
        public decimal? RateWriteOff
        {
            get { return rateWriteOff; }
            set
            {
                if (rateWriteOff == value) return;
                rateWriteOff = value;
                OnPropertyChanged("RateWriteOff");
                DocumentHeaderUpdate();
            }
        }

        public string ReceiptNumDT
        {
            get { return receiptNumDT; }
            set
            {
                if (receiptNumDT == value) return;
                receiptNumDT = value;
                OnPropertyChanged("ReceiptNumDT");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored as given; not summed from the lines' Brutto values here.
        /// </summary>
        public decimal? ReceiptTotalBrutto
        {
            get { return receiptTotalBrutto; }
            set
            {
                if (receiptTotalBrutto == value) return;
                receiptTotalBrutto = value;
                OnPropertyChanged("ReceiptTotalBrutto");
                DocumentHeaderUpdate();
            }
        }

        public decimal? ReceiptTotalCustomsCost
        {
            get { return receiptTotalCustomsCost; }
            set
            {
                if (receiptTotalCustomsCost == value) return;
                receiptTotalCustomsCost = value;
                OnPropertyChanged("ReceiptTotalCustomsCost");
                DocumentHeaderUpdate();
            }
        }

        public decimal? ReceiptTotalNetto
        {
            get { return receiptTotalNetto; }
            set
            {
                if (receiptTotalNetto == value) return;
                receiptTotalNetto = value;
                OnPropertyChanged("ReceiptTotalNetto");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Its field starts as null, so a new line reads null here, and setting "" is then a change
        /// that raises a notice.
        /// </summary>
        [NotMapped]
        public string ReceiptType
        {
            get { return receiptType; }
            set
            {
                if (receiptType == value) return;
                receiptType = value;
                OnPropertyChanged("ReceiptType");
                DocumentHeaderUpdate();
            }
        }

        public string RegNoOIS
        {
            get { return regNoOIS; }
            set
            {
                if (regNoOIS == value) return;
                regNoOIS = value;
                OnPropertyChanged("RegNoOIS");
                DocumentHeaderUpdate();
            }
        }

        public decimal? RemainDetailQty
        {
            get { return remainDetailQty; }
            set
            {
                if (remainDetailQty == value) return;
                remainDetailQty = value;
                OnPropertyChanged("RemainDetailQty");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored as given; not derived from RemainDetailQty or from any write-off value.
        /// </summary>
        public decimal? RemainTotalQty
        {
            get { return remainTotalQty; }
            set
            {
                if (remainTotalQty == value) return;
                remainTotalQty = value;
                OnPropertyChanged("RemainTotalQty");
                DocumentHeaderUpdate();
            }
        }

        public decimal? Sbor
        {
            get { return sbor; }
            set
            {
                if (sbor == value) return;
                sbor = value;
                OnPropertyChanged("Sbor");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Passes the supplier's ID, or null, to SupplierId; the object has no notice of its own.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Supplier Supplier
        {
            get { return supplier; }
            set
            {
                supplier = value;
                SupplierId = supplier == null ? (Guid?)null : supplier.ID;
            }
        }

        /// <summary>
        /// A direct write leaves supplier as it was, so Supplier can disagree with this key until
        /// it is set again.
        /// </summary>
        public Guid? SupplierId
        {
            get { return supplierId; }
            set
            {
                if (supplierId == value) return;
                supplierId = value;
                OnPropertyChanged("SupplierId");
                DocumentHeaderUpdate();
            }
        }

        public string TariffRateAttribute
        {
            get { return tariffRateAttribute; }
            set
            {
                if (tariffRateAttribute == value) return;
                tariffRateAttribute = value;
                OnPropertyChanged("TariffRateAttribute");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Same as ProductCatalogRef: guarded by ==, notified, with no header update and no key.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public TnvedDopCode TnvedDopCode
        {
            get { return tnvedDopCode; }
            set
            {
                if (tnvedDopCode == value) return;
                tnvedDopCode = value;
                OnPropertyChanged("TnvedDopCode");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public TnvedTree TnvedTree
        {
            get { return tnvedTree; }
            set
            {
                if (tnvedTree == value) return;
                tnvedTree = value;
                OnPropertyChanged("TnvedTree");
            }
        }

        /// <summary>
        /// Backs TnvedUnitStr. The change raises only TnvedUnit and does not mark the header.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Unit TnvedUnit
        {
            get { return tnvedUnit; }
            set
            {
                if (tnvedUnit == value) return;
                tnvedUnit = value;
                OnPropertyChanged("TnvedUnit");
            }
        }

        /// <summary>
        /// Mapped and reported to the header; TnvedUnityQtyRaw is a separate NotMapped value and
        /// does not follow it.
        /// </summary>
        public decimal? TnvedUnitQty
        {
            get { return tnvedUnitQty; }
            set
            {
                if (tnvedUnitQty == value) return;
                tnvedUnitQty = value;
                OnPropertyChanged("TnvedUnitQty");
                DocumentHeaderUpdate();
            }
        }

        [NotMapped]
        public decimal? TnvedUnityQtyRaw
        {
            get { return tnvedUnityQtyRaw; }
            set
            {
                if (tnvedUnityQtyRaw == value) return;
                tnvedUnityQtyRaw = value;
                OnPropertyChanged("TnvedUnityQtyRaw");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Stored as given; not computed from InvoiceCost or a quantity here.
        /// </summary>
        public decimal? TotalInvoicePrice
        {
            get { return totalInvoicePrice; }
            set
            {
                if (totalInvoicePrice == value) return;
                totalInvoicePrice = value;
                OnPropertyChanged("TotalInvoicePrice");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Passes the ID, or null, to TransportMarkID; an object with the ID already stored raises
        /// nothing.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public TransportMark TransportMark
        {
            get { return transportMark; }
            set
            {
                transportMark = value;
                TransportMarkID = transportMark == null ? (Guid?)null : transportMark.ID;
            }
        }

        public Guid? TransportMarkID
        {
            get { return transportMarkID; }
            set
            {
                if (transportMarkID == value) return;
                transportMarkID = value;
                OnPropertyChanged("TransportMarkID");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Passes the unit's ID, or null, to UnitId; a Unit with the same ID as before raises no
        /// notice.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Unit Unit
        {
            get { return unit; }
            set
            {
                unit = value;
                UnitId = unit == null ? (Guid?)null : unit.ID;
            }
        }

        /// <summary>
        /// Kept apart from BruttoWriteOff and G40NettoWriteOff; none of these setters keeps the
        /// others in step.
        /// </summary>
        public decimal? WeightWriteOff
        {
            get { return weightWriteOff; }
            set
            {
                if (weightWriteOff == value) return;
                weightWriteOff = value;
                OnPropertyChanged("WeightWriteOff");
                DocumentHeaderUpdate();
            }
        }
    }
}
