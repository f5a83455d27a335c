/*
 * Keeps the compliance catalog on one DocHeader. Assigning the header records its ID, rebuilds
 * Items over it and forwards each header property change as a change of this catalog. BeginSave
 * and EndSave bracket a save by setting InSaveState and passing the call to the header.
 * InvokeArticleDTPropertyChange walks the header's Products and calls each line's method of the
 * same name. Assign copies only the header, into a fresh DocHeader, and Clone adds ID and State.
 */
namespace DALRETRO.Domain.Models.Documents
{
    using DALRETRO.Core;
    using DALRETRO.Domain.Models.Catalogs;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;


    /// <summary>
    /// Catalog of the goods compliance with the measures of non-tariff regulation, kept on one DocHeader.
    /// </summary>
    public class MnrProductComplianceCatalog : EntityBase
    {
        #region Fields

        protected bool InSaveState;

        private Guid? headerId;
        private DocHeader docHeader;

        /// <summary>
        /// Re-raises the header's property name on this catalog, so bindings to the catalog follow
        /// header edits.
        /// </summary>
        private void DocHeaderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion Fields

        #region Properties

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
                    // Removed before the swap so that the same header assigned twice stays
                    // subscribed once.
                    docHeader.PropertyChanged -= DocHeaderChanged;
                }

                docHeader = value;
                // HeaderId notifies only when the ID differs; a null header clears it and the
                // setter then returns before touching Items.
                HeaderId = docHeader == null ? (Guid?)null : docHeader.ID;

                if (docHeader == null) return;
                Items = new ProductItems(docHeader, true);

                docHeader.PropertyChanged += DocHeaderChanged;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public ProductItems Items { get; set; }


        /// <summary>
        /// Makes every line announce its ArticleDT again.
        /// </summary>
        public void InvokeArticleDTPropertyChange()
        {
            // Returns quietly when there is no header or the header has no Products list; an empty
            // list just runs no iterations.
            if (this.DocHeader?.Products == null) return;

            // The typed foreach casts each element to Product, so an element of another type would
            // throw InvalidCastException here.
            foreach (Product prd in this.DocHeader.Products)
            {
                prd.InvokeArticleDTPropertyChange();
            }
        }

        #endregion Properties

        #region Methods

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
        public void Assign(MnrProductComplianceCatalog entity)
        {
            // The copy goes into a new DocHeader, so edits to it leave the source header
            // unchanged.
            DocHeader docHeader = new DocHeader();
            docHeader.Assign(entity.DocHeader);
            // Assigning through the property rebuilds Items and moves the subscription to the new
            // header.
            this.DocHeader = docHeader;


        }

        public MnrProductComplianceCatalog Clone()
        {
            MnrProductComplianceCatalog result = new MnrProductComplianceCatalog();

            // Assign copies only the header; ID and State are added afterwards.
            result.Assign(this);
            result.ID = this.ID;
            // State is set last, after all setter effects of Assign, so the clone keeps the
            // source's State.
            result.State = this.State;

            return result;
        }

        #endregion Methods
    }
}
