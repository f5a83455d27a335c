/*
 * Holds a warehouse declaration's header values, its goods lines and per-document settings, and
 * tracks edits to them. Each stored setter skips an equal value, stores the new one and calls the
 * overridden OnPropertyChanged, which lets EntityBase move an Unchanged entity to Modified and
 * raise PropertyChanged, then sets IsChanged. Some values are derived rather than stored:
 * DocumentStatus wraps DocumentStatusInt, GtdRegistryNumberStringValue formats the three number
 * parts, and UserFieldsInfo lazily parses the UserFields XML and is dropped whenever that string
 * changes. Ten numbered title and visibility properties for additional expenses share two arrays
 * through SetTitle and SetVisible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using DALRETRO.Domain.Enum;

namespace DALRETRO.Domain.Models.Vsklad
{
    /// <summary>
    /// Warehouse declaration with its goods lines; registered by the three parts of the
    /// declaration number.
    /// </summary>
    public class Document : EntityBase
    {
        /// <summary>
        /// The registry parts 1 and 3, the parties and the procedure start as empty strings, the
        /// other reference fields as null; the setters still accept null, which is why
        /// GtdRegistryNumberStringValue guards against it.
        /// </summary>
        private string gtdRegistryNumber1 = string.Empty;
        private DateTime? gtdRegistryNumber2;
        private string gtdRegistryNumber3 = string.Empty;
        private string consignor = string.Empty;
        private string consignee = string.Empty;
        private string customsProcedure = string.Empty;
        private Guid? specificationID;
        private int documentType;

        private string bin;
        private string correctionNumber;
        private int? documentStatusInt;
        private string specificationNumber;
        private DateTime? specificationDate;
        private string dtComment;
        private DateTime? executionDate;
        private string customsModeCode;
        private string contractCurrencyCode;
        private decimal? contractCurrencyRate;
        private decimal? totalCustCost;
        private decimal? totalInvoiceAmount;
        private decimal? rateDT;
        private string wtoSign;
        private string g26;
        private bool isCalculatedPayments;
        private string userFields;
        private List<UserFieldInfo> userFieldsInfo;
        /// <summary>
        /// Backing stores for TitleAddExpenses to TitleAddExpenses9 and VisibleAddExpenses to
        /// VisibleAddExpenses9; slot 0 serves the unsuffixed property, so the ten slots 0 to 9 each
        /// belong to exactly one property.
        /// </summary>
        private readonly string[] titleAddExpenses = new string[10];
        private readonly bool[] visibleAddExpenses = new bool[10];

        /// <summary>
        /// Fills the collections directly, without OnPropertyChanged, so a new document starts with
        /// IsChanged false and in the Added state set by EntityBase.
        /// </summary>
        public Document()
        {
            Products = new ObservableCollection<Product>();
            G44DocList = new List<G44Doc>();
            VskladUserFields = new VskladUserFieldsHelper();
        }

        /// <summary>
        /// Starts as an ObservableCollection, but the setter takes any ICollection; adding or
        /// removing lines goes through no setter here, so it neither sets IsChanged nor changes
        /// State.
        /// </summary>
        public virtual ICollection<Product> Products { get; set; }

        /// <summary>
        /// Set when the declaration was edited and not saved yet.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsChanged { get; set; }

        public string GtdRegistryNumber1
        {
            get { return gtdRegistryNumber1; }
            // Setter pattern shared by the stored properties: an equal value returns before any
            // notification, so assigning the current value leaves State and IsChanged untouched.
            set { if (gtdRegistryNumber1 == value) return; gtdRegistryNumber1 = value; OnPropertyChanged("GtdRegistryNumber1"); }
        }

        public DateTime? GtdRegistryNumber2
        {
            get { return gtdRegistryNumber2; }
            set { if (gtdRegistryNumber2 == value) return; gtdRegistryNumber2 = value; OnPropertyChanged("GtdRegistryNumber2"); }
        }

        public string GtdRegistryNumber3
        {
            get { return gtdRegistryNumber3; }
            set { if (gtdRegistryNumber3 == value) return; gtdRegistryNumber3 = value; OnPropertyChanged("GtdRegistryNumber3"); }
        }

        public string Consignor
        {
            get { return consignor; }
            set { if (consignor == value) return; consignor = value; OnPropertyChanged("Consignor"); }
        }

        public string Consignee
        {
            get { return consignee; }
            set { if (consignee == value) return; consignee = value; OnPropertyChanged("Consignee"); }
        }

        public string CustomsProcedure
        {
            get { return customsProcedure; }
            set { if (customsProcedure == value) return; customsProcedure = value; OnPropertyChanged("CustomsProcedure"); }
        }

        /// <summary>
        /// Kind of declaration (VskladDocumentType as a number).
        /// </summary>
        public int DocumentType
        {
            get { return documentType; }
            set { if (documentType == value) return; documentType = value; OnPropertyChanged("DocumentType"); }
        }

        /// <summary>
        /// The specification the declaration was built from.
        /// </summary>
        public Guid? SpecificationID
        {
            get { return specificationID; }
            set { if (specificationID == value) return; specificationID = value; OnPropertyChanged("SpecificationID"); }
        }

        /// <summary>
        /// An edit of a stored value marks the declaration as changed.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            // Base runs first, so State moves from Unchanged to Modified before PropertyChanged
            // handlers run; IsChanged is set only afterwards, so those handlers still see its old
            // value. Nothing in this class clears IsChanged again.
            base.OnPropertyChanged(propertyName);
            IsChanged = true;
        }

        /// <summary>
        /// BIN of the licence owner the declaration was loaded for.
        /// </summary>
        public string BIN
        {
            get { return bin; }
            set { if (bin == value) return; bin = value; OnPropertyChanged("BIN"); }
        }

        public string CorrectionNumber
        {
            get { return correctionNumber; }
            set { if (correctionNumber == value) return; correctionNumber = value; OnPropertyChanged("CorrectionNumber"); }
        }

        /// <summary>
        /// Stored cost-calculation status (CostCalcDocumentStatus as a number).
        /// </summary>
        public int? DocumentStatusInt
        {
            get { return documentStatusInt; }
            set
            {
                // The second notification lets bindings on the derived DocumentStatus refresh; the
                // first call has already made State Modified, so this one only raises the event
                // and sets IsChanged once more.
                if (documentStatusInt == value) return;
                documentStatusInt = value;
                OnPropertyChanged("DocumentStatusInt");
                OnPropertyChanged("DocumentStatus");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public CostCalcDocumentStatus DocumentStatus
        {
            // A null stored status reads as the enum member with value 0; setting DocumentStatus
            // always stores a non-null number through the DocumentStatusInt setter, raising both
            // notifications.
            get { return (CostCalcDocumentStatus)(documentStatusInt ?? 0); }
            set { DocumentStatusInt = (int)value; }
        }

        public string SpecificationNumber
        {
            get { return specificationNumber; }
            set { if (specificationNumber == value) return; specificationNumber = value; OnPropertyChanged("SpecificationNumber"); }
        }

        public DateTime? SpecificationDate
        {
            get { return specificationDate; }
            set { if (specificationDate == value) return; specificationDate = value; OnPropertyChanged("SpecificationDate"); }
        }

        public string DTComment
        {
            get { return dtComment; }
            set { if (dtComment == value) return; dtComment = value; OnPropertyChanged("DTComment"); }
        }

        public DateTime? ExecutionDate
        {
            get { return executionDate; }
            set { if (executionDate == value) return; executionDate = value; OnPropertyChanged("ExecutionDate"); }
        }

        public string CustomsModeCode
        {
            get { return customsModeCode; }
            set { if (customsModeCode == value) return; customsModeCode = value; OnPropertyChanged("CustomsModeCode"); }
        }

        public string ContractCurrencyCode
        {
            get { return contractCurrencyCode; }
            set { if (contractCurrencyCode == value) return; contractCurrencyCode = value; OnPropertyChanged("ContractCurrencyCode"); }
        }

        /// <summary>
        /// Rate of the contract currency; the invoice cost in national currency follows it.
        /// </summary>
        public decimal? ContractCurrencyRate
        {
            get { return contractCurrencyRate; }
            set { if (contractCurrencyRate == value) return; contractCurrencyRate = value; OnPropertyChanged("ContractCurrencyRate"); }
        }

        public decimal? TotalCustCost
        {
            get { return totalCustCost; }
            set { if (totalCustCost == value) return; totalCustCost = value; OnPropertyChanged("TotalCustCost"); }
        }

        public decimal? TotalInvoiceAmount
        {
            get { return totalInvoiceAmount; }
            set { if (totalInvoiceAmount == value) return; totalInvoiceAmount = value; OnPropertyChanged("TotalInvoiceAmount"); }
        }

        public decimal? RateDT
        {
            get { return rateDT; }
            set { if (rateDT == value) return; rateDT = value; OnPropertyChanged("RateDT"); }
        }

        /// <summary>
        /// "1" for WTO rates, "0" for the common customs tariff.
        /// </summary>
        public string WtoSign
        {
            get { return wtoSign; }
            set { if (wtoSign == value) return; wtoSign = value; OnPropertyChanged("WtoSign"); }
        }

        public string G26
        {
            get { return g26; }
            set { if (g26 == value) return; g26 = value; OnPropertyChanged("G26"); }
        }

        /// <summary>
        /// Cleared when a value the payment allocation rests on changes; set again after the
        /// payments are allocated.
        /// </summary>
        public bool IsCalculatedPayments
        {
            get { return isCalculatedPayments; }
            set { if (isCalculatedPayments == value) return; isCalculatedPayments = value; OnPropertyChanged("IsCalculatedPayments"); }
        }

        /// <summary>
        /// False when some declaration line has no invoice cost (set by ValidateExistsInvoiceProducts).
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool InvoiceExists { get; set; }

        /// <summary>
        /// Documents of graph 44 of the declaration as a whole.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public List<G44Doc> G44DocList { get; set; }

        /// <summary>
        /// Registry number as shown: part 1 / date as ddMMyy / part 3.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public string GtdRegistryNumberStringValue
        {
            get
            {
                // Null parts become empty and parts 1 and 3 are trimmed; for example part 1 "
                // 10001 ", no date and part 3 "0001234" give "10001//0001234", the slashes staying
                // even when a part is empty.
                return string.Format("{0}/{1}/{2}", (gtdRegistryNumber1 ?? "").Trim(),
                    gtdRegistryNumber2.HasValue ? gtdRegistryNumber2.Value.ToString("ddMMyy") : "", (gtdRegistryNumber3 ?? "").Trim());
            }
        }

        /// <summary>
        /// Settings of the user columns, stored as XML.
        /// </summary>
        public string UserFields
        {
            get { return userFields; }
            // Clearing the cached list makes the next UserFieldsInfo read parse the new XML; the
            // list is never serialized back, so edits made to it do not reach UserFields or mark
            // the document changed.
            set { if (userFields == value) return; userFields = value; userFieldsInfo = null; OnPropertyChanged("UserFields"); }
        }

        [XmlIgnore]
        [NotMapped]
        public List<UserFieldInfo> UserFieldsInfo
        {
            get
            {
                // Parsed once and cached until UserFields changes; a null or empty string yields
                // an empty list, which is cached too, while malformed XML makes XmlSerializer
                // throw InvalidOperationException on each read because nothing gets cached.
                if (userFieldsInfo == null)
                {
                    userFieldsInfo = string.IsNullOrEmpty(userFields)
                        ? new List<UserFieldInfo>()
                        : (List<UserFieldInfo>)new XmlSerializer(typeof(List<UserFieldInfo>)).Deserialize(new StringReader(userFields));
                }
                return userFieldsInfo;
            }
        }

        /// <summary>
        /// Runtime type of the user columns of this document's products.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public VskladUserFieldsHelper VskladUserFields { get; private set; }

        /// <summary>
        /// Each numbered title property uses the array slot of its suffix, the unsuffixed one slot
        /// 0, and all of them go through SetTitle so they share the usual change tracking.
        /// </summary>
        public string TitleAddExpenses { get { return titleAddExpenses[0]; } set { SetTitle(0, value); } }
        public string TitleAddExpenses1 { get { return titleAddExpenses[1]; } set { SetTitle(1, value); } }
        public string TitleAddExpenses2 { get { return titleAddExpenses[2]; } set { SetTitle(2, value); } }
        public string TitleAddExpenses3 { get { return titleAddExpenses[3]; } set { SetTitle(3, value); } }
        public string TitleAddExpenses4 { get { return titleAddExpenses[4]; } set { SetTitle(4, value); } }
        public string TitleAddExpenses5 { get { return titleAddExpenses[5]; } set { SetTitle(5, value); } }
        public string TitleAddExpenses6 { get { return titleAddExpenses[6]; } set { SetTitle(6, value); } }
        public string TitleAddExpenses7 { get { return titleAddExpenses[7]; } set { SetTitle(7, value); } }
        public string TitleAddExpenses8 { get { return titleAddExpenses[8]; } set { SetTitle(8, value); } }
        public string TitleAddExpenses9 { get { return titleAddExpenses[9]; } set { SetTitle(9, value); } }

        /// <summary>
        /// Visibility flags follow the same slot rule through SetVisible; they default to false in
        /// a new document.
        /// </summary>
        public bool VisibleAddExpenses { get { return visibleAddExpenses[0]; } set { SetVisible(0, value); } }
        public bool VisibleAddExpenses1 { get { return visibleAddExpenses[1]; } set { SetVisible(1, value); } }
        public bool VisibleAddExpenses2 { get { return visibleAddExpenses[2]; } set { SetVisible(2, value); } }
        public bool VisibleAddExpenses3 { get { return visibleAddExpenses[3]; } set { SetVisible(3, value); } }
        public bool VisibleAddExpenses4 { get { return visibleAddExpenses[4]; } set { SetVisible(4, value); } }
        public bool VisibleAddExpenses5 { get { return visibleAddExpenses[5]; } set { SetVisible(5, value); } }
        public bool VisibleAddExpenses6 { get { return visibleAddExpenses[6]; } set { SetVisible(6, value); } }
        public bool VisibleAddExpenses7 { get { return visibleAddExpenses[7]; } set { SetVisible(7, value); } }
        public bool VisibleAddExpenses8 { get { return visibleAddExpenses[8]; } set { SetVisible(8, value); } }
        public bool VisibleAddExpenses9 { get { return visibleAddExpenses[9]; } set { SetVisible(9, value); } }

        /// <summary>
        /// Same compare, store and notify steps as the other setters, keyed by slot; an index
        /// outside 0 to 9 would throw, but only the ten properties above call it.
        /// </summary>
        private void SetTitle(int index, string value)
        {
            if (titleAddExpenses[index] == value) return;
            titleAddExpenses[index] = value;
            // Rebuilds the public property name from the index so the notification matches the
            // bound property: index 0 gives "TitleAddExpenses", index 3 gives "TitleAddExpenses3".
            OnPropertyChanged("TitleAddExpenses" + (index == 0 ? "" : index.ToString()));
        }

        private void SetVisible(int index, bool value)
        {
            if (visibleAddExpenses[index] == value) return;
            visibleAddExpenses[index] = value;
            // Same naming rule as SetTitle; since the flags start false, setting false on a fresh
            // document raises nothing and leaves IsChanged false.
            OnPropertyChanged("VisibleAddExpenses" + (index == 0 ? "" : index.ToString()));
        }
    }
}
