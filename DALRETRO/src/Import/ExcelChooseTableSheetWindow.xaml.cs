/*
 * A modal dialog that lists sheet names, lets the user pick one, and preselects and marks the
 * active sheet. The constructor wraps each name in an anonymous object for the list box.
 * SelectedSheet reads the name back from the selected item. OK closes with DialogResult true only
 * when something is selected, and a double click on the grid goes through the same check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;

namespace DALRETRO.Import
{
    /// <summary>
    /// Логика взаимодействия для ExcelChooseTableSheetWindow.xaml
    /// </summary>
    public partial class ExcelChooseTableSheetWindow : DXWindow
    {
        public ExcelChooseTableSheetWindow(IEnumerable<string> sheets, string activeSheet)
        {
            InitializeComponent();

            WindowHelper.SetSmallIcon(this);
            // Each item pairs a sheet name with a marker text; only the name equal to activeSheet
            // gets the marker, and all others get an empty string.
            var names = sheets.Select(
                s => new {
                    SheetName = s,
                    Selected = s == activeSheet ? "(Активный)" : String.Empty
                }
                ).ToList();

            listBoxSheets.ItemsSource = names;

            // If activeSheet matches no name, FirstOrDefault yields null and the list starts with
            // no selection.
            listBoxSheets.SelectedItem = names.FirstOrDefault(s => s.SheetName == activeSheet);
        }

        public string SelectedSheet
        {
            get
            {
                if (listBoxSheets.SelectedItem == null)
                    return null;
                else
                {
                    // Reflection is used because the items are of an anonymous type built in the
                    // constructor; renaming SheetName there changes what this lookup finds.
                    return (string)listBoxSheets.SelectedItem.GetType().GetProperty("SheetName").GetValue(listBoxSheets.SelectedItem, null);
                }
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxSheets.SelectedItem == null)
            {
                DXMessageBox.Show(this, "Выберите лист!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            this.DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void listBoxSheets_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount above one is treated as pressing OK, including its warning when nothing
            // is selected.
            if (e.ClickCount > 1)
            {
                this.bOK_Click(null, null);
            }
        }
    }
}
