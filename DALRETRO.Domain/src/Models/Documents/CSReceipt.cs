/*
 * Models a customs-warehouse receipt that wraps one DocHeader and adds store, registration-number,
 * consignor, container, currency and limit-date fields, with each setter raising a change
 * notification. Assigning DocHeader keeps HeaderId in step, builds a new ProductItems list for
 * that header and relays the header's property changes as the receipt's own. The FreeStore and
 * Currency objects copy their ID into FreeStoreID and CurrencyID, which are the values stored,
 * while the objects themselves are neither mapped nor serialized. BeginSave and EndSave set and
 * clear a save flag here and on the header, and Assign and Clone build copies that get their own
 * header.
 */
namespace DALRETRO.Domain.Models.Documents
{
    using DALRETRO.Core;
    using DALRETRO.Domain.Models.Catalogs;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;


    /// <summary>
    /// Customs-warehouse receipt document built on one DocHeader: the store, registration numbers, the previous procedure, the consignor, container and storage limit date.
    /// </summary>
    public partial class CSReceipt : EntityBase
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
        /// <summary>
        /// The text fields start empty rather than null, so a new receipt with no header shows
        /// RegNumStringValue as "//"; null set later is still handled there.
        /// </summary>
        private string regNum1 = string.Empty;
        private string regNum3 = string.Empty;
        private string prevProcedureCode = string.Empty;
        private string consignor = string.Empty;
        private string conteinerNumber = string.Empty;
        private DateTime? limitDate;
        private Guid? currencyID;
        private Currency currency;

        /// <summary>
        /// Re-raises each header property change under the same name, so bindings to the receipt
        /// also hear about changes made on the header.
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
                // Items is rebuilt only for a non-null header; clearing the header returns early
                // and leaves the previous Items in place. The setter has no equality check, so
                // assigning the same header again still builds a new list.
                Items = new ProductItems(docHeader, true);

                // The handler is attached after the old one was detached, so reassigning the same
                // header leaves exactly one subscription.
                docHeader.PropertyChanged += DocHeaderChanged;
            }
        }

        /// <summary>
        /// Neither stored nor serialized; it stays null on a new receipt until a header is assigned
        /// through DocHeader.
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
        /// Only FreeStoreID persists. The setter has no equality check, so it always raises
        /// FreeStore, while FreeStoreID is raised only when the ID differs; assigning null clears
        /// the ID.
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

        /// <summary>
        /// Changing RegNum1 also raises RegNumStringValue, because that value is built from it.
        /// </summary>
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
        /// RegNum3 is the last part of RegNumStringValue and also raises it on change.
        /// </summary>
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

        public string PrevProcedureCode
        {
            get { return prevProcedureCode; }
            set
            {
                if (prevProcedureCode == value) return;
                prevProcedureCode = value;
                OnPropertyChanged("PrevProcedureCode");
            }
        }

        public string Consignor
        {
            get { return consignor; }
            set
            {
                if (consignor == value) return;
                consignor = value;
                OnPropertyChanged("Consignor");
            }
        }

        public string ConteinerNumber
        {
            get { return conteinerNumber; }
            set
            {
                if (conteinerNumber == value) return;
                conteinerNumber = value;
                OnPropertyChanged("ConteinerNumber");
            }
        }

        public DateTime? LimitDate
        {
            get { return limitDate; }
            set
            {
                if (limitDate == value) return;
                limitDate = value;
                OnPropertyChanged("LimitDate");
            }
        }

        public Guid? CurrencyID
        {
            get { return currencyID; }
            set
            {
                if (currencyID == value) return;
                currencyID = value;
                OnPropertyChanged("CurrencyID");
            }
        }

        /// <summary>
        /// Follows the same pattern as FreeStore: only CurrencyID persists, and assigning null
        /// clears it.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Currency Currency
        {
            get { return currency; }
            set
            {
                currency = value;
                CurrencyID = currency == null ? (Guid?)null : currency.ID;
                OnPropertyChanged("Currency");
            }
        }

        /// <summary>
        /// Joins three parts with slashes: trimmed RegNum1, the header's EventDate as two-digit
        /// day, month and year, and trimmed RegNum3. A null part or a missing header gives an empty
        /// part: RegNum1 " 10001 ", no header and RegNum3 "0012345" give "10001//0012345". Only
        /// outer spaces are trimmed.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public string RegNumStringValue
        {
            get
            {
                return String.Format("{0}/{1}/{2}",
                    regNum1 == null ? "" : regNum1.Trim(),
                    this.DocHeader != null ? DocHeader.EventDate.ToString("ddMMyy") : "",
                    regNum3 == null ? "" : regNum3.Trim()
                );
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Marks the receipt and its header as being saved; EndSave clears both flags again.
        /// Without a header only the receipt's own flag changes.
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
        public void Assign(CSReceipt entity)
        {
            // The source's header is copied into a new DocHeader rather than shared, so the
            // DocHeader setter builds Items for the copy and subscribes to it, and edits on the
            // copy leave the source untouched.
            DocHeader docHeader = new DocHeader();
            docHeader.Assign(entity.DocHeader);
            this.DocHeader = docHeader;

            // Each assignment goes through its setter and raises its notifications. ID and State
            // are not copied, so the target keeps its own identity.
            this.IsHeld = entity.IsHeld;
            // FreeStore and Currency are shared object references; their setters also set
            // FreeStoreID and CurrencyID.
            this.FreeStore = entity.FreeStore;
            this.RegNum1 = entity.RegNum1;
            this.RegNum3 = entity.RegNum3;
            this.PrevProcedureCode = entity.PrevProcedureCode;
            this.Consignor = entity.Consignor;
            this.ConteinerNumber = entity.ConteinerNumber;
            this.LimitDate = entity.LimitDate;
            this.Currency = entity.Currency;
            this.OrderNumber = entity.OrderNumber;
        }

        /// <summary>
        /// Unlike Assign, Clone also copies ID and State, so the result stands for the same record,
        /// though it still gets a separate DocHeader.
        /// </summary>
        public CSReceipt Clone()
        {
            CSReceipt result = new CSReceipt();

            result.Assign(this);
            result.ID = this.ID;
            result.State = this.State;

            return result;
        }

        #endregion Methods
    }
}
