/*
 * Holds six show-or-hide flags for tips, each starting as true, under the tips section key given
 * to the base settings class. Every setter returns early when the value is unchanged; otherwise it
 * writes the field and raises a change notification named after the property, so listeners hear
 * only real changes. Reset turns all six back on and then saves.
 */
using DALRETRO.Domain.Enum;
namespace DALRETRO.Domain.Settings
{
    public class TipsSettings : BaseSettings
    {
        /// <summary>
        /// Passes the session manager and the tips section key to the base class; apart from the
        /// Save call in Reset, this class does no reading or writing of its own.
        /// </summary>
        public TipsSettings(SessionManager sessionManager) : base(sessionManager, SettingsSection.TipsSection)
        { }

        private bool isVisibleFilterTip = true;
        public bool IsVisibleFilterTip
        {
            get { return isVisibleFilterTip; }
            set
            {
                // Comparing first means assigning true to a flag that is already true notifies no
                // one; every setter below uses the same guard.
                if (isVisibleFilterTip == value)
                    return;
                isVisibleFilterTip = value;
                OnPropertyChanged("IsVisibleFilterTip");
            }
        }

        private bool isVisiblePaymentsTip = true;
        public bool IsVisiblePaymentsTip
        {
            get { return isVisiblePaymentsTip;  }
            set
            {
                if (isVisiblePaymentsTip == value)
                    return;
                isVisiblePaymentsTip = value;
                OnPropertyChanged("IsVisiblePaymentsTip");
            }
        }

        private bool isVisibleGropingTip = true;
        public bool IsVisibleGropingTip
        {
            get { return isVisibleGropingTip; }
            set
            {
                if (isVisibleGropingTip == value)
                    return;
                isVisibleGropingTip = value;
                OnPropertyChanged("IsVisibleGropingTip");
            }
        }

        private bool isVisibleGropingTip2 = true;
        public bool IsVisibleGropingTip2
        {
            get { return isVisibleGropingTip2; }
            set
            {
                if (isVisibleGropingTip2 == value)
                    return;
                isVisibleGropingTip2 = value;
                OnPropertyChanged("IsVisibleGropingTip2");
            }
        }

        private bool isVisibleDbOptimizationTip = true;
        public bool IsVisibleDbOptimizationTip
        {
            get { return isVisibleDbOptimizationTip; }
            set
            {
                if (isVisibleDbOptimizationTip == value)
                    return;
                isVisibleDbOptimizationTip = value;
                OnPropertyChanged("IsVisibleDbOptimizationTip");
            }
        }

        private bool isVisibleMergeConsignorsTip = true;
        public bool IsVisibleMergeConsignorsTip
        {
            get { return isVisibleMergeConsignorsTip; }
            set
            {
                if(isVisibleMergeConsignorsTip == value)
                    return;
                isVisibleMergeConsignorsTip = value;
                OnPropertyChanged("IsVisibleMergeConsignorsTip");
            }
        }

        public override void Reset()
        {
            // Only this flag is set through its property, so it alone can raise a change
            // notification here. The five below are written straight to their fields, so listeners
            // are not told about them even when they flip from false to true.
            IsVisibleFilterTip = true;
            isVisiblePaymentsTip = true;
            isVisibleGropingTip = true;
            isVisibleGropingTip2 = true;
            isVisibleDbOptimizationTip = true;
            isVisibleMergeConsignorsTip = true;
            // Runs after all six flags are true, so the save sees the fully reset state.
            Save(false);
        }
    }
}
