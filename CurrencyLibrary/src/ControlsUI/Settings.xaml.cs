using System.Windows.Controls;
using System.Windows.Input;
using CurrencyLibrary.Core;

namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        /// <summary>
        /// Настройки валют(не используется)
        /// </summary>
        public CurrencySettings currencySettings = new CurrencySettings();

        /// <summary>
        /// Сетевые настройки
        /// </summary>
        public NettworkSettings nettworkSettings = new NettworkSettings();

        /// <summary>
        /// Настройки
        /// </summary>
        public Settings()
        {
            // Both settings controls are created with the fields, so the network page has already
            // read the database before this runs.
            InitializeComponent();

            // Only the network page is shown. Clearing first keeps the container to exactly that
            // one child.
            xContainter.Children.Clear();
            xContainter.Children.Add(nettworkSettings);
        }

        /// <summary>
        /// Мигание видимостью
        /// </summary>
        private void ImageBlur(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 0.8;
        }

        /// <summary>
        /// Отмена миганию видимостью
        /// </summary>
        private void ImageDef(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 1;
        }
    }
     
}
