/*
 * Holds a purchase document with a linked DocHeader, a free store and a held flag, raising a
 * change notification for each field that actually changes. Header changes are re-raised under the
 * same property name, and FreeStore keeps FreeStoreID in step. Assign copies a source with a fresh
 * header, Clone builds on Assign, and BeginSave and EndSave pass on to the header.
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
    ///     Документ "Приобретение продукции на таможенной территории"
    /// </summary>
    public class PurchaseInvoicePT : EntityBase
    {
        protected bool InSaveState = false;

        private Guid? headerId;

        private DocHeader docHeader;

        private Guid? freeStoreID;

        private FreeStore freeStore;

        private bool? isHeld;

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
        /// Drops the handler on the old header before switching, so only the current header
        /// forwards changes; HeaderId is read from the new header now, and null returns right after
        /// clearing it.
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
                // Items is rebuilt for each non-null header.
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
        /// Every set raises FreeStore; FreeStoreID follows the object's ID and becomes null with
        /// it.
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
        public void Assign(PurchaseInvoicePT entity)
        {
            // Builds a new header via DocHeader.Assign, so products are copied, EventDate becomes
            // now and the header's ID is not copied; the source header must not be null. The free
            // store object is shared, not copied.
            var docHeader = new DocHeader();
            docHeader.Assign(entity.DocHeader);
            DocHeader = docHeader;
            IsHeld = entity.IsHeld;
            FreeStore = entity.FreeStore;
        }

        /// <summary>
        /// Создает и возвращает копию текущей сущности 
        /// </summary>
        /// <returns></returns>
        public PurchaseInvoicePT Clone()
        {
            var clone = new PurchaseInvoicePT();
            clone.Assign(this);
            clone.IsHeld = null; // Удерживаемый инвойс при копировании заменяется на закупку
            // Identity and state come from the source, as Assign copies neither.
            clone.ID = ID;
            clone.State = State;
            return clone;
        }

    }
}
