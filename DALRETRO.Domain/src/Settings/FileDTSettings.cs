/*
 * Holds export settings as change-notifying properties that BaseSettings loads and saves by
 * reflection. Four nullable Guid IDs refer to catalog entries, and four Preference properties
 * resolve them against SessionManager.Catalogs on every read. Their setters write only the ID
 * back. The two 999 initializers are the values that Load keeps when the stored XML lacks those
 * elements, and that Reset restores.
 */
using System;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Settings
{
    /// <summary>
    /// Settings of the declaration file export: defaults written into new goods lines and the line limits of a declaration.
    /// </summary>
    public class FileDTSettings : BaseSettings
    {
        /// <summary>
        /// Reset builds its default copy through this one-argument constructor.
        /// </summary>
        public FileDTSettings(SessionManager sessionManager) : base(sessionManager, SettingsSection.FileDTSettings)
        { }

        private bool exportColonName;
        public bool ExportColonName
        {
            get { return exportColonName; }
            set
            {
                // An equal value returns early, so assigning the same value, including during
                // Load, raises no event.
                if (exportColonName == value)
                    return;
                exportColonName = value;
                OnPropertyChanged("ExportColonName");
            }
        }

        /// <summary>
        /// Nullable. Save writes no element for null, so after Load it stays null unless the row
        /// holds a value.
        /// </summary>
        private byte? isPacking;
        public byte? IsPacking
        {
            get { return isPacking; }
            set
            {
                // Lifted equality: null equals only null, so changing between null and 0 does
                // raise PropertyChanged.
                if (isPacking == value)
                    return;
                isPacking = value;
                OnPropertyChanged("IsPacking");
            }
        }

        // 999 goods lines is the limit of one declaration.
        private int maxCountProductsDT = 999;
        public int MaxCountProductsDT
        {
            get { return maxCountProductsDT; }
            set
            {
                // The guard compares before assigning; only a different number reaches the event.
                if (maxCountProductsDT == value)
                    return;
                maxCountProductsDT = value;
                OnPropertyChanged("MaxCountProductsDT");
            }
        }

        /// <summary>
        /// A separate limit with its own 999 default; changing it leaves MaxCountProductsDT as it
        /// is.
        /// </summary>
        private int maxCountProductsExpressDT = 999;
        public int MaxCountProductsExpressDT
        {
            get { return maxCountProductsExpressDT; }
            set
            {
                if (maxCountProductsExpressDT == value)
                    return;
                maxCountProductsExpressDT = value;
                OnPropertyChanged("MaxCountProductsExpressDT");
            }
        }

        /// <summary>
        /// Null by default. Save omits it when null, and Load leaves it null if the row has no
        /// element.
        /// </summary>
        private Guid? preferenceDutyID;
        public Guid? PreferenceDutyID
        {
            get { return preferenceDutyID; }
            set
            {
                // Guid? compares by value, so assigning an equal Guid from another source raises
                // nothing.
                if (preferenceDutyID == value)
                    return;
                preferenceDutyID = value;
                OnPropertyChanged("PreferenceDutyID");
            }
        }

        private Guid? preferenceExciceID;
        public Guid? PreferenceExciceID
        {
            get { return preferenceExciceID; }
            set
            {
                // Same guard as the other IDs: an equal value, or null onto null, returns without
                // notifying.
                if (preferenceExciceID == value)
                    return;
                preferenceExciceID = value;
                OnPropertyChanged("PreferenceExciceID");
            }
        }

        private Guid? preferenceNdsID;
        public Guid? PreferenceNdsID
        {
            get { return preferenceNdsID; }
            set
            {
                // Notifies under the ID's name, the only one of the pair that the guard governs.
                if (preferenceNdsID == value)
                    return;
                preferenceNdsID = value;
                OnPropertyChanged("PreferenceNdsID");
            }
        }

        private Guid? preferenceSborID;
        public Guid? PreferenceSborID
        {
            get { return preferenceSborID; }
            set
            {
                // Setting null after a value does notify, because lifted equality treats null and
                // any Guid as different.
                if (preferenceSborID == value)
                    return;
                preferenceSborID = value;
                OnPropertyChanged("PreferenceSborID");
            }
        }

        /// <summary>
        /// Stored as PreferenceDutyID; the object comes from the loaded catalogs.
        /// </summary>
        public Preference PreferenceDuty
        {
            // Looks the catalog up on every read. Returns null when the ID is null or Catalogs is
            // null, and otherwise whatever GetById returns for the ID.
            get { return PreferenceDutyID.HasValue && SessionManager.Catalogs != null ? SessionManager.Catalogs.Preference.GetById(PreferenceDutyID.Value) : null; }
            // Null clears the ID. The event raised is for PreferenceDutyID, not PreferenceDuty.
            set { PreferenceDutyID = value == null ? (Guid?)null : value.ID; }
        }

        /// <summary>
        /// Stored as PreferenceExciceID; the object comes from the loaded catalogs.
        /// </summary>
        public Preference PreferenceExcice
        {
            // Nothing is cached: a later change to PreferenceExciceID or to the loaded catalogs
            // shows up on the next read.
            get { return PreferenceExciceID.HasValue && SessionManager.Catalogs != null ? SessionManager.Catalogs.Preference.GetById(PreferenceExciceID.Value) : null; }
            // Goes through the PreferenceExciceID setter, so an object with the same ID as the
            // current one raises nothing.
            set { PreferenceExciceID = value == null ? (Guid?)null : value.ID; }
        }

        /// <summary>
        /// Stored as PreferenceNdsID; the object comes from the loaded catalogs.
        /// </summary>
        public Preference PreferenceNds
        {
            // With catalogs not loaded this reads null even when PreferenceNdsID holds a value.
            get { return PreferenceNdsID.HasValue && SessionManager.Catalogs != null ? SessionManager.Catalogs.Preference.GetById(PreferenceNdsID.Value) : null; }
            // Writes only value.ID; the object itself is not kept by this class.
            set { PreferenceNdsID = value == null ? (Guid?)null : value.ID; }
        }

        /// <summary>
        /// Stored as PreferenceSborID; the object comes from the loaded catalogs.
        /// </summary>
        public Preference PreferenceSbor
        {
            // Same lookup as the other three, keyed by PreferenceSborID.
            get { return PreferenceSborID.HasValue && SessionManager.Catalogs != null ? SessionManager.Catalogs.Preference.GetById(PreferenceSborID.Value) : null; }
            // Assigning null and assigning an object whose ID is already stored both end in the ID
            // setter's guard.
            set { PreferenceSborID = value == null ? (Guid?)null : value.ID; }
        }

    }
}
