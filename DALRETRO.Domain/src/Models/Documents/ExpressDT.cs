/*
 * Models a document that pairs two document headers, each with its own product list, under one
 * shared waybill string. Setting Header1 or Header2 stores that header's ID in the matching ID
 * property, builds a ProductItems over it and subscribes to its change events. Any property change
 * on a header is then re-raised on this entity under the same name. Date and Description read and
 * write straight through to the first header, so Header1 must be set before either is used.
 * BeginSave and EndSave bracket a save and pass the call on to whichever headers are set; Clone
 * builds a copy through Assign and then copies ID and State.
 */
namespace DALRETRO.Domain.Models.Documents
{
    using DALRETRO.Core;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;

    #region      ===  ExpressDT  ===

    public class ExpressDT : EntityBase
    {
        #region Fields

        /// <summary>
        /// Set to true by BeginSave and back to false by EndSave.
        /// </summary>
        protected bool InSaveState;

        private Guid? firstHeaderId;
        private Guid? secondHeaderId;

        private DocHeader firstDocHeader;
        private DocHeader secondDocHeader;

        private string generalWaybill = string.Empty;

        /// <summary>
        /// Handler attached to the first header by the Header1 setter; it re-raises the header's
        /// change under the same property name, so listeners on this entity see header edits.
        /// </summary>
        private void DocHeader1Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Same forwarding for the second header, attached by the Header2 setter.
        /// </summary>
        private void DocHeader2Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion Fields
        
        #region Constructor
        public ExpressDT()
        {
        }

        #endregion Constructor

        #region Properties

        #region Fields mapping
        [XmlIgnore]
        public Guid? Header1Id
        {
            get
            {
                return firstHeaderId;
            }
            set
            {
                // Equal values, including null against null, return before notifying, so
                // re-assigning the same ID raises nothing.
                if (firstHeaderId == value) return;
                firstHeaderId = value;
                OnPropertyChanged("Header1Id");
            }
        }
        [XmlIgnore]
        public Guid? Header2Id
        {
            get
            {
                return secondHeaderId;
            }
            set
            {
                if (secondHeaderId == value) return;
                secondHeaderId = value;
                OnPropertyChanged("Header2Id");
            }
        }

        public string GeneralWaybill
        {
            get
            {
                return generalWaybill;
            }
            set
            {
                if (generalWaybill == value) return;
                generalWaybill = value;

                OnPropertyChanged("GeneralWaybill");
            }
        }

        [XmlIgnore]
        [NotMapped]
        public DateTime Date
        {
            get
            {
                // Needs Header1 to be set: with firstDocHeader null this access throws a
                // NullReferenceException.
                return firstDocHeader.EventDate;
            }
            set
            {
                if (firstDocHeader.EventDate == value) return;
                firstDocHeader.EventDate = value;

                // Raised through OnPropertyChangedWithoutState rather than OnPropertyChanged,
                // unlike the mapped properties above.
                OnPropertyChangedWithoutState("Date");
            }
        }


        /// <summary>
        /// Rebuilt by the Header1 setter each time a non-null header is assigned; it is neither
        /// persisted nor serialized.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public ProductItems Items1 { get; set; }

        [XmlIgnore]
        [NotMapped]
        public ProductItems Items2 { get; set; }

        #endregion Fields mapping

        #region DataContext poperties

        [SubClass]
        [ForeignKey("Header1Id")]
        [InverseProperty("ExpressDTs")]
        public virtual DocHeader Header1
        {
            get
            {
                return firstDocHeader;
            }
            set
            {
                // Detaches the forwarding handler from the outgoing header first, so a replaced
                // header no longer raises changes on this entity.
                if (firstDocHeader != null)
                {
                    this.Header1.PropertyChanged -= DocHeader1Changed;
                }


                firstDocHeader = value;

                // Keeps the foreign key in step with the navigation, so a null header gives a null
                // ID; the ID setter raises Header1Id only when the value actually changes.
                this.Header1Id = firstDocHeader == null ? (Guid?)null : firstDocHeader.ID;

                // On null the setter stops here, so Items1 keeps whatever list it had before and
                // no handler is attached.
                if (firstDocHeader == null) return;

                Items1 = new ProductItems(this.firstDocHeader, true);

                this.Header1.PropertyChanged += DocHeader1Changed;
            }
        }

        [SubClass]
        [ForeignKey("Header2Id")]
        public virtual DocHeader Header2
        {
            get
            {
                return secondDocHeader;
            }
            set
            {
                // Header2 follows the same steps as Header1: unsubscribe the old header, sync
                // Header2Id, rebuild Items2 and subscribe to the new header.
                if (secondDocHeader != null)
                {
                    this.Header2.PropertyChanged -= DocHeader2Changed;
                }
                secondDocHeader = value;

                this.Header2Id = secondDocHeader == null ? (Guid?)null : secondDocHeader.ID;

                if (secondDocHeader == null) return;

                Items2 = new ProductItems(this.secondDocHeader, true);

                this.Header2.PropertyChanged += DocHeader2Changed;
            }
        }
        #endregion DataContext poperties

        [XmlIgnore]
        [NotMapped]
        public string Description
        {
            get
            {
                // Like Date, this requires Header1 and reads and writes the first header's
                // Comment.
                return firstDocHeader.Comment;
            }
            set
            {
                if (firstDocHeader.Comment == value) return;
                firstDocHeader.Comment = value;

                OnPropertyChangedWithoutState("Description");
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Marks this entity and each non-null header as saving; EndSave reverses each step for the
        /// same headers.
        /// </summary>
        public void BeginSave()
        {
            this.InSaveState = true;
            if (this.Header1 != null)
            {
                this.Header1.BeginSave();
            }
            if (this.Header2 != null)
            {
                this.Header2.BeginSave();
            }
        }

        public void EndSave()
        {
            this.InSaveState = false;
            if (this.Header1 != null)
            {
                this.Header1.EndSave();
            }
            if (this.Header2 != null)
            {
                this.Header2.EndSave();
            }
        }

        /// <summary>
        /// The waybill is copied through its field, so no change is raised for it. Each header that
        /// is set is copied into a new DocHeader instance, so the result shares no header objects
        /// with the entity.
        /// </summary>
        public void Assign(ExpressDT entity)
        {
            this.generalWaybill = entity.generalWaybill;

            DocHeader docHeader1 = entity.Header1 == null ? null : new DocHeader();
            if (docHeader1 != null) docHeader1.Assign(entity.Header1);

            // Assigning through the property rather than the field unsubscribes from the old
            // header, updates Header1Id, rebuilds Items1 and attaches the handler to the copy; a
            // null source header clears Header1 but leaves Items1 as it was.
            Header1 = docHeader1;

            DocHeader docHeader2 = entity.Header2 == null ? null : new DocHeader();
            if (docHeader2 != null) docHeader2.Assign(entity.Header2);

            Header2 = docHeader2;
        }

        /// <summary>
        /// Assign copies neither ID nor State, so Clone sets them afterwards; the copy ends with
        /// the source's ID and State but with its own header instances.
        /// </summary>
        public ExpressDT Clone()
        {
            ExpressDT result = new ExpressDT();

            result.Assign(this);
            result.ID = this.ID;
            result.State = this.State;

            return result;
        }

        #endregion Methods

    }
    #endregion class ExpressDT
}
