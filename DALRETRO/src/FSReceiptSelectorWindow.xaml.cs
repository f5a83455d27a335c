/*
 * Dialog for searching a receipt registry and picking one entry. The constructor copies the given
 * FSSearchInfo into the editors. On load and on each Search click, the window passes that same
 * object to FSRegistryContext.Search and fills the grid with the results. When NumDT is set, it
 * also focuses the row matching NumDT, GoodyNum and Identifier. OK or a grid double-click returns
 * the focused row through SelectedItem with DialogResult true, and Cancel sets it false.
 */
using DALRETRO.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices.FSRegistry;

namespace DALRETRO
{
    public partial class FSReceiptSelectorWindow : DevExpress.Xpf.Core.DXWindow
    {
        /// <summary>
        /// The same instance goes to every Search. Only GoodyNum and Identifier are written back
        /// from the editors, so edits to the date, store code or NumDT boxes do not change the
        /// search.
        /// </summary>
        private readonly FSSearchInfo searchInfo;
        private List<FSRegistryItem> searchList;

        public FSReceiptSelectorWindow(FSSearchInfo searchInfo)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            this.searchInfo = searchInfo;
            eDate.EditValue = searchInfo.Date;
            eStoreCode.Text = searchInfo.StoreCode;
            eNumDT.Text = searchInfo.NumDT;
            // A missing GoodyNum shows as an empty box, which bSearch_Click reads back as null.
            eGoodyNum.Text = searchInfo.GoodyNum.HasValue ? searchInfo.GoodyNum.Value.ToString() : "";
            eIdentifier.Text = searchInfo.Identifier;
            txtQtyWriteOff.Text = searchInfo.QtyWriteOff.ToString();
        }

        public FSRegistryItem SelectedItem { get; set; }

        private void bSearch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            int? goodyNum = null;
            // Blank or whitespace text means no item-number filter. Text that is not an integer,
            // e.g. "12a", shows a warning and refocuses the box, then returns without touching
            // searchInfo or searching.
            if (eGoodyNum.Text != null && eGoodyNum.Text.Trim().Length > 0)
            {
                int val;
                if (int.TryParse(eGoodyNum.Text.Trim(), out val))
                {
                    goodyNum = val;
                }
                else
                {
                    System.Windows.MessageBox.Show(this, "Не правильно введен номер товара. Нужно вводить целое число.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    eGoodyNum.Focus();
                    return;
                }
            }
            searchInfo.GoodyNum = goodyNum;
            searchInfo.Identifier = eIdentifier.Text;

            Search();
        }

        private void Search()
        {
            searchList = FSRegistryContext.Search(searchInfo);
            grid.ItemsSource = searchList;
            if (!string.IsNullOrWhiteSpace(searchInfo.NumDT))
            {
                // Refocuses the row the dialog was opened for. GoodyNum compares as int?, so null
                // matches only null.
                FSRegistryItem item = searchList.FirstOrDefault(x => (x.NumDT == searchInfo.NumDT && x.GoodyNum == searchInfo.GoodyNum) && x.Identifier == searchInfo.Identifier);
                if (item != null)
                {
                    view.FocusedRow = item;
                }
            }
        }

        private void DXWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Search();
        }

        private void grid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click acts as OK, so it also leaves the dialog open if no row is focused.
            bOK_Click(null, null);
        }

        private void bOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // With no focused row, SelectedItem becomes null and the dialog stays open.
            SelectedItem = view.FocusedRow as FSRegistryItem;
            if (SelectedItem != null)
            {
                DialogResult = true;
            }
        }

        private void bCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
