/*
 * Holds the fields of a purchase-invoice document and raises a change notification whenever a
 * field actually changes. The invoice links to a DocHeader and re-raises every header property
 * change under the same name, so anything bound to the invoice also sees header updates. Each
 * reference object (free store, currency, regime, source country, delivery terms) writes its ID
 * into a separate ID property, keeping the stored key in step with the object. Assign copies
 * another invoice with a fresh header, Clone builds on Assign, and BeginSave and EndSave are
 * passed on to the header.
 */
#nullable disable

using DALRETRO.Core;
using DALRETRO.Domain.Models.Catalogs;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace DALRETRO.Domain.Models.Documents
{
    /// <summary>
    ///     Документ "Закупка (Приобретение на границе)"
    /// </summary>
    public class PurchaseInvoice : EntityBase
    {
        /// <summary>
        /// Save-phase flag toggled by BeginSave and EndSave; derived types can read it.
        /// </summary>
        protected bool InSaveState = false;

        private Guid? headerId;

        /// <summary>
        /// Current header; its setter also manages the PropertyChanged subscription and Items, so
        /// assign through the DocHeader property rather than this field.
        /// </summary>
        private DocHeader docHeader;

        private Guid? freeStoreID;

        private FreeStore freeStore;

        private Guid? currencyID;

        private Currency currency;

        private Guid? regimeId;

        private GtdRegime regime;

        private Guid? srcCountryId;

        private Country srcCountry;

        private int? deliveryId;

        private int? deliveryLang;

        private DeliveryTerms deliveryTerms;

        private string deliveryPlace;

        private string deliveryTransferPlace;

        private string regNum1;

        private DateTime regNum2;

        private string regNum3;

        private string consignor;

        private decimal? currencyRate;

        private bool? isHeld;

        private int? section;

        /// <summary>
        /// Forwards a header change unchanged: the header's "Products" notification after its
        /// product collection changes is raised here as "Products" too.
        /// </summary>
        private void DocHeaderChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        [XmlIgnore]
        public Guid? HeaderId
        {
            get => headerId;
            set
            {
                if (headerId == value) return;
                headerId = value;
                OnPropertyChanged(nameof(HeaderId));
            }
        }

        /// <summary>
        /// Unsubscribes from the old header before replacing it, so a header that is swapped out no
        /// longer forwards changes, and re-assigning the same header leaves exactly one handler.
        /// HeaderId is taken from the new header's ID at this moment and is not refreshed later.
        /// Null clears HeaderId and returns early, leaving Items as it was.
        /// </summary>
        [SubClassAttribute]
        public DocHeader DocHeader
        {
            get => docHeader;
            set
            {
                if (docHeader != null)
                {
                    DocHeader.PropertyChanged -= new PropertyChangedEventHandler(DocHeaderChanged);
                }
                docHeader = value;
                HeaderId = docHeader?.ID;
                if (docHeader == null)
                    return;
                // Items is rebuilt for each non-null header assigned.
                Items = new ProductItems(docHeader, true);
                DocHeader.PropertyChanged += new PropertyChangedEventHandler(DocHeaderChanged);
            }
        }

        public Guid? FreeStoreID
        {
            get => freeStoreID;
            set
            {
                if (freeStoreID == value) return;
                freeStoreID = value;
                OnPropertyChanged(nameof(FreeStoreID));
            }
        }

        /// <summary>
        /// No equality check here: every set raises FreeStore, while FreeStoreID notifies only if
        /// the ID differs; null clears FreeStoreID.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public FreeStore FreeStore
        {
            get => freeStore;
            set
            {
                freeStore = value;
                FreeStoreID = freeStore?.ID;
                OnPropertyChanged(nameof(FreeStore));
            }
        }

        [XmlIgnore]
        [NotMapped]
        public ProductItems Items { get; set; }

        public Guid? CurrencyID
        {
            get => currencyID;
            set
            {
                if (currencyID == value)
                    return;
                currencyID = value;
                OnPropertyChanged(nameof(CurrencyID));
            }
        }

        /// <summary>
        /// Same pattern as FreeStore: CurrencyID follows the object's ID and becomes null when the
        /// object is null.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Currency Currency
        {
            get => currency;
            set
            {
                currency = value;
                CurrencyID = currency?.ID;
                OnPropertyChanged(nameof(Currency));
            }
        }

        public Guid? RegimeId
        {
            get => regimeId;
            set
            {
                if (regimeId == value)
                    return;
                regimeId = value;
                OnPropertyChanged(nameof(RegimeId));
            }
        }

        [XmlIgnore]
        [NotMapped]
        public GtdRegime Regime
        {
            get => regime;
            set
            {
                regime = value;
                RegimeId = regime?.ID;
                OnPropertyChanged(nameof(Regime));
            }
        }

        public Guid? SrcCountryId
        {
            get => srcCountryId;
            set
            {
                if (srcCountryId == value) return;
                srcCountryId = value;
                OnPropertyChanged(nameof(SrcCountryId));
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Country SrcCountry
        {
            get => srcCountry;
            set
            {
                srcCountry = value;
                SrcCountryId = srcCountry?.ID;
                OnPropertyChanged(nameof(SrcCountry));
            }
        }

        public int? DeliveryId
        {
            get => deliveryId;
            set
            {
                if (deliveryId == value)
                    return;
                deliveryId = value;
                OnPropertyChanged(nameof(DeliveryId));
            }
        }

        public int? DeliveryLang
        {
            get => deliveryLang;
            set
            {
                if (deliveryLang == value)
                    return;
                deliveryLang = value;
                OnPropertyChanged(nameof(DeliveryLang));
            }
        }

        /// <summary>
        /// Delivery terms are keyed by ID and Lang together, so both keys are written from the
        /// object, and null clears both. The equality check means re-assigning an equal value
        /// raises nothing.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public DeliveryTerms DeliveryTerms
        {
            get => deliveryTerms;
            set
            {
                if (deliveryTerms == value) return;

                deliveryTerms = value;
                DeliveryId = deliveryTerms?.ID;
                DeliveryLang = deliveryTerms?.Lang;

                OnPropertyChanged(nameof(DeliveryTerms));
            }
        }

        public string DeliveryPlace
        {
            get => deliveryPlace;
            set
            {
                if (deliveryPlace == value)
                    return;
                deliveryPlace = value;
                OnPropertyChanged(nameof(DeliveryPlace));
            }
        }

        public string DeliveryTransferPlace
        {
            get => deliveryTransferPlace;
            set
            {
                if (deliveryTransferPlace == value) return;
                deliveryTransferPlace = value;
                OnPropertyChanged(nameof(DeliveryTransferPlace));
            }
        }

        /// <summary>
        /// Each registration-number part also notifies RegNumStringValue, which is computed and has
        /// no setter of its own to raise it.
        /// </summary>
        public string RegNum1
        {
            get => regNum1;
            set
            {
                if (regNum1 == value) return;
                regNum1 = value;
                OnPropertyChanged(nameof(RegNum1));
                OnPropertyChanged(nameof(RegNumStringValue));
            }
        }

        public DateTime RegNum2
        {
            get => regNum2;
            set
            {
                if (regNum2 == value)
                    return;
                regNum2 = value;
                OnPropertyChanged(nameof(RegNum2));
                OnPropertyChanged(nameof(RegNumStringValue));
            }
        }

        public string RegNum3
        {
            get => regNum3;
            set
            {
                if (regNum3 == value) return;
                regNum3 = value;
                OnPropertyChanged(nameof(RegNum3));
                OnPropertyChanged(nameof(RegNumStringValue));
            }
        }

        /// <summary>
        /// Joins the three parts with slashes, the date written as ddMMyy (six digits, no
        /// separators); for parts "A" and "B" the result is A/ddMMyy/B, and a null string part
        /// leaves its segment empty.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public string RegNumStringValue => string.Format("{0}/{1}/{2}",
                    regNum1,
                    regNum2.ToString("ddMMyy"),
                    regNum3);

        public string Consignor
        {
            get => consignor;
            set
            {
                if (consignor == value)
                    return;
                consignor = value;
                OnPropertyChanged(nameof(Consignor));
            }
        }

        public decimal? CurrencyRate
        {
            get => currencyRate;
            set
            {
                if (currencyRate == value) return;
                currencyRate = value;
                OnPropertyChanged(nameof(CurrencyRate));
            }
        }

        public bool? IsHeld
        {
            get => isHeld;
            set
            {
                if (isHeld == value) return;
                isHeld = value;
                OnPropertyChanged(nameof(IsHeld));
            }
        }

        public int? Section
        {
            get => section;
            set
            {
                if (section == value)
                    return;
                section = value;
                OnPropertyChanged(nameof(Section));
            }
        }

        /// <summary>
        /// Marks the invoice and, when one is linked, its header as saving; EndSave clears both the
        /// same way.
        /// </summary>
        public void BeginSave()
        {
            InSaveState = true;
            DocHeader?.BeginSave();
        }

        public void EndSave()
        {
            InSaveState = false;
            DocHeader?.EndSave();
        }

        /// <summary>
        /// Копирование данных сущности <paramref name="entity"/> в текущую сущность
        /// </summary>
        /// <param name="entity"></param>
        public void Assign(PurchaseInvoice entity)
        {
            // Reference objects are shared with the source, not copied, and their setters refresh
            // the matching ID properties.
            Regime = entity.Regime;
            SrcCountry = entity.SrcCountry;
            Currency = entity.Currency;
            DeliveryTerms = entity.DeliveryTerms;

            // The header is a new object filled by DocHeader.Assign, which copies header fields,
            // builds new Product copies, sets EventDate to now and clears ModifyDate; it does not
            // copy ID or State. The source must have a header, since DocHeader.Assign reads its
            // fields. Assigning it through the property rebuilds Items and subscribes to it.
            var docHeader = new DocHeader();
            docHeader.Assign(entity.DocHeader);
            DocHeader = docHeader;

            RegNum1 = entity.RegNum1;
            RegNum2 = entity.RegNum2;
            RegNum3 = entity.RegNum3;

            DeliveryPlace = entity.DeliveryPlace;
            DeliveryTransferPlace = entity.DeliveryTransferPlace;
            Consignor = entity.Consignor;
            CurrencyRate = entity.CurrencyRate;
            IsHeld = entity.IsHeld;

            Section = entity.Section;
            FreeStore = entity.FreeStore;
        }

        /// <summary>
        /// Создает и возвращает копию текущей сущности 
        /// </summary>
        /// <returns></returns>
        public PurchaseInvoice Clone()
        {
            var clone = new PurchaseInvoice();
            clone.Assign(this);
            clone.IsHeld = null; // Удерживаемый инвойс при копировании заменяется на закупку
            // ID and State come from the source so the clone carries the source's identity and
            // state; Assign itself copies neither.
            clone.ID = ID;
            clone.State = State;
            return clone;
        }

    }
}
