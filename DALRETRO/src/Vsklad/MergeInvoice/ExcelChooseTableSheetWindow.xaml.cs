/*
 * Modal sheet picker that lists the given sheet names, preselects and marks the active one, and
 * exposes the chosen name through SelectedSheet once the dialog closes with a true result. OK
 * refuses to close while nothing is selected, and a double click on the grid goes through the same
 * OK path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;

namespace DALRETRO.Vsklad.MergeInvoice
{
    public partial class ExcelChooseTableSheetWindow
    {
        public ExcelChooseTableSheetWindow(IEnumerable<string> sheets, string activeSheet)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            var list = sheets.Select(s => new { SheetName = s, Act = s == activeSheet ? "(Активный)" : string.Empty }).ToList();
            listBoxSheets.ItemsSource = list;
            // If activeSheet is not among the names, FirstOrDefault yields null and nothing is
            // preselected.
            listBoxSheets.SelectedItem = list.FirstOrDefault(s => s.SheetName == activeSheet);
        }

        public string SelectedSheet
        {
            get
            {
                if (listBoxSheets.SelectedItem == null)
                    return null;
                // The items are the anonymous type built in the constructor, so the name is read
                // by reflection; renaming SheetName there breaks this lookup.
                return (string)listBoxSheets.SelectedItem.GetType().GetProperty("SheetName").GetValue(listBoxSheets.SelectedItem, null);
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxSheets.SelectedItem == null)
            {
                DXMessageBox.Show(this, "Выберите лист!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void listBoxSheets_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount above one counts as a double click; nulls are passed because bOK_Click
            // does not use its arguments.
            if (e.ClickCount > 1)
            {
                bOK_Click(null, null);
            }
        }
    }
}
