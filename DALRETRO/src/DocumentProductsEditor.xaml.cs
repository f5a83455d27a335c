/*
 * Sets up a DevExpress grid that edits a list of Product items, with a layout chosen by document
 * kind. SetProductsEditorView picks a tree or table view, rebuilds the columns for the chosen
 * ProductsEditorView, restores the saved layout, then resets filtering and sorting and rebuilds
 * the summaries. InitColumnMenu trims the standard column-header menu and adds custom buttons.
 * view_ShowGridMenu_1 runs each time a header menu opens: it records the clicked column in
 * activeColumn and shows or hides buttons for that column. The click handlers then act on
 * activeColumn, so they depend on view_ShowGridMenu_1 having run for the same menu.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Enum;
using DALRETRO.Helpers;
using DALRETRO.Domain.Expressions;
using DALRETRO.ExpressionEditors;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor : UserControl
    {
        /// <summary>
        /// Backed by the dependency property ProductsProperty; the getter's as-cast returns null
        /// when the stored value is not an IList&lt;Product&gt;.
        /// </summary>
        public IList<Product> Products
        {
            get => GetValue(ProductsProperty) as IList<Product>;

            set => SetValue(ProductsProperty, value);
        }

        /// <summary>
        /// Reads the grid's focused row and yields null when that row is not a Product; the setter
        /// moves focus through the view rather than the grid.
        /// </summary>
        public Product FocusedRow
        {
            get => grid.GetFocusedRow() as Product;

            set => grid.View.FocusedRow = value;
        }
        /// <summary>
        /// Removes built-in menu items by name, then appends custom buttons. The check below tests
        /// grid.View, not the view argument, so the select, hide and calculated-field buttons
        /// depend on the grid's current view.
        /// </summary>
        private void InitColumnMenu(TableView view)
        {
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearGrouping" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupBox" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupColumn" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupSummaryEditor" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemUnGroupColumn" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "SearchPanel" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortAscending" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortDescending" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "BestFit" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "BestFitColumns" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearSorting" });

            if (grid.View is TableView)
            {
                // Both this button and the next act on activeColumn, the header whose menu was
                // opened.
                BarButtonItem itemSelectColumn = new BarButtonItem();
                itemSelectColumn.Content = "Выделить столбец";
                itemSelectColumn.ItemClick += itemSelectColumn_ItemClick;
                view.ColumnMenuCustomizations.Add(itemSelectColumn);

                BarButtonItem itemMakeInvisible = new BarButtonItem();
                itemMakeInvisible.Content = "Скрыть";
                itemMakeInvisible.ItemClick += itemMakeInvisible_ItemClick;
                view.ColumnMenuCustomizations.Add(itemMakeInvisible);

                // Kept in a field because view_ShowGridMenu_1 toggles its visibility each time a
                // column menu opens.
                itemCalcField = new BarButtonItem();
                itemCalcField.Glyph = new BitmapImage(new Uri("/DALRETRO;component/Images/function_16x16.png", UriKind.Relative));
                itemCalcField.Content = "Вычисляемое поле";
                itemCalcField.ItemClick += itemCalcField_ItemClick;
                view.ColumnMenuCustomizations.Add(itemCalcField);
            }

            //Заполнить признак по товару изъятия
            itemCalcTariffRateAttribute = new BarButtonItem();
            // Hidden at creation; view_ShowGridMenu_1 shows it only when the menu is opened on the
            // TariffRateAttribute column.
            itemCalcTariffRateAttribute.IsVisible = false;
            itemCalcTariffRateAttribute.Content = "Заполнить признак по Товарам Изъятия";
            itemCalcTariffRateAttribute.ItemClick += itemCalcTariffRateAttribute_ItemClick;
            view.ColumnMenuCustomizations.Add(itemCalcTariffRateAttribute);

            //  Ширина столбцов по умолчанию
            var itemDefaultWidthColumns = new BarButtonItem();
            itemDefaultWidthColumns.Content = "Ширина столбцов по умолчанию";
            itemDefaultWidthColumns.ItemClick += itemDefaultWidthColumns_ItemClick;
            view.ColumnMenuCustomizations.Add(itemDefaultWidthColumns);
        }

        /// <summary>
        /// Forwards to the main window's ribbon handler with null sender and args, so the work runs
        /// as if the ribbon button were clicked. The hard cast throws InvalidCastException if the
        /// application's main window is not a MainWindow.
        /// </summary>
        private void itemCalcTariffRateAttribute_ItemClick(object sender, ItemClickEventArgs e)
        {
            var mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow.Ribbon.bCalcTariffRateAttribute_ItemClick(null, null);
        }

        /// <summary>
        /// Hides only the column the menu was opened on; does nothing when no column was recorded.
        /// </summary>
        private void itemMakeInvisible_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (activeColumn != null)
            {
                activeColumn.Visible = false;
            }
        }

        /// <summary>
        /// Resets widths inside BeginUpdate/EndUpdate so the grid redraws once. A column whose tag
        /// is a GridColumnTagObject with a type other than _10_1 gets the width that CreateColumn
        /// gives a new column of that type. Any other column gets 50.
        /// </summary>
        private void itemDefaultWidthColumns_ItemClick(object sender, ItemClickEventArgs e)
        {
            grid.Columns.BeginUpdate();
            foreach (var column in grid.Columns)
            {
                GridColumnTagObject tag = column.Tag as GridColumnTagObject;
                if (tag != null && tag.ParameterType != ParameterType._10_1)
                {
                    // The throwaway column is built only to read its default width; empty strings
                    // are passed for the other two arguments.
                    GridColumn tempColumn = CreateColumn(tag.ParameterType, "", ""); ;
                    // Assigning width plus one before the real width means the final assignment is
                    // always a change of value. Example: column at 120, default 120 → 121 then
                    // 120, so a change is raised even though the end value is unchanged.
                    column.Width = tempColumn.Width + 1;
                    column.Width = tempColumn.Width;
                }
                else
                {
                    // This covers columns with no GridColumnTagObject tag and _10_1 columns, the
                    // type that view_ShowGridMenu_1 treats as a calculated field.
                    column.Width = 50;
                }
            }
            grid.Columns.EndUpdate();
        }

        private void itemCalcField_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFunctionEditor(activeColumn);
        }

        /// <summary>
        /// Opens a modal expression editor for the column. The mode defaults to FormatDT, and only
        /// the GoodsTS and Nomenclature views override it. The header is cast to
        /// ProductEditorHeaderData, so a header of any other type throws.
        /// </summary>
        private void OpenFunctionEditor(GridColumn column)
        {
            var window = GetOwnerWindow();
            // Setting Owner ties the dialog to the window that hosts this control.
            var w = new ExpressionEditorWindow { Owner = window };
            ExpressionEditorMode mode = ExpressionEditorMode.FormatDT;
            if(this.productsEditorView == ProductsEditorView.GoodsTS)
            {
                mode = ExpressionEditorMode.GoodsTS;
            }
            else if(this.productsEditorView == ProductsEditorView.Nomenclature)
            {
                mode = ExpressionEditorMode.Nomenclature;
            }
            w.SetData(this.expressionDocument, mode, ((ProductEditorHeaderData)column.Header).Title);
            // ShowDialog blocks until the editor closes, and its result is not read.
            w.ShowDialog();


        }

        /// <summary>
        /// Selects every visible cell of the active column. The existing selection is cleared
        /// first, and the loop runs over visible indexes 0 to VisibleRowCount-1, turning each into
        /// a row handle. Begin/EndSelection batch the changes. It does nothing outside a table view
        /// or when no column was recorded.
        /// </summary>
        private void itemSelectColumn_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (activeColumn != null && grid.View is TableView)
            {
                ((TableView)grid.View).ClearSelection();
                ((TableView)grid.View).BeginSelection();
                for (int i = 0; i < grid.VisibleRowCount; i++)
                {
                    ((TableView)grid.View).SelectCell(grid.GetRowHandleByVisibleIndex(i), activeColumn);
                }
                ((TableView)grid.View).EndSelection();
            }
        }

        /// <summary>
        /// Runs before a grid menu appears, and acts only on column-header menus. It sets the
        /// activeColumn that the click handlers read.
        /// </summary>
        private void view_ShowGridMenu_1(object sender, GridMenuEventArgs e)
        {
            if (e.MenuType == GridMenuType.Column)
            {
                activeColumn = (GridColumn)e.MenuInfo.Column;
                // The calculated-field item appears only in a table view, with an expression
                // document loaded, on a column whose tag is a GridColumnTagObject of type _10_1.
                itemCalcField.IsVisible = grid.View is TableView && expressionDocument != null
                                          && activeColumn != null 
                                          && activeColumn.Tag is GridColumnTagObject 
                                          && ((GridColumnTagObject) activeColumn.Tag).ParameterType ==
                                          ParameterType._10_1;

                // The match is on FieldName, not the column Name, so any column bound to
                // TariffRateAttribute shows the item.
                itemCalcTariffRateAttribute.IsVisible = activeColumn != null && activeColumn.FieldName == "TariffRateAttribute";
            }
        }

        /// <summary>
        /// Reconfigures the whole grid for a document kind. The steps run in this order: store the
        /// view, switch between tree and table view, rebuild the columns in one batch, restore the
        /// saved layout, then reset filter, sort and summaries. Changing the view first means the
        /// columns are created against the view they will be shown in.
        /// </summary>
        public void SetProductsEditorView(ProductsEditorView view, bool isGroupView)
        {
            // Stored first because the layout switch below reads this field, and
            // OpenFunctionEditor reads it on later menu clicks.
            productsEditorView = view;

            if (isGroupView)
            {
                this.SetTreeView();
            } else
            {
                this.SetTableView();
            }

            // Batches the clear and every column addition. The finally block runs EndUpdate even
            // when column creation throws.
            this.grid.Columns.BeginUpdate();
            try
            {
                //Сначала убираем старые колонки
                grid.Columns.Clear();

                //Добавляем колонки для данного вида
                switch (view)
                {
                    // Each case adds the fixed columns for one document kind.
                    // FSReceipt/FSReceiptPT and FSExpense/FSExpensePT share one method, and the
                    // bool selects the PT variant.
                    case ProductsEditorView.Specific:
                        CreateSpecificColumns();
                        break;
                    case ProductsEditorView.DTProducts:
                        CreateFormatDTColumns();
                        break;
                    case ProductsEditorView.DTProductsAuto:
                        CreateDTAutoColumns();
                        break;
                    case ProductsEditorView.GoodsTS:
                        CreateGoodsTSColumns();
                        break;
                    case ProductsEditorView.Nomenclature:
                        CreateNomenclatureColumns();
                        break;
                    case ProductsEditorView.ExpressDT:
                        this.CreateExpressDTColumns();
                        break;
                    case ProductsEditorView.ExpressDT2:
                        this.CreateExpressDT2Columns();
                        break;
                    case ProductsEditorView.PurchaseInvoicve:
                        this.CreatePurchaseInvoiceColumns();
                        break;
                    case ProductsEditorView.PurchaseInvoicvePT:
                        this.CreatePurchaseInvoicePTColumns();
                        break;
                    case ProductsEditorView.ExpenseInvoice:
                        this.CreateExpenseInvoiceColumns();
                        break;
                    case ProductsEditorView.FSReceipt:
                        this.CreateFSReceiptColumns(false);
                        break;
                    case ProductsEditorView.FSReceiptPT:
                        this.CreateFSReceiptColumns(true);
                        break;
                    case ProductsEditorView.FSReceipt77:
                        this.CreateFSReceipt77Columns();
                        break;
                    case ProductsEditorView.FSExpense:
                        this.CreateFSExpenseColumns(false);
                        break;
                    case ProductsEditorView.FSExpensePT:
                        this.CreateFSExpenseColumns(true);
                        break;
                    case ProductsEditorView.CSReceipt:
                        this.CreateCSReceiptColumns();
                        break;
                    case ProductsEditorView.CSExpense:
                        this.CreateCSExpenseColumns();
                        break;
                    case ProductsEditorView.MnrProductComplianceCatalog:
                        this.CreateMnrProductComplianceCatalogColumns();
                        break;
                    default:
                        // An unlisted view throws here, after productsEditorView and the
                        // tree/table mode have already been changed. The finally block still ends
                        // the column update.
                        throw new Exception("Неопределен вид редактирования");
                }

                //Создаем пользовательские колонки для всех видов
                CreateUserFields();


                //Инициализируем настройки отображения колонок для форматов
                if (view == ProductsEditorView.DTProducts)
                {
                    // Column-chooser setup runs after CreateUserFields, so user columns exist by
                    // then. Specific has no branch here.
                    this.InitColumnsChooserProducts();
                }
                else if (view == ProductsEditorView.DTProductsAuto)
                {
                    this.InitColumnsChooserAuto();
                }
                else if (view == ProductsEditorView.GoodsTS)
                {
                    this.InitColumnsChooserGoodsTS();
                }
                else if (view == ProductsEditorView.Nomenclature)
                {
                    this.InitColumnsChooserNomenclature();
                }
                else if (view == ProductsEditorView.ExpressDT)
                {
                    this.InitColumnsChooserExpressDT();
                }
                else if (view == ProductsEditorView.ExpressDT2)
                {
                    this.InitColumnsChooserExpressDT2();
                }
                else if (view == ProductsEditorView.PurchaseInvoicve)
                {
                    this.InitColumnsChooserPurchaseInvoice();
                }
                else if (view == ProductsEditorView.PurchaseInvoicvePT)
                {
                    this.InitColumnsChooserPurchaseInvoicePT();
                }
                else if (view == ProductsEditorView.ExpenseInvoice)
                {
                    this.InitColumnsChooserExpenseInvoice();
                }
                else if (view == ProductsEditorView.FSReceipt)
                {
                    this.InitColumnsChooserFSReceipt(false);
                }
                else if (view == ProductsEditorView.FSReceiptPT)
                {
                    this.InitColumnsChooserFSReceipt(true);
                }
                else if (view == ProductsEditorView.FSReceipt77)
                {
                    this.InitColumnsChooserFSReceipt77();
                }
                else if (view == ProductsEditorView.FSExpense)
                {
                    this.InitColumnsChooserFSExpense(false);
                }
                else if (view == ProductsEditorView.FSExpensePT)
                {
                    this.InitColumnsChooserFSExpense(true);
                }
                else if (view == ProductsEditorView.CSReceipt)
                {
                    this.InitColumnsChooserCSReceipt();
                }
                else if (view == ProductsEditorView.CSExpense)
                {
                    // CSExpense reuses the DTProducts chooser setup.
                    this.InitColumnsChooserProducts();
                }
                else if (view == ProductsEditorView.MnrProductComplianceCatalog)
                {
                    this.InitColumnsChooserMnrProductComplianceCatalog();
                }
            }
            finally
            {
                this.grid.Columns.EndUpdate();
            }
            

            // Runs after EndUpdate, so the restored layout applies to the finished column set.
            // ExpressDT2 has no case and gets no saved layout.
            switch (productsEditorView)
            {
                case ProductsEditorView.Specific:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.BaseSpecification, grid);
                    break;
                case ProductsEditorView.DTProducts:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.SpecificationDTProduct, grid);

                    // After the layout restore, columns are looked up by Name and may be missing,
                    // hence the null checks.
                    var clmDopCode = grid.Columns.FirstOrDefault(a => a.Name == "clmDopCode");
                    var clmTnvedUnitQty = grid.Columns.FirstOrDefault(a => a.Name == "clmTnvedUnitQty");
                    var clmTnvedUnit = grid.Columns.FirstOrDefault(a => a.Name == "clmTnvedUnit");

                    if (clmDopCode != null) clmDopCode.Visible = false;

                    if (clmTnvedUnitQty != null && clmTnvedUnit != null)
                    {
                        // Places the two TNVED unit columns side by side at the lower of their
                        // positions. Example: quantity at 7 and unit at 3 → quantity 3, unit 4.
                        var visibleIndex = Math.Min(clmTnvedUnitQty.VisibleIndex, clmTnvedUnit.VisibleIndex);
                        clmTnvedUnitQty.VisibleIndex = visibleIndex;
                        clmTnvedUnit.VisibleIndex = visibleIndex + 1;
                    }


                    break;
                case ProductsEditorView.DTProductsAuto:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.SpecificationDTAuto, grid);

                    // As in DTProducts, the additional code column is hidden whatever the saved
                    // layout says.
                    var clmDopCode2 = grid.Columns.FirstOrDefault(a => a.Name == "clmDopCode");
                    if (clmDopCode2 != null) clmDopCode2.Visible = false;

                    break;
                case ProductsEditorView.GoodsTS:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.GoodsTS, grid);
                    break;
                case ProductsEditorView.Nomenclature:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.NomenclatureDocument, grid);
                    break;
                case ProductsEditorView.ExpressDT:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.ExpressDT, grid);
                    break;
                case ProductsEditorView.PurchaseInvoicve:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.PurchaseInvoice, grid);

                    // Turns sorting off at three levels: each column, the current sort list, and
                    // the view. The cast expects the view to be a TreeListView.
                    foreach (GridColumn item in grid.Columns)
                    {
                        item.AllowSorting = DevExpress.Utils.DefaultBoolean.False;
                    }
                    grid.SortInfo.Clear();
                    ((TreeListView) grid.View).AllowSorting = false;

                    break;
                case ProductsEditorView.PurchaseInvoicvePT:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.PurchaseInvoicePT, grid);

                    break;
                case ProductsEditorView.ExpenseInvoice:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.ExpenseInvoice, grid);
                    break;
                case ProductsEditorView.FSReceipt:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.FSReceipt, grid);
                    break;
                case ProductsEditorView.FSReceiptPT:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.FSReceiptPT, grid);
                    break;
                case ProductsEditorView.FSReceipt77:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.FSReceipt77, grid);

                    // Same three-level sorting lock as PurchaseInvoice.
                    foreach (GridColumn item in grid.Columns)
                    {
                        item.AllowSorting = DevExpress.Utils.DefaultBoolean.False;
                    }
                    grid.SortInfo.Clear();
                    ((TreeListView)grid.View).AllowSorting = false;
                    break;

                case ProductsEditorView.FSExpense:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.FSExpense, grid);
                    break;
                case ProductsEditorView.FSExpensePT:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.FSExpensePT, grid);
                    break;
                case ProductsEditorView.CSReceipt:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.CSReceipt, grid);
                    break;
                case ProductsEditorView.CSExpense:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.CSExpense, grid);
                    break;
                case ProductsEditorView.MnrProductComplianceCatalog:
                    DALRETRO.Helpers.GridHelper.RestoreLayout(GridLayoutView.MnrProductComplianceCatalog, grid);
                    break;
            }

            // Grouping is not offered to the user, so the group panel is hidden for grid-type
            // views.
            if (grid.View is GridViewBase)
            {
                ((GridViewBase)grid.View).ShowGroupPanel = false;
            }


            // Drops any filter and every sort order, including ones the restored layout brought
            // back. Rows are then ordered by clmPosition when that column exists.
            this.grid.FilterString = String.Empty;
            foreach (var item in grid.Columns)
            {
                item.SortOrder = DevExpress.Data.ColumnSortOrder.None;

            }
            var clmPosition = grid.Columns.FirstOrDefault(c => c.Name == "clmPosition");
            if (clmPosition != null) clmPosition.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;

            // Summaries are cleared before the extra expense columns are added for DTProducts,
            // DTProductsAuto and CSExpense.
            grid.TotalSummary.Clear();
            if (view == ProductsEditorView.DTProducts || view == ProductsEditorView.DTProductsAuto ||
                view == ProductsEditorView.CSExpense)
            {
                this.CreateAddExpensesColumns();
            }
            // Total summaries are built only in a table view; in a tree view they are hidden and
            // the list is cleared again.
            if (grid.View is TableView)
            {
                this.grid.View.ShowTotalSummary = true;
                CreateTotalSumary();
            }
            else
            {
                this.grid.View.ShowTotalSummary = false;
                grid.TotalSummary.Clear();
            }
        }
    }
}
