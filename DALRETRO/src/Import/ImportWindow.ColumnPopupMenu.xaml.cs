/*
 * Builds the import grid's column header menu by first stripping DevExpress's built-in entries by
 * name and then adding this window's own entries. Each of the three initializers clears
 * view.ColumnMenuCustomizations before calling RemovePopupMenuItems, so calling one again replaces
 * the menu instead of stacking more actions onto it. The menu handlers act on activeColumn, read
 * the ExDataColumn stored in its Tag, update dataTable and then refresh the grid.
 * GetCountAssignedColumns counts the data columns that already have a ParameterInfo assigned.
 */
#region

using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using Microsoft.Win32;

#endregion

namespace DALRETRO.Import
{
    using System.Windows;
    using System.Windows.Controls;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Core;
    using Microsoft.Win32;
    using DALRETRO.Infrastructure.Import;

    public partial class ImportWindow : DXRibbonWindow
    {
        /// <summary>
        /// Queues one RemoveBarItemAndLinkAction for each built-in item name. The method only
        /// appends to the collection, so callers clear it first. Otherwise every call would add the
        /// same removals again.
        /// </summary>
        private void RemovePopupMenuItems()
        {
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "BestFit" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "BestFitColumns" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearGrouping" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearGroupSummarySorting" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemFullCollapse" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemFullExpand" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupBox" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupColumn" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupSummaryEditor" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "GroupInterval" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Day" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Month" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "None" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Smart" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Year" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortBySummary" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "UnboundExpressionEditor" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemUnGroupColumn" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ClearFilter" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearSorting" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemColumnChooser" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "FilterEditor" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Left" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "None" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Right" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "FixedStyle" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "SearchPanel" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortAscending" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortDescending" });
        }

        /// <summary>
        /// Sets up a menu with a key-field toggle and a remove-column button. It adds a formula
        /// editor only when the window is in FromIdentifiersForUpdate mode.
        /// </summary>
        private void InitRightColumnMenu()
        {
            // Clearing comes first so the removals and custom items below are the only
            // customizations left.
            view.ColumnMenuCustomizations.Clear();
            RemovePopupMenuItems();

            BarCheckItem itemKey = new BarCheckItem() {Name = "itemKey", Content = "Ключевое поле"};
            itemKey.CheckedChanged += itemKey_CheckedChanged;
            view.ColumnMenuCustomizations.Add(itemKey);
            

            var itemRemoveColumn = new BarButtonItem() {Name = "itemRemoveColumn"};
            itemRemoveColumn.ItemClick += itemRemoveColumn_ItemClick;

            view.ColumnMenuCustomizations.Add(itemRemoveColumn);

            // Other import modes never get the edit-formula entry, so itemEditFunction_ItemClick
            // can only run in this mode.
            if (importMode == ImportMode.FromIdentifiersForUpdate)
            {
                var itemEditFunction = new BarButtonItem() {Name = "itemEditFunction", Content = "Изменить формулу"};
                itemEditFunction.ItemClick += itemEditFunction_ItemClick;

                view.ColumnMenuCustomizations.Add(itemEditFunction);
            }
        }

        /// <summary>
        /// Requires activeColumn to be set and its Tag to hold an ExDataColumn. Otherwise the cast
        /// or the member access throws.
        /// </summary>
        private void itemEditFunction_ItemClick(object sender, ItemClickEventArgs e)
        {
            var column = (ExDataColumn) activeColumn.Tag;
            EditCalcColumn(column);
        }

        private void itemRemoveColumn_ItemClick(object sender, ItemClickEventArgs e)
        {
            var column = (ExDataColumn) activeColumn.Tag;

            // Computed columns are really deleted through DeleteColumns, which takes a list, hence
            // the one-element list. Source columns stay in dataTable and are only hidden in the
            // grid.
            if (column.HasExpression)
            {
                List<ExDataColumn> columns = new List<ExDataColumn>() { column };

                DeleteColumns(columns);
            }
            else
            {
                // The column ends with MinWidth 0 and Width 0, so it takes no space but is still
                // bound. MinWidth drops to 0 before Width is set, so no minimum holds the column
                // open.
                activeColumn.MinWidth = 50;
                activeColumn.MinWidth = 0;
                activeColumn.Width = 50;
                activeColumn.Width = 0;
            }
        }

        /// <summary>
        /// Handles the key-field toggle by copying the check state onto the active column's IsKey
        /// flag and then revalidating and refreshing.
        /// </summary>
        private void itemKey_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            var column = (ExDataColumn) activeColumn.Tag;
            // IsChecked is a nullable bool, so an indeterminate (null) state counts as not key.
            column.IsKey = ((BarCheckItem) e.Item).IsChecked == true;

            // Validation runs after IsKey changes so it sees the new key set. Only after that are
            // the header and rows redrawn.
            dataTable.Validate();

            RefreshGridHeader();
            grid.RefreshData();
        }

        /// <summary>
        /// Returns 0 when no table is loaded. For example, five columns of which two have
        /// ParameterInfo give 2. The foreach casts each column to ExDataColumn, so a column of
        /// another type throws.
        /// </summary>
        private int GetCountAssignedColumns()
        {
            if (dataTable == null)
            {
                return 0;
            }

            int count = 0;

            foreach (ExDataColumn column in dataTable.Columns)
            {
                if (column.ParameterInfo != null)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Offers the three identifier parameter types as column menu entries, each passed to
        /// AddMenuItem with an empty string.
        /// </summary>
        private void InitColumnMenuEnsTruIdentifiers()
        {
            view.ColumnMenuCustomizations.Clear();
            RemovePopupMenuItems();

            AddMenuItem(view, ParameterType.EnsTruIdentifier, "");
            AddMenuItem(view, ParameterType.EnsTruIntegrateCode, "");
            AddMenuItem(view, ParameterType.SKZCode, "");
        }

        /// <summary>
        /// Works the same way as the identifier menu, but lists the exporter and carrier parameter
        /// types instead.
        /// </summary>
        private void InitColumnMenuPresentedDocuments()
        {
            view.ColumnMenuCustomizations.Clear();
            RemovePopupMenuItems();

            AddMenuItem(view, ParameterType.ExporterOKPO, "");
            AddMenuItem(view, ParameterType.ExporterOKPOBIN, "");
            AddMenuItem(view, ParameterType.ExporterBIN, "");
            AddMenuItem(view, ParameterType.ExporterName, "");
            AddMenuItem(view, ParameterType.ExporterType, "");
            AddMenuItem(view, ParameterType.ExporterOKED, "");
            AddMenuItem(view, ParameterType.ExporterOKSO, "");
            AddMenuItem(view, ParameterType.CarrierTransportType, "");
        }
    }
}
