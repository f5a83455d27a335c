using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using DALRETRO.Domain.Annotations;

namespace DALRETRO.Domain.Models
{
    /// <summary>
    /// Base of every stored entity: a Guid key, the PersistentState that the repositories turn
    /// into inserts, updates and deletes, and property change notification. A new entity gets a
    /// fresh ID and starts Added; a change to an Unchanged entity makes it Modified.
    /// </summary>
    public abstract class EntityBase : INotifyPropertyChanged, IComparable
    {
        private Guid id;
        private PersistentState state;

        protected EntityBase()
        {
            id = Guid.NewGuid();
            state = PersistentState.Added;
        }

        public Guid ID
        {
            get { return id; }
            set
            {
                if (id == value) return;
                id = value;
                OnPropertyChangedWithoutState(nameof(ID));
            }
        }

        [XmlIgnore]
        [NotMapped]
        [Browsable(false)]
        public PersistentState State
        {
            get { return state; }
            set
            {
                if (state == value) return;
                state = value;
                OnStateChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised whenever State changes, with "State" as the property name.
        /// </summary>
        public event PropertyChangedEventHandler StateChanged;

        /// <summary>
        /// Marks the entity for deletion on the next save.
        /// </summary>
        public virtual void Delete()
        {
            State = PersistentState.Deleted;
        }

        /// <summary>
        /// Raises PropertyChanged; an Unchanged entity becomes Modified. Added and Deleted
        /// entities keep their state.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (State == PersistentState.Unchanged)
                State = PersistentState.Modified;

            OnPropertyChangedWithoutState(propertyName);
        }

        /// <summary>
        /// Raises PropertyChanged without touching State, for values derived from others.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChangedWithoutState(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnStateChanged()
        {
            StateChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State)));
        }

        public virtual int CompareTo(object obj)
        {
            var other = obj as EntityBase;
            return other == null ? -1 : ID.CompareTo(other.ID);
        }
    }
}
