/*
 * Shows a searchable list of RateControl items. Text typed into xSearch filters
 * xCurrencyThumbContaier, case-insensitively, by each item's currency Alpha3 or by its displayed
 * name. Mouse handlers switch the xUpdateRates background between Base.blue and Base.grey and dim
 * icons to 0.8 opacity.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace CurrencyLibrary.ControlsUI
{
    public partial class ListOfCurrency : UserControl
    {
        public ListOfCurrency()
        {
            InitializeComponent();
            this.DataContext = This;
        }

        private void ImageBlur(object sender, MouseEventArgs e)
        {
            xUpdateRates.Background = Base.blue;
        }

        private void ImageDef(object sender, MouseEventArgs e)
        {
            xUpdateRates.Background = Base.grey;
        }


        #region Установка фильтра по списку валют   
        private void Filter_Input(object sender, TextCompositionEventArgs e)
        {
            FilterNow();
        }

        private void Filter_KeyUp(object sender, KeyEventArgs e)
        {
            // Filtering runs again on key up, after the key has already changed the text.
            FilterNow();
        }
        private void Filter_KeyDown(object sender, KeyEventArgs e)
        {
        }
        private void FilterNow()
        {
            string searchText = xSearch.Text;
            // Every item is cast to RateControl. An item matches when the lowercased search text
            // occurs in its Currency.Alpha3 or in its xCurrencyValueName text, and empty text
            // shows all items.
            xCurrencyThumbContaier.Items.Filter = (obj) =>
            {
                RateControl tr = (RateControl)obj;
                string AssemblyNo = tr.Currency.Alpha3.ToLower();
                string Chasis = tr.xCurrencyValueName.Text.ToLower();
                return AssemblyNo.Contains(searchText.ToLower()) || Chasis.Contains(searchText.ToLower());

                
            };
           
        }
     #endregion

        private void IconBlur(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 0.8;
        }

        private void IconDef(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 1;
        }
    }
}
