/*
 * Holds thirteen values for one settings section: ten boolean flags, a separator string, a decimal
 * rate and an integer mode. Each property uses the same setter. It returns early when the new
 * value equals the stored one; otherwise it stores the value and raises a change notification
 * carrying the property's name, so bindings react only to real changes. Starting values come from
 * the field initializers, and this class adds no Reset override of its own.
 */
using DALRETRO.Domain.Enum;
namespace DALRETRO.Domain.Settings
{
    public class VskladSettings : BaseSettings
    {
        /// <summary>
        /// Ties this group to its own section key in the base class, separate from the tips
        /// section.
        /// </summary>
        public VskladSettings(SessionManager sessionManager) 
            : base(sessionManager, SettingsSection.VskladSettings)
        { }

        /// <summary>
        /// Defaults to false, as does every flag here without an initializer. Only
        /// NotAddModelToName, SyncCloudEnabled and the three IsNeed flags start as true.
        /// </summary>
        private bool roundPayments;
        public bool RoundPayments
        {
            get { return roundPayments; }
            set
            {
                if (roundPayments == value)
                    return;
                // The field is updated before the notification fires, so a handler that reads the
                // property back sees the new value. The same holds for every property in this
                // class.
                roundPayments = value;
                OnPropertyChanged("RoundPayments");
            }
        }

        private bool addVinToName;
        public bool AddVinToName
        {
            get { return addVinToName; }
            set
            {
                if (addVinToName == value)
                    return;
                addVinToName = value;
                OnPropertyChanged("AddVinToName");
            }
        }

        private bool addCommercialName;
        public bool AddCommercialName
        {
            get { return addCommercialName; }
            set
            {
                if (addCommercialName == value)
                    return;
                addCommercialName = value;
                OnPropertyChanged("AddCommercialName");
            }
        }

        private bool notAddModelToName = true;
        public bool NotAddModelToName
        {
            get { return notAddModelToName; }
            set
            {
                if (notAddModelToName == value)
                    return;
                notAddModelToName = value;
                OnPropertyChanged("NotAddModelToName");
            }
        }


        /// <summary>
        /// Defaults to a comma followed by one space. String equality compares content, so
        /// assigning an equal string raises nothing. Assigning null over a set value counts as a
        /// change: it stores null and notifies.
        /// </summary>
        private string separatorCommercialName = ", ";
        public string SeparatorCommercialName
        {
            get { return separatorCommercialName; }
            set
            {
                if (separatorCommercialName == value)
                    return;
                separatorCommercialName = value;
                OnPropertyChanged("SeparatorCommercialName");
            }
        }

        /// <summary>
        /// Starts at 12, and the setter accepts any decimal without a range check. Decimal equality
        /// ignores trailing zeros, so assigning 12.0 while 12 is stored counts as no change and
        /// raises nothing.
        /// </summary>
        private decimal rateNDS = 12;
        public decimal RateNDS
        {
            get { return rateNDS; }
            set
            {
                if (rateNDS == value)
                    return;
                rateNDS = value;
                OnPropertyChanged("RateNDS");
            }
        }


        /// <summary>
        /// Defaults to 0. Any int is stored as given; nothing here limits it to a known set of
        /// modes.
        /// </summary>
        private int allocateDiffModeInt;
        public int AllocateDiffModeInt
        {
            get { return allocateDiffModeInt; }
            set
            {
                if (allocateDiffModeInt == value)
                    return;
                allocateDiffModeInt = value;
                OnPropertyChanged("AllocateDiffModeInt");
            }
        }

        /// <summary>
        /// Starts as true, unlike most flags in this class.
        /// </summary>
        private bool syncCloudEnabled = true;
        public bool SyncCloudEnabled
        {
            get { return syncCloudEnabled; }
            set
            {
                if (syncCloudEnabled == value)
                    return;
                syncCloudEnabled = value;
                OnPropertyChanged("SyncCloudEnabled");
            }
        }

        /// <summary>
        /// The three IsNeed flags each start as true and are stored and notified independently.
        /// Nothing in this class clears them; only callers assigning false do.
        /// </summary>
        private bool isNeedMigrateSettings = true;
        public bool IsNeedMigrateSettings
        {
            get { return isNeedMigrateSettings; }
            set
            {
                if (isNeedMigrateSettings == value)
                    return;
                isNeedMigrateSettings = value;
                OnPropertyChanged("IsNeedMigrateSettings");
            }
        }

        private bool isNeedSendMigrateSettingsMetric = true;
        public bool IsNeedSendMigrateSettingsMetric
        {
            get { return isNeedSendMigrateSettingsMetric; }
            set
            {
                if (isNeedSendMigrateSettingsMetric == value)
                    return;
                isNeedSendMigrateSettingsMetric = value;
                OnPropertyChanged("IsNeedSendMigrateSettingsMetric");
            }
        }
        private bool isNeedMigrateReportTemplates = true;
        public bool IsNeedMigrateReportTemplates
        {
            get { return isNeedMigrateReportTemplates; }
            set
            {
                if (isNeedMigrateReportTemplates == value)
                    return;
                isNeedMigrateReportTemplates = value;
                OnPropertyChanged("IsNeedMigrateReportTemplates");
            }
        }

        private bool addFullDescriptionToNameAuto;
        public bool AddFullDescriptionToNameAuto
        {
            get { return addFullDescriptionToNameAuto; }
            set
            {
                if (addFullDescriptionToNameAuto == value)
                    return;
                addFullDescriptionToNameAuto = value;
                OnPropertyChanged("AddFullDescriptionToNameAuto");
            }
        }

        private bool addArticleToName;
        public bool AddArticleToName
        {
            get { return addArticleToName; }
            set
            {
                if (addArticleToName == value)
                    return;
                // Like every setter above, it does nothing beyond storing and notifying.
                // Persisting the change is left to the base class's save.
                addArticleToName = value;
                OnPropertyChanged("AddArticleToName");
            }
        }
    }
}
