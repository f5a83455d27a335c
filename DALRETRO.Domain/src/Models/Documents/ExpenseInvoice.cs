/*
 * Models an expense invoice for the processing of goods. It holds one DocHeader plus source and
 * destination stores, a three-part registration number, a regime, a section, a recycling flag and
 * the finished product's name and code. Each setter raises PropertyChanged for its own name, and
 * the value setters do so only when the value changes. Assigning DocHeader updates HeaderId,
 * builds a new ProductItems list and relays the header's property changes as the invoice's own.
 * The store and regime objects are neither mapped nor serialized; they write their IDs, which are
 * the values stored. BeginSave and EndSave mark a save on the invoice and its header, and Assign
 * and Clone copy the invoice with a new header.
 */
namespace DALRETRO.Domain.Models.Documents
{
    using DALRETRO.Core;
    using DALRETRO.Domain.Models.Catalogs;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;


    /// <summary>
    /// Expense invoice (processing of goods) built on one DocHeader: source and destination free stores, the declaration registration number, the regime and the finished product.
    /// </summary>
    public class ExpenseInvoice : EntityBase
    {
        #region Fields

        /// <summary>
        /// True from BeginSave until EndSave.
        /// </summary>
        protected bool InSaveState;

        private Guid? headerId;
        private DocHeader docHeader;
        private bool? isHeld;
        private Guid? freeStoreID;
        private FreeStore freeStore;
        private Guid? destFreeStoreID;
        private FreeStore destFreeStore;
        /// <summary>
        /// The text parts start empty and RegNum2 starts at default(DateTime), so a new invoice
        /// shows RegNumStringValue as "/010101/".
        /// </summary>
        private string regNum1 = string.Empty;
        private DateTime regNum2;
        private string regNum3 = string.Empty;
        private Guid? regimeId;
        private GtdRegime regime;
        private int section;
        private bool isRecycled;
        private string nameFinishedProduct = string.Empty;
        private string tnvedCode = string.Empty;
        private TnvedTree tnvedTree;

        /// <summary>
        /// Re-raises each header property change under the same name on the invoice.
        /// </summary>
        private void DocHeaderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion Fields

        #region Properties

        /// <summary>
        /// Kept in step by the DocHeader setter; setting HeaderId directly does not change
        /// DocHeader.
        /// </summary>
        [XmlIgnore]
        public Guid? HeaderId
        {
            get { return headerId; }
            set
            {
                if (headerId == value) return;
                headerId = value;
                OnPropertyChanged("HeaderId");
            }
        }

        [SubClass]
        public DocHeader DocHeader
        {
            get { return docHeader; }
            // The old header's handler is detached before the swap; Items is rebuilt for a
            // non-null header.
            set
            {
                if (docHeader != null)
                {
                    docHeader.PropertyChanged -= DocHeaderChanged;
                }

                docHeader = value;
                HeaderId = docHeader == null ? (Guid?)null : docHeader.ID;

                if (docHeader == null) return;
                // Items is rebuilt only when the new header is non-null; assigning null returns
                // before this line and keeps the old Items. There is no equality check, so
                // assigning the same header again still rebuilds the list.
                Items = new ProductItems(docHeader, true);

                // The old handler was removed above, so even after reassigning the same header
                // only one subscription remains.
                docHeader.PropertyChanged += DocHeaderChanged;
            }
        }

        /// <summary>
        /// Neither stored nor serialized; it stays null until a header is assigned through
        /// DocHeader.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public ProductItems Items { get; set; }

        public bool? IsHeld
        {
            get { return isHeld; }
            set
            {
                if (isHeld == value) return;
                isHeld = value;
                OnPropertyChanged("IsHeld");
            }
        }

        public Guid? FreeStoreID
        {
            get { return freeStoreID; }
            set
            {
                if (freeStoreID == value) return;
                freeStoreID = value;
                OnPropertyChanged("FreeStoreID");
            }
        }

        /// <summary>
        /// Only FreeStoreID persists. The setter always raises FreeStore, while FreeStoreID is
        /// raised only if the ID differs; assigning null clears the ID.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public FreeStore FreeStore
        {
            get { return freeStore; }
            set
            {
                freeStore = value;
                FreeStoreID = freeStore == null ? (Guid?)null : freeStore.ID;
                OnPropertyChanged("FreeStore");
            }
        }

        public Guid? DestFreeStoreID
        {
            get { return destFreeStoreID; }
            set
            {
                if (destFreeStoreID == value) return;
                destFreeStoreID = value;
                OnPropertyChanged("DestFreeStoreID");
            }
        }

        /// <summary>
        /// The destination store follows the same pattern through DestFreeStoreID, independent of
        /// FreeStore.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public FreeStore DestFreeStore
        {
            get { return destFreeStore; }
            set
            {
                destFreeStore = value;
                DestFreeStoreID = destFreeStore == null ? (Guid?)null : destFreeStore.ID;
                OnPropertyChanged("DestFreeStore");
            }
        }

        public string RegNum1
        {
            get { return regNum1; }
            set
            {
                if (regNum1 == value) return;
                regNum1 = value;
                OnPropertyChanged("RegNum1");
                OnPropertyChanged("RegNumStringValue");
            }
        }

        /// <summary>
        /// The middle part of the registration number; unlike CSReceipt, it is a date kept on the
        /// invoice itself and not the header's EventDate. Changing it refreshes RegNumStringValue.
        /// </summary>
        public DateTime RegNum2
        {
            get { return regNum2; }
            set
            {
                if (regNum2 == value) return;
                regNum2 = value;
                OnPropertyChanged("RegNum2");
                OnPropertyChanged("RegNumStringValue");
            }
        }

        public string RegNum3
        {
            get { return regNum3; }
            set
            {
                if (regNum3 == value) return;
                regNum3 = value;
                OnPropertyChanged("RegNum3");
                OnPropertyChanged("RegNumStringValue");
            }
        }

        public Guid? RegimeId
        {
            get { return regimeId; }
            set
            {
                if (regimeId == value) return;
                regimeId = value;
                OnPropertyChanged("RegimeId");
            }
        }

        /// <summary>
        /// Only RegimeId persists; the setter always raises Regime, and assigning null clears
        /// RegimeId.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public GtdRegime Regime
        {
            get { return regime; }
            set
            {
                regime = value;
                RegimeId = regime == null ? (Guid?)null : regime.ID;
                OnPropertyChanged("Regime");
            }
        }

        public int Section
        {
            get { return section; }
            set
            {
                if (section == value) return;
                section = value;
                OnPropertyChanged("Section");
            }
        }

        public bool IsRecycled
        {
            get { return isRecycled; }
            set
            {
                if (isRecycled == value) return;
                isRecycled = value;
                OnPropertyChanged("IsRecycled");
            }
        }

        public string NameFinishedProduct
        {
            get { return nameFinishedProduct; }
            set
            {
                if (nameFinishedProduct == value) return;
                nameFinishedProduct = value;
                OnPropertyChanged("NameFinishedProduct");
            }
        }

        /// <summary>
        /// Stored as plain text; setting it leaves TnvedTree unchanged.
        /// </summary>
        public string TnvedCode
        {
            get { return tnvedCode; }
            set
            {
                if (tnvedCode == value) return;
                tnvedCode = value;
                OnPropertyChanged("TnvedCode");
            }
        }

        /// <summary>
        /// Unlike the store and regime objects, this setter has an equality check and writes no ID,
        /// so TnvedTree and TnvedCode are set independently.
        /// </summary>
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
        /// Joins trimmed RegNum1, RegNum2 as two-digit day, month and year, and trimmed RegNum3
        /// with slashes. Null text parts become empty, but the date part is always present because
        /// RegNum2 is not nullable: RegNum1 " 10001 ", a default RegNum2 and RegNum3 "0012345" give
        /// "10001/010101/0012345".
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public string RegNumStringValue
        {
            get
            {
                return String.Format("{0}/{1}/{2}",
                    regNum1 == null ? "" : regNum1.Trim(),
                    regNum2.ToString("ddMMyy"),
                    regNum3 == null ? "" : regNum3.Trim()
                );
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Marks the invoice and its header as being saved; EndSave clears both flags. Without a
        /// header only the invoice's own flag changes.
        /// </summary>
        public void BeginSave()
        {
            this.InSaveState = true;
            if (this.DocHeader != null)
            {
                this.DocHeader.BeginSave();
            }
        }

        public void EndSave()
        {
            this.InSaveState = false;
            if (this.DocHeader != null)
            {
                this.DocHeader.EndSave();
            }
        }

        /// <summary>
        /// Copies the settings of another document; the header is copied into a new DocHeader.
        /// </summary>
        public void Assign(ExpenseInvoice entity)
        {
            // The header is copied into a new DocHeader, so the setter below builds Items for the
            // copy and subscribes to it instead of the source's header.
            DocHeader docHeader = new DocHeader();
            docHeader.Assign(entity.DocHeader);
            this.DocHeader = docHeader;

            this.IsHeld = entity.IsHeld;
            // The store and regime objects are shared references; their setters also set
            // FreeStoreID, DestFreeStoreID and RegimeId.
            this.FreeStore = entity.FreeStore;
            this.DestFreeStore = entity.DestFreeStore;
            this.RegNum1 = entity.RegNum1;
            this.RegNum2 = entity.RegNum2;
            this.RegNum3 = entity.RegNum3;
            this.Regime = entity.Regime;
            this.Section = entity.Section;
            this.IsRecycled = entity.IsRecycled;
            this.NameFinishedProduct = entity.NameFinishedProduct;
            // TnvedTree, ID and State are not copied, so the target keeps its own values for them.
            this.TnvedCode = entity.TnvedCode;
        }

        /// <summary>
        /// Unlike Assign, Clone also copies ID and State, so the result stands for the same record,
        /// while its DocHeader is still a separate copy.
        /// </summary>
        public ExpenseInvoice Clone()
        {
            ExpenseInvoice result = new ExpenseInvoice();

            result.Assign(this);
            result.ID = this.ID;
            result.State = this.State;

            return result;
        }

        #endregion Methods
    }
}
