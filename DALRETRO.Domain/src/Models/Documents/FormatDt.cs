/*
 * Holds the settings of one document of this kind and keeps bound listeners informed through
 * OnPropertyChanged from EntityBase. Scalar fields and foreign-key ids are stored directly.
 * Related catalog objects sit in non-mapped properties whose setters write the matching id, so ids
 * follow the objects but not the other way round. Setting DocHeader builds Items and GroupItems
 * from it and forwards every header property change as a change of this object. Marking items are
 * persisted as JSON text and the expression list as XML text, while the Assign overloads and Clone
 * copy settings between instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.UserField;
using Newtonsoft.Json;
using DALRETRO.Domain.Expressions;

namespace DALRETRO.Domain.Models.Documents
{
    /// <summary>
    /// Most scalar setters compare against the stored value and raise a notification only on a real
    /// change, so assigning the same value twice notifies once; the catalog-object setters further
    /// down skip that check.
    /// </summary>
    public class FormatDt : EntityBase, IRegime, IExpressionDocument
    {
        /// <summary>
        /// Backing list for MarkingItems; assigning MarkingItemsJson replaces this instance rather
        /// than clearing it.
        /// </summary>
        private ObservableCollection<MarkingItem> markingItems;
        /// <summary>
        /// Both collections start empty, so a new instance never has a null MarkingItems and its
        /// MarkingItemsJson reads as an empty JSON array.
        /// </summary>
        public FormatDt()
        {
            this.FSExpenses = new ObservableCollection<FSExpense>();
            this.markingItems = new ObservableCollection<MarkingItem>();
        }

        /// <summary>
        /// Excluded from XML serialization, and neither the Assign overloads nor Clone copy it.
        /// </summary>
        [XmlIgnore]
        public ICollection<FSExpense> FSExpenses { get; set; }

        /// <summary>
        /// Text form of the marking items used for storage. The getter serializes the current list,
        /// or an empty one if the field is null. The setter turns null or "" into an empty list;
        /// otherwise it deserializes with markingJsonSettings and falls back to an empty list when
        /// the JSON is the literal null. Malformed JSON makes JsonConvert throw before the
        /// assignment, so the old list stays in place.
        /// </summary>
        public string MarkingItemsJson
        {
            get { return JsonConvert.SerializeObject(this.markingItems ?? new ObservableCollection<MarkingItem>()); }
            set { this.markingItems = string.IsNullOrEmpty(value) ? new ObservableCollection<MarkingItem>() : JsonConvert.DeserializeObject<ObservableCollection<MarkingItem>>(value, markingJsonSettings) ?? new ObservableCollection<MarkingItem>(); }
        }

        /// <summary>
        /// Read-only, so the whole list can only be swapped through MarkingItemsJson. That setter
        /// raises no change notification, so code holding the earlier collection instance keeps
        /// observing a list that is no longer the stored one.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public ObservableCollection<MarkingItem> MarkingItems
        {
            get { return this.markingItems; }
        }

        /// <summary>
        /// Private auto-property used as the backing store for IsWriteOffSpec.
        /// </summary>
        private bool _isWriteOffSpec { get; set; }
        public bool IsWriteOffSpec
        {
            get { return _isWriteOffSpec; }
            set
            {
                if (_isWriteOffSpec == value) return;
                _isWriteOffSpec = value;
                OnPropertyChanged("IsWriteOffSpec");
            }
        }

        /// <summary>
        /// Set to true by BeginSave and back to false by EndSave; being protected, derived types
        /// can read it to tell whether a save is in progress.
        /// </summary>
        protected bool InSaveState = false;

        /// <summary>
        /// Attached to the current DocHeader's PropertyChanged in the DocHeader setter. It
        /// re-raises the same property name on this object, so a change the header reports under
        /// some name reaches this document's listeners under that same name, not under "DocHeader".
        /// </summary>
        private void DocHeaderChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        private Guid? headerId;

        /// <summary>
        /// Written by the DocHeader setter; assigning it directly neither loads nor changes the
        /// header object.
        /// </summary>
        [XmlIgnore]
        public Guid? HeaderId
        {
            get { return this.headerId; }
            set
            {
                if (this.headerId != value)
                {
                    this.headerId = value;
                    OnPropertyChanged("HeaderId");
                }
            }
        }

        /// <summary>
        /// The foreign-key ids from here down to InvCostCurrencyId are written by the matching
        /// object-valued setters further below. Setting an id alone leaves the cached object
        /// untouched, so the two can disagree until the object setter runs again.
        /// </summary>
        private Guid? gtdRegimeId;
        public Guid? GtdRegimeId
        {
            get { return this.gtdRegimeId; }
            set
            {
                if (this.gtdRegimeId != value)
                {
                    this.gtdRegimeId = value;
                    OnPropertyChanged("GtdRegimeId");
                }
            }
        }

        private Guid? srcCountryId;
        public Guid? SrcCountryId
        {
            get { return this.srcCountryId; }
            set
            {
                if (this.srcCountryId != value)
                {
                    this.srcCountryId = value;
                    OnPropertyChanged("SrcCountryId");
                }
            }
        }

        private Guid? dstCountryId;
        public Guid? DstCountryId
        {
            get { return this.dstCountryId; }
            set
            {
                if (this.dstCountryId != value)
                {
                    this.dstCountryId = value;
                    OnPropertyChanged("DstCountryId");
                }
            }
        }

        private Guid? contrCountryId;
        public Guid? ContrCountryId
        {
            get { return this.contrCountryId; }
            set
            {
                if (this.contrCountryId != value)
                {
                    this.contrCountryId = value;
                    OnPropertyChanged("ContrCountryId");
                }
            }
        }

        private Guid? invCostCurrencyId;
        public Guid? InvCostCurrencyId
        {
            get { return this.invCostCurrencyId; }
            set
            {
                if (this.invCostCurrencyId != value)
                {
                    this.invCostCurrencyId = value;
                    OnPropertyChanged("InvCostCurrencyId");
                }
            }
        }

        /// <summary>
        /// Plain auto-property: unlike its neighbours it raises no change notification.
        /// </summary>
        public string ImportSchemaTag { get; set; }

        /// <summary>
        /// Persisted integer behind GroupingType. The cast there accepts any int, so a stored value
        /// with no matching enum member is still returned as that raw number.
        /// </summary>
        private int groupingTypeInt = 0;
        public int GroupingTypeInt
        {
            get { return this.groupingTypeInt; }
            set
            {
                if (this.groupingTypeInt != value)
                {
                    this.groupingTypeInt = value;
                    OnPropertyChanged("GroupingTypeInt");
                }
            }
        }

        private bool combineSameProducts = false;
        public bool CombineSameProducts
        {
            get { return this.combineSameProducts; }
            set
            {
                if (this.combineSameProducts != value)
                {
                    this.combineSameProducts = value;
                    OnPropertyChanged("CombineSameProducts");
                }
            }
        }
        #region Флаги отображения графы 26


        /// <summary>
        /// The ten VisibleAddExpensesN flags and the ten TitleAddExpensesN strings form parallel
        /// sets numbered 1 to 10. Both Assign overloads copy each one explicitly, so adding another
        /// pair means extending those methods too.
        /// </summary>
        private bool visibleAddExpenses1 = false;
        public bool VisibleAddExpenses1
        {
            get { return this.visibleAddExpenses1; }
            set
            {
                if (this.visibleAddExpenses1 != value)
                {
                    this.visibleAddExpenses1 = value;
                    OnPropertyChanged("VisibleAddExpenses1");
                }
            }
        }

        private bool visibleAddExpenses2 = false;
        public bool VisibleAddExpenses2
        {
            get { return this.visibleAddExpenses2; }
            set
            {
                if (this.visibleAddExpenses2 != value)
                {
                    this.visibleAddExpenses2 = value;
                    OnPropertyChanged("VisibleAddExpenses2");
                }
            }
        }

        private bool visibleAddExpenses3 = false;
        public bool VisibleAddExpenses3
        {
            get { return this.visibleAddExpenses3; }
            set
            {
                if (this.visibleAddExpenses3 != value)
                {
                    this.visibleAddExpenses3 = value;
                    OnPropertyChanged("VisibleAddExpenses3");
                }
            }
        }

        private bool visibleAddExpenses4 = false;
        public bool VisibleAddExpenses4
        {
            get { return this.visibleAddExpenses4; }
            set
            {
                if (this.visibleAddExpenses4 != value)
                {
                    this.visibleAddExpenses4 = value;
                    OnPropertyChanged("VisibleAddExpenses4");
                }
            }
        }

        private bool visibleAddExpenses5 = false;
        public bool VisibleAddExpenses5
        {
            get { return this.visibleAddExpenses5; }
            set
            {
                if (this.visibleAddExpenses5 != value)
                {
                    this.visibleAddExpenses5 = value;
                    OnPropertyChanged("VisibleAddExpenses5");
                }
            }
        }

        private bool visibleAddExpenses6 = false;
        public bool VisibleAddExpenses6
        {
            get { return this.visibleAddExpenses6; }
            set
            {
                if (this.visibleAddExpenses6 != value)
                {
                    this.visibleAddExpenses6 = value;
                    OnPropertyChanged("VisibleAddExpenses6");
                }
            }
        }

        private bool visibleAddExpenses7 = false;
        public bool VisibleAddExpenses7
        {
            get { return this.visibleAddExpenses7; }
            set
            {
                if (this.visibleAddExpenses7 != value)
                {
                    this.visibleAddExpenses7 = value;
                    OnPropertyChanged("VisibleAddExpenses7");
                }
            }
        }

        private bool visibleAddExpenses8 = false;
        public bool VisibleAddExpenses8
        {
            get { return this.visibleAddExpenses8; }
            set
            {
                if (this.visibleAddExpenses8 != value)
                {
                    this.visibleAddExpenses8 = value;
                    OnPropertyChanged("VisibleAddExpenses8");
                }
            }
        }

        private bool visibleAddExpenses9 = false;
        public bool VisibleAddExpenses9
        {
            get { return this.visibleAddExpenses9; }
            set
            {
                if (this.visibleAddExpenses9 != value)
                {
                    this.visibleAddExpenses9 = value;
                    OnPropertyChanged("VisibleAddExpenses9");
                }
            }
        }

        private bool visibleAddExpenses10 = false;
        public bool VisibleAddExpenses10
        {
            get { return this.visibleAddExpenses10; }
            set
            {
                if (this.visibleAddExpenses10 != value)
                {
                    this.visibleAddExpenses10 = value;
                    OnPropertyChanged("VisibleAddExpenses10");
                }
            }
        }
        #endregion
        #region Заголоки блока графы 26

        /// <summary>
        /// Titles start as empty strings rather than null; a null assigned later is stored and
        /// notified like any other value.
        /// </summary>
        private string titleAddExpenses1 = String.Empty;
        public string TitleAddExpenses1
        {
            get { return this.titleAddExpenses1; }
            set
            {
                if (this.titleAddExpenses1 != value)
                {
                    this.titleAddExpenses1 = value;
                    OnPropertyChanged("TitleAddExpenses1");
                }
            }
        }

        private string titleAddExpenses2 = String.Empty;
        public string TitleAddExpenses2
        {
            get { return this.titleAddExpenses2; }
            set
            {
                if (this.titleAddExpenses2 != value)
                {
                    this.titleAddExpenses2 = value;
                    OnPropertyChanged("TitleAddExpenses2");
                }
            }
        }

        private string titleAddExpenses3 = String.Empty;
        public string TitleAddExpenses3
        {
            get { return this.titleAddExpenses3; }
            set
            {
                if (this.titleAddExpenses3 != value)
                {
                    this.titleAddExpenses3 = value;
                    OnPropertyChanged("TitleAddExpenses3");
                }
            }
        }

        private string titleAddExpenses4 = String.Empty;
        public string TitleAddExpenses4
        {
            get { return this.titleAddExpenses4; }
            set
            {
                if (this.titleAddExpenses4 != value)
                {
                    this.titleAddExpenses4 = value;
                    OnPropertyChanged("TitleAddExpenses4");
                }
            }
        }

        private string titleAddExpenses5 = String.Empty;
        public string TitleAddExpenses5
        {
            get { return this.titleAddExpenses5; }
            set
            {
                if (this.titleAddExpenses5 != value)
                {
                    this.titleAddExpenses5 = value;
                    OnPropertyChanged("TitleAddExpenses5");
                }
            }
        }

        private string titleAddExpenses6 = String.Empty;
        public string TitleAddExpenses6
        {
            get { return this.titleAddExpenses6; }
            set
            {
                if (this.titleAddExpenses6 != value)
                {
                    this.titleAddExpenses6 = value;
                    OnPropertyChanged("TitleAddExpenses6");
                }
            }
        }

        private string titleAddExpenses7 = String.Empty;
        public string TitleAddExpenses7
        {
            get { return this.titleAddExpenses7; }
            set
            {
                if (this.titleAddExpenses7 != value)
                {
                    this.titleAddExpenses7 = value;
                    OnPropertyChanged("TitleAddExpenses7");
                }
            }
        }

        private string titleAddExpenses8 = String.Empty;
        public string TitleAddExpenses8
        {
            get { return this.titleAddExpenses8; }
            set
            {
                if (this.titleAddExpenses8 != value)
                {
                    this.titleAddExpenses8 = value;
                    OnPropertyChanged("TitleAddExpenses8");
                }
            }
        }

        private string titleAddExpenses9 = String.Empty;
        public string TitleAddExpenses9
        {
            get { return this.titleAddExpenses9; }
            set
            {
                if (this.titleAddExpenses9 != value)
                {
                    this.titleAddExpenses9 = value;
                    OnPropertyChanged("TitleAddExpenses9");
                }
            }
        }

        private string titleAddExpenses10 = String.Empty;
        public string TitleAddExpenses10
        {
            get { return this.titleAddExpenses10; }
            set
            {
                if (this.titleAddExpenses10 != value)
                {
                    this.titleAddExpenses10 = value;
                    OnPropertyChanged("TitleAddExpenses10");
                }
            }
        }
        #endregion
        #region Графа 31

        /// <summary>
        /// Only the first and third parts of the registration number are stored; the middle part
        /// comes from DocHeader.EventDate each time RegNumStringValue is read.
        /// </summary>
        private string regNum1 = String.Empty;
        public string RegNum1
        {
            get { return this.regNum1; }
            set
            {
                if (this.regNum1 != value)
                {
                    this.regNum1 = value;
                    OnPropertyChanged("RegNum1");
                    // RegNumStringValue is computed from this field, so its listeners are told to
                    // refresh too; RegNum3 does the same.
                    OnPropertyChanged("RegNumStringValue");
                }
            }
        }

        private string regNum3 = String.Empty;
        public string RegNum3
        {
            get { return this.regNum3; }
            set
            {
                if (this.regNum3 != value)
                {
                    this.regNum3 = value;
                    OnPropertyChanged("RegNum3");
                    OnPropertyChanged("RegNumStringValue");
                }
            }
        }
        #endregion

        private DateTime? expenseDate;
        public DateTime? ExpenseDate
        {
            get { return this.expenseDate; }
            set
            {
                if (this.expenseDate != value)
                {
                    this.expenseDate = value;
                    OnPropertyChanged("ExpenseDate");
                }
            }
        }

        /// <summary>
        /// Three-state; IsReserve treats null the same as false, and Clone resets it to null.
        /// </summary>
        private bool? isHeld;
        public bool? IsHeld
        {
            get { return this.isHeld; }
            set
            {
                if (this.isHeld != value)
                {
                    this.isHeld = value;
                    OnPropertyChanged("IsHeld");
                }
            }
        }

        private Guid? freeStoreID;
        public Guid? FreeStoreID
        {
            get { return this.freeStoreID; }
            set
            {
                if (this.freeStoreID != value)
                {
                    this.freeStoreID = value;
                    OnPropertyChanged("FreeStoreID");
                }
            }
        }

        /// <summary>
        /// Object counterpart of FreeStoreID; assigning null clears the id. The setter raises
        /// "FreeStore" even when the same object is assigned again, but raises "FreeStoreID" only
        /// if the id actually changes.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public FreeStore FreeStore
        {
            get { return this.freeStore; }
            set
            {
                this.freeStore = value;
                this.FreeStoreID = this.freeStore != null ? (Guid?)this.freeStore.ID : null;
                OnPropertyChanged("FreeStore");
            }
        }

        private FreeStore freeStore;

        private string orderNumber = string.Empty;
        public string OrderNumber
        {
            get { return this.orderNumber; }
            set
            {
                if (this.orderNumber != value)
                {
                    this.orderNumber = value;
                    OnPropertyChanged("OrderNumber");
                }
            }
        }

        private string consignor = string.Empty;
        public string Consignor
        {
            get { return this.consignor; }
            set
            {
                if (this.consignor != value)
                {
                    this.consignor = value;
                    OnPropertyChanged("Consignor");
                }
            }
        }

        /// <summary>
        /// Builds "part1/date/part3" with each stored part trimmed; a null part or a missing header
        /// gives an empty segment. For RegNum1 " 10005 ", no header and a null RegNum3, the result
        /// is "10005//". The date is formatted with the "ddMMyy" pattern under the current culture.
        /// A change notice for this value comes only from the RegNum1 and RegNum3 setters, not when
        /// the header or its EventDate changes.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public string RegNumStringValue
        {
            get
            {
                return $"{(this.regNum1 == null ? "" : this.regNum1.Trim())}/{(this.DocHeader != null ? this.DocHeader.EventDate.ToString("ddMMyy") : "")}/{(this.regNum3 == null ? "" : RegNum3.Trim())}";
            }
        }

        /// <summary>
        /// True only when IsHeld is exactly true and RegNum3 contains the literal substring
        /// "резерв". Contains is an ordinal, case-sensitive test, so a capitalised form does not
        /// match, and a null IsHeld gives false.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsReserve
        {
            get
            {
                return (this.isHeld == true && this.regNum3 != null && this.regNum3.Contains("резерв"));
            }
        }

        /// <summary>
        /// Typed view over GroupingTypeInt. Assigning here goes through that setter, so the
        /// notification raised is "GroupingTypeInt", not "GroupingType".
        /// </summary>
        [XmlIgnore]
        public FormatDTGroupType GroupingType
        {
            get { return (FormatDTGroupType)this.GroupingTypeInt; }
            set { this.GroupingTypeInt = (int)value; }
        }

        /// <summary>
        /// Writes the given currency onto every product in Items, passing a null currency through
        /// as is. Items exists only after a DocHeader has been set, so calling this earlier throws
        /// NullReferenceException.
        /// </summary>
        public void SetCurrencyOnProducts(Currency currencyValue)
        {
            foreach (var item in this.Items)
            {
                item.InvCurrency = currencyValue;
            }
        }

        /// <summary>
        /// Items and GroupItems are rebuilt from the header, with the flags true and false
        /// respectively, every time a non-null DocHeader is assigned. They are neither persisted
        /// nor cleared when the header is set to null.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public ProductItems Items { get; set; }

        [XmlIgnore]
        [NotMapped]
        public ProductItems GroupItems { get; set; }

        /// <summary>
        /// The three country setters store the object and write the matching id. They raise nothing
        /// under their own names, only the id setters' notices when the id changes.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Country ContractCountry
        {
            get { return this.country; }
            set
            {
                this.country = value;
                this.ContrCountryId = this.country != null ? (Guid?)this.country.ID : null;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country SourceCountry
        {
            get { return this.srcCountry; }
            set
            {
                this.srcCountry = value;
                this.SrcCountryId = this.srcCountry != null ? (Guid?)this.srcCountry.ID : null;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country DestCountry
        {
            get { return this.dstCountry; }
            set
            {
                this.dstCountry = value;
                this.DstCountryId = this.dstCountry != null ? (Guid?)this.dstCountry.ID : null;
            }
        }

        /// <summary>
        /// country backs ContractCountry, while srcCountry and dstCountry back SourceCountry and
        /// DestCountry.
        /// </summary>
        private Country country;
        private Country srcCountry;
        private Country dstCountry;

        /// <summary>
        /// Like InvCostCurrency below, this setter always raises its own name, while the id notice
        /// fires only when the id really changes.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public GtdRegime GtdRegime
        {
            get { return this.gtdRegime; }
            set
            {
                this.gtdRegime = value;
                this.GtdRegimeId = this.gtdRegime != null ? (Guid?)this.gtdRegime.ID : null;
                OnPropertyChanged("GtdRegime");
            }
        }

        private GtdRegime gtdRegime;

        [XmlIgnore]
        [NotMapped]
        public Currency InvCostCurrency
        {
            get { return this.currency; }
            set
            {
                this.currency = value;
                this.InvCostCurrencyId = this.currency != null ? (Guid?)this.currency.ID : null;
                OnPropertyChanged("InvCostCurrency");
            }
        }

        private Currency currency;

        private DocHeader docHeader = null;
        [SubClass]
        public DocHeader DocHeader
        {
            get { return this.docHeader; }
            set
            {
                // Detaches from the outgoing header before replacing it. Assigning the same header
                // again therefore leaves exactly one subscription, and a discarded header no
                // longer forwards its changes here.
                if (this.DocHeader != null)
                    this.DocHeader.PropertyChanged -= DocHeaderChanged;

                this.docHeader = value;
                // Only "HeaderId" is raised by this setter, and only when the id differs; no
                // "DocHeader" notification is sent.
                this.HeaderId = this.docHeader != null ? (Guid?)this.docHeader.ID : null;

                if (this.docHeader != null)
                {
                    // Each non-null assignment builds fresh collections, even for the same header,
                    // so references held to the previous Items or GroupItems no longer reflect
                    // this document.
                    this.Items = new ProductItems(this.docHeader, true);
                    this.GroupItems = new ProductItems(this.docHeader, false);
                    this.DocHeader.PropertyChanged += DocHeaderChanged;
                }
            }
        }

        /// <summary>
        /// Binding-facing wrapper for InvCostCurrency: besides storing the currency, it pushes it
        /// onto every product. The early return on an equal value means reselecting the current
        /// currency does not rewrite the products.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Currency InvCostCurrencyBind
        {
            get { return InvCostCurrency; }
            set
            {
                if (InvCostCurrency == value) return;
                InvCostCurrency = value;
                this.InvCostCurrencyId = this.InvCostCurrency != null ? (Guid?)this.InvCostCurrency.ID : null;
                // Items exists only after a DocHeader has been set. Without a header, Items is null
                // and there are no products to update.
                if (this.Items != null)
                    this.SetCurrencyOnProducts(this.InvCostCurrency);
                OnPropertyChanged("InvCostCurrencyBind");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public bool UseFLKCSExpense { get; set; }

        /// <summary>
        /// Created on first access through ExpressionList; code in this class can use the field
        /// directly only after that getter has run.
        /// </summary>
        private List<ExpressionInfo> expressionList;

        [XmlIgnore]
        [NotMapped]
        public List<ExpressionInfo> ExpressionList
        {
            get { return this.expressionList ?? (this.expressionList = new List<ExpressionInfo>()); }
        }

        /// <summary>
        /// No member of this class raises it except OnExpressionListChanged, so callers that change
        /// ExpressionList, including through Assign or ExpressionsMap, must call that method
        /// themselves.
        /// </summary>
        public event EventHandler ExpressionListChanged;
        public void OnExpressionListChanged()
        {
            ExpressionListChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// XML form of ExpressionList used for storage, with one Item element per entry under an
        /// Expressions root. With one entry whose Parameter is "A" and whose Expression is "B+1",
        /// the getter returns an Expressions element holding a single Item with those two
        /// attributes. A null Parameter or Expression makes the XAttribute constructor throw
        /// ArgumentNullException.
        /// </summary>
        public string ExpressionsMap
        {
            get
            {
                var xdoc = new XDocument();
                var root = new XElement("Expressions");
                xdoc.Add(root);
                foreach (var i in ExpressionList)
                    root.Add(new XElement("Item",
                        new XAttribute("Parameter", i.Parameter),
                        new XAttribute("Expression", i.Expression)
                    ));
                return xdoc.ToString();
            }
            set
            {
                // The list is cleared before parsing, so null or "" yields an empty list, and
                // malformed XML throws from Parse after the old entries are already gone.
                ExpressionList.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    var xdoc = XDocument.Parse(value);
                    // Only direct Item children of the root are read; an Item missing either
                    // attribute throws NullReferenceException on .Value.
                    foreach (var item in xdoc.Root.Elements("Item"))
                    {
                        var exp = new ExpressionInfo();
                        exp.Parameter = item.Attribute("Parameter").Value;
                        exp.Expression = item.Attribute("Expression").Value;

                        // An entry is kept only if the name from GetUserFieldName matches a public
                        // property of UserFieldsHelper.UserFieldsType, compared case-sensitively.
                        // Other entries are dropped silently, so a round trip through this
                        // property can shrink the list.
                        string userFieldName = exp.GetUserFieldName();
                        var userField = UserFieldsHelper.UserFieldsType.GetProperty(userFieldName);
                        // The field is non-null here because the Clear call above went through
                        // ExpressionList and created it.
                        if (userField != null)
                            this.expressionList.Add(exp);
                    }
                }
            }
        }

        /// <summary>
        /// Together with EndSave this brackets a save by toggling InSaveState. Each call forwards
        /// to whichever DocHeader is attached at that moment, so replacing the header in between
        /// means EndSave reaches a different header than BeginSave did.
        /// </summary>
        public void BeginSave()
        {
            this.InSaveState = true;
            if (this.DocHeader != null)
                this.DocHeader.BeginSave();
        }

        public void EndSave()
        {
            this.InSaveState = false;
            if (this.DocHeader != null)
                this.DocHeader.EndSave();
        }

        /// <summary>
        /// Copies settings from another instance into this one; ID, State, FSExpenses, marking
        /// items and UseFLKCSExpense are not copied. Catalog references go through their object
        /// setters, so the ids here are derived from the source's objects: if the source holds only
        /// ids with null objects, the copied ids become null.
        /// </summary>
        public void Assign(FormatDt entity)
        {
            this.GroupingTypeInt = entity.GroupingTypeInt;
            this.CombineSameProducts = entity.CombineSameProducts;
            this.IsWriteOffSpec = entity.IsWriteOffSpec;
            this.ContractCountry = entity.ContractCountry;
            this.SourceCountry = entity.SourceCountry;
            this.DestCountry = entity.DestCountry;
            this.GtdRegime = entity.GtdRegime;
            this.InvCostCurrency = entity.InvCostCurrency;
            // Each expression is copied into a new ExpressionInfo, so later edits to one
            // instance's entries do not affect the other; ExpressionListChanged is not raised.
            this.ExpressionList.Clear();
            foreach (var exp in entity.ExpressionList)
                this.expressionList.Add(new ExpressionInfo
                {
                    Parameter = exp.Parameter,
                    Expression = exp.Expression
                });
            // A new DocHeader receives a copy of the source's header, so the two documents do not
            // share one. Assigning it here also rebuilds Items and GroupItems and moves the
            // forwarding handler to the new header.
            var header = new DocHeader();
            header.Assign(entity.DocHeader);
            this.DocHeader = header;
            this.ImportSchemaTag = entity.ImportSchemaTag;
            this.VisibleAddExpenses1 = entity.VisibleAddExpenses1;
            this.VisibleAddExpenses2 = entity.VisibleAddExpenses2;
            this.VisibleAddExpenses3 = entity.VisibleAddExpenses3;
            this.VisibleAddExpenses4 = entity.VisibleAddExpenses4;
            this.VisibleAddExpenses5 = entity.VisibleAddExpenses5;
            this.VisibleAddExpenses6 = entity.VisibleAddExpenses6;
            this.VisibleAddExpenses7 = entity.VisibleAddExpenses7;
            this.VisibleAddExpenses8 = entity.VisibleAddExpenses8;
            this.VisibleAddExpenses9 = entity.VisibleAddExpenses9;
            this.VisibleAddExpenses10 = entity.VisibleAddExpenses10;
            this.TitleAddExpenses1 = entity.TitleAddExpenses1;
            this.TitleAddExpenses2 = entity.TitleAddExpenses2;
            this.TitleAddExpenses3 = entity.TitleAddExpenses3;
            this.TitleAddExpenses4 = entity.TitleAddExpenses4;
            this.TitleAddExpenses5 = entity.TitleAddExpenses5;
            this.TitleAddExpenses6 = entity.TitleAddExpenses6;
            this.TitleAddExpenses7 = entity.TitleAddExpenses7;
            this.TitleAddExpenses8 = entity.TitleAddExpenses8;
            this.TitleAddExpenses9 = entity.TitleAddExpenses9;
            this.TitleAddExpenses10 = entity.TitleAddExpenses10;
            this.RegNum1 = entity.RegNum1;
            this.RegNum3 = entity.RegNum3;
            this.ExpenseDate = entity.ExpenseDate;
            this.IsHeld = entity.IsHeld;
            // The FreeStore object is shared by reference, and its setter derives FreeStoreID from
            // it.
            this.FreeStore = entity.FreeStore;
            this.OrderNumber = entity.OrderNumber;
            this.Consignor = entity.Consignor;
        }

        /// <summary>
        /// Same copy as Assign(FormatDt) without the header step, so this instance keeps its
        /// current DocHeader, HeaderId, Items and GroupItems.
        /// </summary>
        public void AssignWithoutDocHeader(FormatDt entity)
        {
            this.GroupingTypeInt = entity.GroupingTypeInt;
            this.CombineSameProducts = entity.CombineSameProducts;
            this.IsWriteOffSpec = entity.IsWriteOffSpec;
            this.ContractCountry = entity.ContractCountry;
            this.SourceCountry = entity.SourceCountry;
            this.DestCountry = entity.DestCountry;
            this.GtdRegime = entity.GtdRegime;
            this.InvCostCurrency = entity.InvCostCurrency;
            this.ExpressionList.Clear();
            foreach (var exp in entity.ExpressionList)
                this.expressionList.Add(new ExpressionInfo
                {
                    Parameter = exp.Parameter,
                    Expression = exp.Expression
                });
            this.ImportSchemaTag = entity.ImportSchemaTag;
            this.VisibleAddExpenses1 = entity.VisibleAddExpenses1;
            this.VisibleAddExpenses2 = entity.VisibleAddExpenses2;
            this.VisibleAddExpenses3 = entity.VisibleAddExpenses3;
            this.VisibleAddExpenses4 = entity.VisibleAddExpenses4;
            this.VisibleAddExpenses5 = entity.VisibleAddExpenses5;
            this.VisibleAddExpenses6 = entity.VisibleAddExpenses6;
            this.VisibleAddExpenses7 = entity.VisibleAddExpenses7;
            this.VisibleAddExpenses8 = entity.VisibleAddExpenses8;
            this.VisibleAddExpenses9 = entity.VisibleAddExpenses9;
            this.VisibleAddExpenses10 = entity.VisibleAddExpenses10;
            this.TitleAddExpenses1 = entity.TitleAddExpenses1;
            this.TitleAddExpenses2 = entity.TitleAddExpenses2;
            this.TitleAddExpenses3 = entity.TitleAddExpenses3;
            this.TitleAddExpenses4 = entity.TitleAddExpenses4;
            this.TitleAddExpenses5 = entity.TitleAddExpenses5;
            this.TitleAddExpenses6 = entity.TitleAddExpenses6;
            this.TitleAddExpenses7 = entity.TitleAddExpenses7;
            this.TitleAddExpenses8 = entity.TitleAddExpenses8;
            this.TitleAddExpenses9 = entity.TitleAddExpenses9;
            this.TitleAddExpenses10 = entity.TitleAddExpenses10;
            this.RegNum1 = entity.RegNum1;
            this.RegNum3 = entity.RegNum3;
            this.ExpenseDate = entity.ExpenseDate;
            this.IsHeld = entity.IsHeld;
            this.FreeStore = entity.FreeStore;
            this.OrderNumber = entity.OrderNumber;
            this.Consignor = entity.Consignor;
        }

        /// <summary>
        /// Takes only the three countries, the regime and a copy of the header from a
        /// Specification; every other setting of this instance is left as it was.
        /// </summary>
        public void Assign(Specification entity)
        {
            this.ContractCountry = entity.ContractCountry;
            this.SourceCountry = entity.SourceCountry;
            this.DestCountry = entity.DestCountry;
            this.GtdRegime = entity.GtdRegime;
            var header = new DocHeader();
            header.Assign(entity.DocHeader);
            this.DocHeader = header;
        }

        /// <summary>
        /// Produces a separate instance with its own header copy through Assign, then takes over ID
        /// and State so it represents the same entity. IsHeld is reset to null after the copy, so a
        /// source whose IsReserve is true yields a clone whose IsReserve is false.
        /// </summary>
        public FormatDt Clone()
        {
            var res = new FormatDt();
            res.Assign(this);
            res.IsHeld = null;
            res.ID = this.ID;
            res.State = this.State;
            return res;
        }

        /// <summary>
        /// Being static, it is initialised before any instance exists, even though it is declared
        /// last. With NullValueHandling.Ignore, JSON properties set to null are skipped on reading
        /// and leave the MarkingItem defaults in place. Only the MarkingItemsJson setter uses it;
        /// the getter serializes with default settings.
        /// </summary>
        private static readonly JsonSerializerSettings markingJsonSettings =
            new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

    }
}
