/*
 * Switches the product grid at runtime between a hierarchical tree view and a flat table view, and
 * handles the events each view raises. SetTreeView and SetTableView both detach handlers from the
 * current grid.View, replace it with a newly configured view, and attach the handlers that view
 * needs. Both read the filter row setting from the owner MainWindow's ribbon toggle. Which
 * handlers and row styles are attached depends on productsEditorView and on the document held by
 * formatDTCatalogsManager. In tree mode, edits to FormatDt products update grouping mismatch flags
 * through the document's group manager; in table mode, edits to summed columns refresh the totals.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    public partial class VProductsEditor : UserControl
    {
        public void SetTreeView()
        {
            // The owner may be missing or may not be a MainWindow; in that case window is null and
            // the filter row starts hidden.
            var window = GetOwnerWindow() as MainWindow;

            // Handlers are removed from the outgoing view before it is replaced, so the discarded
            // view no longer calls into this control.
            if (grid.View != null)
            {
                grid.View.FocusedRowChanged -= TreeView_FocusedRowChanged;
                grid.View.ShowGridMenu -= view_ShowGridMenu_1;
                grid.View.PreviewMouseLeftButtonDown -= View_PreviewMouseLeftButtonDown;
                grid.View.PreviewMouseRightButtonDown -= View_PreviewMouseRightButtonDown;
                grid.View.PreviewMouseLeftButtonUp -= View_PreviewMouseLeftButtonUp;

                if (grid.View is TableView)
                {
                    ((TableView)grid.View).SelectionChanged -= VProductsEditor_SelectionChanged;
                    ((TableView)grid.View).CellValueChanged -= VProductsEditor_CellValueChanged;
                }
                else if (grid.View is TreeListView tv)
                {
                    tv.CellValueChanged -= VProductsEditor_CellValueChanged1;
                }
            }

            // KeyFieldName and ParentFieldName build the hierarchy from a flat list: a row whose
            // ParentKeyId equals another row's KeyId is shown under it. IsChecked is nullable, so
            // the comparison with true treats an unset toggle as off.
            grid.View = new TreeListView()
            {
                ShowAutoFilterRow = (window != null && window.Ribbon != null && (window.Ribbon.bShowFilterRow.IsChecked == true)),
                AllowColumnFiltering = (window != null && window.Ribbon != null && (window.Ribbon.bShowFilterRow.IsChecked == true)),
                ShowFilterPanelMode = ShowFilterPanelMode.Never,
                ShowTotalSummary = true,
                ClipboardCopyWithHeaders = false,
                ClipboardCopyAllowed = false,
                AllowHorizontalScrollingVirtualization = false,
                ShowIndicator = false,
                AllowFixedColumnMenu = true,
                KeyFieldName = "KeyId",
                IsColumnMenuEnabled = false,
                AllowColumnMoving = false,
                ParentFieldName = "ParentKeyId",
                MultiSelectMode = TableViewSelectMode.Row,
                TotalSummaryItemTemplate = (System.Windows.DataTemplate)grid.FindResource("totalSummaryItemTemplate"),
            };

            // FindResource throws if the key is not found among the grid's resources or its
            // ancestors' resources.
            var style = (Style)grid.FindResource("styleCell");
            grid.View.CellStyle = style;

            grid.View.FocusedRowChanged += TreeView_FocusedRowChanged;
            grid.View.ShowGridMenu += view_ShowGridMenu_1;
            // The context menu is hidden in tree mode; SetTableView makes it visible again.
            contextMenu.Visibility = Visibility.Hidden;

            // These document views get a row indicator, selection forwarding and a tree row style.
            // Their previous sort order is also discarded so rows appear in source order.
            if (productsEditorView == ProductsEditorView.PurchaseInvoicve ||
                productsEditorView == ProductsEditorView.FSReceipt77 ||
                productsEditorView == ProductsEditorView.CSReceipt)
            {
                ((TreeListView)grid.View).ShowIndicator = true;
                ((TreeListView)grid.View).SelectionChanged += VProductsEditor_SelectionChanged1;

                ((TreeListView)grid.View).RowStyle = (Style)grid.FindResource("rowStyleTree");
                //Сбрасываем сортировку на стандартную
                foreach (GridColumn column in grid.Columns)
                {
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                }

                // Clearing SortInfo drops any sort descriptors left over from the previous view.
                grid.SortInfo.Clear();
                ((TreeListView)grid.View).AllowSorting = false;
            }
            // The grouping edit handler is attached only for FormatDt documents; the handler
            // checks the document type again because it can change later.
            if (formatDTCatalogsManager.Document is FormatDt)
            {
                ((TreeListView)grid.View).CellValueChanged += VProductsEditor_CellValueChanged1;
            }
        }

        /// <summary>
        /// Guards run in order: no column, a row that is not a real Product, or a document or view
        /// that is not DT makes the edit irrelevant. Then the column's field name is parsed by enum
        /// member name into a GroupingFieldMask, so columns with other names are ignored.
        /// </summary>
        private void VProductsEditor_CellValueChanged1(object sender, DevExpress.Xpf.Grid.TreeList.TreeListCellValueChangedEventArgs e)
        {
            if (e.Column == null)
            {
                return;
            }
            if (!(e.Node.Content is Product tovar) || tovar.IsVirtual)
            {
                return;
            }
            if (!(formatDTCatalogsManager.Document is FormatDt documentFormatDt) || (productsEditorView != ProductsEditorView.DTProducts && productsEditorView != ProductsEditorView.DTProductsAuto))
            {
                return;
            }
            if (!Enum.TryParse(e.Column.FieldName, out GroupingFieldMask fieldType))
            {
                return;
            }
            FormatDTGroupManager groupManager = GroupManager.GetGroupManager(documentFormatDt);
            // A mask containing every GroupAttr bit is skipped while the group manager is set to
            // ignore group attribute fields.
            if ((fieldType & GroupingFieldMask.GroupAttr) == GroupingFieldMask.GroupAttr && groupManager.IsIgnoreGroupAttrField)
            {
                return;
            }
            // Code and name changes are left entirely to the group manager and return before the
            // mismatch flags below are touched.
            if (fieldType == GroupingFieldMask.TnvedCode)
            {
                groupManager.HandleTnvedChange(tovar);
                return;
            }
            if (fieldType == GroupingFieldMask.Name)
            {
                groupManager.HandleNameChange(tovar);
                return;
            }
            // Any other grouped field sets or clears this field's bit in UnmatchedFieldsGrouping.
            // For example, editing a value to one not found among the grouped nodes sets the bit.
            // Editing it back to a value that is found clears the bit, but only when
            // UnmatchedFieldsGroupingSet lists the column name.
            if (groupManager.IsColumnValueExistsInGroupedNodes(tovar, fieldType))
            {
                if (tovar.UnmatchedFieldsGroupingSet != null
                    && tovar.UnmatchedFieldsGroupingSet.Contains(e.Column.FieldName))
                {
                    tovar.UnmatchedFieldsGrouping &= ~fieldType;
                }
            }
            else
            {
                tovar.UnmatchedFieldsGrouping |= fieldType;
            }
        }

        /// <summary>
        /// Tree selection changes are forwarded to the control's own SelectionChanged event with
        /// null sender and arguments, so subscribers cannot read details from them.
        /// </summary>
        private void VProductsEditor_SelectionChanged1(object sender, DevExpress.Xpf.Grid.TreeList.TreeListSelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(null, null);
            }
        }
        /// <summary>
        /// Reads and writes whichever view is current; with no view, or a view of another type, the
        /// getter returns false and the setter does nothing.
        /// </summary>
        public bool ShowAutoFilterRow
        {
            get
            {
                if (grid.View is TableView)
                {
                    return ((TableView)grid.View).ShowAutoFilterRow;
                }
                else if (grid.View is TreeListView)
                {
                    return ((TreeListView)grid.View).ShowAutoFilterRow;
                }
                return false;
            }
            // The setter changes the filter row and column filtering together, as both view
            // builders do.
            set
            {
                if (grid.View is TableView)
                {
                    ((TableView)grid.View).ShowAutoFilterRow = value;
                    ((TableView)grid.View).AllowColumnFiltering = value;
                }
                else if (grid.View is TreeListView)
                {
                    ((TreeListView)grid.View).ShowAutoFilterRow = value;
                    ((TreeListView)grid.View).AllowColumnFiltering = value;
                }
            }
        }

        /// <summary>
        /// Очистить фильтр строки автофильтра
        /// </summary>
        public void ClearAutoiFilterRow()
        {
            // An empty FilterString clears the grid's whole filter criteria, not only the auto
            // filter row's.
            grid.FilterString = string.Empty;
        }

        /// <summary>
        /// Ручная обработка события FocusedRowChanged 
        /// </summary>
        public void DoTreeViewFocusedRowChanged()
        {
            // Raises the focus handler on demand in tree mode only, passing null as the previous
            // row and the grid's current focused row as the new one.
            if (grid.View is TreeListView)
            {
                TreeView_FocusedRowChanged(grid.View, new DevExpress.Xpf.Grid.FocusedRowChangedEventArgs(grid.View, null, grid.GetFocusedRow()));
            }
        }
        private void TreeView_FocusedRowChanged(object sender, DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the grid as a flat table with a 60-pixel row indicator, cell-level
        /// multi-selection and grouping disabled.
        /// </summary>
        public void SetTableView()
        {
            var window = GetOwnerWindow() as MainWindow;
            // The indicator template is looked up before the view is replaced and is applied in
            // the new view's initializer.
            var dataTempalte = (System.Windows.DataTemplate)grid.FindResource("rowIndicatorContentTemplate");
            // Besides the handlers removed in SetTreeView, this also removes the header-click and
            // filter-popup handlers. It clears both the table and tree variants of the selection
            // and edit handlers.
            if (grid.View != null)
            {
                grid.View.FocusedRowChanged -= TreeView_FocusedRowChanged;
                grid.View.ShowGridMenu -= view_ShowGridMenu_1;
                grid.View.PreviewMouseLeftButtonDown -= View_PreviewMouseLeftButtonDown;
                grid.View.PreviewMouseRightButtonDown -= View_PreviewMouseRightButtonDown;
                grid.View.PreviewMouseLeftButtonUp -= View_PreviewMouseLeftButtonUp;
                grid.View.ColumnHeaderClick -= View_ColumnHeaderClick;
                grid.View.ShowFilterPopup -= View_ShowFilterPopup;

                if (grid.View is TableView)
                {
                    ((TableView)grid.View).SelectionChanged -= VProductsEditor_SelectionChanged;

                    ((TableView)grid.View).CellValueChanged -= VProductsEditor_CellValueChanged;
                }

                if (grid.View is TreeListView)
                {
                    ((TreeListView)grid.View).SelectionChanged -= VProductsEditor_SelectionChanged1;

                    ((TreeListView)grid.View).CellValueChanged -= VProductsEditor_CellValueChanged1;
                }
            }

            // The casts to TableView below rely on MyTableView being a TableView.
            grid.View = new MyTableView()
            {
                ShowAutoFilterRow = (window != null && window.Ribbon != null && (window.Ribbon.bShowFilterRow.IsChecked == true)),
                ShowFilterPanelMode = ShowFilterPanelMode.Never,
                ShowTotalSummary = true,
                ShowGroupPanel = false,
                AllowHorizontalScrollingVirtualization = false,
                ShowIndicator = true,
                AllowFixedColumnMenu = true,
                MultiSelectMode = TableViewSelectMode.Cell,
                AllowGrouping = false,
                AllowColumnFiltering = (window != null && window.Ribbon != null && (window.Ribbon.bShowFilterRow.IsChecked == true)),
                RowIndicatorContentTemplate = dataTempalte,
                IndicatorWidth = 60,
                TotalSummaryItemTemplate = (System.Windows.DataTemplate)grid.FindResource("totalSummaryItemTemplate")
            };

            // The invoice, receipt and expense views share the "rowStyle" row style.
            if (productsEditorView == ProductsEditorView.PurchaseInvoicve ||
                productsEditorView == ProductsEditorView.PurchaseInvoicvePT ||
                productsEditorView == ProductsEditorView.ExpenseInvoice ||
                productsEditorView == ProductsEditorView.FSReceipt ||
                productsEditorView == ProductsEditorView.FSReceipt77 ||
                productsEditorView == ProductsEditorView.FSExpense ||
                productsEditorView == ProductsEditorView.FSExpensePT ||
                productsEditorView == ProductsEditorView.FSReceiptPT)
            {
                ((TableView)grid.View).RowStyle = (Style)grid.FindResource("rowStyle");
            }

            grid.View.PreviewMouseLeftButtonDown += View_PreviewMouseLeftButtonDown;

            grid.View.PreviewMouseLeftButtonUp += View_PreviewMouseLeftButtonUp;

            grid.View.ShowGridMenu += view_ShowGridMenu_1;
            grid.View.ColumnHeaderClick += View_ColumnHeaderClick;
            grid.View.ShowFilterPopup += View_ShowFilterPopup;

            // The column menu is set up only after the new view is assigned, because it is built
            // on that view.
            InitColumnMenu((TableView)grid.View);


            // Restores the context menu that tree mode hides.
            contextMenu.Visibility = Visibility.Visible;
            grid.View.PreviewMouseRightButtonDown += View_PreviewMouseRightButtonDown;

            ((TableView)grid.View).SelectionChanged += VProductsEditor_SelectionChanged;

            ((TableView)grid.View).CellValueChanged += VProductsEditor_CellValueChanged;

            grid.View.PastingFromClipboard += View_PastingFromClipboard;
        }

        /// <summary>
        /// A paste into the SerialNum column with an open editor turns multi-line clipboard text
        /// into a comma-separated list. For example, "A1\r\nB2\r\n" becomes "A1\rB2\r", then
        /// "A1\rB2", then "A1, B2". Bare "\n" line breaks are not converted.
        /// </summary>
        private void View_PastingFromClipboard(object sender, PastingFromClipboardEventArgs e)
        {
            if (grid.View is TableView && ((TableView)grid.View).FocusedColumn != null && ((TableView)grid.View).FocusedColumn.FieldName == "SerialNum")
            {
                var editor = grid.View.ActiveEditor;
                if (editor != null)
                {
                    var text = Clipboard.GetText();
                    if (!string.IsNullOrEmpty(text))
                    {

                        text = text.Replace("\r\n", "\r").TrimEnd('\r').Replace("\r", ", ");


                        editor.EditValue = text;
                        // Marking the paste handled stops the grid's own paste from overwriting
                        // the reformatted value.
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only flags are set here, so other code can react to the header click and reload the
        /// data.
        /// </summary>
        private void View_ColumnHeaderClick(object sender, ColumnHeaderClickEventArgs e)
        {
            isColumnHeaderClick = true;
            isNeedRefreshData = true;
        }

        /// <summary>
        /// The table-mode edit handler either propagates an article change for compliance catalogs
        /// or refreshes totals for summed columns.
        /// </summary>
        private void VProductsEditor_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column == null)
            {
                return;
            }
            if (formatDTCatalogsManager.Document is MnrProductComplianceCatalog manRequestCompFormatDt && e.Column.FieldName == "ArticleDT")
            {
                // The article change notification runs between BeginUpdate and EndUpdate on both
                // the errors navigator and the grid, so the changes it triggers are batched. The
                // navigator update is closed before the grid's.
                errorsNavigator.BeginUpdate();
                grid?.BeginDataUpdate();
                manRequestCompFormatDt.InvokeArticleDTPropertyChange();
                errorsNavigator.EndUpdate();
                grid?.EndDataUpdate();
                return;
            }

            // Only these numeric columns feed the total summary, so the summary is recalculated
            // only when one of them changes. A new summed column must be added to this list, or
            // its total will stay stale after edits.
            if (e.Column.FieldName == "InvoiceCost" ||
                e.Column.FieldName == "QtyTransp" ||
                e.Column.FieldName == "PhysicalQty1" ||
                e.Column.FieldName == "PhysicalQty2" ||
                e.Column.FieldName == "Netto" ||
                e.Column.FieldName == "NettoWp" ||
                e.Column.FieldName == "Brutto" ||
                e.Column.FieldName == "PackCount" ||
                e.Column.FieldName == "PackCountPart" ||
                e.Column.FieldName == "IndivPackCount" ||
                e.Column.FieldName == "PalleteQuantity" ||
                e.Column.FieldName == "CustomsCost" ||
                e.Column.FieldName == "Sbor" ||
                e.Column.FieldName == "QtyWriteOff" ||
                e.Column.FieldName == "RateWriteOff" ||
                e.Column.FieldName == "TotalInvoicePrice" ||
                e.Column.FieldName == "ReceiptTotalCustomsCost" ||
                e.Column.FieldName == "PriceWriteOff" ||
                e.Column.FieldName == "CustomsCostWriteOff" ||
                e.Column.FieldName == "ReceiptTotalBrutto" ||
                e.Column.FieldName == "ReceiptTotalNetto" ||
                e.Column.FieldName == "WeightWriteOff" ||
                e.Column.FieldName == "BruttoWriteOff" ||
                e.Column.FieldName == "DutySum" ||
                e.Column.FieldName == "AntidempingSum" ||
                e.Column.FieldName == "NDSSum" ||
                e.Column.FieldName == "QtyRemainder" ||
                e.Column.FieldName == "QtyAfterWriteOff" ||
                e.Column.FieldName == "NettoRemainder" ||
                e.Column.FieldName == "NettoAfterWriteOff" ||
                e.Column.FieldName == "CustomsCostRemainder" ||
                e.Column.FieldName == "CustomsCostAfterWriteOff" ||
                e.Column.FieldName == "NettoPrevDT" ||
                e.Column.FieldName == "BruttoPrevDT" ||
                e.Column.FieldName == "BruttoRemainder" ||
                e.Column.FieldName == "BruttoAfterWriteOff" ||
                e.Column.FieldName == "CustomsCostPrevDT" ||
                e.Column.FieldName == "InvoiceCostNat" ||
                e.Column.FieldName == "PaymentNDS" ||
                e.Column.FieldName == "CostPriceWithNDS" ||
                e.Column.FieldName == "CostPriceWithoutNDS")
            {
                grid.UpdateTotalSummary();
            }
        }
    }
}
