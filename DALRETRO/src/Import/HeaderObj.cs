/*
 * Holds the display state of one grid column header for binding: a title, a tool tip and three
 * icon visibilities. Each property raises PropertyChanged through PropertyChange whenever its
 * setter runs, so bound WPF elements refresh.
 */
using System.ComponentModel;
using System.Windows;

namespace DALRETRO.Import
{
    public class HeaderObj : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Visibility VisibleMergeIcon
        {
            get => visibleMergeIcon;
            set
            {
                visibleMergeIcon = value;
                PropertyChange("VisibleMergeIcon");
            }
        }
        /// <summary>
        /// All three icons start Collapsed, so a header shows none until a setter turns one on;
        /// Title and ToolTip start null.
        /// </summary>
        private Visibility visibleMergeIcon = Visibility.Collapsed;

        public Visibility VisibleExpressionIcon
        {
            get => visibleExpressionIcon;
            set
            {
                visibleExpressionIcon = value;
                PropertyChange("VisibleExpressionIcon");
            }
        }
        private Visibility visibleExpressionIcon = Visibility.Collapsed;

        public Visibility VisibleKeyIcon
        {
            get => visibleKeyIcon;
            set
            {
                visibleKeyIcon = value;
                PropertyChange("VisibleKeyIcon");
            }
        }
        private Visibility visibleKeyIcon = Visibility.Collapsed;

        protected void PropertyChange(string propertyName)
        {
            // The null check skips raising when no handler is subscribed. Setters call this even
            // when the new value equals the old one, so every assignment notifies.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private string title;
        public string Title
        {
            get => title;
            set
            {
                title = value;
                PropertyChange("Title");
            }
        }
        private string toolTip;
        public string ToolTip
        {
            get => toolTip;
            set
            {
                toolTip = value;
                PropertyChange("ToolTip");
            }
        }
    }
}
