/*
 * Holds the text, tooltip and formula-icon visibility for a product editor column header. Each
 * setter raises PropertyChanged with its own property name through CallerMemberName, so bound
 * header elements refresh. A setter raises the event even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DALRETRO
{
    /// <summary>
    /// Заголовок колонки редактора товаров: текст, подсказка и значок формулы
    /// </summary>
    public class ProductEditorHeaderData : INotifyPropertyChanged
    {
        private string title;
        private string toolTip;
        /// <summary>
        /// Collapsed by default, so the formula icon stays hidden until a caller sets it.
        /// </summary>
        private Visibility visibleExpressionIcon = Visibility.Collapsed;

        public string Title
        {
            get => title;
            set { title = value; OnPropertyChanged(); }
        }

        public string ToolTip
        {
            get => toolTip;
            set { toolTip = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Значок "значение вычисляется по формуле"
        /// </summary>
        public Visibility VisibleExpressionIcon
        {
            get => visibleExpressionIcon;
            set { visibleExpressionIcon = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Wherever the header is shown as plain text, the title appears, which is null until Title
        /// is set.
        /// </summary>
        public override string ToString() => Title;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
