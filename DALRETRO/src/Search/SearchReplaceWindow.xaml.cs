/*
 * Implements a find-and-replace dialog over a DevExpress GridControl that addresses every cell by
 * visible row index and column position. Find Next scans cells row by row from the focused cell
 * and, if nothing is found below, starts a second pass from the top. Replace rewrites the focused
 * cell and then moves focus to the next match. Replace All walks a row interval inside one
 * data-update batch. On the replace tab, a column with a cell template gets a pair of cloned
 * editors, so the find and replace values become typed objects compared by equality instead of
 * text. The grid and the catalogs manager are static and so shared by every instance, and the
 * selected tab decides which checkboxes and inputs are read.
 */
namespace DALRETRO.Search
{
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using DALRETRO.AppServices;
    using DALRETRO.CommonControls;
    using DALRETRO.Converters;
    using DALRETRO.Domain.Models;
    using DALRETRO.Domain.Models.Catalogs;
    using DALRETRO.Domain.Models.Documents;
    using DALRETRO.Helpers;
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for SearchReplaceWindow.xaml
    /// </summary>
    public partial class SearchReplaceWindow : DXWindow
    {
        /// <summary>
        /// Static, so each new window overwrites the value for all instances; the static
        /// CreateEditor and SetStringValue read their catalogs and the document date from it.
        /// </summary>
        private static FormatDTCatalogsManager FormatDTCatalogsManager;
        /// <summary>
        /// Read by GetFindObject and GetReplaceObject to choose between the plain text boxes and
        /// the generated editors; only SetReplaceRegime sets it to false, and only the
        /// focused-column handler sets it back to true.
        /// </summary>
        private bool isTextRegime = true; // esli false, znachit ispolzuetsya otdelniy redaktor (kogda zamenyaet v druguyu storony)
        /// <summary>
        /// Editors built by SetReplaceRegime from the focused column's cell template and added to
        /// the stack and stackTo panels; each rebuild removes the previous pair first.
        /// </summary>
        private TextEdit srFind;
        private TextEdit srReplace;

        /// <summary>
        /// Holds the column index for which the replace editors were last prepared.
        /// </summary>
        private int? currentColumnToReplace;

        /// <summary>
        /// Backing field of SearchGrid; methods use it directly and through the property
        /// interchangeably.
        /// </summary>
        private static GridControl searchGrid;

        /// <summary>
        /// Конструктор главного редактора поиск/замена
        /// </summary>
        /// <param name="grid">Таблица, в которую был вызван поиск</param>
        public SearchReplaceWindow(GridControl grid, FormatDTCatalogsManager formatDTCatalogsManager)
        {
            // Stored before anything can build editors, because CreateEditor takes catalog lists
            // from this static manager.
            FormatDTCatalogsManager = formatDTCatalogsManager;
            this.InitializeComponent();
            DALRETRO.Helpers.WindowHelper.SetSmallIcon(this);
            // Every cell helper below goes through SearchGrid, so it must be set before any button
            // handler runs.
            SearchGrid = grid;
            this.eSearchText.Focus();

            // Unsubscribed in DXWindow_Closed; keeps the replace editors matched to whichever
            // column the user focuses in the grid.
            grid.View.FocusedColumnChanged += View_FocusedColumnChanged;
        }

        /// <summary>
        /// Forces text mode first so that SetReplaceRegime starts from the plain text boxes and
        /// switches to typed editors only when the new column has a template. It runs whichever tab
        /// is selected.
        /// </summary>
        private void View_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
            isTextRegime = true;
            SetReplaceRegime();
        }

        /// <summary>
        /// Получает или устанавливает GridControl
        /// </summary>
        /// <value>
        /// GridControl
        /// </value>
        #region SearchGrid orientation

        
        public static GridControl SearchGrid
        {
            get
            {
                return searchGrid;
            }
            set
            {
                searchGrid = value;
            }
        }

        /// <summary>
        /// Counts every entry of the Columns collection; column loops run from an index up to this
        /// exclusive bound.
        /// </summary>
        private static int GetColCount()
        {
            return SearchGrid.Columns.Count;
        }

        #endregion

        #region Rows orientation methods

        /// <summary>
        /// Row loops run over visible indexes 0 to VisibleRowCount - 1, so only rows the view
        /// currently shows are searched or replaced.
        /// </summary>
        private static int GetRowCount()
        {
            return SearchGrid.VisibleRowCount;
        }

        #endregion

        #region Columns orientation methods

        /// <summary>
        /// Falls back to column 0 when no column is focused, because GetCurrentColumnIndex returns
        /// 0 in that case.
        /// </summary>
        private GridColumn GetSelectedColumn()
        {
            int ColumnIndex = this.GetCurrentColumnIndex();
            return SearchGrid.Columns[ColumnIndex];
        }

        #endregion

        #region Value orientation methods

        /// <summary>
        /// Converts the visible index to a row handle before reading, since the grid's cell API
        /// works on handles.
        /// </summary>
        private static object GetObjectValue(int rowIndex, int columnIndex)
        {
            int rowHandle = SearchGrid.GetRowHandleByVisibleIndex(rowIndex);
            GridColumn column = SearchGrid.Columns[columnIndex];
            return SearchGrid.GetCellValue(rowHandle, column);
        }

        /// <summary>
        /// RefreshRow makes the row redraw with the newly written value.
        /// </summary>
        private static void SetObjectValue(int rowIndex, int columnIndex, object value)
        {
            int rowHandle = SearchGrid.GetRowHandleByVisibleIndex(rowIndex);
            GridColumn column = SearchGrid.Columns[columnIndex];

            SearchGrid.SetCellValue(rowHandle, column, value);
            SearchGrid.RefreshRow(rowHandle);
        }

        /// <summary>
        /// Returns display text rather than the raw value, so text searches match what the user
        /// sees. Columns whose header is a ToggleButton always yield an empty string, so they match
        /// only an empty find string.
        /// </summary>
        private static string GetStringValue(int rowIndex, int columnIndex)
        {
            int rowHandle = SearchGrid.GetRowHandleByVisibleIndex(rowIndex);
            GridColumn column = SearchGrid.Columns[columnIndex];
            if (column.Header is ToggleButton)
            {
                return string.Empty;
            }
            return SearchGrid.GetCellDisplayText(rowHandle, column) ?? string.Empty;
        }

        /// <summary>
        /// Writes a text value. The raw value is read first to decide whether the cell accepts
        /// text, and TnvedCode columns also update the underlying Product row.
        /// </summary>
        private static void SetStringValue(int rowIndex, int columnIndex, string strValue)
        {
            int rowHandle = SearchGrid.GetRowHandleByVisibleIndex(rowIndex);
            GridColumn column = SearchGrid.Columns[columnIndex];
            object value = SearchGrid.GetCellValue(rowHandle, column);
            // For a Product row the code is resolved to a tree node against the document date; an
            // empty string clears both node and code. DopCode is read before these assignments and
            // written back after, so the row keeps its previous value.
            if (column.FieldName == "TnvedCode")
            {
                Product product = SearchGrid.GetRow(rowHandle) as Product;
                if (product != null)
                {
                    string dopCode = product.DopCode;
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        var tHandler = Context.SessionManager.Catalogs.TnvedTree.GetByCode(strValue, FormatDTCatalogsManager.DocumentDate);
                        product.TnvedTree = tHandler;
                        
                        product.TnvedCode = strValue;
                    }
                    else
                    {
                        product.TnvedTree = null;
                        product.TnvedCode = "";
                    }
                    product.DopCode = dopCode;
                }
            }
            // The cell is written only when its current raw value is null, a string or a decimal;
            // cells holding any other type are left as they are.
            if (value == null)
            {
                SearchGrid.SetCellValue(rowHandle, column, strValue);
            }
            if (value is string)
            {
                SearchGrid.SetCellValue(rowHandle, column, strValue);
            }
            if (value is decimal)
            {
                SearchGrid.SetCellValue(rowHandle, column, strValue);
            }
            // Only TnvedCode rows are refreshed here, because the Product properties changed above
            // were set outside SetCellValue.
            if (column.FieldName == "TnvedCode")
            {
                SearchGrid.RefreshRow(rowHandle);
            }
        }
        #endregion

        #region Current-Value methods

        /// <summary>
        /// A negative visible index, such as when no data row is focused, is clamped to 0, so
        /// searches then start at the top.
        /// </summary>
        private int GetCurrentRowIndex()
        {
            int rowIndex = SearchGrid.GetRowVisibleIndexByHandle(searchGrid.View.FocusedRowHandle);

            if (rowIndex < 0)
            {
                rowIndex = 0;
            }
            return rowIndex;
        }

        /// <summary>
        /// FocusedColumn is read through the concrete view type, TreeListView or TableView; with no
        /// focused column the result is 0.
        /// </summary>
        private int GetCurrentColumnIndex()
        {
            GridColumn column = searchGrid.View is TreeListView
            ? (GridColumn)((TreeListView)searchGrid.View).FocusedColumn 
            : ((TableView)searchGrid.View).FocusedColumn;


            if (column == null)
            {
                return 0;
            }
            return SearchGrid.Columns.IndexOf(column);
        }

        #endregion

        #region Logical methods

        /// <summary>
        /// On the search tab the combo's selected index is cast straight to the enum, so the combo
        /// items must stay in enum order. The replace tab always works on the focused column only.
        /// </summary>
        private SearchTypesEnum CurrentSearchRange
        {
            get
            {
                if (this.SearchTab.IsSelected)
                {
                    return (SearchTypesEnum)this.comboSearchCriteria.SelectedIndex;
                }
                if (this.ReplaceTab.IsSelected)
                {
                    return SearchTypesEnum.SearchColumn;
                }
                // Reached when neither tab is selected.
                throw new Exception("Unknown Tab!");
            }
        }

        /// <summary>
        /// Tests one cell against the find value. Strings and decimals are compared as display
        /// text: whole-cell mode needs the entire text to be equal, otherwise a substring is
        /// enough. Example: with find "ab" and cell "xAbY", the case-insensitive test matches,
        /// while the case-sensitive and whole-cell tests do not.
        /// </summary>
        private bool CompareValues(object find, int rowIndex, int columnIndex)
        {
            bool isEqual = false;

            if (find is string || find is decimal)
            {
                string findString = Convert.ToString(find);
                string currentValue = GetStringValue(rowIndex, columnIndex);

                // An empty find string matches an empty cell in every mode. In substring mode,
                // Contains also returns true for an empty find string against any text.
                if ((findString == string.Empty) && (currentValue == string.Empty))
                {
                    return true;
                }
                if (IsWholeWord())
                {
                        bool ignoreCase = !IsCaseSensitive();
                        return string.Compare(currentValue, findString, ignoreCase) == 0;
                }
                if (IsCaseSensitive())
                {
                    return currentValue.Contains(findString);
                }
                return currentValue.ToUpper().Contains(findString.ToUpper());
            }

            // Typed values from the generated editors fall through to raw-value comparison:
            // DateTime by equality, entities through EntityBase.Equals; anything else does not
            // match.
            object currentObjectValue = GetObjectValue(rowIndex, columnIndex);
            if (currentObjectValue is DateTime && find is DateTime)
            {
                return ((DateTime)currentObjectValue) == ((DateTime)find);
            }
            EntityBase findEntity = find as EntityBase;
            EntityBase currentEntity = currentObjectValue as EntityBase;
            if ((currentEntity != null) && (findEntity != null) && currentEntity.Equals(findEntity))
            {
                return true;
            }
            return isEqual;
        }

        /// <summary>
        /// Scans forward from the given cell in row-major order, moves grid focus to the first
        /// match and returns true. It never wraps; callers start a second pass themselves. A null
        /// find value is treated as an empty string.
        /// </summary>
        private bool FindNext(object find, int currentRowIndex, int currentColumnIndex, bool isSkipCurrentCell)
        {
            if (find == null)
            {
                find = string.Empty;
            }
            bool success = false;

            int currentRowHandle = 0;

            GridColumn currentColumn = null;

            int firstColumnIndex = currentColumnIndex;
            int lastColumnIndex = GetColCount();
            // In column mode the column loop covers only currentColumnIndex, because the exclusive
            // end becomes that index plus one.
            if (CurrentSearchRange == SearchTypesEnum.SearchColumn)
            {
                lastColumnIndex = currentColumnIndex + 1;
            }

            for (int i = currentRowIndex; i < GetRowCount(); i++)
            {
                // Only the starting row begins at firstColumnIndex; later rows restart at column 0
                // unless the search is column-only. Example: start at row 3, column 2, with 5
                // columns: row 3 checks columns 2 to 4, and row 4 onward checks columns 0 to 4.
                for (int j = (i == currentRowIndex || CurrentSearchRange == SearchTypesEnum.SearchColumn) ? firstColumnIndex : 0; j < lastColumnIndex; j++)
                {
                    // Skipping the start cell lets repeated Find Next clicks move past the match
                    // that is already focused.
                    if (!isSkipCurrentCell || (i != currentRowIndex) || (j != currentColumnIndex))
                    {
                        currentRowHandle = SearchGrid.GetRowHandleByVisibleIndex(i);
                        currentColumn = SearchGrid.Columns[j];
                        // Cell selection is only queried for a TableView; in a TreeListView it is
                        // always false, so range mode finds nothing there.
                        bool isCellSelected = searchGrid.View is TableView ? ((TableView) searchGrid.View).IsCellSelected(
                          currentRowHandle, currentColumn)
                        : false;

                        // Range mode tests only selected cells; the other modes test every cell in
                        // the loop bounds.
                        if (CurrentSearchRange != SearchTypesEnum.SearchRange || isCellSelected)
                        {
                            success = CompareValues(find, i, j);
                            if (success)
                            {
                                break;
                            }
                        }
                    }
                }
                if (success)
                {
                    break;
                }
            }

            // Focus is set through the concrete view type and then moved to the grid, so the found
            // cell is shown as current.
            if (success)
            {
                if (searchGrid.View is TreeListView)
                {
                    ((TreeListView) searchGrid.View).FocusedRowHandle = currentRowHandle;
                    ((TreeListView) searchGrid.View).FocusedColumn = currentColumn;
                }
                else
                {
                    ((TableView) searchGrid.View).FocusedRowHandle = currentRowHandle;
                    ((TableView)searchGrid.View).FocusedColumn = currentColumn;
                }
                SearchGrid.Focus();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces inside one cell and reports whether it matched. The text path runs when either
        /// value is a string and uses the same match rules as CompareValues. An empty find string
        /// replaces only cells that are entirely empty, writing the replacement as the whole value.
        /// </summary>
        private bool Replace(object find, object replace, int rowIndex, int columnIndex)
        {
            if ((find is string) || (replace is string))
            {
                string findString = find != null ? (string)find : string.Empty;
                string replaceString = replace != null ? (string)replace : string.Empty;
                string currentValue = GetStringValue(rowIndex, columnIndex);

                if (findString == string.Empty)
                {
                    if (currentValue == string.Empty)
                    {
                        SetStringValue(rowIndex, columnIndex, replaceString);

                        return true;
                    }
                    return false;
                }
                bool methodCheck;
                if (IsWholeWord())
                {
                    bool ignoreCase = !IsCaseSensitive();
                    methodCheck = string.Compare(currentValue, findString, ignoreCase) == 0;
                }
                else
                    if (IsCaseSensitive())
                    {
                        methodCheck = currentValue.Contains(findString);
                    }
                    else
                    {
                        methodCheck = currentValue.ToUpper().Contains(findString.ToUpper());
                    }

                if (methodCheck)
                {
                    // Escaping makes the find text literal, and Regex.Replace then substitutes
                    // every occurrence. Example: cell "a-b-a", find "a", replace "x" gives
                    // "x-b-x". The result is built from the display text, and that is what is
                    // written back.
                    findString = Regex.Escape(findString);
                    RegexOptions options = IsCaseSensitive() ? RegexOptions.None : RegexOptions.IgnoreCase;
                    currentValue = Regex.Replace(currentValue, findString, replaceString, options);
                    SetStringValue(rowIndex, columnIndex, currentValue);
                }

                return methodCheck;
            }

            // Typed path, used when editor values are not strings: equal DateTime, decimal or
            // entity values are overwritten with the replace object as a whole.
            object currentObjectValue = GetObjectValue(rowIndex, columnIndex);

            if (((currentObjectValue is DateTime) && (find is DateTime))
                && ((DateTime)currentObjectValue == (DateTime)find))
            {
                SetObjectValue(rowIndex, columnIndex, replace);
                return true;
            }

            if ((currentObjectValue is decimal) && (find is decimal)
                && ((decimal)currentObjectValue == (decimal)find))
            {
                SetObjectValue(rowIndex, columnIndex, replace);
                return true;
            }

            EntityBase findEntity = find as EntityBase;
            EntityBase currentEntity = currentObjectValue as EntityBase;
            if ((currentEntity != null) && (findEntity != null) && currentEntity.Equals(findEntity))
            {
                SetObjectValue(rowIndex, columnIndex, replace);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies Replace to every eligible cell in visible rows beginIndex up to, but not
        /// including, endRowIndex. It returns the number of cells changed, not the number of
        /// substring occurrences.
        /// </summary>
        private int ReplaceAll(object find, object replace, int beginRowIndex, int endRowIndex)
        {
            int replaceCount = 0;

            int firstColumnIndex = 0;
            int lastColumnIndex = GetColCount();
            // Column mode uses the focused column as a single-column range.
            if (CurrentSearchRange == SearchTypesEnum.SearchColumn)
            {
                firstColumnIndex = GetCurrentColumnIndex();
                lastColumnIndex = firstColumnIndex + 1;
            }

            // Batching the updates keeps the grid from reprocessing after each cell; EndDataUpdate
            // must follow the loop to apply them.
            searchGrid.BeginDataUpdate();
            for (int i = beginRowIndex; i < endRowIndex; i++)
            {
                for (int j = firstColumnIndex; j < lastColumnIndex; j++)
                {
                    int currentRowHandle = SearchGrid.GetRowHandleByVisibleIndex(i);
                    GridColumn currentColumn = SearchGrid.Columns[j];
                    bool isCellSelected = searchGrid.View is TableView
                        ? ((TableView) searchGrid.View).IsCellSelected(
                            currentRowHandle, currentColumn)
                        : false;


                    if (CurrentSearchRange != SearchTypesEnum.SearchRange || isCellSelected)
                    {
                        if (this.Replace(find, replace, i, j))
                        {
                            replaceCount++;
                        }
                    }
                }
            }
            searchGrid.EndDataUpdate();

            return replaceCount;
        }
        #endregion

        #region Event handlers

        #region Replace methods
        /// <summary>
        /// When exactly one interval bound is filled in, the user must confirm that the other end
        /// defaults to the first or last row; answering No cancels.
        /// </summary>
        private void bReplaceAll_Click_1(object sender, RoutedEventArgs e)
        {

            if (eReplaceBeginRow?.NumericValue != null && eReplaceEndRow?.NumericValue == null || eReplaceBeginRow?.NumericValue == null && eReplaceEndRow?.NumericValue != null)
            {
                if (
                   DXMessageBox.Show(this,
                        "Не указан " + (eReplaceBeginRow?.NumericValue != null ? "конечный" : "начальный") +
                        " интервал. По умолчанию замена будет выполнена " + (eReplaceBeginRow?.NumericValue != null ? "до последнего товара" : "с первого товара") + ".\r\nПродолжить?", "Внимание!",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    return;
                }
            }

            

            // The fields are 1-based and inclusive, and ReplaceAll takes a 0-based start with an
            // exclusive end, so only the start is decremented. Example: fields 2 and 4 give
            // beginRow 1 and endRow 4, covering rows 2, 3 and 4.
            int beginRow = eReplaceBeginRow?.NumericValue != null ? (int)eReplaceBeginRow.NumericValue.Value - 1 : 0;
            int endRow = eReplaceEndRow?.NumericValue != null ? (int)eReplaceEndRow.NumericValue.Value : GetRowCount();

            // The reported count is the number of cells changed, as returned by ReplaceAll.
            int replaceCount = this.ReplaceAll(this.GetFindObject(), this.GetReplaceObject(), beginRow, endRow);
            if (replaceCount > 0)
            {
                DXMessageBox.Show(this, string.Format("Поиск завершен; выполнено {0} замен.", replaceCount), "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                DXMessageBox.Show(this, "Не удалось найти искомые данные.", "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            
        }

        /// <summary>
        /// The empty-grid checks come first and short-circuit, so Replace never indexes into a grid
        /// with no rows or columns.
        /// </summary>
        private void bReplace_Click_1(object sender, RoutedEventArgs e)
        {
            if (GetRowCount() == 0 || GetColCount() == 0 || !this.Replace(this.GetFindObject(), this.GetReplaceObject(), this.GetCurrentRowIndex(), this.GetCurrentColumnIndex()))
            {
                DXMessageBox.Show(this, "Не удалось найти искомые данные.", "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                
            }else
            {
                // After a successful replace, focus moves on to the next match. If there is none
                // below, the search wraps to the first row of the same column.
                if (!FindNext(this.GetFindObject(), this.GetCurrentRowIndex(), this.GetCurrentColumnIndex(), true))
                {
                    this.FindNext(this.GetFindObject(), 0, this.GetCurrentColumnIndex(), false);
                }
            }
        }
        #endregion

        /// <summary>
        /// The first pass starts after the focused cell. If it finds nothing, a second pass runs
        /// from row 0, at column 0 unless the search is column-only. That pass does not skip, so a
        /// match in the focused cell itself is found again.
        /// </summary>
        private void bFindNext_Click_1(object sender, RoutedEventArgs e)
        {
            int currentRowIndex = this.GetCurrentRowIndex();
            int currentColumnIndex = this.GetCurrentColumnIndex();
            bool methodCheck = this.FindNext(this.GetFindObject(), currentRowIndex, currentColumnIndex, true);
            if (!methodCheck)
            {
                if (this.CurrentSearchRange != SearchTypesEnum.SearchColumn)
                {
                    currentColumnIndex = 0;
                }
                methodCheck = this.FindNext(this.GetFindObject(), 0, currentColumnIndex, false);
            }
            if (!methodCheck)
            {
                DXMessageBox.Show(this, "Не удалось найти искомые данные.", "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                
            }
        }
          
        /// <summary>
        /// On the replace tab in editor mode this returns the editor's EditValue, which may be a
        /// decimal, a date or an entity, and so sends Replace and CompareValues down their typed
        /// paths.
        /// </summary>
        private object GetFindObject()
        {
            if (this.SearchTab.IsSelected)
            {
                return eSearchText.Text;
            }
            if (this.ReplaceTab.IsSelected)
            {
                if (isTextRegime)
                    return eSearchTextSR.Text;

                return this.srFind.EditValue;
                
            }
            throw new Exception("tab is unexpected!");
        }

        /// <summary>
        /// Only meaningful on the replace tab; every other tab throws.
        /// </summary>
        private object GetReplaceObject()
        {
            if (this.ReplaceTab.IsSelected)
            {
                if (isTextRegime)
                    return eReplaceTextSR.Text;

                return this.srReplace.EditValue;
            }
            throw new Exception("tab is unexpected!");
        }

        /// <summary>
        /// Escape closes the window, which also triggers the unsubscribe in DXWindow_Closed.
        /// </summary>
        private void Window_PreviewKeyUp_1(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }


        /// <summary>
        /// Builds a new, empty editor of the same kind as the template's root element. A Grid root
        /// is unwrapped to its child named PART_Editor. Type checks run in order and the first
        /// match wins, with plain TextEdit last; an unrecognised type yields null. Lookup editors
        /// take their lists from the static catalogs manager.
        /// </summary>
        private static TextEdit CreateEditor(DependencyObject dependencyObject, GridColumn gc)
        {
            if (dependencyObject is Grid)
            {
                return CreateEditor(((Grid)dependencyObject).GetElementByName("PART_Editor"), gc);
            }
            if (dependencyObject is VCountryEdit)
            {
                return new VCountryEdit
                {
                    ItemsSource = SearchReplaceWindow.FormatDTCatalogsManager.Countries,
                    EditValueConverter = new CountryValueConveter()
                };
            }
            if (dependencyObject is VTnvedDopCodeEdit)
            {
                return new VTnvedDopCodeEdit();
            }
            if (dependencyObject is VNumericEdit)
            {
                // Numeric editors copy the template's length, decimal-count and null-input
                // settings, so typed values obey the same limits as the grid cell.
                return new VNumericEdit { MaxLength = ((VNumericEdit)dependencyObject).MaxLength, MaxDecimalCount = ((VNumericEdit)dependencyObject).MaxDecimalCount, AllowNullInput = ((VNumericEdit)dependencyObject).AllowNullInput };
            }

            if (dependencyObject is VCurrencyEdit)
            {
                return new VCurrencyEdit
                {
                    ItemsSource = SearchReplaceWindow.FormatDTCatalogsManager.Currencies,

                };
            }
            if (dependencyObject is VDateEdit)
            {
                return new VDateEdit();
            }
            if (dependencyObject is VIntEdit)
            {
                return new VIntEdit { MaxLength = ((VIntEdit)dependencyObject).MaxLength, MaxDecimalCount = ((VIntEdit)dependencyObject).MaxDecimalCount, AllowNullInput = ((VIntEdit)dependencyObject).AllowNullInput };
            }
            if (dependencyObject is VIsPackingEdit)
            {
                return new VIsPackingEdit();
            }
            if (dependencyObject is VProcedureEdit)
            {
                return new VProcedureEdit();
            }
            // Preference editors pick their list from the column's field name; any field name
            // outside these four throws.
            if (dependencyObject is VPreferenceEdit)
            {
                System.Collections.ObjectModel.ObservableCollection<Preference> preferences = null;
                if (gc.FieldName == "PreferenceSbor")
                {
                    preferences = SearchReplaceWindow.FormatDTCatalogsManager.PreferenesSbor;
                }
                else if (gc.FieldName == "PreferenceDuty")
                {
                    preferences = SearchReplaceWindow.FormatDTCatalogsManager.PreferenesDuty;
                }
                else if (gc.FieldName == "PreferenceExcice")
                {
                    preferences = SearchReplaceWindow.FormatDTCatalogsManager.PreferenesExcise;
                }
                else if (gc.FieldName == "PreferenceNds")
                {
                    preferences = SearchReplaceWindow.FormatDTCatalogsManager.PreferenesNDS;
                }
                else
                {
                    throw new Exception("Неопределен тип преференции");
                }

                return new VPreferenceEdit
                {
                    ItemsSource = preferences,
                    EditValueConverter = new PreferenceValueConverter()
                };
            }
            if (dependencyObject is VPackingViewEdit)
            {
                return new VPackingViewEdit
                {
                    ItemsSource = SearchReplaceWindow.FormatDTCatalogsManager.PackingViews,

                };
            }
            if (dependencyObject is VRegimeEdit)
            {
                return new VRegimeEdit
                {
                    ItemsSource = SearchReplaceWindow.FormatDTCatalogsManager.Regimes,

                };
            }
            if (dependencyObject is VTnvedEdit)
            {
                return new VTnvedEdit();
            }
            if (dependencyObject is VUnitEdit)
            {
                return new VUnitEdit
                {
                    ItemsSource = SearchReplaceWindow.FormatDTCatalogsManager.Units,
                    EditValueConverter = new UnitValueConverter()
                };
            }
            // A plain text editor copies only MaxLength from the template.
            if (dependencyObject is TextEdit)
            {
                TextEdit textEdit = new TextEdit();
                textEdit.MaxLength = ((TextEdit)dependencyObject).MaxLength;

                return textEdit;
            }
            return null;
        }

        /// <summary>
        /// Each tab has its own whole-cell checkbox; neither tab selected throws.
        /// </summary>
        private bool IsWholeWord()
        {
            if (this.SearchTab.IsSelected)
            {
                return chkWholeCells.IsChecked == true;
            }
            if (this.ReplaceTab.IsSelected)
            {
                return chkWholeCells1.IsChecked == true;
            }
            throw new Exception("Uknown Tab!");
        }

        /// <summary>
        /// Each tab has its own case checkbox; the same tab rule applies as in IsWholeWord.
        /// </summary>
        private bool IsCaseSensitive()
        {
            if (this.SearchTab.IsSelected)
            {
                return chkCaseSensitive.IsChecked == true;
            }
            if (this.ReplaceTab.IsSelected)
            {
                return chkCaseSensitive1.IsChecked == true;
            }
            throw new Exception("Uknown Tab!");
        }
        /// <summary>
        /// Prepares the replace tab for the focused column. It resets to the text boxes and drops
        /// any previous editors, then, for a column that has a cell template, hides the text boxes
        /// and adds editors cloned from the template. Columns with a ToggleButton header are
        /// ignored, and the state from before is kept.
        /// </summary>
        private void SetReplaceRegime()
        {
            eSearchTextSR.Focus();
            GridColumn selectedColumn = GetSelectedColumn();
            if (selectedColumn.Header is System.Windows.Controls.Primitives.ToggleButton)
            {
                return;
            }

            currentColumnToReplace = this.GetCurrentColumnIndex();
            
            // The label shows the Title of a ProductEditorHeaderData header; any other header is
            // cast to string.
            bColumnName.Text = selectedColumn.Header is ProductEditorHeaderData? ((ProductEditorHeaderData)selectedColumn.Header).Title : (string)selectedColumn.Header;
            chkWholeCells1.IsChecked = false;
            chkWholeCells1.IsEnabled = true;

            eSearchTextSR.Visibility = Visibility.Visible;
            eReplaceTextSR.Visibility = Visibility.Visible;

            if (srFind != null)
            {
                this.stack.Children.Remove(srFind);
            }
            if (srReplace != null)
            {
                this.stackTo.Children.Remove(srReplace);
            }

            // Columns without a template, and the two named identifier columns, stay in text mode.
            // The flag is not set to true here; callers that need text mode set it before calling.
            if (selectedColumn.CellTemplate == null || selectedColumn.Name == "clmIdentifierG31" || selectedColumn.Name == "clmFSIdentifier")
                return;

            // Typed values are compared by equality rather than by substring, so whole-cell mode
            // is forced on and locked.
            chkWholeCells1.IsChecked = true;
            chkWholeCells1.IsEnabled = false;

            this.isTextRegime = false;

            eSearchTextSR.Visibility = Visibility.Hidden;
            eReplaceTextSR.Visibility = Visibility.Hidden;

            // LoadContent creates a fresh instance of the template's tree, used only to find the
            // editor type; CreateEditor returns new controls, and those are what get placed in the
            // panels.
            DependencyObject dependencyObject = selectedColumn.CellTemplate.LoadContent();

            srFind = CreateEditor(dependencyObject, selectedColumn);
            this.stack.Children.Add(srFind);

            srReplace = CreateEditor(dependencyObject, selectedColumn);
            this.stackTo.Children.Add(srReplace);

            srFind.Focus();
        }

        /// <summary>
        /// The range combo applies only to the search tab; selecting the replace tab rebuilds its
        /// editors for the focused column.
        /// </summary>
        private void TabControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.SearchTab.IsSelected)
            {
               comboSearchCriteria.Visibility = Visibility.Visible;
            }
            if (this.ReplaceTab.IsSelected)
            {
                comboSearchCriteria.Visibility = Visibility.Hidden;
                SetReplaceRegime();
            }
        }
        #endregion

        /// <summary>
        /// The window is fully opaque while active and slightly transparent when inactive.
        /// </summary>
        private void DXWindow_Activated(object sender, EventArgs e)
        {
            Opacity = 1;
        }

        private void DXWindow_Deactivated(object sender, EventArgs e)
        {
            Opacity = 0.9;
        }

        public void SetFindRegimeTab()
        {
            SearchTab.IsSelected = true;
        }

        public void SetReplaceRegimeTab()
        {
            ReplaceTab.IsSelected = true;
        }

        /// <summary>
        /// The getter reports true for any state other than Visible; the setter hides the tab
        /// without collapsing it.
        /// </summary>
        public bool DisableReplaceTab
        {
            get { return ReplaceTab.Visibility != Visibility.Visible; }
            set { ReplaceTab.Visibility = value ? Visibility.Hidden : Visibility.Visible; }
        }

        /// <summary>
        /// Detaches the focus handler so the grid stops calling into a closed window; the static
        /// grid reference stays set.
        /// </summary>
        private void DXWindow_Closed(object sender, EventArgs e)
        {
            if(searchGrid != null)
            {
                searchGrid.View.FocusedColumnChanged -= View_FocusedColumnChanged;
            }
           
        }

        /// <summary>
        /// Checks the end-row field: empty is accepted, and resets the button label when the start
        /// field is empty too. A value must be a whole number between 1 and the visible row count
        /// and not less than the start. A valid value switches the label to interval text.
        /// </summary>
        private void eReplaceEndRow_Validate(object sender, ValidationEventArgs e)
        {
           
            if (string.IsNullOrEmpty((string)e.Value))
            {
                if (eReplaceBeginRow.NumericValue == null)
                {
                    tbReplaceAll1Content.Text = "Заменить все";
                }
                e.IsValid = true;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
                e.ErrorContent = null;

                return;
            }


            int rowsCount = GetRowCount();
            // A lone minus sign or other text that is not a whole number is rejected here.
            if (!int.TryParse((e.Value).ToString(), out int newValue))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Недопустимые символы (знак минус недоступен). Введите допустимое значение.";

                return;
            }
            if (newValue > rowsCount)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Число больше кол-ва товаров. Введите допустимое значение.";

                return;
            }
            if (newValue < 1)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Число должно быть больше нуля. Введите допустимое значение.";

                return;
            }

            // Example: start 5, end 3 is rejected here; end 5 is accepted, because equal bounds
            // replace in a single row.
            if (eReplaceBeginRow.NumericValue != null)
            {
                if (newValue < eReplaceBeginRow.NumericValue)
                {
                    
                    e.IsValid = false;
                    e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                    e.ErrorContent = "Конечное число должно быть больше или равно начального. Введите допустимое значение.";

                    return;
                }
            }

            e.IsValid = true;
            e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
            e.ErrorContent = null;
            tbReplaceAll1Content.Text = "Заменить в интервале с/по";
        }

        /// <summary>
        /// Mirror of the end-row validator: the start must be a whole number between 1 and the
        /// visible row count and not greater than the end.
        /// </summary>
        private void eReplaceBeginRow_Validate(object sender, ValidationEventArgs e)
        {

            if (string.IsNullOrEmpty((string)e.Value))
            {
                if (eReplaceEndRow.NumericValue == null)
                {
                    tbReplaceAll1Content.Text = "Заменить все";
                }
                e.IsValid = true;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
                e.ErrorContent = null;

                return;
            }


            int rowsCount = GetRowCount();
            // Parsing as int rejects signs, fractions and other non-digit text, such as "1.5".
            if (!int.TryParse((e.Value).ToString(), out int newValue))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Недопустимые символы (знак минус недоступен). Введите допустимое значение.";

                return;
            }
            if (newValue > rowsCount)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Число больше кол-ва товаров. Введите допустимое значение.";

                return;
            }
            if (newValue < 1)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Число должно быть больше нуля. Введите допустимое значение.";

                return;
            }

            // Only enforced while the end field holds a value; with an empty end, ReplaceAll later
            // runs to the last row.
            if (eReplaceEndRow.NumericValue != null)
            {
                if (newValue > eReplaceEndRow.NumericValue)
                {

                    e.IsValid = false;
                    e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                    e.ErrorContent = "Начальное число должно быть меньше или равно конечного. Введите допустимое значение.";

                    return;
                }
            }

            e.IsValid = true;
            e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
            e.ErrorContent = null;
            tbReplaceAll1Content.Text = "Заменить в интервале с/по";
        }
    }
}
