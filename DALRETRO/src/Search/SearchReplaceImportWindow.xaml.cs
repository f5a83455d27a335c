/*
 * Provides a find-and-replace dialog over a DevExpress grid whose ItemsSource is an ExDataTable of
 * CellDataType cells. The constructor captures the grid, its table view and the table, and the
 * button handlers then drive FindNext, Replace and ReplaceAll. These read and write cell text by
 * list index, and convert to grid row handles only to test selection and move focus. The
 * search-criteria combo sets the scope: index 1 limits work to the focused column, index 2 to
 * selected cells, and any other index covers the whole table. Find and single replace wrap around
 * by running a second pass from row 0 when the pass from the focused cell finds nothing.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.Helpers;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Domain.Enum;

namespace DALRETRO.Search
{
    /// <summary>
    /// Логика взаимодействия для SearchReplaceImportWindow.xaml
    /// </summary>
    public partial class SearchReplaceImportWindow : DevExpress.Xpf.Core.DXWindow
    {
        private readonly GridControl grid;
        private readonly TableView view;
        private readonly ExDataTable dataTable;

        public SearchReplaceImportWindow(GridControl grid)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            this.grid = grid;
            view = grid.View as TableView;

            dataTable = (ExDataTable)grid.ItemsSource;

            // When several cells are selected, the dialog opens in selected-cells mode (index 2),
            // so the search stays inside that selection unless the user changes it.
            if (view.GetSelectedCells().Count > 1)
                comboSearchCriteria.SelectedIndex = 2;

            eSearchText.Focus();
        }

        int GetColCount()
        {
            return dataTable.Columns.Count;
        }

        int GetRowCount()
        {
            return dataTable.Rows.Count;
        }

        string GetStringValue(int rowIndex, int columnIndex)
        {
            var strValue = ((CellDataType)dataTable.Rows[rowIndex][columnIndex]).StrValue;
            
            // A null StrValue is treated as an empty string, so empty-text searches match null
            // cells and the comparisons never see null.
            return strValue ?? string.Empty;
        }

        void SetStringValue(int rowIndex, int columnIndex, string strValue)
        {
            var cell = ((CellDataType)dataTable.Rows[rowIndex][columnIndex]);
            cell.StrValue = strValue;

            // Only cells in PARAMETER-type columns trigger a row refresh, and that row handle
            // comes from the visible index rather than the list index.
            if (cell.Column.ParameterInfo != null && cell.Column.ParameterInfo.ParameterType == ParameterType.PARAMETER)
            {
                var handle = grid.GetRowHandleByVisibleIndex(rowIndex);
                view.Grid.RefreshRow(handle);
            }
        }

        int GetCurrentRowIndex()
        {
            int currentRowIndex = grid.GetListIndexByRowHandle(view.FocusedRowHandle);

            // A negative list index from the focused handle is clamped to 0, so searches then
            // start from the first data row.
            if (currentRowIndex < 0)
                currentRowIndex = 0;

            return currentRowIndex;
        }

        int GetCurrentColumnIndex()
        {
            if (view.FocusedColumn == null)
                return 0;

            // The same index is later used on both grid.Columns and the data table's columns, so
            // the two column orders have to match.
            return this.grid.Columns.IndexOf(view.FocusedColumn);
        }

        /// <summary>
        /// Scans row by row from the start cell and returns at the first match, after focusing that
        /// cell and the grid. The start row begins at currentColumnIndex and later rows begin at
        /// column 0, or at the same column in single-column mode. Only the start cell itself is
        /// skipped when isSkipCurrentCell is set. For example, with 3 columns, a start of (2,1) and
        /// skipping on, the cells checked are (2,2), (3,0), (3,1) and so on.
        /// </summary>
        bool FindNext(string findText, int currentRowIndex, int currentColumnIndex, bool isSkipCurrentCell)
        {
            if (findText == null)
                findText = string.Empty;

            bool success = false;
            int newHandle = 0;
            GridColumn newColumn = null;
            int startColumnIndex = currentColumnIndex;
            int lastColumnIndex = GetColCount();

            if (comboSearchCriteria.SelectedIndex == 1)
                lastColumnIndex = currentColumnIndex + 1;

            for (int rowIndex = currentRowIndex; rowIndex < GetRowCount(); rowIndex++)
            {
                for (int columnIndex = (rowIndex == currentRowIndex || comboSearchCriteria.SelectedIndex == 1) ? startColumnIndex : 0; columnIndex < lastColumnIndex; columnIndex++)
                {
                    if (!isSkipCurrentCell || (rowIndex != currentRowIndex || columnIndex != currentColumnIndex))
                    {
                        newHandle = grid.GetRowHandleByListIndex(rowIndex);
                        newColumn = this.grid.Columns[columnIndex];

                        if (comboSearchCriteria.SelectedIndex != 2 || view.IsCellSelected(newHandle, newColumn))
                        {
                            var cellValue = GetStringValue(rowIndex, columnIndex);

                            if (findText == string.Empty)
                            {
                                // An empty search text matches only empty cells, and any non-empty
                                // cell is passed over.
                                if (cellValue != string.Empty)
                                    continue;

                                //пустая ячейка найдена
                                success = true;
                                break;
                            }

                            // For whole-cell mode, the third argument of string.Compare is
                            // ignoreCase, so it is true when the case-sensitive box is unchecked.
                            if (chkWholeCells.IsChecked == true)
                                success = string.Compare(cellValue, findText, chkCaseSensitive.IsChecked != true) == 0;
                            else
                            {
                                if (chkCaseSensitive.IsChecked == true)
                                    success = cellValue.Contains(findText);
                                else
                                    success = cellValue.ToUpper().Contains(findText.ToUpper());
                            }

                            if (success)
                                break;
                        }
                    }
                }

                if (success)
                    break;
            }

            // newHandle and newColumn still hold the matching cell, because both loops break right
            // after setting success.
            if (success)
            {
                view.FocusedRowHandle = newHandle;
                view.FocusedColumn = newColumn;
                grid.Focus();
            }

            return success;
        }

        /// <summary>
        /// Applies the same match test as FindNext to a single cell. An empty search text replaces
        /// the whole cell only when that cell is empty. Otherwise every occurrence of the search
        /// text is replaced, with case handling that follows the checkbox. For example, the cell
        /// "abcABC" with find "abc", replace "x" and case-insensitive mode becomes "xx".
        /// </summary>
        bool Replace(string findText, string replaceText, int rowIndex, int columnIndex)
        {
            if (findText == null)
                findText = string.Empty;

            //текущие значения ячейки 
            string cellValue = GetStringValue(rowIndex, columnIndex);

            if (findText == string.Empty)
            {
                if (cellValue == string.Empty)
                {
                    //пустая ячейка найдена -> замена
                    SetStringValue(rowIndex, columnIndex, replaceText);
                    return true;
                }

                //искомая ячейка не найдена
                return false;
            }

            bool success;
            if (chkWholeCells.IsChecked == true)
                success = string.Compare(cellValue, findText, chkCaseSensitive.IsChecked != true) == 0;
            else
            {
                if (chkCaseSensitive.IsChecked == true)
                    success = cellValue.Contains(findText);
                else
                    success = cellValue.ToUpper().Contains(findText.ToUpper());
            }

            if (success)
            {
                // Escaping makes regex metacharacters in the search text match literally, for
                // example "a.b" matches only a dot and not any character.
                findText = Regex.Escape(findText);
                cellValue = Regex.Replace(cellValue, findText, replaceText,
                    chkCaseSensitive.IsChecked == true ? RegexOptions.None : RegexOptions.IgnoreCase);

                SetStringValue(rowIndex, columnIndex, cellValue);
            }

            return success;
        }

        /// <summary>
        /// Always starts at row 0 whatever the focus is, and it moves no focus. It counts changed
        /// cells, not occurrences, so "ab ab" with find "ab" adds 1.
        /// </summary>
        int ReplaceAll(string findText, string replaceText)
        {
            int ct = 0;

            int startColumnIndex = 0;
            int lastColumnIndex = GetColCount();

            if (comboSearchCriteria.SelectedIndex == 1)
            {
                // In single-column mode the column is the focused one, which is read once before
                // the loop.
                startColumnIndex = GetCurrentColumnIndex();
                lastColumnIndex = startColumnIndex + 1;
            }

            for (int rowIndex = 0; rowIndex < GetRowCount(); rowIndex++)
            {
                for (int columnIndex = startColumnIndex; columnIndex < lastColumnIndex; columnIndex++)
                {
                    var newHandle = grid.GetRowHandleByListIndex(rowIndex);
                    var newColumn = this.grid.Columns[columnIndex];

                    if (comboSearchCriteria.SelectedIndex != 2 || view.IsCellSelected(newHandle, newColumn))
                    {
                        if (Replace(findText, replaceText, rowIndex, columnIndex))
                            ct++;
                    }
                }
            }

            return ct;
        }

        void bReplaceAll_Click_1(object sender, RoutedEventArgs e)
        {
            int ct = ReplaceAll(eSearchText.Text, eReplaceText.Text);
            if (ct > 0)
                DevExpress.Xpf.Core.DXMessageBox.Show(this, String.Format("Поиск завершен; выполнено {0} замен.", ct), "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            else
                DevExpress.Xpf.Core.DXMessageBox.Show(this, String.Format("Не удалось найти искомые данные."), "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Information);
        }

        void bReplace_Click_1(object sender, RoutedEventArgs e)
        {
            // Short-circuiting on an empty table keeps Replace from indexing rows or columns that
            // do not exist.
            if (GetRowCount() == 0 || GetColCount() == 0 || !Replace(eSearchText.Text, eReplaceText.Text, GetCurrentRowIndex(), GetCurrentColumnIndex()))
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(this, String.Format("Не удалось найти искомые данные."), "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // After a replacement the search moves on from the current cell; if nothing follows,
            // it wraps to the first row (of the same column when searching one column) and
            // includes that cell.
            bool find = FindNext(eSearchText.Text, GetCurrentRowIndex(), GetCurrentColumnIndex(), true);
            if (!find)
                find = FindNext(eSearchText.Text, 0, comboSearchCriteria.SelectedIndex == 1 ? GetCurrentColumnIndex() : 0, false);
        }

        void bFindNext_Click_1(object sender, RoutedEventArgs e)
        {
            bool find = FindNext(eSearchText.Text, GetCurrentRowIndex(), GetCurrentColumnIndex(), true);
            // A second pass from row 0 wraps the search around to the start of the table, or of
            // the current column when searching one column.
            if (!find)
                find = FindNext(eSearchText.Text, 0, comboSearchCriteria.SelectedIndex == 1 ? GetCurrentColumnIndex() : 0, false);

            if (!find)
                DevExpress.Xpf.Core.DXMessageBox.Show(this, String.Format("Не удалось найти искомые данные."), "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// PreviewKeyUp reaches the window before its child controls, so Escape closes the dialog
        /// even while a text box has focus.
        /// </summary>
        void Window_PreviewKeyUp_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }
    }
}
