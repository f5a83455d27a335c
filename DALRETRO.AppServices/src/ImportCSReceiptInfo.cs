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

        /// <summary>The file gave a receipt with a registration number, so it can be merged.</summary>
        public bool IsOK
        {
            get { return Receipt != null && !string.IsNullOrWhiteSpace(RegNum); }
        }

        /// <summary>A receipt with the file's registration number is in the database.</summary>
        public bool IsRegNumExistsLocally { get; set; }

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
