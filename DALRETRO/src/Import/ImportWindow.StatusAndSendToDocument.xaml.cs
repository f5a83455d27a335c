/*
 * Handles moving between warning cells in the grid, the status bar counters for row, column,
 * errors and warnings, and the transfer of the imported table into a document. The send and create
 * button handlers follow one sequence: save the focused element, ask for confirmation when error
 * cells exist, set the window state to DocumentGeneration, run an ImportDocument over dataTable
 * while it reports progress, reset the state, raise ImportCompleate unless isInterrupt is set,
 * then close. The document's runtime type decides which ImportDocument method fills it, and
 * IsEmptyProductItems uses the same type checks. SetHeaderColumns rebuilds column captions,
 * container slots, groups and validation after columns are bound to parameters.
 */
namespace DALRETRO.Import
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Collections.Specialized;

    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Ribbon;

    using GongSolutions.Wpf.DragDrop;
    using Microsoft.Win32;
    using DALRETRO.Domain.Enum;
    using DALRETRO.Infrastructure.Import;

    using DALRETRO.AppServices;
    using DALRETRO.AppServices.ErrorsNavigator;
    using DALRETRO.AppServices.Import;
    using DALRETRO.AppServices.Services;
    using System.Windows.Controls;
    using static VRibbon;
    using DALRETRO.Domain.Models.Documents;
    using DALRETRO.Domain.Models.Settings;

    /// <summary>
    /// Класс описывает окно импорта.
    /// </summary>
    public partial class ImportWindow : DXRibbonWindow
    {
        #region Navigation

        /// <summary>
        /// Переход в следующую строку с предупреждениями.
        /// </summary>
        private void MoveNextWarning()
        {
            // Starts from the focused cell. When the row or the column has no focus, the first
            // grid cell is selected and the focused row is read again as the starting point. If
            // the table has no rows or columns, or focus is still missing, nothing moves.
            var rowView = this.grid.GetFocusedRow() as DataRowView;
            if (rowView == null || this.view.FocusedColumn == null)
            {
                if (this.dataTable.Rows.Count > 0 && this.dataTable.Columns.Count > 0)
                {
                    int rowHandle = this.grid.GetRowHandleByListIndex(0);
                    this.view.SelectCell(rowHandle, this.grid.Columns[0]);
                    rowView = this.grid.GetFocusedRow() as DataRowView;
                }
            }

            if (rowView != null && this.view.FocusedColumn != null)
            {
                var row = rowView.Row;
                int rowIndex = this.dataTable.Rows.IndexOf(row);
                // The grid column's Tag holds the ExDataColumn, and the row value under it is a
                // CellDataType. This lets the current cell be compared by reference with the
                // entries of WarningCells.
                var column = (ExDataColumn)this.view.FocusedColumn.Tag;
                var cell = (CellDataType)row[column];
                // Warnings are walked column by column, top to bottom within each column. Row
                // positions come from Rows.IndexOf, which scans the table for each comparison.
                // Example: with focus at column 2 row 5 and warnings at (2,3), (2,7) and (3,1),
                // the result is (2,7). From (2,7) nothing lower remains in column 2, so the
                // fallback gives (3,1).
                IOrderedEnumerable<CellDataType> ordered = this.dataTable.WarningCells.OrderBy(a => a.Column.Ordinal).ThenBy(a => this.dataTable.Rows.IndexOf(a.Row));
                CellDataType target = ordered.FirstOrDefault(a => a != cell && a.Column.Ordinal == column.Ordinal && this.dataTable.Rows.IndexOf(a.Row) > rowIndex);

                if (target == null)
                {
                    // When no warning lies below in the current column, the first warning in any
                    // column to the right is taken. If there is none, target stays null and focus
                    // is left unchanged, so navigation stops at the last warning instead of
                    // wrapping.
                    target = ordered.FirstOrDefault(a => a != cell && a.Column.Ordinal > column.Ordinal);
                }

                if (target != null)
                {
                    this.view.ClearSelection();
                    // The table row index is used as the grid list index to get the row handle.
                    // Focused row, focused column and selection are then all moved to the target,
                    // and the focus changes raise the handlers that refresh the status bar.
                    int newRowHandle = this.grid.GetRowHandleByListIndex(this.dataTable.Rows.IndexOf(target.Row));
                    this.view.FocusedRowHandle = newRowHandle;
                    this.view.FocusedColumn = this.grid.Columns[target.Column.Ordinal];
                    this.view.SelectCell(newRowHandle, this.grid.Columns[target.Column.Ordinal]);
                }
            }
        }
        /// <summary>
        /// Переход в предыдущую строку с предупреждениями.
        /// </summary>
        private void MovePrevWarning()
        {
            // Uses the same starting logic as the forward search: it falls back to the first grid
            // cell when nothing is focused.
            var rowView = this.grid.GetFocusedRow() as DataRowView;
            if (rowView == null || this.view.FocusedColumn == null)
            {
                if (this.dataTable.Rows.Count > 0 && this.dataTable.Columns.Count > 0)
                {
                    int rowHandle = this.grid.GetRowHandleByListIndex(0);
                    this.view.SelectCell(rowHandle, this.grid.Columns[0]);
                    rowView = this.grid.GetFocusedRow() as DataRowView;
                }
            }

            if (rowView != null && this.view.FocusedColumn != null)
            {
                var row = rowView.Row;
                int rowIndex = this.dataTable.Rows.IndexOf(row);
                var column = (ExDataColumn)this.view.FocusedColumn.Tag;
                var cell = (CellDataType)row[column];
                // Mirrors the forward search with both keys descending, so the list runs from the
                // bottom of the last column toward the top of the first. Example: with focus at
                // (2,5) and warnings at (1,4), (2,3) and (2,7), the result is (2,3). From (2,3)
                // the fallback takes the first entry in a column to the left, which is the lowest
                // warning of the nearest such column, here (1,4).
                IOrderedEnumerable<CellDataType> ordered = this.dataTable.WarningCells.OrderByDescending(a => a.Column.Ordinal).ThenByDescending(a => this.dataTable.Rows.IndexOf(a.Row));
                CellDataType target = ordered.FirstOrDefault(a => a != cell && a.Column.Ordinal == column.Ordinal && this.dataTable.Rows.IndexOf(a.Row) < rowIndex);

                if (target == null)
                {
                    // There is no wrap-around here either: with no warning above or to the left,
                    // focus stays where it is.
                    target = ordered.FirstOrDefault(a => a != cell && a.Column.Ordinal < column.Ordinal);
                }

                if (target != null)
                {
                    this.view.ClearSelection();
                    int newRowHandle = this.grid.GetRowHandleByListIndex(this.dataTable.Rows.IndexOf(target.Row));
                    this.view.FocusedRowHandle = newRowHandle;
                    this.view.FocusedColumn = this.grid.Columns[target.Column.Ordinal];
                    this.view.SelectCell(newRowHandle, this.grid.Columns[target.Column.Ordinal]);
                }
            }
        }

        #endregion

        #region Row/Cell/Columns Status

        /// <summary>
        /// Событие изменения выделенной строки.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void view_FocusedRowChanged_1(object sender, FocusedRowChangedEventArgs e)
        {
            this.UpdateStatusRowInfo();
        }

        /// <summary>
        /// Обновить информацию о текущей строке.
        /// </summary>
        private void UpdateStatusRowInfo()
        {
            // The list index is zero-based, so one is added for display, and the total is the data
            // table's row count. For example, the third of ten rows shows "Строка: 3/10".
            int visibleIndex = this.grid.GetListIndexByRowHandle(this.view.FocusedRowHandle) + 1;
            int rowsCount = this.dataTable.Rows.Count;

            this.statusRowsInfo.Content = string.Format("Строка: {0}/{1}", visibleIndex, rowsCount);
        }

        /// <summary>
        /// Событие изменения выделенной колонки.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void view_FocusedColumnChanged_1(object sender, FocusedColumnChangedEventArgs e)
        {
            UpdateStatusColumnInfo();
        }

        /// <summary>
        /// Обновить информацию о текущей колонке.
        /// </summary>
        private void UpdateStatusColumnInfo()
        {
            // Stays zero when no column is focused, which gives "Столбец: 0/N". Otherwise it shows
            // the focused column's visible position plus one against the count of the grid's
            // Columns collection.
            int visibleIndex = 0;

            if (this.view.FocusedColumn != null)
            {
                visibleIndex = this.view.FocusedColumn.VisibleIndex + 1;
            }

            int columnsCount = this.grid.Columns.Count;

            this.statusColumnsInfo.Content = string.Format("Столбец: {0}/{1}", visibleIndex, columnsCount);
        }

        /// <summary>
        /// Событие изменения набора ошибочных ячеек.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void ErrorCells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on every change to the ErrorCells collection, so the counter follows additions
            // and removals without polling.
            this.UpdateStatusErrorsInfo();
        }

        /// <summary>
        /// Обновить информацию об ошибочных ячейках.
        /// </summary>
        private void UpdateStatusErrorsInfo()
        {
            // The TextBlock reference is stored only by its Loaded handler. Before that, the
            // update is skipped and the counter keeps its initial text until the next change after
            // loading.
            if (this.statusCountErrors != null)
            {
                this.statusCountErrors.Text = this.dataTable.ErrorCells.Count.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Событие загрузки ячейки очибочных ячеек.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void statusCountErrors_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Stores the status bar element so UpdateStatusErrorsInfo can write to it. The cast
            // throws if the sender is not a TextBlock.
            this.statusCountErrors = (TextBlock)sender;
        }

        /// <summary>
        /// Событие изменения набора ячеек с предупреждениями.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void WarningCells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateStatusWarningsInfo();
        }

        /// <summary>
        /// Обновить информацию о ячейках с предупреждениями.
        /// </summary>
        private void UpdateStatusWarningsInfo()
        {
            if (this.statusCountWarnings != null)
            {
                // Follows the same pattern as the error counter: it writes only after
                // statusCountWarnings_Loaded_1 has stored the TextBlock, and formats the count
                // with invariant culture.
                this.statusCountWarnings.Text = this.dataTable.WarningCells.Count.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// События загрузки ячейки с предупреждениями.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void statusCountWarnings_Loaded_1(object sender, RoutedEventArgs e)
        {
            this.statusCountWarnings = (TextBlock)sender;
        }

        #endregion Row/Cell/Columns Status

        /// <summary>
        /// Проверить наличие в списке выбранных позиции.
        /// </summary>
        /// <returns>Истина, если список не содержит позиций с выбранными идентификаторами.</returns>
        private bool IsEmptyProductItems()
        {
            // Checks the document's runtime type in a fixed order and asks Context whether its
            // item list has no selected products. The send button passes this result to
            // SendToDocument as the clear flag, so such a document is cleared before loading.
            if (document is Specification)
            {
                return Context.IsEmptyProducts(((Specification)document).Items);
            }

            if (document is FormatDt)
            {
                return Context.IsEmptyProducts(((FormatDt)document).Items);
            }

            if (document is GoodsTS)
            {
                return Context.IsEmptyProducts(((GoodsTS)document).Items);
            }

            if (document is Nomenclature)
            {
                return Context.IsEmptyProducts(((Nomenclature)document).Items);
            }


            if (document is ExpressDT)
            {
                // ExpressDT has two item lists. The first tab is checked through a separate
                // Context method, the second through the common check, and any other tab value
                // throws.
                if (this.expressDTTab == ExpressDTTab.Tab1)
                {
                    return Context.IsEmptyProductsByFSIdentifireConsignorConsignee(((ExpressDT)document).Items1);
                }
                else if (this.expressDTTab == ExpressDTTab.Tab2)
                {
                    return Context.IsEmptyProducts(((ExpressDT)document).Items2);
                }
                else
                {
                    throw new Exception("Не указана вкладка для импорта Спецификации ДТЭГ");
                }
            }

            if (document is PurchaseInvoice)
            {
                return Context.IsEmptyProducts(((PurchaseInvoice)document).Items);
            }

            if (document is PurchaseInvoicePT)
            {
                return Context.IsEmptyProducts(((PurchaseInvoicePT)document).Items);
            }

            if (document is ExpenseInvoice)
            {
                return Context.IsEmptyProducts(((ExpenseInvoice)document).Items);
            }

            if (document is FSReceipt)
            {
                return Context.IsEmptyProducts(((FSReceipt)document).Items);
            }

            if (document is FSExpense)
            {
                return Context.IsEmptyProducts(((FSExpense)document).Items);
            }

            var _document = document as MnrProductComplianceCatalog;
            if (_document != null)
            {
                return Context.IsEmptyProducts(_document.Items);
            }

            // A document of any type not listed above, or a null document, ends in this exception.
            // It propagates out of the send handler.
            throw new Exception("Не определен тип документа.");
        }

        /// <summary>
        /// Событие нажатия на кнопку загрузка в документ.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        [STAThread()]
        private void bSendToDocument_ItemClick_1(object sender, EventArgs e)
        {
            this.SaveFocusedElement();

            // If the user declines the error prompt, the handler returns before the state changes
            // and the window stays open for corrections.
            if (!this.ProceedOnErrors())
            {
                return;
            }

            // The state marks generation as running for the whole send. The finally block resets
            // it to None even when generation throws; in that case the exception skips the
            // completion event and Close.
            this.importWindowState = ImportWindowState.DocumentGeneration;
            try
            {
                var isEmpty = this.IsEmptyProductItems();
                this.SendToDocument(isEmpty);
            }
            finally
            {
                this.importWindowState = ImportWindowState.None;
            }

            // isInterrupt suppresses only ImportCompleate. On a normal return the window closes
            // whether or not it is set.
            if (!this.isInterrupt)
            {
                OnImportCompleate();
            }

            this.Close();
        }

        /// <summary>
        /// Событие нажатия на кнопку очистить в документе и загрузить.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        [STAThread()]
        private void bClearAndSendToDocument_ItemClick_1(object sender, EventArgs e)
        {
            this.SaveFocusedElement();

            if (!this.ProceedOnErrors())
            {
                return;
            }

            this.importWindowState = ImportWindowState.DocumentGeneration;
            try
            {
                // Unlike the plain send, the clear flag is always true here, so the emptiness
                // check on the document's items is not run.
                SendToDocument(true);
            }
            finally
            {
                this.importWindowState = ImportWindowState.None;
            }

            if (!this.isInterrupt)
            {
                this.OnImportCompleate();
            }

            this.Close();
        }

        /// <summary>
        /// Событие, возникающее после завершения загрузки данных.
        /// </summary>
        public event EventHandler ImportCompleate;

        /// <summary>
        /// Вызывает событие "ImportCompleate".
        /// </summary>
        private void OnImportCompleate()
        {
            // With no subscribers the delegate is null and raising is skipped. The EventArgs carry
            // no data.
            if (this.ImportCompleate != null)
            {
                this.ImportCompleate(this, new EventArgs());
            }
        }

        /// <summary>
        /// Загрузка данных в документ.
        /// </summary>
        /// <param name="isClear">Признак очистки документа перед загрузкой данных.</param>
        private void SendToDocument(Boolean isClear)
        {
            // When present, the errors navigator is put into update mode for the transfer and
            // released after progress is reset.
            if (this.errorsNavigator != null)
            {
                this.errorsNavigator.BeginUpdate();
            }

            // Progress is shown at 1 before any work starts. The call with 0 and an empty text at
            // the end resets the indicator.
            this.SetProgress(1, "Формирование документа");

            AISchemaService _AISchemaService = new AISchemaService();
            // The applied schema name is sent together with the document and the table before any
            // rows are transferred.
            _AISchemaService.SendSchema(document, dataTable, this.schemaNameAppllied);

            // The ImportDocument is stored both in the local variable and in the impDoc field, so
            // other members of the window can reach it while generation runs. The using block
            // disposes it, and the field is cleared right after.
            using (var impDoc = this.impDoc = new ImportDocument(this.dataTable))
            {
                // Progress events from ImportDocument are forwarded to the window's indicator
                // under the same caption.
                impDoc.ProgressChanged += (s, a) => this.SetProgress(a.ProgressPercentage, "Формирование документа");

                if (this.document is Specification)
                {
                    impDoc.SendToSpecification((Specification)this.document, isClear);
                }
                else if (this.document is FormatDt)
                {
                    // The grouping flag is true only when the checkbox is checked; unchecked or
                    // indeterminate gives false. After the transfer, products take the document's
                    // InvCostCurrency.
                    impDoc.SendToFormatDt((FormatDt)this.document, isClear, bNeedGrouping.IsChecked == true, schemaTagApplied);
                    ((FormatDt)this.document).SetCurrencyOnProducts(((FormatDt)this.document).InvCostCurrency);
                }
                else if (this.document is GoodsTS)
                {
                    // As with FormatDt, the products' currency is set from InvCostCurrency after
                    // the transfer.
                    impDoc.SendToGoodsTS((GoodsTS)this.document, isClear);
                    ((GoodsTS)this.document).SetCurrencyOnProducts(((GoodsTS)this.document).InvCostCurrency);
                }
                else if (this.document is Nomenclature)
                {
                    impDoc.SendToNomenclature((Nomenclature)this.document, isClear);
                }
                else if (this.document is ExpressDT)
                {
                    // The selected ExpressDT tab is passed as its unsigned numeric enum value.
                    impDoc.SendToExpressDT((ExpressDT)this.document, isClear, (uint)this.expressDTTab);
                }
                else if (this.document is PurchaseInvoice)
                {
                    impDoc.SendToPurchaseInvoice((PurchaseInvoice)this.document, isClear);
                }
                else if (this.document is PurchaseInvoicePT)
                {
                    impDoc.SendToPurchaseInvoicePT((PurchaseInvoicePT)this.document, isClear);
                }
                else if (this.document is ExpenseInvoice)
                {
                    impDoc.SendToExpenseInvoice((ExpenseInvoice)this.document, isClear);
                }
                else if (this.document is FSReceipt)
                {
                    impDoc.SendToFSReceipt((FSReceipt)this.document, isClear);
                }
                else if (this.document is FSExpense)
                {
                    impDoc.SendToFSExpense((FSExpense)this.document, isClear);
                }
                else
                    if (this.document is MnrProductComplianceCatalog)
                    {
                        impDoc.SendToMnrProductCompliance((MnrProductComplianceCatalog)this.document, isClear);
                    }
                    else
                    {
                        // An unrecognised type throws inside the using block, so ImportDocument is
                        // still disposed before the exception leaves.
                        throw new Exception("Неопределен тип документа.");
                    }
            }

            this.impDoc = null;

            this.SetProgress(0, string.Empty);

            if (errorsNavigator != null)
            {
                this.errorsNavigator.EndUpdate();
            }
        }
        #region Create Document

        /// <summary>
        /// Перечитывание объекта документа из базы.
        /// </summary>
        public event EventHandler NeedOpenDocument;

        /// <summary>
        /// Cоздать спецификацию.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void bCreateSpecification_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // As with the send buttons, the focused element is saved first.
            this.SaveFocusedElement();

            if (!this.ProceedOnErrors())
            {
                return;
            }

            // Unlike the send buttons, progress is set before the state changes, and the
            // ImportDocument is built inside the try block, so the state is reset even if
            // construction fails.
            this.SetProgress(1, "Формирование документа");

            this.importWindowState = ImportWindowState.DocumentGeneration;
            try
            {
                using (var impDoc = this.impDoc = new ImportDocument(this.dataTable))
                {
                    impDoc.ProgressChanged += (s, a) => this.SetProgress(a.ProgressPercentage, "Формирование документа");

                    // The new specification replaces the document field. No schema is sent here,
                    // and the errors navigator is not touched.
                    this.document = impDoc.CreateSpecification();
                }

                this.impDoc = null;
                this.SetProgress(0, string.Empty);
            }
            finally
            {
                this.importWindowState = ImportWindowState.None;
            }

            if (!this.isInterrupt)
            {
                // NeedOpenDocument is raised before ImportCompleate, and both are raised only when
                // the run was not interrupted.
                if (this.NeedOpenDocument != null)
                {
                    this.NeedOpenDocument(this, new EventArgs());
                }

                this.OnImportCompleate();
            }

            this.Close();
        }

        /// <summary>
        /// Создать форматку ДТ.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void bCreateFormatDT_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            this.SaveFocusedElement();

            if (!this.ProceedOnErrors())
            {
                return;
            }

            this.SetProgress(1, "Формирование документа");

            this.importWindowState = ImportWindowState.DocumentGeneration;
            try
            {
                using (var impDoc = this.impDoc = new ImportDocument(this.dataTable))
                {
                    impDoc.ProgressChanged += (s, a) => this.SetProgress(a.ProgressPercentage, "Формирование документа");

                    // Follows the same flow as creating a specification, with the grouping
                    // checkbox and the applied schema tag passed to the FormatDt builder.
                    this.document = impDoc.CreateFormatDt(bNeedGrouping.IsChecked == true, schemaTagApplied);
                }

                this.impDoc = null;
                this.SetProgress(0, string.Empty);
            }
            finally
            {
                this.importWindowState = ImportWindowState.None;
            }

            if (!this.isInterrupt)
            {
                if (this.NeedOpenDocument != null)
                {
                    this.NeedOpenDocument(this, new EventArgs());
                }

                this.OnImportCompleate();
            }

            this.Close();
        }

        #endregion

        #region Cells Refreshing Criteria

        /// <summary>
        /// Событие изменения выделенных ячеек.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void view_SelectionChanged_1(object sender, GridSelectionChangedEventArgs e)
        {
            // Any change in selection re-evaluates which editing buttons are enabled.
            RefreshButtons();
        }

        /// <summary>
        /// Подверждение загрузки с ошибками.
        /// </summary>
        /// <returns>Да/нет.</returns>
        private bool ProceedOnErrors()
        {
            // With no error cells the user is not asked at all. Otherwise only a Yes answer lets
            // the caller continue.
            if (this.dataTable.ErrorCells.Count > 0)
            {
                if (DXMessageBox.Show(this, "В списке содержатся некорректные данные. Продолжить? \r\n(Да – все некорректные данные будут заменены пустыми значениями, Нет – вернуться и исправить ошибки)", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Обновить кнопки.
        /// </summary>
        private void RefreshButtons()
        {
            // Deleting a row or a column needs at least one selected cell. Copy and paste are
            // decided by their own checks.
            IList<GridCell> selectedCells = this.view.GetSelectedCells();

            this.bDeleteColumn.IsEnabled = selectedCells.Count > 0;
            this.bDeleteRow.IsEnabled = selectedCells.Count > 0;
            this.bCopy.IsEnabled = AllowCopyParameters();
            this.bPaste.IsEnabled = AllowPasteParameters();
        }

        /// <summary>
        /// Обновить кнопки.
        /// </summary>
        private void RefreshSendDataButtons()
        {
            // The send buttons are enabled once any column is bound to a parameter whose type is
            // not None. The loop stops at the first such column, and a table with no columns
            // leaves them disabled.
            bool enabled = false;
            foreach (ExDataColumn column in this.dataTable.Columns)
            {
                if (column.ParameterInfo != null && column.ParameterInfo.ParameterType != ParameterType.None)
                {
                    enabled = true;
                    break;
                }
            }

            this.bSendToDocument.IsEnabled = enabled;
            this.bClearAndSendToDocument.IsEnabled = enabled;
            this.bSendToEnsTruIdentifiers.IsEnabled = enabled;
        }

        #endregion

        /// <summary>
        /// Загрузка схемы.
        /// </summary>
        private void LoadSchemes()
        {
            // Schema names are sorted and copied into a new List, which stays mutable so the popup
            // handler can add to it.
            IList<SchemaName> list = ImportSchema.SchemaList();
            this.comboSchemas.PopupOpening += this.comboSchemas_PopupOpening;

            this.comboSchemas.ItemsSource = (from a in list
                                             orderby a.Name
                                             select a.Name).Select(i => i).ToList();
        }

        /// <summary>
        /// Наполнение колекции для ComboBoxEdit.
        /// </summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Аргументы.</param>
        private void comboSchemas_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            IList items = (IList)this.comboSchemas.ItemsSource;
            // An empty list gets the ComboBoxSchemeFiller entry when the popup opens. After that
            // the count is one, so the entry is not added again.
            if (items.Count == 0)
            {
                items.Add(ComboBoxSchemeFiller);
            }
        }

        /// <summary>
        /// Recomputes each column's caption from its parameter binding. It then rebuilds container
        /// slots, grid columns, groups and validation in that order, and restores the arrow cursor
        /// in finally even on failure.
        /// </summary>
        private void SetHeaderColumns()
        {
            this.Cursor = Cursors.Wait;
            try
            {
                var types = new HashSet<ParameterType>();
                foreach (ExDataColumn column in this.dataTable.Columns)
                {
                    if (column.ParameterInfo != null)
                    {
                        string caption = string.Empty;
                        // The caption source depends on the binding. User fields look up their
                        // caption by field name and stay empty when nothing matches. Slotted types
                        // use the container field title, and all other types use the header name
                        // for the parameter type.
                        if (column.ParameterInfo.ParameterType == ParameterType.UserField)
                        {
                            // User field settings are fetched again for each user-field column.
                            UserFieldSettings field = DALRETRO.AppServices.Context.GetUserFields().FirstOrDefault(a => a.FieldName == column.ParameterInfo.UserFieldName);
                            if (field != null)
                            {
                                caption = field.Caption;
                            }
                        }
                        else if (ParameterInfo.HasSlots(column.ParameterInfo.ParameterType))
                        {
                            caption = this.GetContainerFieldTitle(column.ParameterInfo);
                        }
                        else
                        {
                            caption = this.GetHeaderNameByParameterType(column.ParameterInfo.ParameterType);
                        }

                        column.Caption = caption;

                        // Each assigned parameter type is collected once, so a type bound to
                        // several columns produces a single group later.
                        if (!types.Contains(column.ParameterInfo.ParameterType))
                        {
                            types.Add(column.ParameterInfo.ParameterType);
                        }
                    }
                    else
                    {
                        // Unbound columns get the assignment prompt as caption and order zero, and
                        // their type is not collected for grouping.
                        column.Caption = "Назначить!";
                        column.Order = 0;
                    }
                }

                // Container slots are ensured up to the highest assigned slot before
                // PopulateColumns rebuilds the grid columns from the table.
                this.EnsureContainerSlots(this.GetMaxAssignedContainerSlot());
                PopulateColumns(this.grid, this.dataTable);

                // Groups are cleared and rebuilt from scratch with one DoGroup call per collected
                // type, so groups for types that are no longer assigned disappear.
                this.dataTable.Groups.Clear();
                foreach (ParameterType type in types)
                {
                    this.DoGroup(type);
                }

                foreach (ExDataColumn item in this.dataTable.Columns)
                {
                    // Every column is validated after grouping, and only then are the header and
                    // the grid data refreshed.
                    item.Validate();
                }

                this.RefreshGridHeader();
                this.grid.RefreshData();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }
    }
}
