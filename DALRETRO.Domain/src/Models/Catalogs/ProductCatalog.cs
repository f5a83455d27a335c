/*
 * Holds one product catalog entry as an entity that notifies on change. Scalar attributes live in
 * private fields. Most scalar setters raise the inherited OnPropertyChanged only when the new
 * value differs from the stored one. Lookup objects such as Country, Currency, Preference, Unit
 * and TnvedTree are marked NotMapped and kept beside their Guid? keys; assigning one writes its ID
 * through the matching key setter. A user-fields object is created once in the constructor and
 * exposed both as an object and as XML text through UserFieldsHelper. The two Assign overloads
 * copy values from a Product or another ProductCatalog, and they rely on TnvedTree being set
 * before the additional code values.
 */
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALRETRO.Domain.Models.Catalogs
{   
    /// <summary>
    /// Каталог: Продукты
    /// </summary>
    public class ProductCatalog : EntityBase, IProductDocs
    {       
        /// <summary>
        /// Backs DocumentID, whose setter has neither an equality check nor a change notification,
        /// unlike the other scalar properties.
        /// </summary>
        private Guid? documentId;        
        private string name;        
        private string manufacturer; 
        private Guid? manufacturerID;                
        private Guid? supplierId;      
        private string article;
        private string articleDT;
        private Guid? originCountryId;        
        private decimal? cost;                
        private Guid? costCurrencyId;                
        private string brand;
        private string model;
        private Guid? packingViewId;        
        private decimal? invoiceCost;
        private decimal? netto;
        private decimal? qtyTransp;
        private Guid? qtyTranspUnitId;
        private string groupAttr;                
        private Guid? prefSborId;                
        private Guid? prefDutyId;                
        private Guid? prefExciseId;                
        private Guid? prefNdsId;                
        private Guid? gtdRegimeId;                
        private Guid? invCostCurrencyId;                
        private decimal? nettoWp;
        private decimal? brutto;
        /// <summary>
        /// A nullable byte rather than a bool, so it can hold null or any value from 0 to 255;
        /// nothing in this class limits it to 0 or 1.
        /// </summary>
        private byte? isPacking;
        private int? packCount;
        private int? packCountPart;
        private int? indivPackCount;
        private Guid? indivPackId;     
        private string serialNum;
        private string trademark;
        private string gost;        
        private string grade;        
        private string grades4403;        
        private string kindOfWood;        
        private DateTime? releaseDate;
        private string dimension;
        private DateTime? yearOfConstruct;
        private int? engineVolume;
        private string vinCode;
        private string bodyNumber;
        private string engineNumber;
        private string chassisNumber;
        private string cabinNumber;
        private string energyType;
        private decimal? energyValue;
        private string energyEdIzm;
        private int? mileage;
        private string tnvedCode;
        private string dopCode;
        private Guid? unitId;
        private string goodyName;

        /// <summary>
        /// A plain int, so a new instance starts at 0; Assign(ProductCatalog) copies it, but
        /// Assign(Product) does not.
        /// </summary>
        private int countDocuments;

        /// <summary>
        /// Set once in the constructor and never replaced; UserFields reads and writes XML through
        /// this same instance, and both Assign overloads pass it to the helper as the target
        /// instead of swapping the reference.
        /// </summary>
        private readonly object userFieldsObject;

        /// <summary>
        /// Creates the user-fields object first, because the relay subscription below and every
        /// later use of UserFieldsObject depend on it.
        /// </summary>
        public ProductCatalog()
        {
            // The helper decides the concrete type; the rest of the class treats it as object and
            // uses it only through UserFieldsHelper and the optional INotifyPropertyChanged check
            // below.
            this.userFieldsObject = UserFieldsHelper.CreateObject();
            var uf = userFieldsObject as INotifyPropertyChanged;
            // If the created object raises PropertyChanged, any change inside it is relayed as a
            // change of UserFieldsObject on this entity; if it does not implement the interface,
            // edits to it produce no notification here.
            if (uf != null) uf.PropertyChanged += (o, e) => { DocumentHeaderUpdate(); };
        }

        /// <summary>
        /// Raises a change only for UserFieldsObject; both the constructor's relay and the
        /// ArticleDT setter call it, so listeners on UserFieldsObject also hear about ArticleDT
        /// edits.
        /// </summary>
        private void DocumentHeaderUpdate()
        {
            OnPropertyChanged(nameof(UserFieldsObject));
        }

        public Guid? DocumentID
        {
            get { return this.documentId; }
            set { this.documentId = value; }
        }              

        /// <summary>
        /// Name shows the pattern most scalar properties follow: return the field; do nothing when
        /// the new value equals the stored one; otherwise store it and raise OnPropertyChanged with
        /// the property's name.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                // String == is ordinal and case-sensitive, so changing "abc" to "ABC" counts as a
                // change and raises the event, while assigning the same text again raises nothing;
                // null and an empty string are treated as different values.
                if (name == value) return;
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }        

        public string Manufacturer
        {
            get => manufacturer;
            set
            {
                if (manufacturer == value) return;
                manufacturer = value;
                OnPropertyChanged(nameof(Manufacturer));
            }
        }        

        public Guid? ManufacturerID
        {
            get => manufacturerID;
            set
            {
                if (manufacturerID == value) return;
                manufacturerID = value;
                OnPropertyChanged(nameof(ManufacturerID));
            }
        }               

        public Guid? SupplierID
        {
            get => supplierId;
            set
            {            
                if (supplierId == value) return;                
                supplierId = value;
                // The event name passed here is the literal "SupplierId" with a lower-case d, not
                // nameof(SupplierID), so handlers that filter on property name receive that
                // spelling. Every Guid? key setter below, except ManufacturerID, passes a literal
                // in the same lower-case Id form.
                OnPropertyChanged("SupplierId");
            }
        }                

        public string Article
        {
            get => article;
            set
            {
                if (article == value) return;
                article = value;
                OnPropertyChanged(nameof(Article));
            }
        }        

        public string ArticleDT
        {
            get => articleDT;
            set
            {
                if (articleDT == value) return;
                articleDT = value;
                OnPropertyChanged(nameof(ArticleDT));
                // After the ArticleDT notification, a second event is raised for UserFieldsObject.
                // Because of the guard above, both fire only when the value actually changed.
                DocumentHeaderUpdate();
            }
        }             

        public Guid? OriginCountryID
        {
            get => originCountryId;
            set
            {
                if (originCountryId == value) return;                
                originCountryId = value;
                OnPropertyChanged("OriginCountryId");
            }
        }        

        public decimal? Cost
        {
            get => cost;
            set
            {
                // For nullable decimals, two nulls are equal, and null is not equal to a number.
                // Decimal equality ignores scale, so changing 1.0 to 1.00 returns here: the stored
                // value keeps 1.0 and no event is raised.
                if (cost == value) return;                
                cost = value;
                OnPropertyChanged(nameof(Cost));
            }
        }        

        public Guid? CostCurrencyID
        {
            get => costCurrencyId;
            set
            {
                if (costCurrencyId == value) return;
                costCurrencyId = value;
                OnPropertyChanged("CostCurrencyId");
            }
        }        

        public string Brand
        {
            get => brand;
            set
            {
                if (brand == value) return;                
                brand = value;
                OnPropertyChanged(nameof(Brand));
            }
        }        

        public string Model
        {
            get => model;
            set
            {
                if (model == value) return;                
                model = value;
                OnPropertyChanged(nameof(Model));
            }
        }        

        public Guid? PackingViewID
        {
            get => packingViewId;
            set
            {
                if (packingViewId == value) return;                
                packingViewId = value;
                OnPropertyChanged("PackingViewId");
            }
        }        

        public decimal? InvoiceCost
        {
            get => invoiceCost;
            set
            {
                if (invoiceCost == value) return;                
                invoiceCost = value;
                OnPropertyChanged(nameof(InvoiceCost));
            }
        }        
        
        public decimal? Netto
        {
            get => netto;
            set
            {
                if (netto == value) return;                
                netto = value;
                OnPropertyChanged(nameof(Netto));
            }
        }

        public decimal? QtyTransp
        {
            get => qtyTransp;
            set
            {
                if (qtyTransp == value) return;                
                qtyTransp = value;
                OnPropertyChanged(nameof(QtyTransp));
            }
        }        

        public Guid? QtyTranspUnitID
        {
            get => qtyTranspUnitId;
            set
            {
                if (qtyTranspUnitId == value) return;                
                qtyTranspUnitId = value;
                OnPropertyChanged("QtyTranspUnitId");
            }
        }        

        public string GroupAttr
        {
            get => groupAttr;
            set
            {
                if (groupAttr == value) return;                
                groupAttr = value;
                OnPropertyChanged(nameof(GroupAttr));
            }
        }                

        public Guid? PrefSborID
        {
            get => prefSborId;
            set
            {
                if (prefSborId == value) return;                
                prefSborId = value;
                OnPropertyChanged("PrefSborId");
            }
        }                

        public Guid? PrefDutyID
        {
            get => prefDutyId;
            set
            {
                if (prefDutyId == value) return;                
                prefDutyId = value;
                OnPropertyChanged("PrefDutyId");
            }
        }                

        public Guid? PrefExciseID
        {
            get => prefExciseId;
            set
            {
                if (prefExciseId == value) return;                
                prefExciseId = value;
                OnPropertyChanged("PrefExciseId");
            }
        }                

        public Guid? PrefNdsID
        {
            get => prefNdsId;
            set
            {
                if (prefNdsId == value) return;                
                prefNdsId = value;
                OnPropertyChanged("PrefNdsId");
            }
        }                

        public Guid? GtdRegimeID
        {
            get => gtdRegimeId;
            set
            {
                if (gtdRegimeId == value) return;                
                gtdRegimeId = value;
                OnPropertyChanged("GtdRegimeId");
            }
        }                

        public Guid? InvCostCurrencyID
        {
            get => invCostCurrencyId;
            set
            {
                if (invCostCurrencyId == value) return;                
                invCostCurrencyId = value;
                OnPropertyChanged("InvCostCurrencyId");
            }
        }        

        public decimal? NettoWp
        {
            get => nettoWp;
            set
            {
                if (nettoWp == value) return;                
                nettoWp = value;
                OnPropertyChanged(nameof(NettoWp));
            }
        }        

        public decimal? Brutto
        {
            get => brutto;
            set
            {
                if (brutto == value) return;                
                brutto = value;
                OnPropertyChanged(nameof(Brutto));
            }
        }        

        public byte? IsPacking
        {
            get => isPacking;
            set
            {
                if (isPacking == value) return;                
                isPacking = value;
                OnPropertyChanged(nameof(IsPacking));
            }
        }        

        public int? PackCount
        {
            get => packCount;
            set
            {
                if (packCount == value) return;                
                packCount = value;
                OnPropertyChanged(nameof(PackCount));
            }
        }        

        public int? PackCountPart
        {
            get => packCountPart;
            set
            {
                if (packCountPart == value) return;                
                packCountPart = value;
                OnPropertyChanged(nameof(PackCountPart));
            }
        }        

        public int? IndivPackCount
        {
            get => indivPackCount;
            set
            {
                if (indivPackCount == value) return;                
                indivPackCount = value;
                OnPropertyChanged(nameof(IndivPackCount));
            }
        }        

        public Guid? IndivPackID
        {
            get => indivPackId;
            set
            {
                if (indivPackId == value) return;                
                indivPackId = value;
                OnPropertyChanged("IndivPackId");
            }
        }     

        public string SerialNum
        {
            get => serialNum;
            set
            {
                if (serialNum == value) return;
                serialNum = value;
                OnPropertyChanged(nameof(SerialNum));
            }
        }        

        public string Trademark
        {
            get => trademark;
            set
            {
                if (trademark == value) return;
                trademark = value;
                OnPropertyChanged(nameof(Trademark));
            }
        }        

        public string Gost
        {
            get => gost;
            set
            {
                if (gost == value) return;
                gost = value;
                OnPropertyChanged(nameof(Gost));
            }
        }                

        public string Grade
        {
            get => grade;
            set
            {
                if (grade == value) return;
                grade = value;
                OnPropertyChanged(nameof(Grade));
            }
        }                

        public string Grades4403
        {
            get => grades4403;
            set
            {
                if (grades4403 == value) return;
                grades4403 = value;
                OnPropertyChanged(nameof(Grades4403));
            }
        }                

        public string KindOfWood
        {
            get => kindOfWood;
            set
            {
                if (kindOfWood == value) return;
                kindOfWood = value;
                OnPropertyChanged(nameof(KindOfWood));
            }
        }        

        public DateTime? ReleaseDate
        {
            get => releaseDate;
            set
            {
                // DateTime equality compares ticks only, so assigning a value for the same instant
                // with a different Kind is ignored, and the old Kind is kept.
                if (releaseDate == value) return;                
                releaseDate = value;
                OnPropertyChanged(nameof(ReleaseDate));
            }
        }        

        public string Dimension
        {
            get => dimension;
            set
            {
                if (dimension == value) return;
                dimension = value;
                OnPropertyChanged(nameof(Dimension));
            }
        }        

        public DateTime? YearOfConstruct
        {
            get => yearOfConstruct;
            set
            {
                // Stored as a full nullable DateTime rather than a year number, so the ticks-only
                // comparison above applies here too.
                if (yearOfConstruct == value) return;                
                yearOfConstruct = value;
                OnPropertyChanged(nameof(YearOfConstruct));
            }
        }        

        public int? EngineVolume
        {
            get => engineVolume;
            set
            {
                if (engineVolume == value) return;                
                engineVolume = value;
                OnPropertyChanged(nameof(EngineVolume));
            }
        }        

        public string VinCode
        {
            get => vinCode;
            set
            {
                if (vinCode == value) return;
                vinCode = value;
                OnPropertyChanged(nameof(VinCode));
            }
        }        

        public string BodyNumber
        {
            get => bodyNumber;
            set
            {
                if (bodyNumber == value) return;
                bodyNumber = value;
                OnPropertyChanged(nameof(BodyNumber));
            }
        }        

        public string EngineNumber
        {
            get => engineNumber;
            set
            {
                if (engineNumber == value) return;
                engineNumber = value;
                OnPropertyChanged(nameof(EngineNumber));
            }
        }        

        public string ChassisNumber
        {
            get => chassisNumber;
            set
            {
                if (chassisNumber == value) return;
                chassisNumber = value;
                OnPropertyChanged(nameof(ChassisNumber));
            }
        }        

        public string CabinNumber
        {
            get => cabinNumber;
            set
            {
                if (cabinNumber == value) return;
                cabinNumber = value;
                OnPropertyChanged(nameof(CabinNumber));
            }
        }        

        public string EnergyType
        {
            get => energyType;
            set
            {
                if (energyType == value) return;
                energyType = value;
                OnPropertyChanged(nameof(EnergyType));
            }
        }        

        public decimal? EnergyValue
        {
            get => energyValue;
            set
            {
                if (energyValue == value) return;                
                energyValue = value;
                OnPropertyChanged(nameof(EnergyValue));
            }
        }        

        public string EnergyEdIzm
        {
            get => energyEdIzm;
            set
            {
                if (energyEdIzm == value) return;
                energyEdIzm = value;
                OnPropertyChanged(nameof(EnergyEdIzm));
            }
        }        

        public int? Mileage
        {
            get => mileage;
            set
            {
                if (mileage == value) return;                
                mileage = value;
                OnPropertyChanged(nameof(Mileage));
            }
        }        

        public string TnvedCode
        {
            get => tnvedCode;
            set
            {
                if (tnvedCode == value) return;
                tnvedCode = value;
                OnPropertyChanged(nameof(TnvedCode));
            }
        }        

        public string DopCode
        {
            get => dopCode;
            set
            {                
                // DopCode is also written by the TnvedTree setter, which resets it to empty, and
                // by the TnvedDopCode setter, which takes the object's Code. Assigning it directly
                // leaves the stored TnvedDopCode object untouched, so the text and the object can
                // hold different codes.
                if (dopCode == value) return;
                dopCode = value;
                OnPropertyChanged(nameof(DopCode));
            }
        }        

        public Guid? UnitID
        {
            get => unitId;
            set
            {
                // The TnvedTree setter bypasses this property and writes the unitId field
                // directly, so those changes raise no "UnitId" event; only direct assignments and
                // the TnvedUnit setter pass through here.
                if (unitId == value) return;                
                unitId = value;
                OnPropertyChanged("UnitId");
            }
        }

        public string GoodyName
        {
            get { return goodyName; }
            set
            {
                if (goodyName == value) return;
                goodyName = value;
                OnPropertyChanged(nameof(GoodyName));
            }
        }

        /// <summary>
        /// Returns the instance created in the constructor; NotMapped excludes it from mapping,
        /// while UserFields, which has no such attribute, carries the same data as XML text.
        /// </summary>
        [NotMapped]
        public object UserFieldsObject => userFieldsObject;

        public string UserFields
        {
            // The XML is produced on every read, so each get reflects the object's current state
            // rather than a cached string.
            get { return UserFieldsHelper.GetXmlObject(this.userFieldsObject); }
            set
            {
                // The XML is loaded into the existing object instead of a new one, so references
                // to UserFieldsObject held elsewhere still point at the live data. With no
                // equality check, the UserFields event fires on every assignment, even when the
                // text is identical.
                UserFieldsHelper.LoadObjectFromXml(this.userFieldsObject, value);
                OnPropertyChanged(nameof(UserFields));
            }
        }

        /// <summary>
        /// Количество использовано в документах
        /// </summary>
        public int CountDocuments
        {
            get { return countDocuments; }
            set
            {
                if (countDocuments == value) return;
                countDocuments = value;
                OnPropertyChanged(nameof(CountDocuments));
            }
        }

        #region Зависимые объекты

        /// <summary>
        /// Each lookup object below sits in its own field beside the key it feeds. Nothing in this
        /// class fills an object from its key, so if only the key was set, the object stays null
        /// until someone assigns it.
        /// </summary>
        private Country country;
        /// <summary>
        /// Страна происхождения
        /// </summary>
        [NotMapped]
        public Country Country
        {
            get { return country; }
            set
            {
                country = value;
                // Assigning the object always overwrites OriginCountryID: null clears it,
                // otherwise the country's ID is used. The key setter raises its own event only if
                // the value changed, and no event is raised for Country itself.
                OriginCountryID = country == null ? default(Guid?) : country.ID;

            }
        }

        private Currency currency;
        /// <summary>
        /// Валюта стоимости
        /// </summary>
        [NotMapped]
        public Currency Currency
        {
            get { return currency; }
            set 
            {
                currency = value;
                // Currency feeds CostCurrencyID, while InvCurrency below feeds InvCostCurrencyID;
                // both take Currency objects, so which property is assigned decides which key
                // changes.
                CostCurrencyID = currency == null ? default(Guid?) : currency.ID;
            }
        }

        private Currency invCurrency;
        /// <summary>
        /// Валюта стоимости по счету
        /// </summary>
        [NotMapped]
        public Currency InvCurrency
        {
            get { return invCurrency; }
            set 
            { 
                invCurrency = value;
                InvCostCurrencyID = invCurrency == null ? default(Guid?) : invCurrency.ID;
            }
        }

        private GtdRegime gtdRegime;
        /// <summary>
        /// Таможенный режим
        /// </summary>
        [NotMapped]
        public GtdRegime GtdRegime
        {
            get { return gtdRegime; }
            set 
            { 
                gtdRegime = value;
                GtdRegimeID = gtdRegime == null ? default(Guid?) : gtdRegime.ID;
            }
        }

        private PackingView indivPack;
        /// <summary>
        /// Индивидуальная упаковка
        /// </summary>
        [NotMapped]
        public PackingView IndivPack
        {
            get { return indivPack; }
            set 
            { 
                indivPack = value;
                IndivPackID = indivPack == null ? default(Guid?) : indivPack.ID;
            }
        }

        private PackingView packType;
        /// <summary>
        /// Вид упаковки
        /// </summary>
        [NotMapped]
        public PackingView PackType
        {
            get { return packType; }
            set 
            { 
                packType = value;
                // PackType writes PackingViewID, while IndivPack above writes IndivPackID, though
                // both hold PackingView objects.
                PackingViewID = packType == null ? default(Guid?) : packType.ID;
            }
        }

        /// <summary>
        /// Each of the four Preference properties feeds its own key: PreferenceExcice feeds
        /// PrefExciseID, PreferenceNds feeds PrefNdsID, PreferenceDuty feeds PrefDutyID and
        /// PreferenceSbor feeds PrefSborID.
        /// </summary>
        private Preference preferenceExcice;        
        /// <summary>
        /// Льгота по акцизу
        /// </summary>
        [NotMapped]
        public Preference PreferenceExcice
        {
            get { return preferenceExcice; }
            set
            {
                preferenceExcice = value;
                PrefExciseID = preferenceExcice == null ? default(Guid?) : preferenceExcice.ID;
            }
        }

        private Preference preferenceNds;
        /// <summary>
        /// Льгота по НДС
        /// </summary>
        [NotMapped]
        public Preference PreferenceNds
        {
            get { return preferenceNds; }
            set
            {
                preferenceNds = value;
                PrefNdsID = preferenceNds == null ? default(Guid?) : preferenceNds.ID;
            }
        }       

        private Preference preferenceDuty;
        /// <summary>
        /// Льгота по пошлине
        /// </summary>
        [NotMapped]
        public Preference PreferenceDuty
        {
            get { return preferenceDuty; }
            set
            {
                preferenceDuty = value;
                PrefDutyID = preferenceDuty == null ? default(Guid?) : preferenceDuty.ID;
            }
        }

        private Preference preferenceSbor;
        /// <summary>
        /// Льгота по сборам
        /// </summary>
        [NotMapped]
        public Preference PreferenceSbor
        {
            get { return preferenceSbor; }
            set
            {
                preferenceSbor = value;
                PrefSborID = preferenceSbor == null ? default(Guid?) : preferenceSbor.ID;
            }
        }

        private Supplier supplier;
        /// <summary>
        /// Поставщик 
        /// </summary>
        [NotMapped]
        public Supplier Supplier
        {
            get { return supplier; }
            set
            {
                supplier = value;
                SupplierID = supplier == null ? default(Guid?) : supplier.ID;
            }
        }

        /// <summary>
        /// Unlike the other lookup objects, TnvedTree's setter changes several fields at once and
        /// raises an event for itself.
        /// </summary>
        private TnvedTree tnvedTree;
        /// <summary>
        /// Код ТН ВЭД
        /// </summary>
        [NotMapped]
        public TnvedTree TnvedTree
        {
            get { return tnvedTree; }
            set
            {
                // There is no equality check, so assigning the same tree again still clears
                // DopCode and the TnvedDopCode object and raises the TnvedTree event.
                tnvedTree = value;
                if(tnvedTree == null)
                {
                    // With a null tree, the unit key and unit object are cleared through their
                    // fields, so no UnitId or TnvedUnit event fires, and tnvedCode keeps whatever
                    // value it already had.
                    unitId = null;
                    tnvedUnit = null;
                }
                else
                {
                    // Code, UnitId and Unit are copied straight into the fields, bypassing the
                    // TnvedCode, UnitID and TnvedUnit setters and their notifications. TnvedCode
                    // therefore shows the tree's code, but listeners on TnvedCode are not told.
                    tnvedCode = tnvedTree.Code;
                    unitId = tnvedTree.UnitId;
                    tnvedUnit = tnvedTree.Unit;
                }
                // сбрасываем доп.код - он должен быть новым
                DopCode = string.Empty;
                // The object is cleared through the field, so no TnvedDopCode event fires;
                // DopCode, set just above through its property, raises one only if it was not
                // already empty.
                tnvedDopCode = null;

                // Raised last, once the dependent fields are consistent, so a handler that reads
                // TnvedCode, UnitID or DopCode sees the new tree's values.
                OnPropertyChanged(nameof(TnvedTree));
            }
        }

        private TnvedDopCode tnvedDopCode;
        /// <summary>
        /// Значение доп. кода ТН ВЭД     
        /// </summary>
        [NotMapped]
        public TnvedDopCode TnvedDopCode
        {
            get { return tnvedDopCode; }
            set
            {
                tnvedDopCode = value;
                // A null dop code object leaves DopCode as it was; only a non-null object
                // overwrites the text. The TnvedDopCode event is raised in both cases.
                if(tnvedDopCode != null)
                {
                    DopCode = tnvedDopCode.Code;
                }
                OnPropertyChanged(nameof(TnvedDopCode));
            }
        }

        private Unit unit;
        /// <summary>
        /// Единица измерения кол-ва транспортировки
        /// </summary>
        [NotMapped]
        public Unit Unit
        {
            get { return unit; }
            set
            {
                unit = value;
                // Unit feeds QtyTranspUnitID, not UnitID; the key for the TN VED unit is handled
                // by TnvedUnit below.
                QtyTranspUnitID = unit == null ? default(Guid?) : unit.ID;
            }
        }

        private Unit tnvedUnit;
        /// <summary>
        /// Единица измерения по ТН ВЭД
        /// </summary>
        [NotMapped]
        public Unit TnvedUnit
        {
            get { return tnvedUnit; }
            set
            {
                tnvedUnit = value;
                // Goes through UnitID, so unlike the TnvedTree setter this raises a "UnitId" event
                // when the key changes; null clears the key.
                UnitID = tnvedUnit == null ? default(Guid?) : tnvedUnit.ID;
            }
        }
        #endregion

        /// <summary>
        /// Установка данных из переданного объекта
        /// </summary>        
        public void Assign(Product entity)
        {            
            // Copies only the descriptive and TN VED values from a Product. Costs, weights,
            // packaging, vehicle data, the non-TN VED lookups, DocumentID and CountDocuments stay
            // as they were. A null entity throws a NullReferenceException when its first property
            // is read.
            this.Name = entity.Name;
            this.Manufacturer = entity.Manufacturer;            
            this.Article = entity.Article;
            this.ArticleDT = entity.ArticleDT;                                 
            this.Brand = entity.Brand;
            this.Model = entity.Model;                        
            // TnvedTree must be set before the code values, because its setter blanks DopCode and
            // the dop code object, and the assignments after it restore them. For example, with a
            // source DopCode of "10": setting the tree empties DopCode, TnvedDopCode then sets it
            // from its Code if the object is non-null, and the final DopCode assignment brings
            // back "10".
            this.TnvedTree = entity.TnvedTree;
            this.TnvedCode = entity.TnvedCode;
            this.TnvedDopCode = entity.TnvedDopCode;
            this.DopCode = entity.DopCode;            
            // Comes after TnvedTree, so the source's unit object decides UnitID and overrides the
            // tree's UnitId; a null TnvedUnit on the source therefore clears UnitID even when the
            // tree carries one.
            this.TnvedUnit = entity.TnvedUnit;
            this.GoodyName = entity.GoodyName;
            // This entity's own user-fields object is passed as the target, so the reference
            // created in the constructor stays in place.
            UserFieldsHelper.CopyData(entity.UserFieldsObject, this.UserFieldsObject);
        }

        /// <summary>
        /// Copies nearly every value from another catalog entry but leaves DocumentID untouched.
        /// Lookup keys, apart from ManufacturerID, are not copied as values; they are rebuilt from
        /// the source's lookup objects through the object setters.
        /// </summary>
        public void Assign(ProductCatalog entity)
        {           

            this.Name = entity.Name;
            this.Manufacturer = entity.Manufacturer;            
            // Reads the source's private field, which a method of the same class may access; this
            // is the only Guid? key copied directly rather than through a lookup object.
            this.ManufacturerID = entity.manufacturerID;            
            this.Article = entity.Article;
            this.ArticleDT = entity.ArticleDT;
            this.Cost = entity.Cost;                        
            this.Brand = entity.Brand;
            this.Model = entity.Model;            
            this.InvoiceCost = entity.InvoiceCost;
            this.Netto = entity.Netto;
            this.QtyTransp = entity.QtyTransp;
            this.GroupAttr = entity.GroupAttr;            
            this.NettoWp = entity.NettoWp;
            this.Brutto = entity.Brutto;
            this.IsPacking = entity.IsPacking;
            this.PackCount = entity.PackCount;
            this.PackCountPart = entity.PackCountPart;
            this.IndivPackCount = entity.IndivPackCount;
            this.SerialNum = entity.SerialNum;
            this.Trademark = entity.Trademark;
            this.Gost = entity.Gost;            
            this.Grade = entity.Grade;            
            this.Grades4403 = entity.Grades4403;            
            this.KindOfWood = entity.KindOfWood;            
            this.ReleaseDate = entity.ReleaseDate;
            this.Dimension = entity.Dimension;
            this.YearOfConstruct = entity.YearOfConstruct;
            this.EngineVolume = entity.EngineVolume;
            this.VinCode = entity.VinCode;
            this.BodyNumber = entity.BodyNumber;
            this.EngineNumber = entity.EngineNumber;
            this.ChassisNumber = entity.ChassisNumber;
            this.CabinNumber = entity.CabinNumber;
            this.EnergyType = entity.EnergyType;
            this.EnergyValue = entity.EnergyValue;
            this.EnergyEdIzm = entity.EnergyEdIzm;
            this.Mileage = entity.Mileage;
            // Keys follow the source's objects, not its key properties. If the source has
            // OriginCountryID set but Country null, this entry ends with OriginCountryID null; the
            // same holds for each lookup pair down to Unit and TnvedUnit.
            this.Country = entity.Country;
            this.Currency = entity.Currency;
            this.InvCurrency = entity.InvCurrency;
            this.GtdRegime = entity.GtdRegime;
            this.IndivPack = entity.IndivPack;
            this.PackType = entity.PackType;
            this.PreferenceExcice = entity.PreferenceExcice;
            this.PreferenceNds = entity.PreferenceNds;
            this.PreferenceDuty = entity.PreferenceDuty;
            this.PreferenceSbor = entity.PreferenceSbor;
            this.Supplier = entity.Supplier;
            // TnvedDopCode and TnvedCode come after TnvedTree, so the tree's reset of the
            // additional code is undone. DopCode is assigned last of these, so the source's text
            // wins over the dop code object's Code.
            this.TnvedTree = entity.TnvedTree;
            this.TnvedDopCode = entity.TnvedDopCode;
            this.TnvedCode = entity.TnvedCode;
            this.DopCode = entity.DopCode;
            this.Unit = entity.Unit;
            // TnvedTree has already set UnitID from the tree's UnitId; this replaces it with the
            // source TnvedUnit's ID, or with null when that object is null.
            this.TnvedUnit = entity.TnvedUnit;
            // Copied as a plain value; nothing here recalculates the usage count.
            this.CountDocuments = entity.CountDocuments;
            this.GoodyName = entity.GoodyName;
            // Runs last, after the ArticleDT assignment above may already have raised a
            // UserFieldsObject event of its own.
            UserFieldsHelper.CopyData(entity.UserFieldsObject, this.UserFieldsObject);
        }
    }
}
