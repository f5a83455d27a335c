using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.Xpf.Grid;

namespace DALRETRO.ProductCatalog
{
    /// <summary>
    /// Заголовок колонки сверки: текст, колонка (для кнопок переноса колонки) и доступность кнопок
    /// </summary>
    public class HeaderObj : INotifyPropertyChanged
    {
        private bool isEnabledButtons;

        public string Caption { get; set; }

        public GridColumn Column { get; set; }

        /// <summary>
        /// Кнопки переноса колонки доступны, пока есть строки с отличиями
        /// </summary>
        public bool IsEnabledButtons
        {
            get => isEnabledButtons;
            set
            {
                isEnabledButtons = value;
                OnPropertyChanged();
            }
        }

        public override string ToString() => Caption;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
