/*
 * Keeps the products grid's derived display state and its registry lookups in step with the
 * document open in the editor. A custom summary totals ten AddExpenses columns across non-virtual
 * rows, using one field per column that persists across the grid's Start, Calculate and Finalize
 * calls. Two cell buttons check the focused Product, open a registry selector dialog, copy the
 * chosen record into that product and refresh its row. Both read the active document from
 * formatDTCatalogsManager.Document, cast to ExpenseInvoice, FSReceipt or FSExpense. Other members
 * focus a product by ID, build an excise-number editor template from XAML, rebuild the FSReceipt
 * column set, and reorder columns by whether their cells hold values.
 */
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.FSRegistry;
using DALRETRO.AppServices.Registry;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.ViewModels.Registry;
using DALRETRO.Helpers;
using DALRETRO.Spr;
using Sector.Registry.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for ProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor : UserControl
    {
        #region Методы

        /// <summary>
        /// The grid calls this once with Start, once with Calculate for each row, and once with
        /// Finalize, per summary item. The running total must live in a field because it has to
        /// survive between those calls. Example for AddExpenses1: non-virtual rows hold 10, null
        /// and 5, and a virtual row holds 7. Start sets the field to 0, Calculate adds 10, 0 and 5
        /// and skips the 7, and Finalize reports 15.
        /// </summary>
        private void grid_CustomSummary(object sender, CustomSummaryEventArgs e)
        {
            // Summary items that are not GridSummaryItem return here, so no custom TotalValue is
            // set for them.
            var summary = e.Item as GridSummaryItem;
            if (summary == null)
                return;
            // Field names are compared exactly. A summary on any field outside AddExpenses1 to
            // AddExpenses10 gets no value from this handler.
            if (summary.FieldName == "AddExpenses1")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses1 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    // The row is cast to Product, so every row reaching a custom summary must be a
                    // Product. Rows with IsVirtual set add nothing to the total.
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        // The cell value is unboxed as decimal?, so the column must carry decimal
                        // values. An empty cell is counted as zero.
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses1 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses1;
            }
            // Same three-phase pattern as AddExpenses1, with its own accumulator sumAddExpenses2.
            // Separate fields keep the ten totals from mixing when the grid computes several
            // summaries.
            if (summary.FieldName == "AddExpenses2")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses2 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses2 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses2;
            }
            if (summary.FieldName == "AddExpenses3")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses3 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses3 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses3;
            }
            if (summary.FieldName == "AddExpenses4")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses4 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses4 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses4;
            }
            if (summary.FieldName == "AddExpenses5")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses5 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses5 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses5;
            }
            if (summary.FieldName == "AddExpenses6")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses6 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses6 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses6;
            }
            if (summary.FieldName == "AddExpenses7")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses7 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses7 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses7;
            }
            if (summary.FieldName == "AddExpenses8")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses8 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses8 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses8;
            }
            if (summary.FieldName == "AddExpenses9")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses9 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses9 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses9;
            }
            // The last of the ten blocks. Adding an AddExpenses11 column would need another block
            // and another accumulator field.
            if (summary.FieldName == "AddExpenses10")
            {
                //При начале вычислений произвольного итога обнуляем наше значение суммы

                if (e.SummaryProcess == CustomSummaryProcess.Start)
                    sumAddExpenses10 = default(Decimal);

                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    if (!((Product)grid.GetRow(e.RowHandle)).IsVirtual)
                    {
                        var fields = (decimal?)e.FieldValue;
                        var sum = fields.HasValue ? fields.Value : 0;
                        sumAddExpenses10 += sum;
                    }
                }

                //После завершения всех вычислений передаем получившуюся сумму в результат произвольного итога
                if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                    e.TotalValue = sumAddExpenses10;
            }
        }

        /// <summary>
        /// Fills the focused product from the registry through RegistryProductSelectorWindow. The
        /// product must have IdentifierG31, and the document, taken as an ExpenseInvoice, must have
        /// a free store. After a confirmed choice, the product data is set, remains are
        /// recalculated for the whole document, and the edited row is redrawn.
        /// </summary>
        private void btnReceiptNumDT_Click(object sender, RoutedEventArgs e)
        {
            // The focused row is the product being edited.
            var item = (Product)grid.View.FocusedRow;

            // A blank or whitespace-only identifier stops the lookup before any dialog opens.
            if (string.IsNullOrWhiteSpace(item.IdentifierG31))
            {
                MessageBox.Show(this.GetWindow(), "На выбранном товаре не заполнен идентификатор.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            var doc = formatDTCatalogsManager.Document as ExpenseInvoice;
            // The store code is trimmed and upper-cased, so " ab1 " is searched as "AB1". A
            // missing store gives an empty string, which the next check rejects.
            var storeCode = doc.FreeStore == null ? "" : doc.FreeStore.Code.Trim().ToUpper();
            if (string.IsNullOrEmpty(storeCode))
            {
                MessageBox.Show(this.GetWindow(), "Выберите склад.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The document's products are passed in OrderView order.
            var prodList = doc.Items.OrderBy(a => a.OrderView).ToList();
            // The identifier is upper-cased and only the date part of RegNum2 is used. A time of
            // day on RegNum2 has no effect on the search.
            var regModel = RegistryContext.SearchRegistryGroupItemByIdentifier(prodList, item.IdentifierG31.ToUpper(), doc.RegNum2.Date, storeCode);
            // The dialog also receives the product's current ReceiptNumDT.
            var productSelector = new RegistryProductSelectorWindow(regModel, item.ReceiptNumDT);

            productSelector.Owner = this.GetWindow();
            // ShowDialog returns bool?. A cancel or close gives false or null and leaves the
            // product untouched.
            if (productSelector.ShowDialog() == true)
            {
                RegistryGroupItem registratorModel = productSelector.SelectedItem;
                // Contractor data is refreshed before the selected registry item is copied into
                // the product with doc.RegNum2.
                ContractorContext.Refresh();
                RegistryContext.SetDataProductFromRegistry(item, registratorModel, doc.RegNum2);
                var changedProducts = new System.Collections.Generic.List<Product>();
                changedProducts.Add(item);

                // Remains are recalculated for the whole document, because changing one product's
                // registry link can affect the others.
                RegistryContext.CalcRemains(doc, null);

                // The row is refreshed only when the click came from a Button whose DataContext is
                // a grid cell with a row handle. The editor is closed in every confirmed case.
                if (sender is Button btn)
                {
                    if (btn.DataContext is DevExpress.Xpf.Grid.EditGridCellData cellData)
                    {
                        if (cellData.RowData != null && cellData.RowData.RowHandle != null)
                            grid.RefreshRow(cellData.RowData.RowHandle.Value);
                    }
                }

                ((TableView)grid.View).CloseEditor();
            }
        }

        /// <summary>
        /// Focuses, selects and scrolls to the product with the given ID. This works in either a
        /// flat table view or a tree view, and any other view type is left unchanged.
        /// </summary>
        public void NavigateToProduct(Guid productID)
        {
            // The first product with a matching ID is taken. If none matches, selectedProduct is
            // null.
            var selectedProduct = Products.FirstOrDefault(a => a.ID == productID);

            if (grid.View is TableView)
            {
                var tableView = (TableView)grid.View;

                // The order matters: existing selection is cleared first, the focused row is set,
                // the row at that focused handle is selected, and then it is scrolled into view.
                tableView.ClearSelection();
                tableView.FocusedRow = selectedProduct;
                tableView.SelectRow(tableView.FocusedRowHandle);
                tableView.ScrollIntoView(tableView.FocusedRowHandle);
            }
            else if (grid.View is TreeListView)
            {
                var treeListView = (TreeListView)grid.View;
                treeListView.ClearSelection();

                // A tree view focuses nodes rather than rows, so the node holding the product is
                // looked up first.
                var selectedNode = treeListView.GetNodeByContent(selectedProduct);
                treeListView.FocusedNode = selectedNode;
                treeListView.SelectNode(selectedNode);
                treeListView.ScrollIntoView(treeListView.FocusedRowHandle);
            }
        }
        #endregion
        #region Обработчики событий

        /// <summary>
        /// Fills the document-code editor from the shared catalog when it loads. The sender must be
        /// a VDocumentCodeEdit.
        /// </summary>
        private void DocumentCode_Loaded(object sender, RoutedEventArgs e)
        {
            ((CommonControls.VDocumentCodeEdit)sender).ItemsSource = formatDTCatalogsManager.DocumentCodes;
        }

        /// <summary>
        /// Has two modes. When the active document is an FSReceipt with ReceiptType 1, or with
        /// ReceiptType null or 0 and a positive QtyTransp, it only picks an EnsTru identifier into
        /// FSIdentifier. Otherwise it validates the product and searches the FS registry through
        /// FSReceiptSelectorWindow.
        /// </summary>
        private void btnFSIdentifier_Click(object sender, RoutedEventArgs e)
        {
            var item = (Product)grid.View.FocusedRow;
            var receiptDoc = formatDTCatalogsManager.Document as FSReceipt;
            // Example: ReceiptType null and QtyTransp 3 takes the identifier branch. ReceiptType
            // 2, or QtyTransp 0, falls through to the registry search.
            if (receiptDoc != null && (receiptDoc.ReceiptType == 1 || ((receiptDoc.ReceiptType == null || receiptDoc.ReceiptType == 0) && item.QtyTransp != null && item.QtyTransp > 0))) //если документ списания для показа идент. отходов или списываемое ещё и отходы
            {
                // The dialog shows its selection buttons and starts on the catalog entry whose
                // identifier matches the product's current FSIdentifier.
                var window = new EnsTruIdentifierWindow()
                {
                    Owner = App.RibbonWindow,
                    panelSelectButtons = { Visibility = Visibility.Visible },
                    SelectedItem = SessionManager.Catalogs.EnsTruIdentifierCatalog.GetEnsTruIdentifierByIdentifier(item.FSIdentifier)
                };
                if (window.ShowDialog() == true)
                {
                    // Only FSIdentifier changes in this branch; no registry data is copied.
                    item.FSIdentifier = window.SelectedItem.Identifier;
                    if (sender is Button)
                    {
                        if (((Button)sender)?.DataContext is EditGridCellData cellData)
                        {
                            if (cellData.RowData != null && cellData.RowData.RowHandle != null)
                                grid.RefreshRow(cellData.RowData.RowHandle.Value);
                        }
                    }

                    // Whichever view type is active has its editor closed. A view that is neither
                    // a TableView nor a TreeListView raises an exception.
                    var tableView = grid.View as TableView;
                    if (tableView != null)
                    {
                        tableView.CloseEditor();
                        return;
                    }

                    var treeView = grid.View as TreeListView;
                    if (treeView != null)
                    {
                        treeView.CloseEditor();
                        return;
                    }

                    throw new Exception("Неопределен тип данных");
                }
                // A cancelled identifier dialog returns here, so it never falls through to the
                // registry search.
                return;
            }

            //если это не документ списания для идент. отходов
            if (SessionManager.UserSettingsManager.SpecialProcedures.IsFSRequiredNumDT)
            {
                if (string.IsNullOrWhiteSpace(item.FSNumDT))
                {
                    MessageBox.Show(this.GetWindow(), "На выбранном товаре не заполнен Номер ДТ.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);

                    return;
                }
            }

            if (!SessionManager.UserSettingsManager.SpecialProcedures.IsFSRequiredNumDT)
            {
                if (string.IsNullOrWhiteSpace(item.FSIdentifier))
                {
                    MessageBox.Show(this.GetWindow(), "На выбранном товаре не заполнен идентификатор.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            // A write-off quantity that is null, zero or negative stops the search.
            if (item.QtyWriteOff == null || item.QtyWriteOff <= 0)
            {
                MessageBox.Show(this.GetWindow(), "На выбранном товаре не заполнено количество для списания.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            FSSearchInfo fsSearchInfo;

            // FSExpense is tried first. Its search date is the date part of the header's
            // EventDate.
            var expDoc = formatDTCatalogsManager.Document as FSExpense;
            if (expDoc != null) // документ Расход СС
            {
                if (expDoc.FreeStore == null)
                {
                    MessageBox.Show(this.GetWindow(), "В общих данных необходимо выбрать Склад. Создание и настройка Перечня Складов осуществляется в разделе Конфигурирование, Специальные процедуры.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                var prodList = expDoc.Items.OrderBy(a => a.OrderView).ToList();
                fsSearchInfo = new DALRETRO.AppServices.FSRegistry.FSSearchInfo()
                {
                    Products = prodList,
                    Product = item,
                    Date = expDoc.DocHeader.EventDate.Date,
                    StoreCode = expDoc.FreeStore.Code,
                    NumDT = item.FSNumDT,
                    GoodyNum = item.FSGoodyNum,
                    Identifier = item.FSIdentifier,
                    QtyWriteOff = item.QtyWriteOff ?? 0,
                    IsSearchByIdentifier = !SessionManager.UserSettingsManager.SpecialProcedures.IsFSRequiredNumDT
                };
            }
            else
            {
                // For an FSReceipt, the search date comes from the product's FSDateWriteOff, so
                // that date must be filled. Any document that is neither an FSExpense nor an
                // FSReceipt raises an exception.
                var recDoc = formatDTCatalogsManager.Document as FSReceipt;
                if (recDoc != null) // документ Приход / Расход остатков в СС
                {
                    if (recDoc.FreeStore == null)
                    {
                        MessageBox.Show(this.GetWindow(), "В общих данных необходимо выбрать Склад. Создание и настройка Перечня Складов осуществляется в разделе Конфигурирование, Специальные процедуры.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    if (item.FSDateWriteOff == null)
                    {
                        MessageBox.Show(this.GetWindow(), "Не заполнена дата для списания.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    var prodList = recDoc.Items.OrderBy(a => a.OrderView).ToList();
                    fsSearchInfo = new DALRETRO.AppServices.FSRegistry.FSSearchInfo()
                    {
                        Products = prodList,
                        Product = item,
                        Date = item.FSDateWriteOff.Value,
                        StoreCode = recDoc.FreeStore.Code,
                        NumDT = item.FSNumDT,
                        GoodyNum = item.FSGoodyNum,
                        Identifier = item.FSIdentifier,
                        QtyWriteOff = item.QtyWriteOff ?? 0,
                        IsSearchByIdentifier = !SessionManager.UserSettingsManager.SpecialProcedures.IsFSRequiredNumDT
                    };
                }
                else
                    throw new Exception("Активная вкладка не является документом «Расход СС (ИМ-4077)» или «Приход/Расход остатков в СС»");
            }

            // The dialog receives the full search info and is owned by the main ribbon window.
            var fsSelector = new FSReceiptSelectorWindow(fsSearchInfo);
            fsSelector.Owner = App.RibbonWindow;

            if (fsSelector.ShowDialog() == true)
            {
                // The product is filled using the same date that drove the search, so the stored
                // data matches the registry state on that date.
                FSRegistryContext.SetProductDataFromRegistry(item, fsSelector.SelectedItem, fsSearchInfo.Date);

                if (sender is Button)
                {
                    if (((Button)sender)?.DataContext is EditGridCellData cellData)
                    {
                        if (cellData.RowData != null && cellData.RowData.RowHandle != null)
                            grid.RefreshRow(cellData.RowData.RowHandle.Value);
                    }
                }

                // A tree view is checked first. Any other view is cast to TableView when its
                // editor is closed.
                if (grid.View is TreeListView fsTreeView)
                    fsTreeView.CloseEditor();
                else
                    ((TableView)grid.View).CloseEditor();
            }
        }

        /// <summary>
        /// Fills the consignee country editor from the shared country catalog when it loads.
        /// </summary>
        private void VConsigneeCountryEdit_Loaded(object sender, RoutedEventArgs e)
        {
            ((DALRETRO.CommonControls.VCountryEdit)sender).ItemsSource = formatDTCatalogsManager.Countries;

        }

        /// <summary>
        /// Builds a cell template at run time for a VExciseNumberEdit bound to the given row
        /// property. Doubled braces survive string.Format as single braces. Example: property
        /// "Code" and maxLength 20 give Value="{Binding Path=RowData.Row.Code}" and MaxLength="20".
        /// </summary>
        private DataTemplate CreateExciseNumberTemplate(string property, int maxLength)
        {
            var xaml = string.Format(
                @"<DataTemplate>
                <Grid>
                    <common:VExciseNumberEdit x:Name=""PART_Editor"" Value=""{{Binding Path=RowData.Row.{0}}}"" HorizontalContentAlignment=""Left"" MaxLength=""{1}"" AllowNullInput=""True""/>
                </Grid>
            </DataTemplate>",
                property, maxLength);

            // The parser needs the default WPF namespace, the x prefix for x:Name, and the common
            // prefix that maps to the DALRETRO.CommonControls namespace. Without the common
            // prefix, the VExciseNumberEdit element cannot be resolved.
            ParserContext context = new ParserContext();
            context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("common", "clr-namespace:DALRETRO.CommonControls;assembly=DALRETRO");

            return (DataTemplate)XamlReader.Parse(xaml, context);
        }
        #endregion
        /// <summary>
        /// Switches the FSReceipt grid between its PT and non-PT column sets. The current layout is
        /// saved while productsEditorView still holds the old view, and the layout stored for the
        /// new view is restored last.
        /// </summary>
        public void SwitchIsPTColumnsFSReceipt(bool isPT)
        {
            SaveGridLayout();
            productsEditorView = isPT ? ProductsEditorView.FSReceiptPT : ProductsEditorView.FSReceipt;
            // All column changes are batched inside BeginUpdate and EndUpdate. The finally block
            // ends the batch even if column creation throws.
            grid.Columns.BeginUpdate();
            try
            {
                // Columns and chooser entries are removed, then recreated in this order: FSReceipt
                // columns, user fields, chooser entries.
                grid.Columns.Clear();
                gridColumnsChooser.RemoveColumn();
                CreateFSReceiptColumns(isPT);
                CreateUserFields();
                InitColumnsChooserFSReceipt(isPT);
            }
            finally
            {
                grid.Columns.EndUpdate();
            }
            // The layout is restored only after EndUpdate, so it applies to the rebuilt columns.
            GridHelper.RestoreLayout(isPT ? GridLayoutView.FSReceiptPT : GridLayoutView.FSReceipt, grid);

        }

        /// <summary>
        /// Gives each column a VisibleIndex based on whether any scanned cell in it holds a value,
        /// within a data update, and then refreshes the data.
        /// </summary>
        public void DoTreeViewColumnsArrangement()
        {
            grid.BeginDataUpdate();
            try
            {
                int visibleChildColumnCount = 0;
                int hiddenChildColumnCount = 0;
                // The number of products with a ParentKeyId sets how many row handles, counting
                // from 0, are scanned in each column.
                int ProductColl = Products.Count(a => a.ParentKeyId != null);
                foreach (var column in grid.Columns)
                {
                    // A visible IsExistsInNomenclature column takes the next leading index
                    // whatever its contents. If it is hidden, its cells are scanned like any other
                    // column's.
                    if (column.FieldName == "IsExistsInNomenclature" && column.Visible)
                    {
                        column.VisibleIndex = visibleChildColumnCount;
                        visibleChildColumnCount++;
                        continue;
                    }

                    bool NotExist = true;

                    // The scan stops at the first cell whose text is non-empty. A null cell value
                    // counts as empty.
                    for (int i = 0; i < ProductColl; i++)
                    {
                        if (!string.IsNullOrEmpty(grid.GetCellValue(i, column)?.ToString()))
                        {
                            NotExist = false;
                            break;
                        }
                    }

                    // Trace with columns A empty, B filled, C empty, in that order. A gets 0 and
                    // the hidden count becomes 1. B gets 0 and the visible count becomes 1. C gets
                    // 1 + 1 = 2.
                    if (NotExist)
                    {
                        column.VisibleIndex = visibleChildColumnCount + hiddenChildColumnCount;
                        hiddenChildColumnCount++;
                    }
                    else
                    {
                        column.VisibleIndex = visibleChildColumnCount;
                        visibleChildColumnCount++;
                    }
                }
            }
            finally
            {
                // EndDataUpdate sits in finally so the grid leaves update mode even if a cell read
                // throws. RefreshData then runs after the update has ended.
                grid.EndDataUpdate();
            }
            grid.RefreshData();
        }
    }
}
