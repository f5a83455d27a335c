/*
 * Lets the user reorder, filter and bulk-toggle the currencies in a settings grid. Rows come from
 * SQLWorker.GetSettingsCurrency. Reordering works on OrderView of the Currencies rows in
 * Database.context. Each move submits the changes, reloads through Initialize, finds the moved row
 * again by CurrenciesID and calls FocusItem to redraw and scroll to it. The search box sets a
 * case-insensitive grid filter from several key, text and mouse events, and Initialize reapplies
 * it after every reload. The header image toggles all currencies through SQLWorker, and
 * isAllDesabled decides which way the next click goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace CurrencyLibrary.ControlsUI
{
    public partial class CurrencySettings : UserControl
    {
        /// <summary>
        /// Holds the direction of the next CheckUncheck click: while true, the next click passes
        /// true to SQLWorker.CheckUncheckCurrencies and shows the checked icon. It starts at true
        /// whichever image the constructor picks.
        /// </summary>
        public bool isAllDesabled = true;
        public CurrencySettings()
        {
            InitializeComponent();
            // The header image shows the stored status: the checked icon when
            // SQLWorker.CheckEnableStatus returns true, the unchecked icon otherwise.
            if (SQLWorker.CheckEnableStatus()) {
                xEnable_Disable.Source = new BitmapImage(new Uri(@"pack://application:,,,/CurrencyLibrary;component/Images/checked_checkbox.png", UriKind.Absolute));
            } else {
                xEnable_Disable.Source = new BitmapImage(new Uri(@"pack://application:,,,/CurrencyLibrary;component/Images/unchecked_checkbox.png", UriKind.Absolute));
            }
        }
        /// <summary>
        /// Called after every reorder and toggle so the grid shows the saved state. FilterNow runs
        /// last so the current search text also applies to the newly loaded rows.
        /// </summary>
        public void Initialize()
        {
            SettingsCurrency obj = new SettingsCurrency();
            xRatesGrid.DataContext = obj;
            xRatesGrid.ItemsSource = SQLWorker.GetSettingsCurrency("057");
            FilterNow();
        }

        //Перемещение в начальное положение
        private void MoveToFirst(object sender, MouseButtonEventArgs e)
        {
            SettingsCurrency curItem = new SettingsCurrency();
            if (xRatesGrid.SelectedItem != null) {
                curItem = xRatesGrid.SelectedItem as SettingsCurrency;
                // Only OrderView values are rewritten below; the positions in this list stay
                // fixed, so later loop steps still see the rows in their old order.
                List<Currencies> SourceOrder = Database.context.Currencies.OrderBy(s => s.OrderView).ToList();
                // Each row before the selected one takes the next row's OrderView, and then the
                // selected row gets 1. Example: values 1,2,3,4 with the third selected become
                // 2,3,1,4, so it sorts first and the two rows above it move down one. A selected
                // first row (i == 0) is left as it is.
                for (int i = 0; i < SourceOrder.Count; i++) {
                    if (SourceOrder[i].ID == curItem.CurrenciesID) {
                        if (i > 0)
                            SourceOrder[i].OrderView = 1;
                        break;
                    }
                    SourceOrder[i].OrderView = SourceOrder[i + 1].OrderView;
                }
            }
            // The changes are submitted even when nothing was selected. After the reload the row
            // is matched by CurrenciesID rather than by reference.
            Database.context.SubmitChanges();
            Initialize();
            // When nothing was selected, curItem is still the fresh SettingsCurrency from the
            // start, so the reselection runs only if its CurrenciesID differs from Guid.Empty.
            if (curItem.CurrenciesID != Guid.Empty) {
                xRatesGrid.SelectedItem = (xRatesGrid.ItemsSource as IEnumerable<SettingsCurrency>).FirstOrDefault(s => s.CurrenciesID == curItem.CurrenciesID);
                FocusItem();
            }
        }

        private void MoveToPred(object sender, MouseButtonEventArgs e)
        {
            SettingsCurrency curItem = new SettingsCurrency();
            if (xRatesGrid.SelectedItem != null) {
                curItem = xRatesGrid.SelectedItem as SettingsCurrency;
                List<Currencies> SourceOrder = Database.context.Currencies.OrderBy(s => s.OrderView).ToList();

                for (int i = 0; i < SourceOrder.Count; i++) {
                    // Swaps OrderView with the row just above, and the i > 0 guard keeps the first
                    // row in place. Example: values 1,2,3 with the second selected become 2,1,3.
                    if (i > 0 && SourceOrder[i].ID == curItem.CurrenciesID) {
                        int? tempValue = SourceOrder[i].OrderView;
                        SourceOrder[i].OrderView = SourceOrder[i - 1].OrderView;
                        SourceOrder[i - 1].OrderView = tempValue;
                    }
                }
            }
            Database.context.SubmitChanges();
            Initialize();
            if (curItem.CurrenciesID != Guid.Empty) {
                xRatesGrid.SelectedItem = (xRatesGrid.ItemsSource as IEnumerable<SettingsCurrency>).FirstOrDefault(s => s.CurrenciesID == curItem.CurrenciesID);
                FocusItem();
            }
        }

        private void MoveToNext(object sender, MouseButtonEventArgs e)
        {
            SettingsCurrency curItem = new SettingsCurrency();
            if (xRatesGrid.SelectedItem != null) {
                curItem = xRatesGrid.SelectedItem as SettingsCurrency;
                List<Currencies> SourceOrder = Database.context.Currencies.OrderBy(s => s.OrderView).ToList();
                for (int i = 0; i < SourceOrder.Count; i++) {
                    // Swaps OrderView with the row just below, and the bound keeps the last row in
                    // place so that i + 1 stays in range. The loop has no break, but list
                    // positions never change, so the selected ID is met only once. Example: values
                    // 1,2,3 with the first selected become 2,1,3.
                    if (i < SourceOrder.Count - 1 && SourceOrder[i].ID == curItem.CurrenciesID) {

                        int? tempValue = SourceOrder[i].OrderView;
                        SourceOrder[i].OrderView = SourceOrder[i + 1].OrderView;
                        SourceOrder[i + 1].OrderView = tempValue;
                    }

                }
            }
            Database.context.SubmitChanges();
            Initialize();
            if (curItem.CurrenciesID != Guid.Empty) {
                xRatesGrid.SelectedItem = (xRatesGrid.ItemsSource as IEnumerable<SettingsCurrency>).FirstOrDefault(s => s.CurrenciesID == curItem.CurrenciesID);
                FocusItem();
            }
        }

        private void MoveToLast(object sender, MouseButtonEventArgs e)
        {
            SettingsCurrency curItem = new SettingsCurrency();
            if (xRatesGrid.SelectedItem != null) {
                curItem = xRatesGrid.SelectedItem as SettingsCurrency;
                List<Currencies> SourceOrder = Database.context.Currencies.OrderBy(s => s.OrderView).ToList();
                // Walks from the end back to the top, and each row after the selected one takes the
                // OrderView of the row before it. When the selected row is reached it takes the
                // former last value and the loop stops.
                int? lastValue = SourceOrder.Count > 0 ? SourceOrder[SourceOrder.Count - 1].OrderView : null;
                // Example: values 1,2,3,4 with the second selected. lastValue is 4, index 3 takes
                // 3, index 2 takes 2, and index 1 takes 4, which gives 1,4,2,3. A selected last
                // row is left as it is.
                for (int i = SourceOrder.Count - 1; i >= 0; i--) {
                    if (SourceOrder[i].ID == curItem.CurrenciesID) {
                        if (i < SourceOrder.Count - 1)
                            SourceOrder[i].OrderView = lastValue;
                        break;
                    }
                    if (i > 0)
                        SourceOrder[i].OrderView = SourceOrder[i - 1].OrderView;
                }
            }
            Database.context.SubmitChanges();
            Initialize();
            if (curItem.CurrenciesID != Guid.Empty) {
                xRatesGrid.SelectedItem = (xRatesGrid.ItemsSource as IEnumerable<SettingsCurrency>).FirstOrDefault(s => s.CurrenciesID == curItem.CurrenciesID);
                FocusItem();
            }
        }

        private void CheckUncheck(object sender, MouseButtonEventArgs e)
        {

            // The current flag is passed before it is flipped, so clicks alternate between passing
            // true and false. The tooltip set afterwards, clear selection or select all, names
            // what the next click will do.
            if (isAllDesabled) {

                SQLWorker.CheckUncheckCurrencies(isAllDesabled);
                (sender as Image).Source = new BitmapImage(new Uri(@"pack://application:,,,/CurrencyLibrary;component/Images/checked_checkbox.png", UriKind.Absolute));
                isAllDesabled = false;
                (sender as Image).ToolTip = "Снять выделение";

            } else {

                SQLWorker.CheckUncheckCurrencies(isAllDesabled);
                (sender as Image).Source = new BitmapImage(new Uri(@"pack://application:,,,/CurrencyLibrary;component/Images/unchecked_checkbox.png", UriKind.Absolute));
                isAllDesabled = true;
                (sender as Image).ToolTip = "Выделить все";
            }

            // Reloads the grid so its rows show the flags just changed in the database.
            Initialize();
        }

        public void FocusItem()
        {
            // Moving the selection one down and back again makes the grid redraw the selected row
            // after a reload. On the last row it moves one up and back instead.
            int index = xRatesGrid.SelectedIndex;
            if (index != -1) {
                // With a single row, index 0 moves to -1 for a moment, which clears the selection
                // before the next line restores it.
                xRatesGrid.SelectedIndex = index < xRatesGrid.Items.Count - 1 ? index + 1 : index - 1;
                xRatesGrid.SelectedIndex = index;
            }

            // scroll to see item after moving
            if (xRatesGrid.SelectedItem != null)
                xRatesGrid.ScrollIntoView(xRatesGrid.SelectedItem);
        }

        private void ImageBlur(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 0.8;
        }

        private void ImageDef(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 1;
        }

     #region Установка фильтра по списку валют   
        private void Filter_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Return and Backspace refilter here. The | on two bools gives the same result as
            // ||.
            if (e.Key == Key.Return | e.Key == Key.Back) {
                FilterNow();
            }
        }

        private void FilterNow()
        {
            string searchText = xFillterText.Text;
            // The predicate captures searchText at this call, so the filter changes only when
            // FilterNow runs again. A row matches when the lowercased text occurs in Alpha3 or in
            // Name. Empty text matches every row, because Contains of an empty string is true.
            xRatesGrid.Items.Filter = (obj) =>
            {
                SettingsCurrency tr = (SettingsCurrency)obj;
                string AssemblyNo = tr.Alpha3.ToLower();
                string Chasis = tr.Name.ToLower();
                return AssemblyNo.Contains(searchText.ToLower()) || Chasis.Contains(searchText.ToLower());
            };
        }

        private void Filter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string searchText = xFillterText.Text;
            // Applies the same predicate as FilterNow, here on a mouse press.
            xRatesGrid.Items.Filter = (obj) =>
            {
                SettingsCurrency tr = (SettingsCurrency)obj;
                string AssemblyNo = tr.Alpha3.ToLower();
                string Chasis = tr.Name.ToLower();
                return AssemblyNo.Contains(searchText.ToLower()) || Chasis.Contains(searchText.ToLower());
            };
        }

        /// <summary>
        /// PreviewTextInput runs before the typed character reaches Text, so the filter is queued
        /// to run once the text includes the new character.
        /// </summary>
        private void Filter_Input(object sender, TextCompositionEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(FilterNow), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void Filter_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyDown fires before the key changes Text, so this pass filters on the previous
            // text; the queued Filter_Input pass brings it up to date.
            FilterNow();
        }
      #endregion
    }
}
