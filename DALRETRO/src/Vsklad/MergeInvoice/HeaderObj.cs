/*
 * Bindable header model for a grid column that holds a title and a key-icon visibility, raising
 * PropertyChanged on every set. When built for a key column, it listens to the owning ExDataTable
 * and, each time IsKeyValid changes, shows the icon only if the column has a key parameter other
 * than None and the table reports its key as valid.
 */
using System.ComponentModel;
using System.Windows;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure.Vsklad;

namespace DALRETRO.Vsklad.MergeInvoice
{
    public class HeaderObj : INotifyPropertyChanged
    {
        private readonly ExDataColumn column;
        private string title;
        private Visibility visibleKeyIcon = Visibility.Collapsed;

        public HeaderObj(ExDataColumn column, bool isKey)
        {
            // With a null column nothing is subscribed, so Table_PropertyChanged, which
            // dereferences column, never runs for such a header.
            if (column != null)
            {
                this.column = column;
                // The cast requires column.Table to be an ExDataTable, otherwise it throws
                // InvalidCastException.
                if (isKey)
                {
                    ((ExDataTable)column.Table).PropertyChanged += Table_PropertyChanged;
                }
            }
        }

        private void Table_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsKeyValid")
            {
                var dataTable = (ExDataTable)column.Table;
                // All three conditions must hold; a missing key parameter, a None parameter or an
                // invalid table key each collapse the icon.
                if ((column.KeyParameter != null) && (column.KeyParameter.Parameter != VskladParameterType.None) && dataTable.IsKeyValid)
                {
                    VisibleKeyIcon = Visibility.Visible;
                }
                else
                {
                    VisibleKeyIcon = Visibility.Collapsed;
                }

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Visibility VisibleKeyIcon
        {
            get { return visibleKeyIcon; }
            set
            {
                // The event is raised even when the new value equals the old one.
                visibleKeyIcon = value;
                PropertyChange("VisibleKeyIcon");
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                PropertyChange("Title");
            }
        }

        protected void PropertyChange(string propertyName)
        {
            // The event field is null while no listener is attached, so raising is skipped then.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
