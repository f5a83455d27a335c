/*
 * Builds the compliance-catalog grid columns, points in-cell editors at catalog lists from
 * formatDTCatalogsManager as they load, opens lookup dialogs from buttons placed beside editors,
 * and copies, cuts and pastes a vertical run of cells in one grid column. Copy stores the cell
 * values in Buffer with the column's field type and puts on the clipboard either plain text or
 * "DALRETRO_OBJECT_" plus the buffer's hash code. AllowPasteParameters and PasteParameters compare
 * that hash with the clipboard text to choose between the buffered objects and the raw clipboard
 * text as one string. The grid, isReadOnly, ownerWindow and the catalogs manager are fields shared
 * across the partial class.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using NCalc;

using DALRETRO.AppServices;
using DALRETRO.CommonControls;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using System.ComponentModel;
using DevExpress.Xpf.Grid;
using DALRETRO.Helpers;

namespace DALRETRO
{
    public partial class VProductsEditor : UserControl
    {
        /// <summary>
        /// Adds the article column, which uses the articleDTMnrProductComplianceTemplate cell
        /// template from grid resources, then nine parameter columns; the add order matters because
        /// the loop below numbers columns by their position in grid.Columns.
        /// </summary>
        private void CreateMnrProductComplianceCatalogColumns()
        {
            GridColumn productComplianceCatalog = CreateColumn(ParameterType.ArticleDT, "", "");
            productComplianceCatalog.CellTemplate = (DataTemplate)grid.FindResource("articleDTMnrProductComplianceTemplate");
            grid.Columns.Add(productComplianceCatalog);

            grid.Columns.Add(CreateColumn(ParameterType.Manufacturer, "", ""));   //"Производитель",
            grid.Columns.Add(CreateColumn(ParameterType.MnrProductComplianceContract, "", ""));   //"Номер контракта соответствия",
            grid.Columns.Add(CreateColumn(ParameterType.MnrProductComplianceSertDate, "", ""));   //"Срок годности",
            grid.Columns.Add(CreateColumn(ParameterType.QtyTranspUnit, "", ""));   //"Единица измерения",
            grid.Columns.Add(CreateColumn(ParameterType.MnrProductBatchNumber, "", ""));   //"Номер партии",
            grid.Columns.Add(CreateColumn(ParameterType.MnrProductComplianceDocs, "", ""));   //"Документы соответствия"
            grid.Columns.Add(CreateColumn(ParameterType.Gtin, "", ""));   //"Штриход",
            grid.Columns.Add(CreateColumn(ParameterType.MnrProductArticleNumber, "", ""));   //"Артикул",
            grid.Columns.Add(CreateColumn(ParameterType.MnrProductArticleName, "", ""));   //"Наименование артикула",

            // Every column present in grid.Columns at this point gets a VisibleIndex equal to its
            // position (0, 1, 2, …) and is made visible.
            int index = 0;
            foreach (GridColumn col in grid.Columns)
            {
                col.VisibleIndex = index;
                index++;

                col.Visible = true;
            }

            // The IsWarning column is added after the numbering loop, so it gets no visible index;
            // it is then hidden and kept out of the column chooser.
            GridColumn extraCol = new GridColumn();
            extraCol.Name = "clmIsWarning";
            extraCol.FieldName = "IsWarning";
            extraCol.ShowInColumnChooser = false;
            grid.Columns.Add(extraCol);
            extraCol.Visible = false;

            // Runs last, so the current isReadOnly state applies to the complete column set.
            SetReadOnlyColumns(isReadOnly);
        }

        private void BeginWaitCursor()
        {
            Cursor = Cursors.Wait;
        }

        private void EndWaitCursor()
        {
            // Sets the arrow cursor rather than restoring whatever cursor was active before
            // BeginWaitCursor.
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Looks up the owner window once and caches it in ownerWindow; if the lookup yields null,
        /// it is retried on the next call.
        /// </summary>
        private Window GetOwnerWindow()
        {
            if (ownerWindow == null)
            {
                ownerWindow = DALRETRO.Helpers.WindowHelper.GetWindow(this);
            }
            return ownerWindow;
        }

        /// <summary>
        /// Each Loaded handler assigns a catalog list to its editor when that editor loads, so the
        /// list is read from formatDTCatalogsManager at that moment.
        /// </summary>
        private void VCountryEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            ((VCountryEdit)sender).ItemsSource = formatDTCatalogsManager.Countries;
        }

        /// <summary>
        /// This handler and the next two have the same body, each binding PackingViews.
        /// </summary>
        private void VPackingViewEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            ((VPackingViewEdit)sender).ItemsSource = formatDTCatalogsManager.PackingViews;
        }

        private void VPackingViewEdit_Loaded_2(object sender, RoutedEventArgs e)
        {
            ((VPackingViewEdit)sender).ItemsSource = formatDTCatalogsManager.PackingViews;
        }

        private void VPackingViewEdit_Loaded_3(object sender, RoutedEventArgs e)
        {
            ((VPackingViewEdit)sender).ItemsSource = formatDTCatalogsManager.PackingViews;
        }

        private void VUnitEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            var edit = (VUnitEdit)sender;

            // The GoodsTS and Nomenclature views use Units1C; every other view uses Units.
            if (productsEditorView == ProductsEditorView.GoodsTS || productsEditorView == ProductsEditorView.Nomenclature)
            {
                edit.ItemsSource = formatDTCatalogsManager.Units1C;
            }
            else
            {
                edit.ItemsSource = formatDTCatalogsManager.Units;
            }
        }

        private void VUnitCombinedEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            var edit = (VUnitCombinedEdit)sender;

            // The mode is taken from the current value only when that value is an IUnit, for
            // example a unit whose Type is EEC sets IsEECMode to true; for null or other values
            // the editor keeps its existing IsEECMode.
            var unit = edit.EditValue as IUnit;
            if (unit != null)
            {
                if (unit.Type == UnitTypeEnum.EEC)
                {
                    edit.IsEECMode = true;
                }
                else
                {
                    edit.IsEECMode = false;
                }
            }

            var units = new List<IUnit>();
            units.AddRange(formatDTCatalogsManager.Units);
            // Regular units come first, followed only by EEC units whose CategoryId is 2.
            units.AddRange(formatDTCatalogsManager.UnitsEEC.Where(ue => ue.CategoryId == 2));
            edit.ItemsSource = units;

            // Runs after ItemsSource is replaced, re-applying the mode chosen above.
            edit.UpdateEECMode(edit.IsEECMode);
        }

        private void VUnitCombinedEdit_Loaded_TraceableGoods(object sender, RoutedEventArgs e)
        {
            var edit = (VUnitCombinedEdit)sender;

            var unit = edit.EditValue as IUnit;
            if (unit != null)
            {
                if (unit.Type == UnitTypeEnum.EEC)
                {
                    edit.IsEECMode = true;
                }
                else
                {
                    edit.IsEECMode = false;
                }
            }

            var units = new List<IUnit>();
            units.AddRange(formatDTCatalogsManager.Units);
            // Unlike VUnitCombinedEdit_Loaded_1, every EEC unit is appended, with no CategoryId
            // filter.
            units.AddRange(formatDTCatalogsManager.UnitsEEC);
            edit.ItemsSource = units;

            edit.UpdateEECMode(edit.IsEECMode);
        }

        /// <summary>
        /// The four preference handlers bind PreferenesSbor, PreferenesDuty, PreferenesExcise and
        /// PreferenesNDS respectively.
        /// </summary>
        private void VPreferenceEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            ((VPreferenceEdit)sender).ItemsSource = formatDTCatalogsManager.PreferenesSbor;
        }

        private void VPreferenceEdit_Loaded_2(object sender, RoutedEventArgs e)
        {
            ((VPreferenceEdit)sender).ItemsSource = formatDTCatalogsManager.PreferenesDuty;
        }

        private void VPreferenceEdit_Loaded_3(object sender, RoutedEventArgs e)
        {
            ((VPreferenceEdit)sender).ItemsSource = formatDTCatalogsManager.PreferenesExcise;
        }

        private void VPreferenceEdit_Loaded_4(object sender, RoutedEventArgs e)
        {
            ((VPreferenceEdit)sender).ItemsSource = formatDTCatalogsManager.PreferenesNDS;
        }

        private void VTnvedEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            // The TNVED editor receives the three Tnved catalogs together with the owner window
            // and the grid.
            var window = GetOwnerWindow();

            ((VTnvedEdit)sender).SetParameters(formatDTCatalogsManager.Tnved10, formatDTCatalogsManager.TnvedTree, formatDTCatalogsManager.Tnved10All, window, grid);
        }

        private void VCurrencyEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            ((VCurrencyEdit)sender).ItemsSource = formatDTCatalogsManager.Currencies;
        }

        private void VTnvedDopCodeEdit_Loaded_1(object sender, RoutedEventArgs e)
        {
            ((VTnvedDopCodeEdit)sender).SetParameters(GetOwnerWindow());
        }

        private void btnTnved_Click(object sender, RoutedEventArgs e)
        {
            // When the owner is MainWindow, the ribbon saves the focused element before the
            // catalog opens.
            var window = GetOwnerWindow() as MainWindow;
            if (window != null)
            {
                window.Ribbon.SaveFocusedElement();
            }

            var button = (Button)sender;

            // Searches the button's parent Grid for a VTnvedEdit, then the grandparent Grid; the
            // first match opens its catalog and the method returns. If the button's parent is not
            // a Grid, nothing happens.
            if (button.Parent is Grid)
            {
                var g = button.Parent as Grid;
                foreach (var c in g.Children)
                {
                    if (c is VTnvedEdit)
                    {
                        ((VTnvedEdit)c).OpenTnvedSpr();
                        return;
                    }
                }

                g = g.Parent as Grid;
                foreach (var c in g.Children)
                {
                    if (c is VTnvedEdit)
                    {
                        ((VTnvedEdit)c).OpenTnvedSpr();
                        return;
                    }
                }
            }
        }

        private void btnDopCode_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            // Unlike btnTnved_Click, only the button's immediate parent Grid is searched.
            if (button.Parent is Grid)
            {
                var g = button.Parent as Grid;
                foreach (var c in g.Children)
                {
                    if (c is VTnvedDopCodeEdit)
                    {
                        ((VTnvedDopCodeEdit)c).OpenSpr();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the row handle of each visible row and returns the handles in ascending order;
        /// AllowPasteParameters uses the list to check that a paste range ends on an existing row.
        /// </summary>
        private List<int> GetRowHandleList(DevExpress.Xpf.Grid.GridControl grid)
        {
            var rowHandles = new List<int>();
            for (int i = 0; i < grid.VisibleRowCount; i++)
            {
                rowHandles.Add(grid.GetRowHandleByVisibleIndex(i));
            }

            var r = (from a in rowHandles
                     orderby a
                     select a).ToList();

            return r;
        }

        /// <summary>
        /// Copy is allowed only when the selection is non-empty, lies in a single column, and
        /// covers consecutive row handles.
        /// </summary>
        public bool AllowCopyParameters()
        {
            // Sorting by row handle makes the consecutive check independent of the order in which
            // cells were selected.
            var selectedCells = ((TableView)grid.View).GetSelectedCells().OrderBy(a => a.RowHandle).ToList();
            if (selectedCells.Count == 0)
            {
                return false;
            }

            if (selectedCells.Any(a => a.Column != selectedCells[0].Column))
            {
                return false;
            }

            // Each handle must be exactly one more than the previous one: handles 3, 4, 5 pass,
            // but 3, 5 fails at 5 because 4 was expected.
            int rh = selectedCells[0].RowHandle;
            for (int i = 1; i < selectedCells.Count; i++)
            {
                if (selectedCells[i].RowHandle != rh + 1)
                {
                    return false;
                }

                rh = selectedCells[i].RowHandle;
            }

            return true;
        }

        /// <summary>
        /// Resolves the paste values the same way PasteParameters does, then checks the read-only
        /// state, the clipboard, the selection shape, the column type and the row range.
        /// </summary>
        public bool AllowPasteParameters()
        {
            if (isReadOnly)
            {
                return false;
            }

            var tableView = grid.View as TableView;
            if (!Clipboard.ContainsText() || tableView == null)
            {
                return false;
            }

            Type type = typeof(string);

            // Removing the prefix leaves only the hash when the clipboard holds a marker written
            // by CopyParameters; any other text is compared as it stands.
            var parameters = Clipboard.GetText().Replace("DALRETRO_OBJECT_", "");

            List<object> originalParameters;
            if (Buffer.Data != null)
            {
                var bufferHashCode = Buffer.Data.GetHashCode();
                // A match means the clipboard still holds the marker for the current Buffer
                // contents, so the buffered values and their field type are used; otherwise the
                // clipboard text becomes a single string value and type stays string.
                if (bufferHashCode.ToString() == parameters)
                {
                    type = Buffer.DataType;
                    originalParameters = Buffer.Data as List<object>;
                    if (originalParameters == null)
                    {
                        return false;
                    }
                }
                else
                {
                    originalParameters = new List<object>();
                    originalParameters.Add(parameters);
                }
            }
            else
            {
                originalParameters = new List<object>();
                originalParameters.Add(parameters);
            }

            var selectedCells = ((TableView)grid.View).GetSelectedCells().OrderBy(a => a.RowHandle).ToList();
            if (selectedCells.Count == 0)
            {
                return false;
            }

            // Read-only columns reject pastes, except TariffRateAttribute, which accepts only the
            // strings "1" through "4".
            if (selectedCells[0].Column.FieldName != "TariffRateAttribute" && selectedCells[0].Column.ReadOnly)
            {
                return false;
            }

            if (selectedCells[0].Column.FieldName == "TariffRateAttribute")
            {
                foreach (var t in originalParameters)
                {
                    if (!(t is string))
                    {
                        return false;
                    }

                    var tr = (string)t;
                    if (!(tr == "1" || tr == "2" || tr == "3" || tr == "4"))
                    {
                        return false;
                    }
                }
            }

            // Uses the same consecutive-row rule as AllowCopyParameters.
            int rh = selectedCells[0].RowHandle;
            for (int i = 1; i < selectedCells.Count; i++)
            {
                if (selectedCells[i].RowHandle != rh + 1)
                {
                    return false;
                }

                rh = selectedCells[i].RowHandle;
            }

            var stringType = typeof(string);
            // Every selected cell must be in the first cell's column, and that column's field type
            // must equal the buffered type or string; buffered decimal values, for example, are
            // refused by an int column.
            if (!selectedCells.All(a => a.Column == selectedCells[0].Column &&
                                        (a.Column.FieldType == type || a.Column.FieldType == stringType)
                                   )
                                )
            {
                return false;
            }

            var rowHandles = this.GetRowHandleList(grid);

            // The last target row must exist: pasting 3 values starting at handle 5 requires a
            // visible row with handle 7.
            if (!rowHandles.Any(a => a == selectedCells[0].RowHandle + originalParameters.Count - 1))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the selected cells in row-handle order and stores the values in Buffer with the
        /// first cell's column field type; it assumes a non-empty selection, because
        /// selectedCells[0] is read.
        /// </summary>
        public void CopyParameters()
        {
            var parameters = new List<object>();

            var selectedCells = ((TableView)grid.View).GetSelectedCells().OrderBy(a => a.RowHandle).ToList();

            foreach (var selectedCell in selectedCells)
            {
                var param = grid.GetCellValue(selectedCell.RowHandle, selectedCell.Column);
                parameters.Add(param);
            }

            Buffer.SetData(parameters, selectedCells[0].Column.FieldType);

            // A single string value goes to the clipboard as plain text, with null written as an
            // empty string; anything else is written as the marker plus the hash of the buffered
            // list, which paste code matches back to Buffer.Data.
            if (Buffer.DataType == typeof(string) && parameters.Count == 1)
            {
                if (parameters[0] == null)
                {
                    Clipboard.SetText(string.Empty);
                }
                else
                {
                    Clipboard.SetText((string)parameters[0]);
                }
            }
            else
            {
                Clipboard.SetText("DALRETRO_OBJECT_" + Buffer.Data.GetHashCode().ToString());
            }
        }

        /// <summary>
        /// Does nothing when read-only; otherwise copies first, then clears the selected cells and
        /// the selection.
        /// </summary>
        public void CutParameters()
        {
            if (isReadOnly)
            {
                return;
            }

            CopyParameters();
            ClearSelectedCells();
            ((TableView)grid.View).ClearSelection();
        }

        /// <summary>
        /// Returns silently when AllowCopyPaste is false or the editor is read-only, then resolves
        /// the values the same way AllowPasteParameters does.
        /// </summary>
        public void PasteParameters()
        {
            if (AllowCopyPaste == false)
                return;
            if (isReadOnly)
            {
                return;
            }

            List<object> parameters;
            var originalParameters = Clipboard.GetText().Replace("DALRETRO_OBJECT_", "");
            if (Buffer.Data != null)
            {
                var bufferHashCode = Buffer.Data.GetHashCode();
                if (bufferHashCode.ToString() == originalParameters)
                {
                    var type = Buffer.DataType;
                    parameters = Buffer.Data as List<object>;
                }
                else
                {
                    parameters = new List<object>();
                    parameters.Add(originalParameters);
                }
            }
            else
            {
                parameters = new List<object>();
                parameters.Add(originalParameters);
            }

            var selectedCells = ((TableView)grid.View).GetSelectedCells().OrderBy(a => a.RowHandle).ToList();
            // Repeats the column checks from AllowPasteParameters, because this method can be
            // called without that check.
            if (selectedCells[0].Column.FieldName != "TariffRateAttribute" && selectedCells[0].Column.ReadOnly)
            {
                return;
            }

            if (selectedCells[0].Column.FieldName == "TariffRateAttribute")
            {
                foreach (var t in parameters)
                {
                    if (!(t is string))
                    {
                        return;
                    }

                    var tr = (string)t;
                    if (!(tr == "1" || tr == "2" || tr == "3" || tr == "4"))
                    {
                        return;
                    }
                }
            }

            int rh = selectedCells[0].RowHandle;
            List<int> changedHandles = new List<int>();

            // If the selection size is a multiple of the value count, the values repeat that many
            // times; otherwise they are written once. For example, 2 values into 6 selected cells
            // gives count 3 and fills 6 rows, while 2 values into 5 cells gives count 1 and fills
            // 2 rows.
            int count = selectedCells.Count % parameters.Count == 0 ? selectedCells.Count / parameters.Count : 1;

            // Batches all cell writes into a single data update, which EndDataUpdate closes after
            // the loop.
            grid.BeginDataUpdate();
            for (int q = 0; q < count; q++)
            {

                for (int i = 0; i < parameters.Count; i++)
                {
                    // The handle is recorded before the skip check, so skipped rows are reselected
                    // too.
                    changedHandles.Add(rh);

                    var p = grid.GetRow(rh) as Product;
                    // A product flagged IgnoreOnCalc is left unchanged, and the value meant for it
                    // is dropped, not moved to the next row.
                    if (p != null && p.IgnoreOnCalc)
                    {
                        rh++;
                        continue;
                    }

                    var param = parameters[i];
                    // Writes to consecutive row handles starting at the first selected row,
                    // regardless of which later rows were selected.
                    grid.SetCellValue(rh, selectedCells[0].Column, PrepareParameter(param, selectedCells[0].Column));


                    // A pasted TNVED code also refreshes the product's TnvedTree: a blank code
                    // clears it, and any other code is looked up in the session catalogs.
                    if (selectedCells[0].Column.FieldName == "TnvedCode")
                    {
                        var product = (Product)grid.GetRow(rh);
                        var tnved = product.TnvedCode == null || product.TnvedCode.Trim().Length == 0 ? null : Context.SessionManager.Catalogs.TnvedTree.GetByCode(product.TnvedCode);
                        product.TnvedTree = tnved;
                    }
                    else if (selectedCells[0].Column.FieldName == "DopCode")
                    {
                        // A pasted DopCode is resolved against the product's current TnvedTree and
                        // the document header's EventDate, and becomes null when there is no tree.
                        var product = (Product)grid.GetRow(rh);
                        var dc = product.TnvedTree != null ? product.TnvedTree.FindDopCode(product.DocHeader.EventDate, product.DopCode) : null;
                        product.TnvedDopCode = dc;
                    }

                    rh++;
                }
            }
            grid.EndDataUpdate();

            // After the refresh, the selection is reset to exactly the rows the paste touched, in
            // the same column, inside one Begin/EndSelection batch.
            grid.RefreshData();

            ((TableView)grid.View).BeginSelection();
            ((TableView)grid.View).ClearSelection();
            foreach (var h in changedHandles)
            {
                ((TableView)grid.View).SelectCell(h, selectedCells[0].Column);
            }
            ((TableView)grid.View).EndSelection();
        }

    }
}
