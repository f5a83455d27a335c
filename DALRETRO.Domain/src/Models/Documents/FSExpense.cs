/*
 * Models an expense document built on one DocHeader, plus a FormatDt, a FreeStore reference, held
 * and reserve flags and two registration-number parts. Assigning DocHeader or FormatDt records its
 * ID in the matching ID property and subscribes to its change events, whose property names are
 * re-raised on this entity. Assigning DocHeader also builds the Items list over that header. Two
 * lookups search either the FormatDt items or the expense Items for products whose VIN code or
 * article matches a given string. RegNumStringValue and IsReserve are computed from the stored
 * fields and the header date, and Clone copies through Assign, clears the held and part-reserve
 * flags and copies ID and State.
 */
namespace DALRETRO.Domain.Models.Documents
{
    using DALRETRO.Core;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Xml.Serialization;

    #region      ===  FSExpenseHeader  ===

    public class FSExpense : EntityBase
    {
        #region Fields
        /// <summary>
        /// Set to true by BeginSave and back to false by EndSave.
        /// </summary>
        protected bool InSaveState;

        private Guid? headerId;
        private DocHeader docHeader;

        private Guid? formatDtID;
        private FormatDt formatDt;

        private Guid? freeStoreID;
        private DALRETRO.Domain.Models.Catalogs.FreeStore freeStore;

        private bool? isHeld;

        private bool? isPartReserve;


        private string regNum1 = string.Empty;

        private string regNum3 = string.Empty;

        private bool? isPT;

        

        /// <summary>
        /// Re-raises each change of the current DocHeader on this entity under the same property
        /// name; the DocHeader setter attaches and detaches it.
        /// </summary>
        private void DocHeaderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion Fields

        #region Constructor
        public FSExpense()
        {
        }

        #endregion Constructor

        #region Properties

        #region Fields mapping

        [XmlIgnore]
        public Guid? HeaderId
        {
            get
            {
                return headerId;
            }
            set
            {
                if (headerId == value) return;
                headerId = value;
                OnPropertyChanged("HeaderId");
            }
        }

        #endregion Fields mapping

        #region DataContext poperties

        [SubClass]
        public DocHeader DocHeader
        {
            get
            {
                return docHeader;
            }
            set
            {
                // The old header's handler is removed before the field is replaced, so only the
                // current header forwards changes.
                if ((docHeader != null))
                {
                    this.DocHeader.PropertyChanged -= DocHeaderChanged;
                }

                docHeader = value;
                // HeaderId follows the header, so a null header means a null ID; in that case
                // there is no Items rebuild and no subscription, and Items keeps its previous
                // list.
                HeaderId = this.docHeader == null ? (Guid?)null : docHeader.ID;

                if (docHeader == null) return;

                Items = new ProductItems(docHeader, true);
                this.DocHeader.PropertyChanged += DocHeaderChanged;
            }
        }


        [XmlIgnore]
        public Guid? FormatDtID
        {
            get
            {
                return formatDtID;
            }
            set
            {
                if (formatDtID == value) return;
                formatDtID = value;
                OnPropertyChanged("FormatDtID");
            }
        }

        [SubClass]
        public FormatDt FormatDt
        {
            get
            {
                return formatDt;
            }
            set
            {
                // Same swap pattern as DocHeader: detach from the old FormatDt, sync FormatDtID,
                // then attach to the new one; no item list is built here.
                if (formatDt != null)
                {
                    this.formatDt.PropertyChanged -= FormatDt_PropertyChanged;
                }

                formatDt = value;
                this.FormatDtID = this.formatDt == null ? (Guid?)null : formatDt.ID;

                if (this.formatDt == null) return;

                this.formatDt.PropertyChanged += FormatDt_PropertyChanged;
            }
        }

        public System.Collections.Generic.List<Product> GetProductsFromFormatDTByVIN(string vin)
        {
            // Null is treated as empty, and the input is trimmed and upper-cased once so the
            // comparison ignores surrounding spaces and letter case; empty or all-space input
            // returns an empty list without touching formatDt.
            if (vin == null) vin = "";
            vin = vin.Trim().ToUpper();

            if (!String.IsNullOrEmpty(vin))
            {
                // A product matches when its VinCode or its Article, trimmed and upper-cased,
                // equals the input; for example " ab12 " becomes "AB12" and matches an Article of
                // "Ab12 ". FormatDt and its Items must be set, and the result is a new list.
                return this.formatDt.Items.Where(a => (a.VinCode != null && a.VinCode.Trim().ToUpper() == vin) || (a.Article != null && a.Article.Trim().ToUpper() == vin)).ToList();
            }
            return new System.Collections.Generic.List<Product>();
        }
              
        public System.Collections.Generic.List<Product> GetExpenseProductsByVIN(string vin)
        {
            if (vin == null) vin = "";
            vin = vin.Trim().ToUpper();

            if (!String.IsNullOrEmpty(vin))
            {
                // Same matching rule as GetProductsFromFormatDTByVIN, applied to the expense's own
                // Items, which exist only once a DocHeader has been assigned.
                return this.Items.Where(a => (a.VinCode != null && a.VinCode.Trim().ToUpper() == vin) || (a.Article != null && a.Article.Trim().ToUpper() == vin)).ToList();
            }
            return new System.Collections.Generic.List<Product>();
        }

        private void FormatDt_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

     
        public Guid? FreeStoreID
        {
            get
            {
                return freeStoreID;
            }
            set
            {
                if (freeStoreID == value) return;
                freeStoreID = value;
                OnPropertyChanged("FreeStoreID");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DALRETRO.Domain.Models.Catalogs.FreeStore FreeStore
        {
            get
            {
                return freeStore;
            }
            set
            {
                // There is no equality check, so every assignment raises FreeStore, while
                // FreeStoreID raises only when the ID changes; only the ID is mapped, since the
                // object is NotMapped.
                freeStore = value;
                FreeStoreID = this.freeStore == null ? (Guid?)null : freeStore.ID;
                OnPropertyChanged("FreeStore");
            }
        }


        [XmlIgnore]
        [NotMapped]
        public ProductItems Items { get; set; }

        public bool? IsHeld
        {
            get
            {
                return isHeld;
            }
            set
            {
                if (isHeld == value) return;
                isHeld = value;
                OnPropertyChanged("IsHeld");
            }
        }

        public bool? IsPartReserve
        {
            get
            {
                return isPartReserve;
            }
            set
            {
                if (isPartReserve == value) return;
                isPartReserve = value;
                OnPropertyChanged("IsPartReserve");
            }
        }

        public string RegNum1
        {
            get
            {
                return this.regNum1;
            }
            set
            {
                if (regNum1 == value) return;
                regNum1 = value;
                OnPropertyChanged("RegNum1");
                // RegNumStringValue is built from this field, so its change is raised as well and
                // bindings to the combined number refresh.
                OnPropertyChanged("RegNumStringValue");
            }
        }

        public string RegNum3
        {
            get
            {
                return this.regNum3;
            }
            set
            {
                if (regNum3 == value) return;
                regNum3 = value;
                OnPropertyChanged("RegNum3");
                OnPropertyChanged("RegNumStringValue");
            }
        }

        public bool? IsPT
        {
            get
            {
                return isPT;
            }
            set
            {
                if (isPT == value) return;
                isPT = value;
                OnPropertyChanged("IsPT");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public bool IsReserve
        {
            get
            {
                // True only when IsHeld is exactly true (null and false both give false) and
                // RegNum3 contains the literal "резерв"; the Contains check is case-sensitive.
                return (isHeld == true && regNum3 != null && regNum3.Contains("резерв"));
            }
        }

        [XmlIgnore]
        [NotMapped]
        public string RegNumStringValue
        {
            get
            {
                // Joins RegNum1, the header's EventDate formatted as ddMMyy, and RegNum3 with
                // slashes; with no DocHeader the middle part is empty, so RegNum1 "12" and RegNum3
                // "A" give "12//A", and null parts format as empty text.
                return String.Format("{0}/{1}/{2}", this.regNum1, (this.DocHeader != null ? DocHeader.EventDate.ToString("ddMMyy") : ""), this.regNum3);
            }
        }

        
        /// <summary>
        /// Plain auto-properties with no change notification; Assign copies both.
        /// </summary>
        public decimal QtyWriteOffSum { get; set; }
        public string PaymentCode { get; set; }

        #endregion Fields mapping

        #endregion Properties

        #region Methods

        /// <summary>
        /// Flags this entity and, if present, its DocHeader as saving; FormatDt is not included.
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
        /// Header and FormatDt are copied into new instances, so the copy does not share them,
        /// whereas FreeStore is assigned by reference. Every value goes through its setter, so
        /// change notifications fire and Items is rebuilt over the new header.
        /// </summary>
        public void Assign(FSExpense entity)
        {
            DocHeader docHeader = new DocHeader();
            docHeader.Assign(entity.DocHeader);
            this.DocHeader = docHeader;

            FormatDt fdt = new FormatDt();
            fdt.Assign(entity.formatDt);
            this.FormatDt = fdt;

            this.FreeStore = entity.FreeStore;
            this.IsHeld = entity.IsHeld;
            this.IsPartReserve = entity.IsPartReserve;
            this.IsPT = entity.IsPT;
            this.RegNum1 = entity.RegNum1;
            this.RegNum3 = entity.RegNum3;
            this.PaymentCode = entity.PaymentCode;
            this.QtyWriteOffSum = entity.QtyWriteOffSum;
        }

        public FSExpense Clone()
        {
            // Assign leaves IsHeld and IsPartReserve equal to the source's values; the clone then
            // clears both to null. ID and State are set last, so they match the source after all
            // the setters have run.
            FSExpense result = new FSExpense();

            result.Assign(this);
            
            result.IsHeld = null;
            result.IsPartReserve = null;
            result.ID = this.ID;
            result.State = this.State;

            return result;
        }

        #endregion Methods
    }

    #endregion class FSExpenseHeader
}
