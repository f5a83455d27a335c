/*
 * Shows one currency as a tile and flips that currency's IsEnabled on each click on EditRate. The
 * Currencies object passed in is changed directly, so the caller sees the new state. Hover colors
 * depend on the static modes on Base.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CurrencyLibrary.Model;
using CurrencyLibrary.Core;


namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Interaction logic for ratecontrol.xaml
    /// </summary>
    public partial class RateControl : UserControl
    {
        /// <summary>
        /// ID иностранной валюты
        /// </summary>
        public System.Guid foreignGuid;

        /// <summary>
        /// ID базовой валюты
        /// </summary>
        public System.Guid baseGuid;

        /// <summary>
        /// Текущая валюта
        /// </summary>
        public Currencies Currency;

        /// <summary>
        /// Контрол валют
        /// </summary>
        public RateControl(Currencies currency)
        {
            InitializeComponent();

            Currency = currency;

            // A currency that is disabled at construction collapses the whole control and dims the
            // EditRate overlay to 0.5.
            if (Currency.IsEnabled == false)
            {
                Visibility = Visibility.Collapsed;
                EditRate.Opacity = 0.5;
            }
            

            // The click handler is attached here rather than in XAML.
            EditRate.MouseDown += ClickEvent;
        }

        /// <summary>
        /// Событие по нажатию на контрол
        /// </summary>
        public void ClickEvent(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Example: an enabled currency becomes disabled, its close button is hidden and the
            // overlay goes to 0.5; clicking again reverses all three, with overlay 0.
            if (Currency.IsEnabled == true)
            {
                xCloseBtn.Visibility = Visibility.Collapsed;
                Currency.IsEnabled = false;
                EditRate.Opacity = 0.5;
            }
            else
            {
                xCloseBtn.Visibility = Visibility.Visible;
                Currency.IsEnabled = true;
                EditRate.Opacity = 0;
            }
        }

        private void UserControl_MouseMove_1(object sender, MouseEventArgs e)
        {
            // Short-circuit evaluation means infoRate is read only in info mode; the highlight is
            // skipped only when info mode shows this same currency, matched by Alpha3.
            if (!Base.isInfoRegime || Base.infoRate.Currency.Alpha3 != Currency.Alpha3)
            {
                Title.Background = Base.blue;
            }
        }

        private void UserControl_MouseLeave_1(object sender, MouseEventArgs e)
        {
            if (!Base.isInfoRegime || Base.infoRate.Currency.Alpha3 != Currency.Alpha3)
            {
                // In editor mode a disabled currency returns to grey with dark text; in every
                // other case the title returns to orange with white text.
                if (Base.isEditorRegime && Currency.IsEnabled == false)
                {
                    xCurrencyValueName.Foreground = Base.darkGrey;
                    Title.Background = Base.grey;
                }
                else
                {
                    xCurrencyValueName.Foreground = Base.white;
                    Title.Background = Base.orange;
                }
            }
        }
    }
}
