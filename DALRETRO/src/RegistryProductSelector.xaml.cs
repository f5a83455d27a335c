/*
 * A dialog lists registry group items in a grid for the user to pick one. It can preselect the row
 * whose RegistryKey.Document equals the given receipt number. OK, or a double-click on a data row,
 * stores the focused row in SelectedItem and closes with true. Cancel clears SelectedItem and
 * closes with false.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Enum;
using DALRETRO.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DALRETRO.AppServices.Registry;
using DALRETRO.Domain.ViewModels.Registry;

namespace DALRETRO
{
    public partial class RegistryProductSelectorWindow : DXWindow
    {
        public RegistryProductSelectorWindow(List<RegistryGroupItem> list, string receiptNumDT)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            grid.ItemsSource = list;
            if (!String.IsNullOrEmpty(receiptNumDT))
            {
                // Only the first exact match is focused. With no match, the grid keeps its default
                // focus.
                var focusedValue = list.FirstOrDefault(a=>a.RegistryKey.Document == receiptNumDT);
                if (focusedValue != null)
                    view.FocusedRow = focusedValue;
            }
        }

        public RegistryGroupItem SelectedItem { get; set; }

        private void bOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The as-cast yields null if nothing is focused or the focused row is not a
            // RegistryGroupItem. The dialog still closes with true in that case.
            SelectedItem = view.FocusedRow as RegistryGroupItem;
            DialogResult = true;
        }

        private void bCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectedItem = null;
            DialogResult = false;
        }

        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var info = view.CalcHitInfo((System.Windows.DependencyObject)e.OriginalSource);
            if (info == null) return;
            // Double-clicks on group rows or their expand buttons are ignored, so only data rows
            // confirm a choice.
            if (info.HitTest == TableViewHitTest.GroupRow || info.HitTest == TableViewHitTest.GroupRowButton) return;
            var row = grid.GetRow(info.RowHandle);
            if (row == null) return;
            // The OK handler does not use its arguments, so passing null is harmless.
            bOK_Click(null, null);
        }

        private void DXWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            grid.Focus();
        }
    }
}
