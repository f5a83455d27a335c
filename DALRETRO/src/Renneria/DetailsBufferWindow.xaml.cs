/*
 * Shows a DataTable in a DevExpress grid so the user can match each column to a DetailColumn kind
 * before import. The constructor builds one grid column per table column with a placeholder
 * header, then builds the header menu. A left click on a header rebuilds that menu, so kinds
 * already in use are disabled, and opens it; view_ShowGridMenu records which column it belongs to.
 * Picking an item writes the kind into that column's Tag and header. Apply turns the Tags into the
 * public DetailColumns array and closes with DialogResult true only when there are rows and at
 * least one column is mapped.
 */
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices.Renneria;

namespace DALRETRO.Renneria
{
    public partial class DetailsBufferWindow
    {
        /// <summary>
        /// The grid binds straight to this table, and bApply_Click checks its row count.
        /// </summary>
        private readonly DataTable dataTable;
        /// <summary>
        /// Filled in bApply_Click with one entry per grid column, in grid order, using None for
        /// unmapped columns; the caller reads it after a true DialogResult.
        /// </summary>
        public DetailColumn[] DetailColumns;
        /// <summary>
        /// Set by view_ShowGridMenu when a column menu opens; itemClick does nothing while it is
        /// still null.
        /// </summary>
        private GridColumn activeColumn;

        /// <summary>
        /// CreateColumns must run before InitColumnMenu, because IsAllowDetailColumn looks at
        /// grid.Columns to decide which items are enabled.
        /// </summary>
        public DetailsBufferWindow(DataTable dataTable)
        {
            InitializeComponent();
            this.dataTable = dataTable;
            CreateColumns();
            InitColumnMenu();
        }

        private void CreateColumns()
        {
            // BeginInit and EndInit wrap the column additions and the ItemsSource assignment so
            // they are applied as one batch.
            grid.BeginInit();
            foreach (DataColumn column in dataTable.Columns)
            {
                // Each column starts unmapped, with the placeholder header, no Tag and a wrapping
                // text editor; FieldName links it to the DataTable column of the same name.
                var gridColumn = new GridColumn
                {
                    EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        TextWrapping = TextWrapping.Wrap
                    },
                    FieldName = column.ColumnName,
                    Header = "Назначить",
                    Width = 150
                };
                grid.Columns.Add(gridColumn);
            }
            grid.ItemsSource = dataTable;
            grid.EndInit();
        }

        /// <summary>
        /// Queues actions that remove the grid's built-in column menu items by name, so the menu
        /// offers only the items InitColumnMenu adds.
        /// </summary>
        private void RemovePopupMenuItems()
        {
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "BestFit" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "BestFitColumns" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemClearGrouping" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemClearGroupSummarySorting" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemFullCollapse" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemFullExpand" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemGroupBox" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemGroupColumn" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemGroupSummaryEditor" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "GroupInterval" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "Day" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "Month" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "None" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "Smart" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "Year" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemSortBySummary" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "UnboundExpressionEditor" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemUnGroupColumn" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ClearFilter" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemClearSorting" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemColumnChooser" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "FilterEditor" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "Left" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "None" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "Right" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "FixedStyle" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "SearchPanel" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemSortAscending" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemSortDescending" });

        }

        private void InitColumnMenu()
        {
            // This method runs again on every header click, so the old customizations are cleared
            // first; without this the removals and items would pile up and repeat.
            view.ColumnMenuCustomizations.Clear();

            RemovePopupMenuItems();

            // Each kind item carries its DetailColumn in Tag and is disabled once any column holds
            // that kind, so through the menu a kind can go to only one column.
            var itemQuantity = new BarButtonItem
            {
                Content = "Количество",
                Tag = DetailColumn.Quantity,
                IsEnabled = IsAllowDetailColumn(DetailColumn.Quantity),
            };
            itemQuantity.ItemClick += itemClick;
            view.ColumnMenuCustomizations.Add(itemQuantity);

            var itemIdentificationDetail = new BarButtonItem
            {
                Content = "Идентификатор",
                Tag = DetailColumn.IdentificationDetail,
                IsEnabled = IsAllowDetailColumn(DetailColumn.IdentificationDetail)
            };
            itemIdentificationDetail.ItemClick += itemClick;
            view.ColumnMenuCustomizations.Add(itemIdentificationDetail);

            var itemMarketingCode = new BarButtonItem
            {
                Content = "Артикул",
                Tag = DetailColumn.MarketingCode,
                IsEnabled = IsAllowDetailColumn(DetailColumn.MarketingCode)
            };
            itemMarketingCode.ItemClick += itemClick;
            view.ColumnMenuCustomizations.Add(itemMarketingCode);

            var itemSerials = new BarButtonItem
            {
                Content = "Серийные номера",
                Tag = DetailColumn.ListSerials,
                IsEnabled = IsAllowDetailColumn(DetailColumn.ListSerials)
            };
            itemSerials.ItemClick += itemClick;
            view.ColumnMenuCustomizations.Add(itemSerials);

            view.ColumnMenuCustomizations.Add(new BarItemLinkSeparator());

            // This item has no Tag, which itemClick treats as resetting the column to unmapped.
            var itemNone = new BarButtonItem
            {
                Content = "Не присвоено наименование"
            };
            itemNone.ItemClick += itemClick;
            view.ColumnMenuCustomizations.Add(itemNone);
        }

        private bool IsAllowDetailColumn(DetailColumn detailColumn)
        {
            // The type check comes before the unboxing cast because unmapped columns have a null
            // Tag. Example: if one column is tagged Quantity, this returns false for Quantity and
            // true for every other kind.
            return !grid.Columns.Any(a => a.Tag is DetailColumn && (DetailColumn)a.Tag == detailColumn);
        }

        private void itemClick(object sender, ItemClickEventArgs e)
        {
            if (activeColumn != null)
            {
                var item = (BarItem)sender;
                // A null Tag comes only from the reset item; it restores the placeholder header
                // and clears the mapping.
                if (item.Tag == null)
                {
                    activeColumn.Header = "Назначить";
                    activeColumn.Tag = null;
                }
                else
                {
                    var detailColumn = (DetailColumn)item.Tag;
                    // The header takes the menu item's caption, so the grid shows the chosen kind.
                    activeColumn.Header = item.Content;
                    activeColumn.Tag = detailColumn;
                }
            }
        }

        private void bApply_Click(object sender, RoutedEventArgs e)
        {
            // An empty table is rejected before any mapping is read.
            if (dataTable.Rows.Count == 0)
            {
                MessageBox.Show(this, "Нет данных для импорта.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Example: columns tagged Quantity, null and MarketingCode give [Quantity, None,
            // MarketingCode].
            DetailColumns = new DetailColumn[grid.Columns.Count];
            for (var i = 0; i < grid.Columns.Count; i++)
                DetailColumns[i] = grid.Columns[i].Tag == null ? DetailColumn.None : (DetailColumn)grid.Columns[i].Tag;

            // At least one column must be mapped before Apply is accepted.
            if (DetailColumns.All(a => a == DetailColumn.None))
            {
                MessageBox.Show(this, "Необходимо сопоставить столбцы. Кликните левой кнопкой мыши по заголовку столбца и выберите название столбца для загрузки данных.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests the clicked element so the menu opens only for clicks on a column header.
            var info = view.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (info != null && info.InColumnHeader)
            {
                // Rebuilds the menu first so the enabled states reflect the current Tags before
                // the popup is shown.
                InitColumnMenu();
                view.GridMenu.ShowPopup(e.OriginalSource as UIElement);
            }
        }

        private void view_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            // Only the column menu updates activeColumn; other grid menus leave it unchanged.
            if (e.MenuType == GridMenuType.Column)
                activeColumn = (GridColumn)e.MenuInfo.Column;
        }
    }
}
