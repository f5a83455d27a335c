using System.ComponentModel;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// A customs-warehouse receipt read from a declaration file, shown for selection before it is
    /// merged into the receipt of the same registration number.
    /// </summary>
    public class ImportCSReceiptInfo : INotifyPropertyChanged
    {
        private bool isSelected;

        public string FileName { get; set; }

        public string RegNum { get; set; }

        [Browsable(false)]
        public CSReceipt Receipt { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
