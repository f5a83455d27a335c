/*
 * Adds a fixed trailing column to a DevExpress grid whose header is a toggle button; pressing it
 * opens the supplied context menu, pruned to items for hidden columns, and choosing an item shows
 * that column after the visible ones. Menu items name their column through Tag, and the menu and
 * the button hold each other in Tag so that each handler can reach the other object. The button
 * column is kept last and is shown only for a TableView while some menu item still refers to a
 * hidden column, rechecked whenever the view's visible columns change.
 */
using System.Linq;

using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;

namespace DALRETRO.Helpers
{
    public class GridColumnsChooser
    {
        readonly GridControl grid;
        readonly ContextMenu menu;
        GridColumn columnShowHiddenColumns;

        public GridColumnsChooser(GridControl grid, ContextMenu menu)
        {
            this.grid = grid;
            this.menu = menu;
            // The subscription is made on the view present now, so every change to that view's
            // visible columns reruns RefreshVisibility.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(GridViewBase.VisibleColumnsProperty,
                typeof(GridViewBase)).AddValueChanged(grid.View, view_VisibleColumnsChanged);
            columnShowHiddenColumns = new GridColumn();
            var button = new ToggleButton() { Tag = menu };
            menu.Tag = button;
            menu.Closed += menu_Closed;
            button.Click += btnShowHiddenColumns_Click;
            button.Content = "Отобразить скрытые колонки";
            columnShowHiddenColumns.Header = button;
            columnShowHiddenColumns.Width = 200;
            columnShowHiddenColumns.FixedWidth = true;
            // Sorting, filtering, grouping, moving and resizing are locked, and the column is kept
            // out of the column chooser, so the user can't rearrange or hide the button column.
            columnShowHiddenColumns.AllowSorting = DefaultBoolean.False;
            columnShowHiddenColumns.AllowColumnFiltering = DefaultBoolean.False;
            columnShowHiddenColumns.AllowAutoFilter = false;
            columnShowHiddenColumns.AllowGrouping = DefaultBoolean.False;
            columnShowHiddenColumns.AllowMoving = DefaultBoolean.False;
            columnShowHiddenColumns.AllowResizing = DefaultBoolean.False;
            columnShowHiddenColumns.AllowSearchPanel = false;
            columnShowHiddenColumns.ShowInColumnChooser = false;
            columnShowHiddenColumns.HeaderTemplate = null;
            grid.Columns.Add(columnShowHiddenColumns);
            SetClickHandlerMenu(menu.Items);
            RefreshVisibility();
        }

        /// <summary>
        /// Отключает колонку "выбора колонок", после чего её видимость больше не обновляется.
        /// </summary>
        public void RemoveColumn()
        {
            columnShowHiddenColumns = null;
        }

        void view_VisibleColumnsChanged(object sender, EventArgs e)
        {
            RefreshVisibility();
        }

        public void RefreshVisibility()
        {
            if (columnShowHiddenColumns == null)
                return;
            columnShowHiddenColumns.Visible = grid.View is TableView && IsVisibleMenu(menu.Items);
            if (columnShowHiddenColumns.Visible)
            {
                // The maximum includes this column itself: with columns at 0, 1 and 2 and the
                // button at 0, the button is given index 2.
                var maxIndex = grid.Columns.Max(a => a.VisibleIndex);
                if (columnShowHiddenColumns.VisibleIndex != maxIndex)
                    columnShowHiddenColumns.VisibleIndex = maxIndex;
            }
        }

        bool IsVisibleMenu(ItemCollection items)
        {
            // Every entry must be a MenuItem because the foreach casts each one; the search goes
            // depth first and stops at the first item tagged with a hidden column.
            foreach (MenuItem item in items)
            {
                if (item.Tag is GridColumn column)
                    if (!column.Visible)
                        return true;
                if (IsVisibleMenu(item.Items))
                    return true;
            }
            return false;
        }

        void SetClickHandlerMenu(ItemCollection items)
        {
            foreach (MenuItem item in items)
            {
                if (item.Tag is GridColumn)
                    item.Click += item_Click;
                SetClickHandlerMenu(item.Items);
            }
        }

        void item_Click(object sender, RoutedEventArgs e)
        {
            var column = (GridColumn)((MenuItem)sender).Tag;
            ((FrameworkElement)grid).BeginInit();
            try
            {
                // Both lists are snapshots taken before any index changes; the button column is
                // skipped in both loops and placed last at the end.
                var oldColumns = grid.Columns.Where(a => a.Visible).OrderBy(a => a.VisibleIndex).ToList();
                var hiddenColumns = grid.Columns.Where(a => !a.Visible).OrderBy(a => a.VisibleIndex).ToList();
                var newIndex = 0;
                foreach (var curColumn in oldColumns)
                {
                    if (curColumn != columnShowHiddenColumns)
                    {
                        curColumn.VisibleIndex = newIndex;
                        newIndex++;
                    }
                }
                // Example: visible A=0 and B=1, hidden C and D, and a click on D gives A=0, B=1,
                // D=2, C=3 and button 4.
                column.VisibleIndex = newIndex;
                column.Visible = true;
                newIndex++;
                foreach (var curColumn in hiddenColumns)
                {
                    if (curColumn != column && curColumn != columnShowHiddenColumns)
                    {
                        curColumn.VisibleIndex = newIndex;
                        newIndex++;
                    }
                }
                if (columnShowHiddenColumns != null)
                    columnShowHiddenColumns.VisibleIndex = newIndex;
            }
            finally
            {
                ((FrameworkElement)grid).EndInit();
            }
        }

        void RefreshMenu(ItemCollection items)
        {
            foreach (MenuItem item in items)
            {
                // Children are updated first because IsVisibleMenuItem reads their Visibility, so
                // a submenu whose columns are all shown collapses.
                RefreshMenu(item.Items);
                var isVisible = IsVisibleMenuItem(item);
                item.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        bool IsVisibleMenuItem(MenuItem item)
        {
            if (item.Tag is GridColumn column)
                if (!column.Visible)
                    return true;
            foreach (MenuItem subItem in item.Items)
                if (subItem.Visibility == Visibility.Visible)
                    return true;
            return false;
        }

        /// <summary>
        /// Unchecks the button found through the menu's Tag, so the toggle stays checked only while
        /// the menu is open.
        /// </summary>
        void menu_Closed(object sender, RoutedEventArgs e)
        {
            ((ToggleButton)((ContextMenu)sender).Tag).IsChecked = false;
        }

        void btnShowHiddenColumns_Click(object sender, RoutedEventArgs e)
        {
            var button = (ToggleButton)sender;
            var popupMenu = (ContextMenu)button.Tag;
            // The menu is pruned just before it opens, so it matches the current column
            // visibility.
            RefreshMenu(popupMenu.Items);
            popupMenu.PlacementTarget = button;
            popupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            popupMenu.IsOpen = true;
            button.IsChecked = true;
        }
    }
}
