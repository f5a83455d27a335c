/*
 * Models a receipt document built on one DocHeader, with FreeStore and Currency references, codes
 * such as ReceiptType and FSProcedure, a contractor name and two registration-number parts.
 * Assigning DocHeader records its ID in HeaderId, builds Items over it and forwards the header's
 * property changes onto this entity. FreeStore and Currency each keep a NotMapped object beside a
 * stored ID that their setters keep in step. RegNumStringValue joins the trimmed number parts with
 * the header date. Clone copies through Assign, clears IsHeld and copies ID and State.
 */
namespace DALRETRO.Domain.Models.Documents
{
    using DALRETRO.Core;
    using DALRETRO.Domain.Models.Catalogs;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;

    #region      ===  FSReceiptHeader  ===

    public class FSReceipt : EntityBase
    {
        #region Fields
        /// <summary>
        /// Set to true by BeginSave and back to false by EndSave.
        /// </summary>
        protected bool InSaveState;

        private Guid? headerId;
        private DocHeader docHeader;

        private Guid? freeStoreID;
        private DALRETRO.Domain.Models.Catalogs.FreeStore freeStore;

        private bool? isHeld;

        private int? receiptType;

        private byte? fsProcedure;

        private string regNum1 = string.Empty;

        private string regNum3 = string.Empty;

        private bool? isPT;

        private string contractor = string.Empty;

        private Guid? currencyID;
        private Currency currency;
      

        /// <summary>
        /// Forwards each DocHeader property change to this receipt under the same property name.
        /// </summary>
        private void DocHeaderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion Fields

        #region Constructor
        public FSReceipt()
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
                // Removes the handler from the outgoing header before replacing it, so a replaced
                // header stops raising changes on this receipt.
                if (docHeader != null)
                {
                    this.DocHeader.PropertyChanged -= DocHeaderChanged;
                }

                docHeader = value;
                HeaderId = this.docHeader == null ? (Guid?)null : docHeader.ID;

                // A null header leaves HeaderId null and stops here, so Items keeps its previous
                // list and nothing is subscribed.
                if (this.docHeader == null) return;
                Items = new ProductItems(docHeader, true);

                this.DocHeader.PropertyChanged += DocHeaderChanged;
            }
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
                // Every assignment raises FreeStore, even for the same object, while FreeStoreID
                // raises only when the ID differs.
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
      

        public int? ReceiptType
        {
            get
            {
                return receiptType;
            }
            set
            {
                if (receiptType == value) return;
                receiptType = value;
                OnPropertyChanged("ReceiptType");
            }
        }

        public byte? FSProcedure
        {
            get
            {
                return fsProcedure;
            }
            set
            {
                if (fsProcedure == value) return;
                fsProcedure = value;
                OnPropertyChanged("FSProcedure");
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

        public string Contractor
        {
            get
            {
                return this.contractor;
            }
            set
            {
                if (contractor == value) return;
                contractor = value;
                OnPropertyChanged("Contractor");
            }
        }
        
        /// <summary>
        /// Plain auto-property that defaults to empty text and raises no change notification.
        /// </summary>
        public string PTNumber { get; set; } = string.Empty;

        [XmlIgnore]
        [NotMapped]
        public string RegNumStringValue
        {
            get
            {
                // Both number parts are trimmed and null ones become empty text; RegNum1 " 7 ", no
                // header and RegNum3 "B " give "7//B".
                return String.Format("{0}/{1}/{2}",
                    regNum1 == null ? "" : regNum1.Trim(),
                    this.DocHeader != null ? DocHeader.EventDate.ToString("ddMMyy") : "",
                    regNum3 == null ? "" : this.RegNum3.Trim()
                );
            }
        }

        /// <summary>
        /// Plain count with no change notification; Assign copies it.
        /// </summary>
        public int InvoiceProductsCount { get; set; }

        // Ид валюты
        public Guid? CurrencyID
        {
            get
            {
                return currencyID;
            }
            set
            {
                if (currencyID == value) return;
                currencyID = value;
                OnPropertyChanged("CurrencyID");
            }
        }

        // Валюта
        [XmlIgnore]
        [NotMapped]
        public Currency Currency
        {
            get
            {
                return currency;
            }
            set
            {
                // Same pattern as FreeStore: the NotMapped object is set, CurrencyID follows it
                // (null when it is cleared), and Currency is raised on every assignment.
                currency = value;
                CurrencyID = this.currency == null ? (Guid?)null : currency.ID;
                OnPropertyChanged("Currency");
            }
        }
        #endregion Fields mapping

        #endregion Properties

        #region Methods

        /// <summary>
        /// Flags the receipt and, when one is set, its header as saving; EndSave clears both.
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
        /// Asks each product on the header to raise its own identifier change; it returns quietly
        /// when there is no header or no product collection.
        /// </summary>
        public void InvokeFSIdentfierPropertyChange()
        {
            if (this.DocHeader?.Products == null) return;

            foreach (Product prd in this.DocHeader.Products)
            {
                prd.InvokeFSIdentfierPropertyChange();
            }
        }

        public void Assign(FSReceipt entity)
        {
            // The header is copied into a new DocHeader, so source and copy are independent, while
            // FreeStore and Currency below are shared by reference.
            DocHeader docHeader = new DocHeader();
            docHeader.Assign(entity.DocHeader);
            this.DocHeader = docHeader;

            this.FreeStore = entity.FreeStore;

            // Values go through their setters, so notifications fire; InvoiceProductsCount and
            // PTNumber are auto-properties and raise nothing.
            this.IsHeld = entity.IsHeld;
            this.ReceiptType = entity.ReceiptType;
            this.FSProcedure = entity.FSProcedure;
            this.RegNum1 = entity.RegNum1;
            this.RegNum3 = entity.RegNum3;
            this.IsPT = entity.IsPT;
            this.Contractor = entity.Contractor;
            this.InvoiceProductsCount = entity.InvoiceProductsCount;
            this.PTNumber = entity.PTNumber;
            this.Currency = entity.Currency;
        }

        public FSReceipt Clone()
        {
            FSReceipt result = new FSReceipt();

            // After Assign the clone's IsHeld is cleared to null; ID and State are copied last, so
            // they equal the source's values.
            result.Assign(this);
            result.IsHeld = null;
            result.ID = this.ID;
            result.State = this.State;

            return result;
        }

        #endregion Methods
    }

    #endregion class FSReceiptHeader
}
