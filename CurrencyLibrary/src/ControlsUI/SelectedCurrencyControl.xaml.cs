using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CurrencyLibrary.Core;

namespace CurrencyLibrary.ControlsUI
{

    /// <summary>
    /// Interaction logic for SelectedCurrencyControl.xaml
    /// </summary>
    public partial class SelectedCurrencyControl : UserControl
    {
        /// <summary>
        /// Идентификатор иностранной валюты
        /// </summary>
        public System.Guid foreignID { get; set; }
        
        /// <summary>
        /// Идентификатор базовой валюты
        /// </summary>
        public System.Guid baseID { get; set; }

        
        /// <summary>
        /// Связанный контрол курсов
        /// </summary>
        public RateControl Rc = new RateControl(new CurrencyLibrary.Model.Currencies());

        /// <summary>
        /// Контрол выбранной валюты
        /// </summary>
        public SelectedCurrencyControl()
        {
            // Rc starts bound to an empty Currencies object until a real rate control is assigned.
            InitializeComponent();
        }

        /// <summary>
        /// Изменение цвета при наведении мыши
        /// </summary>
        private void ImageBlur(object sender, MouseEventArgs e)
        {
            (sender as Label).Background = Base.blue;
        }

        /// <summary>
        /// Изменение цвета при наведении мыши
        /// </summary>
        private void ImageDef(object sender, MouseEventArgs e)
        {
            (sender as Label).Background = Base.grey;
        }

        /// <summary>
        /// Изменение цвета при наведении мыши
        /// </summary>
        private void TImageBlur(object sender, MouseEventArgs e)
        {
            (sender as TextBox).Background = Base.blue;
        }

        /// <summary>
        /// Изменение цвета при наведении мыши
        /// </summary>
        private void TImageDef(object sender, MouseEventArgs e)
        {
            (sender as TextBox).Background = Base.grey;
        }

        /// <summary>
        /// Проверка ввода базовых значений валют.
        /// </summary>
        private void xManualBaseQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Both quantity boxes share the Base._sd filter, which is separate from the port
            // filter Base._s. Pasted text bypasses this check.
            if (!Base._sd.Contains(e.Text)) e.Handled = true;
        }

        /// <summary>
        /// Проверка ввода иностранныз значений валют.
        /// </summary>
        private void xManualForeignQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Uses the same filter as the base quantity box, so the two fields accept identical
            // characters.
            if (!Base._sd.Contains(e.Text)) e.Handled = true;
        }

        /// <summary>
        /// Изменение цвета изображения при наведении мыши
        /// </summary>
        private void IImageBlur(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 0.7;
        }

        /// <summary>
        /// Изменение цвета изображения при наведении мыши
        /// </summary>
        private void IImageDef(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 1;
        }
    }
}
