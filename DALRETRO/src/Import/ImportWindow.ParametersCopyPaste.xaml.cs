/*
 * Builds the column-header menus that bind grid columns to import parameters for several document
 * kinds, and handles copy and paste of cell values inside the grid. Picking a parameter from a
 * menu updates the column's caption, order and header. It then regroups columns that share the new
 * or old parameter type, re-evaluates expression columns and revalidates the column. Copy stores
 * the selected values in the shared Buffer and puts a marker text carrying the buffer's hash code
 * on the clipboard. Paste and its enable check compare that marker with Buffer.Data to choose
 * between pasting the stored objects and treating the clipboard as text or a table.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure;
using DALRETRO.Infrastructure.Helper;
using DALRETRO.Infrastructure.Import;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using static DALRETRO.Infrastructure.Common;

namespace DALRETRO.Import;

public partial class ImportWindow : DXRibbonWindow
{
    /// <summary>
    /// Rebuilds the column menu for the receipt variant; when isPT is true, the Slot and SenderName
    /// items are left out. The menu is cleared first, so calling this again replaces the items
    /// instead of adding to them.
    /// </summary>
    private void InitColumnMenuFSReceipt(bool isPT)
    {
        view.ColumnMenuCustomizations.Clear();
        RemovePopupMenuItems();

        AddMenuItem(view, ParameterType.SenderWithaddress);
        AddMenuItem(view, ParameterType.ProviderGs);
        AddMenuItem(view, ParameterType.ShipperAddress);
        AddMenuItem(view, ParameterType.GuaranteeLetterGp2);
        AddMenuItem(view, ParameterType.PackageTypeGp2);
        AddMenuItem(view, ParameterType.ProductDescription);
        AddMenuItem(view, ParameterType.CpcCode);
        AddMenuItem(view, ParameterType.Brutto);
        AddMenuItem(view, ParameterType.Netto);

        if (!isPT)
        {
            AddMenuItem(view, ParameterType.Slot);
        }

        AddMenuItem(view, ParameterType.PackCount);
        AddMenuItem(view, ParameterType.ShipperGLN);

        // Customs payment items sit in their own submenu, added at this point so it appears after
        // ShipperGLN and before NetWeightPP.
        var customsPaymentMenu = new BarSubItem
        {
            Content = "Таможенные платежи"
        };
        AddCustomsPaymentMenuItems(customsPaymentMenu);

        view.ColumnMenuCustomizations.Add(customsPaymentMenu);

        AddMenuItem(view, ParameterType.NetWeightPP);
        if (!isPT)
        {
            AddMenuItem(view, ParameterType.SenderName);
        }
        AddMenuItem(view, ParameterType.Manufacturer);
        AddMenuItem(view, ParameterType.Applicant);
        AddMenuItem(view, ParameterType.Name);
        AddMenuItem(view, ParameterType.Packaging);
        // Where a second argument is given, it is used as the menu caption for that parameter.
        AddMenuItem(view, ParameterType.G44ContractName, "Номер договора");
        AddMenuItem(view, ParameterType.CustomsCost, "");

        AddMenuItem(view, ParameterType.G44InvoiceName, "Номер инвойса");
        AddMenuItem(view, ParameterType.G44InvoiceDate, "Дата инвойса");

        // User-defined fields are appended after all built-in items.
        AddChooserUserFields();
    }

    /// <summary>
    /// Same scheme as the receipt menu but with no variant flag; the VIN item comes first and the
    /// TNVED code last before the user fields.
    /// </summary>
    private void InitColumnMenuFSExpense()
    {
        view.ColumnMenuCustomizations.Clear();
        RemovePopupMenuItems();

        AddMenuItem(view, ParameterType.VinCode, "Код готовой продукции (Идентификатор/VIN)");
        AddMenuItem(view, ParameterType.PackageTypeGp2);
        AddMenuItem(view, ParameterType.ProviderGs);
        AddMenuItem(view, ParameterType.GuaranteeLetterGp2);
        AddMenuItem(view, ParameterType.CpcCode);
        AddMenuItem(view, ParameterType.NetWeightPP);
        AddMenuItem(view, ParameterType.InvoiceCostCurrency);

        var customsPaymentMenu = new BarSubItem
        {
            Content = "Таможенные платежи"
        };
        AddCustomsPaymentMenuItems(customsPaymentMenu);

        view.ColumnMenuCustomizations.Add(customsPaymentMenu);

        AddMenuItem(view, ParameterType.Packaging);
        AddMenuItem(view, ParameterType.G44ContractName, "Номер договора");
        AddMenuItem(view, ParameterType.CustomsCost, "");

        AddMenuItem(view, ParameterType.G44InvoiceName, "Номер инвойса");
        AddMenuItem(view, ParameterType.G44InvoiceDate, "Дата инвойса");
        AddMenuItem(view, ParameterType.PackCount);
        AddMenuItem(view, ParameterType.TnvedCode);

        AddChooserUserFields();
    }

    /// <summary>
    /// The compliance menu has no customs payment submenu and no user-defined fields.
    /// </summary>
    private void InitColumnMenuMnrProductCompliance()
    {
        view.ColumnMenuCustomizations.Clear();
        RemovePopupMenuItems();

        AddMenuItem(view, ParameterType.NaimMnrProdCompl);
        AddMenuItem(view, ParameterType.StandartMnrProdCompl);
        AddMenuItem(view, ParameterType.IdentNomerMnrProdCompl);
        AddMenuItem(view, ParameterType.DateStartAction);
        AddMenuItem(view, ParameterType.DateEndAction);
        AddMenuItem(view, ParameterType.FilamentGramm3DMnrProdCompl);
        AddMenuItem(view, ParameterType.FilamentWeightMnrProdCompl);
        AddMenuItem(view, ParameterType.FilamentHeightMnrProdCompl);
        AddMenuItem(view, ParameterType.FilamentWidthMnrProdCompl);
        AddMenuItem(view, ParameterType.CoordinatesMnrProdCompl);
    }

    /// <summary>
    /// Returns true as soon as any column is bound to a parameter for which IsSame holds; unbound
    /// columns are skipped. Every column must be an ExDataColumn, or the foreach cast throws.
    /// </summary>
    private static bool IsCheckedParameter(DataTable table, ParameterInfo parameterInfo)
    {
        foreach (ExDataColumn column in table.Columns)
        {
            if (column.ParameterInfo is not null && column.ParameterInfo.IsSame(parameterInfo))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Handles a parameter chosen from a column menu; a null item Tag means the column is being
    /// unassigned.
    /// </summary>
    private void item_ItemClick(object sender, ItemClickEventArgs e)
    {
        Cursor = Cursors.Wait;
        // Invoking an empty delegate at Background priority lets queued higher-priority dispatcher
        // work run first, so the wait cursor is drawn before the slow work starts.
        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
        // The marking-codes hint is only flagged here and shown after the cursor is restored,
        // outside the try block.
        bool useCaption = false;
        try
        {
            if (activeColumn is not null)
            {
                BarItem item = (BarItem)sender;
                ExDataColumn column = (ExDataColumn)activeColumn.Tag;
                // Re-selecting the parameter the column already has does nothing; the finally
                // block still resets the cursor, but Activate is skipped.
                if (column.ParameterInfo is not null && column.ParameterInfo.IsSame(item.Tag as ParameterInfo))
                {
                    return;
                }

                // A parameter that does not allow merging can be bound to only one column, so
                // choosing it for a second column is refused.
                if (item.Tag is not null && !((ParameterInfo)item.Tag).AllowMerge && IsCheckedParameter(dataTable, (ParameterInfo)item.Tag))
                {
                    DXMessageBox.Show(this, "Параметр уже выбран ранее, объединение невозможно.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // The old binding is kept so its type can be regrouped after the change.
                ParameterInfo previousParameterInfo = column.ParameterInfo;
                if (item.Tag is null)
                {
                    // Unassigning resets the caption to a placeholder, sets order 0, hides the
                    // merge icon and clears the error flag of every cell in the column. Each cell
                    // value is expected to be a CellDataType.
                    column.Caption = "Назначить!";
                    column.Order = 0;
                    ((HeaderObj)activeColumn.Header).Title = GetHeaderTitle(column.ColumnName, column.Caption);
                    ((HeaderObj)activeColumn.Header).VisibleMergeIcon = Visibility.Collapsed;
                    ((HeaderObj)activeColumn.Header).ToolTip = string.Empty;
                    column.ParameterInfo = null;
                    foreach (var row in dataTable.Rows)
                    {
                        ((CellDataType)((DataRow)row)[column]).ErrortType = ErrortType.NoError;
                    }
                }
                else
                {
                    column.ParameterInfo = (ParameterInfo)item.Tag;

                    // Pallet and column-40 parameter types get fixed captions, slot types get a
                    // container field title, and every other type uses the menu item's text.
                    if (column.ParameterInfo.ParameterType == ParameterType.PalletePack)
                    {
                        column.Caption = "Сведения о поддонах и паллетах (вид упаковки)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.PalleteQuantity)
                    {
                        column.Caption = "Сведения о поддонах и паллетах (количество)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.PalleteDescription)
                    {
                        column.Caption = "Сведения о поддонах и паллетах (описание)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.G40DocCode)
                    {
                        column.Caption = "гр.40 (Код документа)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.G40NumDT)
                    {
                        column.Caption = "гр.40 (№ ДТ)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.G40NumProduct)
                    {
                        column.Caption = "гр.40 (№ товара)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.G40NettoWriteOff)
                    {
                        column.Caption = "гр.40 (масса нетто для списания)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.G40Netto)
                    {
                        column.Caption = "гр.40 (масса нетто)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.G40Qty)
                    {
                        column.Caption = "гр.40 (количество)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.G40Unit)
                    {
                        column.Caption = "гр.40 (ед. изм.)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.G40Country)
                    {
                        column.Caption = "гр.40 (Страна таможни)";
                    }
                    else if (column.ParameterInfo.ParameterType == ParameterType.G40Tnved)
                    {
                        column.Caption = "гр.40 (Код ТНВЭД)";
                    }
                    else if (ParameterInfo.HasSlots(column.ParameterInfo.ParameterType))
                    {
                        column.Caption = GetContainerFieldTitle(column.ParameterInfo);
                    }
                    else
                    {
                        column.Caption = (string)item.Content;
                    }

                    // The new order is one more than the highest order among all columns, this one
                    // included. For example, with orders 0, 2 and 5 the column gets 6, so it sorts
                    // after every other bound column.
                    int order = 0;
                    foreach (ExDataColumn exDataColumn in dataTable.Columns)
                    {
                        order = exDataColumn.Order > order ? exDataColumn.Order : order;
                    }

                    order++;
                    column.Order = order;
                    ((HeaderObj)activeColumn.Header).Title = GetHeaderTitle(column.ColumnName, column.Caption);
                    // Regrouping the new type merges this column with any other column of the same
                    // type.
                    DoGroup(column.ParameterInfo.ParameterType);

                    if (column.ParameterInfo.ParameterType == ParameterType.MarkingCodes)
                    {
                        useCaption = true;
                    }
                }
                // Regrouping the old type shrinks or dissolves the group the column has just left.
                if (previousParameterInfo is not null)
                {
                    DoGroup(previousParameterInfo.ParameterType);
                }
                // Expressions are re-evaluated before the column is validated and the grid
                // refreshed, so the refreshed view shows the new values.
                RecalcExpressions();
                RefreshGridHeader();
                column.Validate();
                grid.RefreshData();
                RefreshSendDataButtons();
            }
        }
        finally
        {
            Cursor = Cursors.Arrow;
        }

        if (useCaption)
        {
            DXMessageBox.Show(this, "Если указано несколько кодов маркировки, разделяйте их запятой с пробелом после неё. Например: КОД1, КОД2", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        // Returns focus to the window after the menu click and any message box.
        Activate();
    }

    /// <summary>
    /// Re-evaluates every column that has an expression, in table column order.
    /// </summary>
    private void RecalcExpressions()
    {
        foreach (ExDataColumn dataColumn in dataTable.Columns)
        {
            if (dataColumn.HasExpression)
            {
                dataColumn.Evaluate();
            }
        }
    }

    /// <summary>
    /// Slot-based types and DescriptionOfGroodsDt1 are never grouped. For other types, two or more
    /// bound columns form a group and fewer remove it. Binding a second Netto column gives a count
    /// of 2, so a group is created; unbinding one leaves 1, so the group is removed.
    /// </summary>
    private void DoGroup(ParameterType parameterType)
    {
        if (parameterType != ParameterType.DescriptionOfGroodsDt1 && !ParameterInfo.HasSlots(parameterType))
        {
            var foundColumns = new List<ExDataColumn>();
            foreach (ExDataColumn column in dataTable.Columns)
            {
                if (column.ParameterInfo is not null && column.ParameterInfo.ParameterType == parameterType)
                {
                    foundColumns.Add(column);
                }
            }

            if (foundColumns.Count > 1)
            {
                dataTable.CreateGroup(foundColumns);
            }
            else
            {
                dataTable.RemoveGroup(parameterType);
            }
        }
    }

    /// <summary>
    /// Shows the key icon on headers of key columns and hides it on all others, including columns
    /// whose Tag is not an ExDataColumn.
    /// </summary>
    private void RefreshGridHeader()
    {
        foreach (GridColumn column in grid.Columns)
        {
            if (column.Tag is ExDataColumn exColumn && exColumn.IsKey)
            {
                ((HeaderObj)column.Header).VisibleKeyIcon = Visibility.Visible;
            }
            else
            {
                ((HeaderObj)column.Header).VisibleKeyIcon = Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Walks a menu item tree and updates check state, captions, visibility and glyphs for the
    /// active column; submenus are handled recursively. An "itemKey" item dereferences activeColumn
    /// without a null check.
    /// </summary>
    private void RefreshCheckItems(IList items)
    {
        foreach (object o in items)
        {
            if (o is BarCheckItem barCheckItem && barCheckItem.Name == "itemKey")
            {
                var exColumn = (ExDataColumn)activeColumn.Tag;
                ((BarCheckItem)o).IsChecked = exColumn.IsKey;
            }
            else if (o is BarSubItem barSubItem)
            {
                // The swap submenu is not descended into.
                if (barSubItem.Name != "itemSwap")
                {
                    // Submenu links are cast to BarButtonItemLink, so each link in a descended
                    // submenu must be of that type.
                    RefreshCheckItems(barSubItem.ItemLinks.Select(a => ((BarButtonItemLink)a).Item).ToList());
                }
            }
            else if (o is BarButtonItem barItem)
            {
                // The remove item reads "hide" for ordinary columns and "delete" for expression
                // columns.
                if (barItem.Name == "itemRemoveColumn")
                {
                    barItem.Content = "Скрыть";
                    if (activeColumn is not null)
                    {
                        if (activeColumn.Tag is ExDataColumn column && column.HasExpression)
                        {
                            barItem.Content = "Удалить";
                        }
                    }
                }

                // Function editing is offered only for expression columns.
                if (barItem.Name == "itemEditFunction")
                {
                    barItem.IsVisible = false;
                    if (activeColumn is not null)
                    {
                        if (activeColumn.Tag is ExDataColumn column && column.HasExpression)
                        {
                            barItem.IsVisible = true;
                        }
                    }
                }

                // A parameter that is already bound shows the add glyph and stays enabled if it
                // allows merging; otherwise it shows the check glyph and is disabled. Unbound
                // parameters show no glyph.
                if (barItem.Tag is ParameterInfo tag && ((ParameterInfo)barItem.Tag).ParameterType != ParameterType.None)
                {
                    if (IsCheckedParameter(dataTable, (ParameterInfo)barItem.Tag))
                    {
                        barItem.Glyph = ((ParameterInfo)barItem.Tag).AllowMerge ? imageAdd : imageCheck;
                        barItem.IsEnabled = ((ParameterInfo)barItem.Tag).AllowMerge;
                    }
                    else
                    {
                        barItem.Glyph = null;
                        barItem.IsEnabled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copy is allowed only for a non-empty selection in one column whose sorted row handles run
    /// consecutively. Handles 3, 4, 5 pass; 3, 5 fail.
    /// </summary>
    private bool AllowCopyParameters()
    {
        List<GridCell> list = ((TableView)grid.View).GetSelectedCells().OrderBy((GridCell a) => a.RowHandle).ToList();
        if (list.Count == 0)
        {
            return false;
        }
        if (list.Any((GridCell a) => a.Column != list[0].Column))
        {
            return false;
        }
        var previousRowHandle = list[0].RowHandle;
        for (var i = 1; i < list.Count; i++)
        {
            if (list[i].RowHandle != previousRowHandle + 1)
            {
                return false;
            }
            previousRowHandle = list[i].RowHandle;
        }
        return true;
    }

    /// <summary>
    /// Collects the selected values in row order and stores them in Buffer together with the
    /// column's field type. Callers rely on AllowCopyParameters, because selectedCells[0] needs at
    /// least one selected cell.
    /// </summary>
    private void CopyParameters()
    {
        List<object> list = new List<object>();
        List<GridCell> selectedCells = ((TableView)grid.View).GetSelectedCells().OrderBy((GridCell a) => a.RowHandle).ToList();
        foreach (GridCell item in selectedCells)
        {
            var value = grid.GetCellValue(item.RowHandle, item.Column);
            list.Add(value);
        }
        Buffer.SetData(list, selectedCells[0].Column.FieldType);
        // A single string value is placed on the clipboard as plain text, with null becoming an
        // empty string. In every other case the clipboard gets the marker prefix plus the hash
        // code of Buffer.Data.
        if (Buffer.DataType == typeof(string) && list.Count == 1)
        {
            if (list[0] is null)
            {
                Clipboard.SetText(string.Empty);
                return;
            }
            Clipboard.SetText((string)list[0]);
            return;
        }
        Clipboard.SetText("DALRETRO_OBJECT_" + Buffer.Data.GetHashCode());
    }

    /// <summary>
    /// Foreign clipboard text, meaning text that does not match the buffer's hash, always allows
    /// paste. A buffer paste also needs a contiguous single-column selection and enough rows below
    /// it.
    /// </summary>
    private bool AllowPasteParameters()
    {
        List<object> parameters;
        if (!Clipboard.ContainsText())
        {
            return false;
        }
        // Removing the marker prefix leaves just the hash digits when the text came from
        // CopyParameters.
        string text = Clipboard.GetText().Replace("DALRETRO_OBJECT_", "");
        if (Buffer.Data is not null && Buffer.Data.GetHashCode().ToString() == text)
        {
            parameters = Buffer.Data as List<object>;
            if (parameters is null)
            {
                return false;
            }
        }
        else
        {
            return true;
        }
        List<GridCell> list = ((TableView)grid.View).GetSelectedCells().OrderBy((GridCell a) => a.RowHandle).ToList();
        if (list.Count == 0)
        {
            return false;
        }
        var previousRowHandle = list[0].RowHandle;
        for (var i = 1; i < list.Count; i++)
        {
            if (list[i].RowHandle != previousRowHandle + 1)
            {
                return false;
            }
            previousRowHandle = list[i].RowHandle;
        }
        if (!list.All((GridCell a) => a.Column == list[0].Column))
        {
            return false;
        }
        // The last target row must exist. For example, with 3 buffered values and the first
        // selected row at handle 10, handle 12 must be among the grid's row handles.
        if (!GetRowHandleList(grid).Any((int a) => a == list[0].RowHandle + parameters.Count - 1))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Tries a table paste first, then a buffer paste, then a text paste; insertAsTextForce skips
    /// the buffer even when the marker matches.
    /// </summary>
    public void PasteParameters(bool insertAsTextForce = false)
    {
        List<object> list;
        IDataObject clipboardData = Clipboard.GetDataObject();
        string[] formats = clipboardData?.GetFormats(false);

        // The clipboard is parsed from Unicode text, RTF and the "XML Spreadsheet" format when
        // present; a non-null result is pasted as a table.
        List<string[]> parsedTable = ClipboardTable.Read(
            formats,
            Clipboard.ContainsText(TextDataFormat.UnicodeText) ? Clipboard.GetText(TextDataFormat.UnicodeText) : null,
            Clipboard.GetText(TextDataFormat.Rtf),
            formats is not null && formats.Contains("XML Spreadsheet") ? ClipboardTable.ClipboardString(clipboardData.GetData("XML Spreadsheet")) : null
        );
        if (parsedTable is not null)
        {
            PasteTable(parsedTable);
            return;
        }
        string text = Clipboard.GetText().Replace("DALRETRO_OBJECT_", "");
        List<GridCell> selectedCells = ((TableView)grid.View).GetSelectedCells().OrderBy((GridCell a) => a.RowHandle).ToList();
        if (Buffer.Data is not null && Buffer.Data.GetHashCode().ToString() == text && !insertAsTextForce)
        {
            list = Buffer.Data as List<object>;
        }
        else
        {
            if (text is not null)
            {
                // Multi-line text, or text with no selected cell, goes through the table splitter
                // instead of filling one column.
                if (text.Contains('\r') || text.Contains('\n') || selectedCells.Count == 0)
                {
                    PasteAsText(text);
                    return;
                }
            }

            // Trailing line breaks and spaces are trimmed, and the text becomes a single value to
            // paste.
            text = text?.TrimEnd('\r', '\n', ' ');

            list = new List<object>
            {
                text
            };
        }

        // Values are written downward in the selected column, starting at the first selected row
        // and stepping the row handle by one.
        var rowHandle = selectedCells[0].RowHandle;
        List<int> writtenRowHandles = new List<int>();
        // If the selection count is a multiple of the value count, the values repeat to fill it;
        // otherwise they are written once. Six cells and two values give 3 passes over 6 rows;
        // five cells and two values give 1 pass over 2 rows; one value and four cells fill all
        // four.
        int passes = selectedCells.Count % list.Count == 0 ? selectedCells.Count / list.Count : 1;
        for (int j = 0; j < passes; j++)
        {
            for (int k = 0; k < list.Count; k++)
            {
                writtenRowHandles.Add(rowHandle);
                grid.SetCellValue(rowHandle, selectedCells[0].Column, list[k]);
                rowHandle++;
            }
        }
        grid.RefreshData();
        // The written cells are reselected inside one Begin/EndSelection batch.
        grid.View.BeginSelection();
        grid.View.ClearSelection();
        foreach (int writtenRowHandle in writtenRowHandles)
        {
            ((TableView)grid.View).SelectCell(writtenRowHandle, selectedCells[0].Column);
        }
        grid.View.EndSelection();
    }

    /// <summary>
    /// Non-empty text is split into rows and cells and pasted as a table; empty text only
    /// recalculates column widths.
    /// </summary>
    private void PasteAsText(string clipboardText)
    {
        if (!string.IsNullOrEmpty(clipboardText))
        {
            PasteTable(RtfLoader.SplitPastedText(clipboardText));
        }
        else
        {
            UpdateColumnsWidth();
        }
    }
}
