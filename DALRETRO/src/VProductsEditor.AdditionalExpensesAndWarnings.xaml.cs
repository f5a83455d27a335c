/*
 * Part of the product grid editor. It clears selected cells, formats decimal and integer columns
 * for display, and turns a click on a column's total-summary text into an allocation of that total
 * across the products. It also steps the grid focus through the warnings held by errorsNavigator.
 * A summary click maps the column's FieldName to a ParameterType with GetParameterTypeByColumn,
 * which selects one of three paths: the document-level window for AddExpenses1–10,
 * AllocateAdditional (which validates with CheckParams) for the types accepted by
 * IsAllowAdditionalExpensesWindow, or InputSumWindow for the rest. Warning navigation maps each
 * warning to a visible column and a grid row order, sorts the results, then moves forward or back
 * with wrap-around.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.CommonControls;
using DALRETRO.Core;
using DALRETRO.Domain;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Enums;
using DALRETRO.Helpers;
using DevExpress.XtraExport.Helpers;
using DevExpress.Xpf.Core;

namespace DALRETRO
{
    /// <summary>
    /// Редактор списка товаров
    /// </summary>
    public partial class VProductsEditor
    {
        #region IProductsEditor Members

        /// <summary>
        /// Очистить выделенные ячейки
        /// </summary>
        public void ClearSelectedCells()
        {
            // Clearing is refused entirely when copy/paste is disabled, when the view is not a
            // TableView (GetSelectedCells is only reachable through TableView), or when no row is
            // focused.
            if (AllowCopyPaste == false) 
                return;

            if (!(grid.View is TableView))
                return;

            if (grid.View.FocusedRow == null)
                return;

            // Cells are ordered by row handle, so cells[0] is a cell in the topmost selected row.
            // Only that cell's column is checked for ReadOnly, and a read-only result cancels the
            // whole clear.
            var cells = ((TableView)grid.View).GetSelectedCells().OrderBy(a => a.RowHandle).ToList();
            //если первая колонка ReadOnly - ничего не должно очищаться
            if (cells.Count > 0 && cells[0].Column.ReadOnly)
                return;

            // The document is read once up front because the QtyTransp case below tests it for
            // FSReceipt.
            var document = formatDTCatalogsManager.Document;
            var needUpdateIdentifier = false;

            foreach (var cell in cells)
            {
                // Rows marked IgnoreOnCalc keep their values; the as-cast leaves row null for
                // non-Product rows, which are then cleared normally.
                var row = grid.GetRow(cell.RowHandle) as Product;
                if (row != null && row.IgnoreOnCalc)
                    continue;

                // String columns get an empty string rather than null, and every other type,
                // including nullable numbers, gets null.
                if (cell.Column.FieldType == typeof(string))
                    grid.SetCellValue(cell.RowHandle, cell.Column, string.Empty);
                else
                    grid.SetCellValue(cell.RowHandle, cell.Column, null);

                // Clearing a code column also drops the object linked to that code on the Product,
                // so the code text and its looked-up object cannot disagree.
                if (cell.Column.FieldName == "TnvedCode")
                {
                    ((Product)grid.GetRow(cell.RowHandle)).TnvedTree = null;
                }
                else if (cell.Column.FieldName == "DopCode")
                {
                    ((Product)grid.GetRow(cell.RowHandle)).TnvedDopCode = null;
                }
                else if (cell.Column.FieldName == "QtyTransp" && document is FSReceipt 
                       && AppServices.Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptCheckIdentifierByEnsTruCatalog)
                    needUpdateIdentifier = true;
            }

            // The identifier refresh runs at most once, after the loop, however many QtyTransp
            // cells were cleared. Begin/EndUpdate on the navigator and the grid batch the
            // notifications raised by the property change.
            if (needUpdateIdentifier)
            {
                errorsNavigator.BeginUpdate();
                grid?.BeginDataUpdate();
                ((FSReceipt)document).InvokeFSIdentfierPropertyChange();
                errorsNavigator.EndUpdate();
                grid?.EndDataUpdate();
            }

            // The refresh runs in every case that passed the guards, so cleared values and
            // linked-object changes appear in the grid.
            grid.RefreshData();
        }
        #endregion

        /// <summary>
        /// Отображение числовых значений в гриде.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // Both decimal and decimal? columns go through VNumericEdit. The second argument of
            // GetDecimalValue is passed as true here and to the int equivalent below.
            if (e.Column.FieldType == typeof(decimal?) || e.Column.FieldType == typeof(decimal))
            {
                var value = VNumericEdit.GetDecimalValue(e.Value, true);
                // Only clmRateNDS gets a "%" suffix, and only when the value is present, so an
                // empty rate shows the plain formatted text of null instead of a lone "%".
                if (e.Column.Name == "clmRateNDS")
                    e.DisplayText = value.HasValue ? VNumericEdit.GetFormatedText(value) + "%" : VNumericEdit.GetFormatedText(value);
                else
                    e.DisplayText = VNumericEdit.GetFormatedText(value);
            }
            else if (e.Column.FieldType == typeof(int?) || e.Column.FieldType == typeof(int))
                e.DisplayText = VIntEdit.GetFormatedText(VIntEdit.GetIntValue(e.Value, true));
        }

        /// <summary>
        /// Нужно ли отображать окно распределения укзаного типа дополнительных величин
        /// </summary>
        /// <param name="parameterType">Тип величины</param>
        /// <returns></returns>
        private bool IsAllowAdditionalExpensesWindow(ParameterType parameterType)
        {
            // True only for the thirteen G-group types (G13a through G23, with no G20) and for
            // PackCount. For these a total-summary click opens the distribution window through
            // AllocateAdditional instead of the plain sum-input window.
            return parameterType == ParameterType.G13a
                || parameterType == ParameterType.G13b
                || parameterType == ParameterType.G14a
                || parameterType == ParameterType.G14b
                || parameterType == ParameterType.G14v
                || parameterType == ParameterType.G14g
                || parameterType == ParameterType.G15
                || parameterType == ParameterType.G16
                || parameterType == ParameterType.G17
                || parameterType == ParameterType.G18
                || parameterType == ParameterType.G19
                || parameterType == ParameterType.G21
                || parameterType == ParameterType.G22
                || parameterType == ParameterType.G23
                || parameterType == ParameterType.PackCount;
        }

        /// <summary>
        /// MouseDown для TextBlock, используемых в качестве Total Summary
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlockTotalSummary_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            // Summary clicks do nothing in read-only mode or in the ExpenseInvoice layout.
            if (isReadOnly)
                return;

            if (productsEditorView == ProductsEditorView.ExpenseInvoice)
                return;

            // The sender is cast directly to TextBlock, and its Tag to GridColumnData; both casts
            // throw if the summary template binds something else.
            var textBlock = (TextBlock)sender;
            var columnData = (GridColumnData)textBlock.Tag;

            // These five columns ignore the click; this happens before GetParameterTypeByColumn,
            // which would otherwise map them or throw.
            if (columnData.Column.FieldName == "InvoiceCostNat" || columnData.Column.FieldName == "RateNDS" || columnData.Column.FieldName == "PaymentNDS" || columnData.Column.FieldName == "CostPriceWithNDS" || columnData.Column.FieldName == "CostPriceWithoutNDS")
                return;

            //Дополнительные затраты
            //Вызов окна распределения тары
            grid.View.CommitEditing();

            // CommitEditing above pushes any in-progress cell edit into the data before the totals
            // are redistributed. GetParameterTypeByColumn throws for a FieldName it does not list.
            var parameterType = GetParameterTypeByColumn(columnData);
            // The ten additional-expense columns are handled by the document view's own window;
            // the false argument is passed through unchanged, and nothing else in this method runs
            // for them.
            if (parameterType == ParameterType.AddExpenses1 
                || parameterType == ParameterType.AddExpenses2
                || parameterType == ParameterType.AddExpenses3
                || parameterType == ParameterType.AddExpenses4
                || parameterType == ParameterType.AddExpenses5
                || parameterType == ParameterType.AddExpenses6
                || parameterType == ParameterType.AddExpenses7
                || parameterType == ParameterType.AddExpenses8
                || parameterType == ParameterType.AddExpenses9
                || parameterType == ParameterType.AddExpenses10)
            {
                vFormatDTDocument.ShowAllocateAddExpensesWindow(parameterType, false);
                return;
            }

            if (IsAllowAdditionalExpensesWindow(parameterType))
            {
                // Only the rows that pass the grid's current filter are handed to the distribution
                // window; AllocateAdditional further drops IgnoreOnCalc rows.
                var productsFilteredList = grid.GetFilteredProducts();
                AllocateAdditional(productsFilteredList, parameterType);
            }
            else //Вызов окна ввода суммы
            {
                // The column header is passed as the window caption only when it is a string; any
                // other header object becomes null.
                var form = new InputSumWindow(columnData.Column.Header as string, parameterType)
                {
                    Owner = WindowHelper.GetWindow(this)
                };
                decimal _out;
                // The current total text pre-fills the input if it parses as a decimal in the
                // current culture; otherwise the field is left as the window sets it.
                if (decimal.TryParse(textBlock.Text, out _out))
                    form.eValue.NumericValue = _out;

                if (form.ShowDialog() == true)
                {
                    // Unlike the distribution path, this allocates over the full Products list,
                    // not the filtered rows, using the value and precision entered in the window.
                    AppServices.Context.AllocateSum(Products, form.GetDecimalValue(), parameterType, form.GetPrecisionValue());
                    grid.RefreshData();
                }
            }
        }

        /// <summary>
        /// проверка условий перед распределением
        /// </summary>
        /// <param name="products">список товаров</param>
        /// <param name="parameterType">параметр дополнительных затрат</param>
        /// <param name="mode">способ распределения</param>
        /// <returns>ок</returns>
        private bool CheckParams(IEnumerable<Product> products, ParameterType parameterType, AllocateAdditionalExpensesMode mode)
        {
            // Description-mode PackCount needs a PackDescription on every product; one null or
            // empty description blocks the allocation.
            if (mode == AllocateAdditionalExpensesMode.Description && parameterType == ParameterType.PackCount)
            {
                if (products.Any(e => string.IsNullOrEmpty(e.PackDescription)))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), "Не заполнено поле Описание мест на всех товарах.", "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            // Netto mode is validated only for PackCount; for other parameter types it passes
            // without checks.
            if (mode == AllocateAdditionalExpensesMode.Netto)
            {
                if (parameterType == ParameterType.PackCount)
                {
                    // LINQ's nullable Sum skips nulls, so only a zero total blocks; for example
                    // nettos 2, null and 3 give 5 and pass, while all-null or all-zero give 0 and
                    // show the warning.
                    var netto = products.Sum(a => a.Netto);
                    if (netto == null || netto.Value == 0)
                    {
                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Не заполнен вес нетто на всех товарах.", "Внимание!",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
            else if (mode == AllocateAdditionalExpensesMode.InvoiceCost)
            {
                // InvoiceCost and Brutto modes are checked for any parameter type, with the same
                // zero-total rule as netto.
                var invoiceCost = products.Sum(a => a.InvoiceCost);
                if (invoiceCost == null || invoiceCost.Value == 0)
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), "Не заполнена фактурная стоимость на всех товарах.", "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            else if (mode == AllocateAdditionalExpensesMode.Brutto)
            {
                var sum = products.Sum(a => a.Brutto);
                if (sum == null || sum.Value == 0)
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), "Не заполнен вес брутто на всех товарах.", "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            // Any other mode, or an unchecked mode/parameter pair, is accepted.
            return true;
        }

        /// <summary>
        /// Распределение дополнительных затрат
        /// </summary>
        /// <param name="parameterType">Параметр</param>
        /// <param name="productsTotal">Список товаров</param>
        private void AllocateAdditional(IList<Product> productsTotal, ParameterType parameterType)
        {
            // Both are deferred LINQ queries over productsTotal, so they are evaluated again each
            // time they are enumerated: by the window, by CheckParams, by the allocation call and
            // by the reset loop.
            var products = productsTotal.Where(n => !n.IgnoreOnCalc);
            var productsIgnore = productsTotal.Where(n => n.IgnoreOnCalc);

            // The window only sees products that take part in calculation, so the chosen sum and
            // mode refer to that subset.
            var form = new AllocateAdditionalExpensesWindow(parameterType, products)
            {
                Owner = WindowHelper.GetWindow(this)
            };

            // Nothing changes unless the dialog returns true; cancelling leaves all products and
            // the grid untouched.
            if (form.ShowDialog() == true)
            {
                var sum = form.Sum;
                var mode = form.Mode;

                // Validation runs after the dialog using the mode the user picked, so a failed
                // check shows a warning and discards the entered sum without refreshing the grid.
                if (!CheckParams(products, parameterType, mode))
                    return;

                // The wait cursor is restored in finally, so an exception from an allocation call
                // does not leave it stuck.
                this.Cursor = Cursors.Wait;

                try
                {
                    // Description mode always routes to the pack-count-by-description allocator,
                    // whatever parameterType is. Otherwise PackCount and every other accepted type
                    // use separate allocators.
                    if (mode == AllocateAdditionalExpensesMode.Description)
                    {
                        AppServices.Context.AllocatePackCountByDescription(products, Convert.ToDecimal(sum), mode);
                    }
                    else
                    {
                        if (parameterType == ParameterType.PackCount)
                            AppServices.Context.AllocatePackCount(products, Convert.ToDecimal(sum), mode);
                        else
                            AppServices.Context.AllocateAdditionalExpenses(products, Convert.ToDecimal(sum), parameterType, mode);
                    }

                    // After a PackCount allocation, excluded products are reset to 0 places with
                    // PackCountPart 1. For other parameter types they keep their existing values.
                    if (productsIgnore != null && parameterType == ParameterType.PackCount)
                        foreach (var n in productsIgnore)
                        {
                            n.PackCount = 0;
                            n.PackCountPart = 1;
                        }
                }
                finally
                {
                    // The arrow cursor is set explicitly, not the cursor that was active before
                    // the wait cursor.
                    this.Cursor = Cursors.Arrow;
                }

                // The refresh is outside the try, so it is skipped if an allocation call throws.
                grid.RefreshData();
            }
        }

        /// <summary>
        /// Получить тип величины по колонке
        /// </summary>
        private static ParameterType GetParameterTypeByColumn(GridColumnData columnData)
        {
            ParameterType parameterType;

            // The mapping is by exact, case-sensitive FieldName; the first matching branch wins.
            // For example "G15" yields ParameterType.G15, and "InvoiceCostNat" yields
            // ParameterType.PaymentNDS.
            if (columnData.Column.FieldName == "InvoiceCost")
                parameterType = ParameterType.InvoiceCost;
            else if (columnData.Column.FieldName == "QtyTransp")
                parameterType = ParameterType.QtyTransp;
            //Доп. единицы измерения
            else if (columnData.Column.FieldName == "PhysicalQty1")
                parameterType = ParameterType.PhysicalQty1;
            //Доп. единицы измерения
            else if (columnData.Column.FieldName == "PhysicalQty2")
                parameterType = ParameterType.PhysicalQty2;
            else if (columnData.Column.FieldName == "Netto")
                parameterType = ParameterType.Netto;
            else if (columnData.Column.FieldName == "NettoWp")
                parameterType = ParameterType.NettoWp;
            else if (columnData.Column.FieldName == "Brutto")
                parameterType = ParameterType.Brutto;
            else if (columnData.Column.FieldName == "PackCount")
                parameterType = ParameterType.PackCount;
            else if (columnData.Column.FieldName == "PackCountPart")
                parameterType = ParameterType.PackCountPart;
            else if (columnData.Column.FieldName == "IndivPackCount")
                parameterType = ParameterType.IndivPackCount;
            else if (columnData.Column.FieldName == "G13a")
                parameterType = ParameterType.G13a;
            else if (columnData.Column.FieldName == "G13b")
                parameterType = ParameterType.G13b;
            else if (columnData.Column.FieldName == "G14a")
                parameterType = ParameterType.G14a;
            else if (columnData.Column.FieldName == "G14b")
                parameterType = ParameterType.G14b;
            else if (columnData.Column.FieldName == "G14v")
                parameterType = ParameterType.G14v;
            else if (columnData.Column.FieldName == "G14g")
                parameterType = ParameterType.G14g;
            else if (columnData.Column.FieldName == "G15")
                parameterType = ParameterType.G15;
            else if (columnData.Column.FieldName == "G16")
                parameterType = ParameterType.G16;
            else if (columnData.Column.FieldName == "G17")
                parameterType = ParameterType.G17;
            else if (columnData.Column.FieldName == "G18")
                parameterType = ParameterType.G18;
            else if (columnData.Column.FieldName == "G19")
                parameterType = ParameterType.G19;
            else if (columnData.Column.FieldName == "G21")
                parameterType = ParameterType.G21;
            else if (columnData.Column.FieldName == "G22")
                parameterType = ParameterType.G22;
            else if (columnData.Column.FieldName == "G23")
                parameterType = ParameterType.G23;
            else if (columnData.Column.FieldName == "PalleteQuantity")
                parameterType = ParameterType.PalleteQuantity;
            else if (columnData.Column.FieldName == "PackCount")
                parameterType = ParameterType.PackCount;
            else if (columnData.Column.FieldName == "AddExpenses1")
                parameterType = ParameterType.AddExpenses1;
            else if (columnData.Column.FieldName == "AddExpenses2")
                parameterType = ParameterType.AddExpenses2;
            else if (columnData.Column.FieldName == "AddExpenses3")
                parameterType = ParameterType.AddExpenses3;
            else if (columnData.Column.FieldName == "AddExpenses4")
                parameterType = ParameterType.AddExpenses4;
            else if (columnData.Column.FieldName == "AddExpenses5")
                parameterType = ParameterType.AddExpenses5;
            else if (columnData.Column.FieldName == "AddExpenses6")
                parameterType = ParameterType.AddExpenses6;
            else if (columnData.Column.FieldName == "AddExpenses7")
                parameterType = ParameterType.AddExpenses7;
            else if (columnData.Column.FieldName == "AddExpenses8")
                parameterType = ParameterType.AddExpenses8;
            else if (columnData.Column.FieldName == "AddExpenses9")
                parameterType = ParameterType.AddExpenses9;
            else if (columnData.Column.FieldName == "AddExpenses10")
                parameterType = ParameterType.AddExpenses10;
            else if (columnData.Column.FieldName == "CustomsCost")
                parameterType = ParameterType.CustomsCost;
            else if (columnData.Column.FieldName == "Sbor")
                parameterType = ParameterType.Sbor;
            else if (columnData.Column.FieldName == "QtyWriteOff")
                parameterType = ParameterType.QtyWriteOff;
            else if (columnData.Column.FieldName == "RateWriteOff")
                parameterType = ParameterType.RateWriteOff;
            else if (columnData.Column.FieldName == "TotalInvoicePrice")
                parameterType = ParameterType.TotalInvoicePrice;
            else if (columnData.Column.FieldName == "ReceiptTotalCustomsCost")
                parameterType = ParameterType.ReceiptTotalCustomsCost;
            else if (columnData.Column.FieldName == "PriceWriteOff")
                parameterType = ParameterType.PriceWriteOff;
            else if (columnData.Column.FieldName == "CustomsCostWriteOff")
                parameterType = ParameterType.CustomsCostWriteOff;
            else if (columnData.Column.FieldName == "ReceiptTotalBrutto")
                parameterType = ParameterType.ReceiptTotalBrutto;
            else if (columnData.Column.FieldName == "ReceiptTotalNetto")
                parameterType = ParameterType.ReceiptTotalNetto;
            else if (columnData.Column.FieldName == "WeightWriteOff")
                parameterType = ParameterType.WeightWriteOff;
            else if (columnData.Column.FieldName == "BruttoWriteOff")
                parameterType = ParameterType.BruttoWriteOff;
            else if (columnData.Column.FieldName == "DutySum")//Сумма пошлины
                parameterType = ParameterType.DutySum;
            else if (columnData.Column.FieldName == "AntidempingSum")//Сумма антидемпинговой
                parameterType = ParameterType.AntidempingSum;
            else if (columnData.Column.FieldName == "NDSSum")//Сумма НДС
                parameterType = ParameterType.NDSSum;
            else if (columnData.Column.FieldName == "QtyRemainder")
                parameterType = ParameterType.QtyRemainder;
            else if (columnData.Column.FieldName == "QtyAfterWriteOff")
                parameterType = ParameterType.QtyAfterWriteOff;
            else if (columnData.Column.FieldName == "NettoRemainder")
                parameterType = ParameterType.NettoRemainder;
            else if (columnData.Column.FieldName == "NettoAfterWriteOff")
                parameterType = ParameterType.NettoAfterWriteOff;
            else if (columnData.Column.FieldName == "CustomsCostRemainder")
                parameterType = ParameterType.CustomsCostRemainder;
            else if (columnData.Column.FieldName == "CustomsCostAfterWriteOff")
                parameterType = ParameterType.CustomsCostAfterWriteOff;
            else if (columnData.Column.FieldName == "NettoPrevDT")
                parameterType = ParameterType.NettoPrevDT;
            else if (columnData.Column.FieldName == "BruttoPrevDT")
                parameterType = ParameterType.BruttoPrevDT;
            else if (columnData.Column.FieldName == "CustomsCostPrevDT")
                parameterType = ParameterType.CustomsCostPrevDT;
            else if (columnData.Column.FieldName == "PaymentNDS")
                parameterType = ParameterType.PaymentNDS;
            else if (columnData.Column.FieldName == "InvoiceCostNat")
                parameterType = ParameterType.PaymentNDS;
            else
                throw new Exception($"Невозможно обработать столбец \"{columnData.Column.FieldName}\".");

            // Every branch that reaches here has assigned parameterType; an unlisted field name
            // has already thrown with the name in the message.
            return parameterType;
        }

        /// <summary>
        /// The menu handlers only forward to the editor's copy, cut and paste operations.
        /// </summary>
        private void menuCopyProducts_Click(object sender, RoutedEventArgs e)
        {
            CopyProducts();
        }

        private void menuCutProducts_Click(object sender, RoutedEventArgs e)
        {
            CutProducts();
        }

        private void menuPasteProducts_Click(object sender, RoutedEventArgs e)
        {
            PasteProducts();
        }

        /// <summary>
        /// The scroll buttons move the grid's columns left or right through GridHelper.
        /// </summary>
        private void bLeftScroll_Click(object sender, RoutedEventArgs e)
        {
            GridHelper.ScrollGridColumnToLeft(grid);
        }

        private void bRightScroll_Click(object sender, RoutedEventArgs e)
        {
            GridHelper.ScrollGridColumnToRight(grid);
        }

        /// <summary>
        /// Перейти к следующему предупреждению в таблице товаров.
        /// </summary>
        public void MoveToNextWarning()
        {
            // Both public entry points share MoveToWarning and differ only in direction.
            MoveToWarning(forward: true);
        }

        /// <summary>
        /// Перейти к предыдущему предупреждению в таблице товаров.
        /// </summary>
        public void MoveToPrevWarning()
        {
            MoveToWarning(forward: false);
        }

        /// <summary>
        /// Starting from the focused cell, picks the nearest warning in the chosen direction, with
        /// wrap-around. Any warning that cannot be focused is dropped and the search repeats.
        /// </summary>
        private void MoveToWarning(bool forward)
        {
            // Targets arrive sorted by row order, then column visible index; unreachable already
            // holds descriptions of warnings that could not be placed in this grid.
            var targets = GetWarningTargets(out var unreachable);
            GetFocusedPosition(out var currentRow, out var currentColumn);

            while (targets.Count > 0)
            {
                // Example with targets at (0,3), (2,1) and (2,5) and focus at (2,1): forward picks
                // (2,5) and backward picks (0,3). The comparison is strict, so the focused cell
                // itself is never picked.
                var target = forward
                    ? targets.FirstOrDefault(a => ComparePosition(a.RowOrder, a.Column.VisibleIndex, currentRow, currentColumn) > 0)
                    : targets.LastOrDefault(a => ComparePosition(a.RowOrder, a.Column.VisibleIndex, currentRow, currentColumn) < 0);

                // No target beyond the focus in that direction means wrapping to the first target
                // (forward) or the last (backward).
                if (target == null)
                    target = forward ? targets[0] : targets[targets.Count - 1];

                // A successful focus ends the method, so unreachable warnings collected so far are
                // not reported on that call.
                if (FocusWarning(target))
                    return;

                // A target that cannot be focused has its parameter description added once;
                // removing it below guarantees the loop ends after at most targets.Count attempts.
                var parameterText = Enumerations.GetEnumDescription(target.ParameterType);
                if (!unreachable.Contains(parameterText))
                    unreachable.Add(parameterText);

                targets.Remove(target);
            }

            // The message appears only when no target could be focused and at least one warning
            // was unreachable. With no warnings at all, nothing is shown.
            if (unreachable.Count > 0)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this),
                    $"Предупреждения есть, но показать их в этой таблице не получается: вкладка не содержит/не отображает нужные колонки, либо строки скрыты фильтром.\r\n\r\nПараметры: {string.Join(", ", unreachable)}.",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Orders positions row first and then by column within the same row; the sign of the
        /// result is all that callers use.
        /// </summary>
        private static int ComparePosition(int rowA, int columnA, int rowB, int columnB)
        {
            return rowA == rowB ? columnA.CompareTo(columnB) : rowA.CompareTo(rowB);
        }

        /// <summary>
        /// Turns the navigator's warnings into focusable grid positions and reports the parameter
        /// descriptions of warnings that cannot be placed in this grid.
        /// </summary>
        private List<WarningTarget> GetWarningTargets(out List<string> unreachable)
        {
            var targets = new List<WarningTarget>();
            var unmapped = new List<ParameterType>();

            // Without a navigator or product list, both outputs are empty, so MoveToWarning does
            // nothing and shows no message.
            if (errorsNavigator == null || Products == null)
            {
                unreachable = new List<string>();
                return targets;
            }

            var columnsByType = GetVisibleColumnsByParameterType();
            var productIndexes = GetProductListIndexes();

            foreach (var warning in errorsNavigator.Warnings)
            {
                // Warnings not tied to a product are skipped silently and are not counted as
                // unreachable.
                if (warning.Product == null)
                    continue;

                // A warning is unreachable when its column value has no visible grid column, when
                // its product is not in Products, or when its list index has no valid row order
                // (for example, the row is hidden by a filter).
                if (!columnsByType.TryGetValue(warning.Column, out var column) ||
                    !productIndexes.TryGetValue(warning.Product, out var listIndex) ||
                    !TryGetRowOrder(listIndex, out var rowOrder))
                {
                    unmapped.Add(warning.ParameterType);
                    continue;
                }

                targets.Add(new WarningTarget
                {
                    Product = warning.Product,
                    Column = column,
                    RowOrder = rowOrder,
                    ParameterType = warning.ParameterType
                });
            }

            // Sorting by the same comparison that MoveToWarning uses lets FirstOrDefault and
            // LastOrDefault find the nearest target in each direction.
            targets.Sort((a, b) => ComparePosition(a.RowOrder, a.Column.VisibleIndex, b.RowOrder, b.Column.VisibleIndex));
            // Each parameter type is reported once, converted to its enum description for the
            // message.
            unreachable = unmapped.Distinct().Select(a => Enumerations.GetEnumDescription(a)).ToList();
            return targets;
        }

        /// <summary>
        /// Only columns tagged with a GridColumnTagObject that are visible with a non-negative
        /// VisibleIndex are used. If two columns share a ParameterType, the first in grid.Columns
        /// order wins.
        /// </summary>
        private Dictionary<ParameterType, GridColumn> GetVisibleColumnsByParameterType()
        {
            var dict = new Dictionary<ParameterType, GridColumn>();
            foreach (GridColumn column in grid.Columns)
            {
                var tagObject = column.Tag as GridColumnTagObject;
                if (tagObject == null || column.VisibleIndex < 0 || !column.Visible || dict.ContainsKey(tagObject.ParameterType))
                    continue;

                dict.Add(tagObject.ParameterType, column);
            }

            return dict;
        }

        /// <summary>
        /// Maps each product to its position in Products; null entries are skipped, and a product
        /// that appears twice keeps its first index.
        /// </summary>
        private Dictionary<Product, int> GetProductListIndexes()
        {
            var dict = new Dictionary<Product, int>();
            for (int i = 0; i < Products.Count; i++)
            {
                var product = Products[i];
                if (product != null && !dict.ContainsKey(product))
                    dict.Add(product, i);
            }

            return dict;
        }

        /// <summary>
        /// For a TableView the row order is the grid row handle for the list index, and a negative
        /// handle means the row is not shown. Other views fall back to the list index and always
        /// succeed.
        /// </summary>
        private bool TryGetRowOrder(int listIndex, out int rowOrder)
        {
            if (!(grid.View is TableView))
            {
                rowOrder = listIndex;
                return true;
            }

            rowOrder = grid.GetRowHandleByListIndex(listIndex);
            return rowOrder >= 0;
        }
    }
}
