/*
 * Handles direct editing of the import grid and moving between flagged cells. Ribbon and
 * context-menu handlers add or remove columns and rows in dataTable, then re-sync the grid and
 * move the focus and selection in view. Cells leaving the table are first taken out of its
 * ErrorCells and WarningCells sets. Loaded handlers bind catalog lists and converters from
 * formatDTCatalogsManager to the in-cell editors. The stepper methods move focus through
 * ErrorCells column by column, which relies on grid column positions matching data column
 * ordinals.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;

using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.CommonControls;
using System.Data;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Bars;
using System.Collections.Generic;
using DALRETRO.Infrastructure.Import;
using DALRETRO.AppServices;
using System.Windows.Controls;
using DALRETRO.Converters;
using DALRETRO.Spr;

namespace DALRETRO.Import
{
    /// <summary>
    /// Interaction logic for ImportWindow.xaml
    /// </summary>
    public partial class ImportWindow : DXRibbonWindow
    {
        #region Grid-View events
        /// <summary>
        /// Focuses the rightmost grid column, selects its cell in the row at the last list index,
        /// then scrolls the view horizontally so that column is in sight. With no columns
        /// lastColumn stays null and the focus is cleared. With no rows no cell is selected but the
        /// scroll still happens. Example: with 3 rows and 5 columns, the cell at list index 2 in
        /// column 4 is selected.
        /// </summary>
        private void ScrollToLastColumn()
        {
            GridColumn lastColumn = null;
            int row = -1;

            if (grid.Columns.Count>0)
                lastColumn = grid.Columns[grid.Columns.Count - 1];

            view.FocusedColumn = lastColumn;

            if (dataTable.Rows.Count > 0)
                row = grid.GetRowHandleByListIndex(dataTable.Rows.Count - 1);

            if (row > -1)
                view.SelectCell(row, lastColumn);

            view.ChangeHorizontalScrollOffsetBy(10000);
        }

        private void bInsertColumn_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // The new column only appears in the grid after PopulateColumns rebuilds the grid
            // columns from the table.
            dataTable.AddColumn();
            PopulateColumns(grid, dataTable);
            ScrollToLastColumn();
        }

        /// <summary>
        /// Удаление колонки
        /// </summary>
        private void bDeleteColumn_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // Each selected cell carries its ExDataColumn in the grid column's Tag. Distinct makes
            // a column with several selected cells get removed only once.
            var cs = view.GetSelectedCells();
            var cols = cs.Select(c => c.Column.Tag as ExDataColumn).Distinct().ToList();
            int ridx = -1;
            // Holds the row handle of the first selected cell, or -1 when nothing is selected.
            int colIdx = cs.Count>0?cs[0].RowHandle:-1;
            // Runs DeleteColumns before ClearSelection because the column list was taken from the
            // current selection.
            DeleteColumns(cols);
            view.ClearSelection();
            
            if (grid.Columns.Count > 0 && ridx!=-1)
            {
                if (ridx >= grid.Columns.Count)
                    ridx = grid.Columns.Count - 1;
                view.FocusedColumn = grid.Columns[ridx];
                view.SelectCell(colIdx, grid.Columns[ridx]);
                
            }
        }

        /// <summary>
        /// Removes the given data columns and rebuilds the grid columns once after all of them are
        /// gone.
        /// </summary>
        private void DeleteColumns(List<ExDataColumn> columns)
        {
            int ridx = -1;
            // Each row's cell in the column is read through row[col] while the column still
            // belongs to the table. It is taken out of both flag sets so they keep no cells that
            // no longer exist.
            foreach (var col in columns)
            {
                if (ridx == -1)
                    ridx = dataTable.Columns.IndexOf(col);

                // Убираем ошибку
                foreach (DataRow row in dataTable.Rows)
                {
                    dataTable.ErrorCells.Remove((CellDataType)row[col]);
                    dataTable.WarningCells.Remove((CellDataType)row[col]);
                }

                dataTable.Columns.Remove(col);
            }
            // Grid columns are regenerated so they match the table's remaining columns and
            // ordinals.
            PopulateColumns(grid, dataTable);
        }

        /// <summary>
        /// Удаление строки
        /// </summary>
        private void bDeleteRow_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // Deletes the selected rows, then focuses the row that took the place of the first one
            // deleted. The cell in the previously focused column is selected again.
            if (view.SelectedRows != null)
            {
                // The focused column is captured before the rows are removed, so the same column
                // can be reselected afterwards.
                var col = view.FocusedColumn;
                // Selected items are DataRowView wrappers and are unwrapped to their DataRow. They
                // are copied into a list so removing rows does not change the sequence being
                // iterated.
                var rows = view.SelectedRows.Select(r => ((DataRowView)r).Row).ToList();
                int ridx = -1;
                foreach (var row in rows)
                {
                    // Only the index of the first row in selection order is kept. It becomes the
                    // row to focus after deletion.
                    if (ridx == -1)
                        ridx = dataTable.Rows.IndexOf(row);

                    // убираем ошибки
                    foreach (ExDataColumn col2 in dataTable.Columns)
                    {
                        dataTable.ErrorCells.Remove((CellDataType)row[col2]);
                        dataTable.WarningCells.Remove((CellDataType)row[col2]);
                    }
                    dataTable.Rows.Remove(row);
                }

                if (dataTable.Rows.Count > 0)
                {
                    // Clamps the index when the deleted rows were at the end. Example: with 5
                    // rows, deleting indexes 3 and 4 leaves 3 rows, so ridx 3 becomes 2.
                    if (ridx >= dataTable.Rows.Count)
                        ridx = dataTable.Rows.Count - 1;

                    view.ClearSelection();
                    view.FocusedRowHandle = grid.GetRowHandleByListIndex(ridx);
                    if (grid.Columns.Count > 0 && col != null)
                    {
                        view.ClearSelection();
                        view.SelectCell(view.FocusedRowHandle, col);
                    }
                }
            }
        }

        /// <summary>
        /// Добавление строки
        /// </summary>
        private void bInsertRow_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // The new row is then focused by its list index, the last one, and its first column's
            // cell is selected.
            dataTable.AddRow();
            view.FocusedRowHandle = grid.GetRowHandleByListIndex(dataTable.Rows.Count - 1);

            if (grid.Columns.Count > 0)
            {
                view.ClearSelection();
                view.SelectCell(view.FocusedRowHandle, grid.Columns[0]);
            }
        }

        private void menuItemCopy_Click_1(object sender, RoutedEventArgs e)
        {
            CopySelectedCellsToClipboard();
        }

        private void menuItemPaste_Click_1(object sender, RoutedEventArgs e)
        {
            PasteParameters(false);
        }

        private void menuItemClear_Click_1(object sender, RoutedEventArgs e)
        {
            ClearSelectedCells();
        }

        private void bCopy_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            CopySelectedCellsToClipboard();
        }

        private void bPaste_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // Passes true only when the ribbon button that raised the event is bPasteFromBuffer.
            // The context-menu paste always passes false.
            PasteParameters(sender == bPasteFromBuffer);
        }

        /// <summary>
        /// Заполним страны
        /// </summary>
        private void comboCountry_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;
            cbe.ItemsSource = this.formatDTCatalogsManager.Countries;
            cbe.EditValueConverter = this.countryToNameConverter;
        }

        private void comboContainerType_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBoxEdit comboBoxEdit = (ComboBoxEdit)sender;
            comboBoxEdit.ItemsSource = formatDTCatalogsManager.ContainerTypes;
            comboBoxEdit.EditValueConverter = this._containerTypeToCodeConverter;
        }

        private void containerSizeEdit_Loaded(object sender, RoutedEventArgs e)
        {
            VContainerSizeEdit vContainerSizeEdit = (VContainerSizeEdit)sender;
            vContainerSizeEdit.LengthsSource = formatDTCatalogsManager.ContainerLengths;
            vContainerSizeEdit.HeightWidthsSource = formatDTCatalogsManager.ContainerHeightWidths;
        }

        /// <summary>
        /// Заполним валюты
        /// </summary>
        private void comboCurrency_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;
            cbe.ItemsSource = this.formatDTCatalogsManager.Currencies;
            cbe.EditValueConverter = this.currencyToNameConverter;
        }

        /// <summary>
        /// Заполним ед. измерению
        /// </summary>
        private void comboUnit_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;

            // GoodsTS and Nomenclature documents get the Units1C list. Every other document type
            // gets Units. The same converter is used for both.
            if (this.document is GoodsTS || this.document is Nomenclature)
                cbe.ItemsSource = this.formatDTCatalogsManager.Units1C;
            else
                cbe.ItemsSource = this.formatDTCatalogsManager.Units;

            cbe.EditValueConverter = this.unitToNameConverter;
        }

        /// <summary>
        /// Sets the combined unit editor's mode from the type of its current value. If the value is
        /// not an IUnit, IsEECMode is left as it was.
        /// </summary>
        private void VUnitCombinedEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            VUnitCombinedEditForImport control = (VUnitCombinedEditForImport)sender;

            var unit = control.EditValue as IUnit;
            if (unit != null)
            {
                if (unit.Type == UnitTypeEnum.EEC)
                    control.IsEECMode = true;
                else control.IsEECMode = false;
            }

            // The list holds all Units plus only the UnitsEEC entries in the weight category.
            // UpdateEECMode is called after ItemsSource is set, so the mode is applied to the new
            // list.
            var list = new List<IUnit>();
            list.AddRange(formatDTCatalogsManager.Units);
            list.AddRange(formatDTCatalogsManager.UnitsEEC.Where(ue => ue.CategoryId == (int)UnitCategoryEnun.Weight));
            control.ItemsSource = list;
            control.UpdateEECMode(control.IsEECMode);

            control.EditValueConverter = this.unitCombinedToNameConverter;
        }

        /// <summary>
        /// Works like VUnitCombinedEdit_Loaded_1 but offers every UnitsEEC entry, with no
        /// weight-category filter.
        /// </summary>
        private void VUnitCombinedEdit_Loaded_TraceableGoods(object sender, RoutedEventArgs e)
        {
            VUnitCombinedEditForImport control = (VUnitCombinedEditForImport)sender;

            var unit = control.EditValue as IUnit;
            if (unit != null)
            {
                if (unit.Type == UnitTypeEnum.EEC)
                    control.IsEECMode = true;
                else control.IsEECMode = false;
            }
            var list = new List<IUnit>();
            list.AddRange(formatDTCatalogsManager.Units);
            list.AddRange(formatDTCatalogsManager.UnitsEEC);
            control.ItemsSource = list;
            control.UpdateEECMode(control.IsEECMode);
            control.EditValueConverter = this.unitCombinedToNameConverter;
        }

        /// <summary>
        /// Упаковка / ИлиСтруктУпак
        /// </summary>
        private void comboIsPacking_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;
            cbe.ItemsSource = this.GetIsPackingList();
        }

        private void comboProcedure_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;
            cbe.ItemsSource = this.GetProcedureList();
        }

        private void comboPackingView_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;
            cbe.ItemsSource = this.formatDTCatalogsManager.PackingViews;
            cbe.EditValueConverter = this.packingViewToCodeConverter;
        }

        private void comboPreferenceSbor_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;
            cbe.ItemsSource = this.formatDTCatalogsManager.PreferenesSbor;
            cbe.EditValueConverter = this.preferenceToCodeConverter;
        }

        private void comboPreferenceDuty_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;
            cbe.ItemsSource = this.formatDTCatalogsManager.PreferenesDuty;
            cbe.EditValueConverter = this.preferenceToCodeConverter;
        }

        private void comboPreferenceExcise_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;
            cbe.ItemsSource = this.formatDTCatalogsManager.PreferenesExcise;
            cbe.EditValueConverter = this.preferenceToCodeConverter;
        }

        private void comboPreferenceNDS_Loaded(object sender, RoutedEventArgs e)
        {
            var cbe = (ComboBoxEdit)sender;
            cbe.ItemsSource = this.formatDTCatalogsManager.PreferenesNDS;
            cbe.EditValueConverter = this.preferenceToCodeConverter;
        }

        private void comboEnergyEdIzm_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBoxEdit cmb = (ComboBoxEdit)sender;
            cmb.ItemsSource = GetEnergyEdIzmList();
        }

        /// <summary>
        /// Opens TnvedWindow modally over this window, preselecting the code currently in the
        /// editor. Only when the dialog returns true is the chosen code written back; otherwise the
        /// editor keeps its value.
        /// </summary>
        private void Tnved_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            ButtonEdit cbe = (ButtonEdit)sender;
            TnvedWindow tnvedWindow = new TnvedWindow(formatDTCatalogsManager.TnvedTree, this.formatDTCatalogsManager.Tnved10, this.formatDTCatalogsManager.Tnved10All);
            tnvedWindow.Owner = this;
            tnvedWindow.SelectedTnvedCode = cbe.EditValue as string;
            if (tnvedWindow.ShowDialog() == true)
            {
                cbe.EditValue = tnvedWindow.SelectedTnved.Code;
            }
        }

        private void bMergeColumns_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            MergeColumnClick();
        }

        /// <summary>
        /// Opens MergeMasterWindow modelessly. The result is handled in its Closed handler, which
        /// captures wnd and column. With no column a new expression column is added. With a column,
        /// it is re-evaluated and the grid refreshed only when the new expression differs from
        /// column.Expression, ignoring case.
        /// </summary>
        private void MergeColumnClick(ExDataColumn column = null)
        {
            var wnd = new MergeMasterWindow(dataTable, column);
            wnd.Owner = this;
            wnd.Show();
            wnd.Closed += (s, e) =>
            {
                if (wnd.IsOk)
                {
                    string expression = wnd.GetExpression();
                    if (column == null)
                    {
                        // Adding a column for a merge started without a target column.
                        AddExpressionColumn(expression);
                    }
                    else if (string.Compare(column.Expression, expression, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        column.ExpressionStr = expression;
                        // Recomputes the column's values from ExpressionStr. RefreshData then
                        // makes the grid show them.
                        column.Evaluate();
                        grid.RefreshData();
                    }
                }
            };
        }

        
        private void ProgressBarEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Stores the editor in the window's progress field once it has loaded.
            progress = (ProgressBarEdit)sender;
        }


        #endregion

        #region Steppers

        private void bMovePrevError_Click_1(object sender, RoutedEventArgs e)
        {
            MovePrevError();
        }

        private void bMoveNextError_Click_1(object sender, RoutedEventArgs e)
        {
            MoveNextError();
        }

        /// <summary>
        /// Moves focus to the next error cell in column-major order: first the next error further
        /// down the same column, else the topmost error in the nearest column to the right. With no
        /// further error the focus stays put, since there is no wrap-around. Example: focus at row
        /// 2, column 1, errors at (row 5, column 1) and (row 0, column 3) goes to row 5; from row 5
        /// it goes to (row 0, column 3).
        /// </summary>
        private void MoveNextError()
        {
            DataRowView crow = grid.GetFocusedRow() as DataRowView;
            
            // Without a focused row or column, focus is first placed on the top-left cell so the
            // search has a starting point.
            if (crow == null || view.FocusedColumn == null)
            {
                // установить на верхнюю левую ячейку
                if (dataTable.Rows.Count > 0 && dataTable.Columns.Count > 0)
                {
                    view.SelectCell(grid.GetRowHandleByListIndex(0), grid.Columns[0]);
                    crow = grid.GetFocusedRow() as DataRowView;
                }
            }
            if (crow != null && view.FocusedColumn != null)
            {
                var row = crow.Row;
                int ridx = dataTable.Rows.IndexOf(row);
                var col = (ExDataColumn)view.FocusedColumn.Tag;
                var cell = (CellDataType)row[col];
                // Error cells are ordered by column ordinal, then by row index, so FirstOrDefault
                // on this sequence yields the nearest match in column-major order.
                var ecells = (from a in dataTable.ErrorCells
                              orderby a.Column.Ordinal, dataTable.Rows.IndexOf(a.Row) ascending
                              select a);
                // The a != cell test keeps the currently focused cell from being picked again.
                var errorCell = ecells.FirstOrDefault(a => a != cell && a.Column.Ordinal == col.Ordinal && dataTable.Rows.IndexOf(a.Row) > ridx);
                if (errorCell == null)
                    errorCell = ecells.FirstOrDefault(a => a != cell && a.Column.Ordinal > col.Ordinal);
                if (errorCell != null)
                {
                    view.ClearSelection();
                    var newRh = grid.GetRowHandleByListIndex(dataTable.Rows.IndexOf(errorCell.Row));
                    view.FocusedRowHandle = newRh;
                    // Uses the data column ordinal as the grid column index. This depends on grid
                    // columns being in the same order as the table's columns.
                    view.FocusedColumn = grid.Columns[errorCell.Column.Ordinal];
                    view.SelectCell(newRh, grid.Columns[errorCell.Column.Ordinal]);
                }
            }
        }

        /// <summary>
        /// Mirror of MoveNextError. Errors are ordered by descending column and row, so the search
        /// finds the nearest error above in the same column, else the bottommost error in the
        /// nearest column to the left.
        /// </summary>
        private void MovePrevError()
        {
            DataRowView crow = grid.GetFocusedRow() as DataRowView;

            if (crow == null || view.FocusedColumn == null)
            {
                // установить на верхнюю левую ячейку
                if (dataTable.Rows.Count > 0 && dataTable.Columns.Count > 0)
                {
                    view.SelectCell(grid.GetRowHandleByListIndex(0), grid.Columns[0]);
                    crow = grid.GetFocusedRow() as DataRowView;
                }
            }
            if (crow != null && view.FocusedColumn != null)
            {
                var row = crow.Row;
                int ridx = dataTable.Rows.IndexOf(row);
                var col = (ExDataColumn)view.FocusedColumn.Tag;
                var cell = (CellDataType)row[col];
                var ecells = (from a in dataTable.ErrorCells
                              orderby a.Column.Ordinal descending, dataTable.Rows.IndexOf(a.Row) descending
                              select a);
                // The same-column candidate must have a smaller row index than the focused row.
                var errorCell = ecells.FirstOrDefault(a => a != cell && a.Column.Ordinal == col.Ordinal  && dataTable.Rows.IndexOf(a.Row) < ridx);
                if (errorCell == null)
                    errorCell = ecells.FirstOrDefault(a => a != cell && a.Column.Ordinal < col.Ordinal);
                if (errorCell != null)
                {
                    view.ClearSelection();
                    var newRh = grid.GetRowHandleByListIndex(dataTable.Rows.IndexOf(errorCell.Row));
                    view.FocusedRowHandle = newRh;
                    view.FocusedColumn = grid.Columns[errorCell.Column.Ordinal];
                    view.SelectCell(newRh, grid.Columns[errorCell.Column.Ordinal]);
                }
            }
        }

        /// <summary>
        /// Steps focus to the previous warning cell.
        /// </summary>
        private void bMovePrevWarning_Click_1(object sender, RoutedEventArgs e)
        {
            MovePrevWarning();
        }

        /// <summary>
        /// Steps focus to the next warning cell.
        /// </summary>
        private void bMoveNextWarning_Click_1(object sender, RoutedEventArgs e)
        {
            MoveNextWarning();
        }

        #endregion
    }
}
