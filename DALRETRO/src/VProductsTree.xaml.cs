/*
 * Shows a document's products in a DevExpress tree list and keeps the grid's columns, totals and
 * navigation in step with that document. SetData is the entry point. It defers its work to
 * application idle, rebuilds the user-field and additional-expense columns, restores the saved
 * layout and binds the products. It also fills the shared lists dtProducts, specProducts and
 * sortedProducts, which the custom totals and the status navigation read afterwards. Additional
 * expenses are spread over specification products through a dialog, and hiding an expense column
 * erases that expense from the document and every product. After allocations or detail edits the
 * owning VskladGTDDocument is asked to reallocate payments.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using DevExpress.Xpf.Grid.TreeList;
using DALRETRO.Domain.Enum;
using DevExpress.Data;
using DevExpress.Data.Filtering.Helpers;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Domain;
using System.Windows;
using DALRETRO.Vsklad;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VProductsTree.xaml
    /// </summary>
    public partial class VProductsTree : UserControl
    {
        /// <summary>
        /// Item source for the combo editor attached in isVTOEditSettings_Loaded. It is filled with
        /// three fixed entries in the constructor.
        /// </summary>
        private List<VTODisp> vtoDispList = new List<VTODisp>();
        public VRibbon vRibbon;
        /// <summary>
        /// Column widths captured in SetData before the saved layout is restored. The "default
        /// width" menu item uses it to put widths back. It starts empty and is replaced on every
        /// SetData.
        /// </summary>
        private Dictionary<String, Double> FieldWidthDictionary = new Dictionary<String, Double>();

        /// <summary>
        /// Document currently shown. It is assigned inside SetData's deferred callback, so it stays
        /// null until that callback has run. CreateUserFields, column removal, the allocation
        /// dialog and the details window all read it.
        /// </summary>
        private Domain.Models.Vsklad.Document document = null;

        /// <summary>
        /// Builds the XAML part, then returns early in the designer so the column-menu setup and
        /// the combo list are only built at run time.
        /// </summary>
        public VProductsTree()
        {
            InitializeComponent();
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;
            // The column-header menu is customised once, here, rather than on each SetData,
            // because the same view instance is reused for every document.
            InitColumnMenu(view);

            vtoDispList.Add(new VTODisp { Name = "" });
            vtoDispList.Add(new VTODisp { Name = "ВТО" });
            vtoDispList.Add(new VTODisp { Name = "ЕТТ" });
        }

        /// <summary>
        /// Persists the tree layout under the VskladGTD key, the same key SetData passes to
        /// RestoreLayout. Layout saved here is reapplied the next time a document is loaded.
        /// </summary>
        public void SaveTreeLayouts()
        {
            DALRETRO.Helpers.GridHelper.SaveLayout(DALRETRO.GridLayoutView.VskladGTD, this.tree);            
        }


        /// <summary>
        /// Strips the grouping, sorting, search panel and best-fit commands from the column-header
        /// menu, so users can only reorder, hide and resize columns. It then appends one custom
        /// command that resets column widths.
        /// </summary>
        private void InitColumnMenu(TreeListView view)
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

            BarButtonItem itemDefaultWidthColumns = new BarButtonItem() { Content = "Ширина столбцов по умолчанию" };
            itemDefaultWidthColumns.ItemClick += itemDefaultWidthColumns_ItemClick;
            view.ColumnMenuCustomizations.Add(itemDefaultWidthColumns);

        }

        /// <summary>
        /// Resets widths from the dictionary captured in SetData before RestoreLayout ran, so the
        /// result matches the widths the columns had before the saved layout was applied. A value
        /// of 150.0 is also passed to GridHelper.
        /// </summary>
        private void itemDefaultWidthColumns_ItemClick(object sender, ItemClickEventArgs e)
        {
            GridHelper.SetColumnsWidth(tree, FieldWidthDictionary, 150.0);
        }

        /// <summary>
        /// Owning document screen. It is optional: every call on it is guarded by a null check. It
        /// is told to refresh its add-expenses button and to reallocate payments after changes made
        /// here.
        /// </summary>
        public VskladGTDDocument VskladGTDDocument { get; set; }


        /// <summary>
        /// Clears ItemsSource at once so the tree shows nothing stale, then does the real work at
        /// ApplicationIdle priority. The column rebuild and data binding therefore run after
        /// pending layout and input work. Callers must not expect the new data to be bound when
        /// this method returns.
        /// </summary>
        public void SetData(Domain.Models.Vsklad.Document document)
        {
            tree.ItemsSource = null;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
            {
                this.document = document;

                // User-field columns are created before the widths are captured and the layout is
                // restored. That way they take part in both the width snapshot and the saved
                // layout.
                CreateUserFields();
                FieldWidthDictionary = GridHelper.GetFieldWidthDictionary(tree);
                GridHelper.RestoreLayout(GridLayoutView.VskladGTD, this.tree);

                // Any filter left over from the previously shown document is dropped before the
                // new data is bound.
                tree.FilterString = String.Empty;

                // Additional-expense columns and the total summary items are rebuilt for this
                // document. Which expense columns exist depends on its VisibleAddExpensesN flags.
                CreateAdditionalExpensesColumns(document);
                ReCreateTotalSummary();

                // Direct cast: document.Products must really be an ObservableCollection<Product>,
                // otherwise this throws InvalidCastException inside the dispatcher callback.
                products = (ObservableCollection<Product>)document.Products;

                // Declaration-level rows, both ordinary and total, are the source for every total
                // except additional expenses.
                dtProducts = products
                    .Where(e => (e.ProductType == VskladProductType.DTProduct || e.ProductType == VskladProductType.DTTotalProduct))
                    .ToList();

                // Specification rows, which receive allocated additional expenses and are summed
                // for the expense totals.
                specProducts = products
                    .Where(g => (g.ProductType == VskladProductType.SpecificationProduct))
                    .ToList();

                // Rebuilds the order used by next/previous navigation. For each declaration row
                // (ordered by DTProductNumber), its specification rows come first, then each
                // DTSubProduct child with its own specification rows. Example: DT1 with specs a, b
                // and sub-row S1 with spec c gives DT1, a, b, S1, c.
                sortedProducts.Clear();
                foreach (var product in products.Where(e => (e.ProductType == VskladProductType.DTProduct || e.ProductType == VskladProductType.DTTotalProduct)).OrderBy(a => a.DTProductNumber))
                {
                    sortedProducts.Add(product);
                    AddSpecProductsToSortedProductsList(product);

                    // Only ordinary declaration rows have their DTSubProduct children walked;
                    // DTTotalProduct rows contribute just themselves and their direct
                    // specifications.
                    if (product.ProductType == VskladProductType.DTProduct)
                        foreach (var containerItem in products.Where(a => (a.ProductType == VskladProductType.DTSubProduct && a.ParentKey == product.Key)).OrderBy(a => a.DTProductNumber))
                        {
                            sortedProducts.Add(containerItem);
                            AddSpecProductsToSortedProductsList(containerItem);
                        }
                }

                // The engine-volume column is shown only if at least one product has a non-null,
                // non-zero value. When hidden, VisibleIndex -1 also keeps it out of the
                // visible-index navigation order.
                bool visibilytyEngineVolume = products.Any(a => a.EngineVolumeQuanity.HasValue && a.EngineVolumeQuanity.Value != 0);
                clmEngineVolumeQuanity.Visible = visibilytyEngineVolume;
                if (!visibilytyEngineVolume)
                    clmEngineVolumeQuanity.VisibleIndex = -1;

                // The tree is bound to the full collection, not to sortedProducts. Tree structure
                // and display order are therefore left to the grid, while sortedProducts only
                // drives navigation.
                tree.ItemsSource = products;

                // Runs last so that numbering sees the bound products and the restored column set.
                InitSequentialNumber();
            }));
        }

        /// <summary>
        /// Запрет редактирования колонки "отметки о документах"
        /// </summary>        
        private void view_ShowingEditor(object sender, TreeListShowingEditorEventArgs e)
        {
            // Editing of the invoice-documents column is cancelled for every row that
            // G44InvoiceDocuments does not accept as a declaration product. Other columns are
            // unaffected.
            if (e.Column == clmInvoiceDocumentsDT && !G44InvoiceDocuments.IsDeclarationProduct(e.Node.Content as Product))
                e.Cancel = true;
        }


        /// <summary>
        /// Appends, in SpecificationProductNumber order, the specification rows whose ParentKey
        /// equals the given row's Key. Used for both declaration rows and sub-rows while building
        /// sortedProducts.
        /// </summary>
        private void AddSpecProductsToSortedProductsList(Product dtProduct)
        {
            foreach (var product in products.Where(a => (a.ProductType == VskladProductType.SpecificationProduct && a.ParentKey == dtProduct.Key)).OrderBy(a => a.SpecificationProductNumber))
                sortedProducts.Add(product);
        }

        /// <summary>
        /// Resolves the product property name and the document title property name for an expense
        /// parameter through VskladContext, then configures the column from them.
        /// </summary>
        private void SetParamAddExpensesColumn(Domain.Models.Vsklad.Document document, TreeListColumn column, Domain.Enum.VskladParameterType parameter)
        {
            string propertyName = VskladContext.GetAdditionalExpensesPropertyName(parameter);
            string titlePropertyName = VskladContext.GetAdditionalExpensesPropertyTitle(parameter);

            SetParamAddExpensesColumn(document, column, propertyName, titlePropertyName);
        }

        /// <summary>
        /// For a property such as AdditionalExpenses4, the column gets Name clmAdditionalExpenses4.
        /// That prefix is what CreateAdditionalExpensesColumns uses to find and remove these
        /// columns. The header is bound to the document's title property, so renaming the expense
        /// in the dialog updates the header without rebuilding the column.
        /// </summary>
        private void SetParamAddExpensesColumn(Domain.Models.Vsklad.Document document, TreeListColumn column, string propertyName, string titlePropertyName)
        {
            column.Name = "clm" + propertyName;
            column.FieldName = propertyName;
            column.SetBinding(ColumnBase.HeaderProperty, new Binding(titlePropertyName) { Source = document });
            // Editing uses a numeric editor limited to two decimals, bound through the row data to
            // the product property.
            column.CellTemplate = CreateNumericEditCellTemplate("RowData.Row." + propertyName, 2);

            // Watches this column's Visible property. Hiding the column through the UI then
            // triggers OnColumnVisibleChanged, which removes the column and erases its data.
            System.ComponentModel.DependencyPropertyDescriptor
             .FromProperty(ColumnBase.VisibleProperty, typeof(GridColumn))
             .AddValueChanged(column, OnColumnVisibleChanged);
        }

        /// <summary>
        /// Only reacts when the column becomes hidden; showing a column again does nothing here.
        /// </summary>
        private void OnColumnVisibleChanged(object sender, EventArgs e)
        {
            var column = sender as TreeListColumn;
            if (!column.Visible)
            {
                RemoveColumnAddExpenses(column, document);
            }
        }

        /// <summary>
        /// Removes an expense column and wipes the matching expense. The document's visibility flag
        /// is cleared, its title emptied and the value set to null on every product. A field name
        /// outside AdditionalExpenses..AdditionalExpenses9 only removes the column.
        /// </summary>
        private void RemoveColumnAddExpenses(TreeListColumn column, Domain.Models.Vsklad.Document document)
        {
            Cursor = Cursors.Wait;
            ThreadUtils.ProcessMessage();

            // The column is removed before the data update. The per-product loops then run inside
            // BeginDataUpdate/EndDataUpdate, so the grid does not refresh once per product.
            tree.Columns.Remove(column);
            tree.BeginDataUpdate();
            try
            {
                switch (column.FieldName)
                {
                    case "AdditionalExpenses":
                        document.VisibleAddExpenses = false;
                        document.TitleAddExpenses = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses = null;
                        break;

                    case "AdditionalExpenses1":
                        document.VisibleAddExpenses1 = false;
                        document.TitleAddExpenses1 = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses1 = null;
                        break;

                    case "AdditionalExpenses2":
                        document.VisibleAddExpenses2 = false;
                        document.TitleAddExpenses2 = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses2 = null;
                        break;

                    case "AdditionalExpenses3":
                        document.VisibleAddExpenses3 = false;
                        document.TitleAddExpenses3 = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses3 = null;
                        break;

                    case "AdditionalExpenses4":
                        document.VisibleAddExpenses4 = false;
                        document.TitleAddExpenses4 = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses4 = null;
                        break;

                    case "AdditionalExpenses5":
                        document.VisibleAddExpenses5 = false;
                        document.TitleAddExpenses5 = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses5 = null;
                        break;

                    case "AdditionalExpenses6":
                        document.VisibleAddExpenses6 = false;
                        document.TitleAddExpenses6 = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses6 = null;
                        break;

                    case "AdditionalExpenses7":
                        document.VisibleAddExpenses7 = false;
                        document.TitleAddExpenses7 = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses7 = null;
                        break;

                    case "AdditionalExpenses8":
                        document.VisibleAddExpenses8 = false;
                        document.TitleAddExpenses8 = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses8 = null;
                        break;

                    case "AdditionalExpenses9":
                        document.VisibleAddExpenses9 = false;
                        document.TitleAddExpenses9 = "";
                        foreach (var product in document.Products)
                            product.AdditionalExpenses9 = null;
                        break;
                }

            }
            finally
            {
                tree.EndDataUpdate();
                Cursor = Cursors.Arrow;
            }

            // Totals and cells are recalculated after the values are nulled. The owner then
            // refreshes its add-expenses button, because this expense slot is now free again.
            tree.RefreshData();

            if (this.VskladGTDDocument != null)
                this.VskladGTDDocument.RefreshAddExpensesButton();
        }

        /// <summary>
        /// Creates, configures and appends one expense column and returns it. The caller decides
        /// when the column is needed, based on the visibility flag or on the user adding an
        /// expense.
        /// </summary>
        private TreeListColumn AddAdditionalExpensesColumn(Domain.Models.Vsklad.Document document, Domain.Enum.VskladParameterType parameter)
        {
            TreeListColumn column = new TreeListColumn();

            SetParamAddExpensesColumn(document, column, parameter);
            tree.Columns.Add(column);

            return column;
        }

        /// <summary>
        /// Rebuilds the expense columns from scratch: all existing clmAdditionalExpenses* columns
        /// are removed, then one is added for each set VisibleAddExpensesN flag, in slot order 0 to
        /// 9. BeginInit/EndInit batch the column changes.
        /// </summary>
        private void CreateAdditionalExpensesColumns(Domain.Models.Vsklad.Document document)
        {
            ((System.ComponentModel.ISupportInitialize)(this.tree)).BeginInit();
            try
            {
                // ToList snapshots the matches, because removing from tree.Columns while
                // enumerating it directly would throw.
                foreach (TreeListColumn column in tree.Columns.Where(c => c.Name != null && c.Name.StartsWith("clmAdditionalExpenses")).ToList())
                    tree.Columns.Remove(column);

                if (document.VisibleAddExpenses)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses);

                if (document.VisibleAddExpenses1)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses1);

                if (document.VisibleAddExpenses2)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses2);

                if (document.VisibleAddExpenses3)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses3);

                if (document.VisibleAddExpenses4)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses4);

                if (document.VisibleAddExpenses5)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses5);

                if (document.VisibleAddExpenses6)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses6);

                if (document.VisibleAddExpenses7)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses7);

                if (document.VisibleAddExpenses8)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses8);

                if (document.VisibleAddExpenses9)
                    AddAdditionalExpensesColumn(document, Domain.Enum.VskladParameterType.AdditionalExpenses9);
            }
            finally
            {
                ((System.ComponentModel.ISupportInitialize)(this.tree)).EndInit();
            }
        }

        /// <summary>
        /// Builds a cell template from a XAML string. Doubled braces survive String.Format as
        /// single braces. For example, path RowData.Row.AdditionalExpenses3 with 2 decimals gives
        /// EditValue="{Binding Path=RowData.Row.AdditionalExpenses3}" and MaxDecimalCount="2". The
        /// editor allows null and at most 31 characters.
        /// </summary>
        private DataTemplate CreateNumericEditCellTemplate(string pathBinding, int maxDecimalCount)
        {
            string xaml = String.Format(@"<DataTemplate>
                            <Grid>
                                <common:VNumericEdit Name=""PART_Editor"" EditValue=""{{Binding Path={0}}}"" MaxLength=""31"" MaxDecimalCount=""{1}"" AllowNullInput=""True"" />
                            </Grid>
                        </DataTemplate>", pathBinding, maxDecimalCount);

            // The parser context maps the default and x prefixes to the standard WPF namespaces,
            // and the common prefix to DALRETRO.CommonControls in the DALRETRO assembly, where
            // VNumericEdit and VIntEdit are resolved.
            var context = new System.Windows.Markup.ParserContext();
            context.XamlTypeMapper = new System.Windows.Markup.XamlTypeMapper(new string[0]);
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("common", "clr-namespace:DALRETRO.CommonControls;assembly=DALRETRO");

            return (DataTemplate)XamlParse(xaml, context);
        }

        /// <summary>
        /// Same construction as the numeric template, but with an integer editor and no decimal or
        /// length settings.
        /// </summary>
        private DataTemplate CreateIntEditCellTemplate(string pathBinding)
        {
            string xaml = String.Format(@"<DataTemplate>
                            <Grid>
                                <common:VIntEdit Name=""PART_Editor"" EditValue=""{{Binding Path={0}}}"" AllowNullInput=""True"" />
                            </Grid>
                        </DataTemplate>", pathBinding);

            var context = new System.Windows.Markup.ParserContext();
            context.XamlTypeMapper = new System.Windows.Markup.XamlTypeMapper(new string[0]);
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("common", "clr-namespace:DALRETRO.CommonControls;assembly=DALRETRO");

            return (DataTemplate)XamlParse(xaml, context);
        }

        /// <summary>
        /// Encodes the XAML text as UTF-8 into a memory stream and loads it with the given parser
        /// context; the caller casts the result to DataTemplate.
        /// </summary>
        private object XamlParse(string xamlText, System.Windows.Markup.ParserContext parserContext)
        {
            return System.Windows.Markup.XamlReader.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xamlText)), parserContext);
        }

        /// <summary>
        /// Rebuilds the user-defined field columns for the current document. Any previous
        /// userField* columns are removed first so reloading does not duplicate them.
        /// </summary>
        private void CreateUserFields()
        {
            tree.BeginInit();
            try
            {
                foreach (TreeListColumn column in tree.Columns.Where(c => c.Name != null && c.Name.StartsWith("userField")).ToList())
                    tree.Columns.Remove(column);

                // Runs only once per document, while the user-field settings are still null. It
                // initialises the field types from UserFieldsInfo and gives every product a
                // user-fields object loaded from its stored XML.
                if (document.VskladUserFields.UserFieldSettings == null)
                {
                    document.VskladUserFields.InitType(document.UserFieldsInfo);

                    // Products are copied out, the collection cleared and then refilled ordered by
                    // DTProductNumber and then SpecificationProductNumber. The collection is
                    // therefore reordered as well as initialised.
                    var tempProducts = new List<Product>(document.Products);
                    document.Products.Clear();
                    foreach (var p in tempProducts.OrderBy(a => a.DTProductNumber).ThenBy(a => a.SpecificationProductNumber))
                    {
                        p.Document = document;
                        var xml = p.UserFieldsXml;
                        p.UserFieldsObject = document.VskladUserFields.CreateObject();
                        document.VskladUserFields.LoadObjectFromXml(p.UserFieldsObject, xml);
                        document.Products.Add(p);
                    }
                    // The rebuild only loads existing data, so the change flag is reset and the
                    // document does not appear edited just because it was opened.
                    document.IsChanged = false;
                }

                foreach (var uf in document.VskladUserFields.UserFieldSettings)
                {
                    // Columns bind through the nested path UserFieldsObject.FieldName. Bool and
                    // DateTime use stock editors, numeric types use the custom templates, and
                    // String or any unlisted type keeps the grid's default editor.
                    var column = new TreeListColumn() { Name = "userField" + uf.FieldName, FieldName = "UserFieldsObject." + uf.FieldName, Header = uf.Caption };
                    switch (uf.FieldType)
                    {

                        case VskladUserFieldType.Bool:
                            column.EditSettings = new DevExpress.Xpf.Editors.Settings.CheckEditSettings();
                            break;

                        case VskladUserFieldType.DateTime:
                            column.EditSettings = new DevExpress.Xpf.Editors.Settings.DateEditSettings();
                            break;

                        case VskladUserFieldType.Double:
                        case VskladUserFieldType.Decimal:
                            // Double and Decimal fields share the numeric template, using the
                            // field's own MaxDecimalCount.
                            column.CellTemplate = CreateNumericEditCellTemplate("RowData.Row.UserFieldsObject." + uf.FieldName, uf.MaxDecimalCount);
                            break;

                        case VskladUserFieldType.Int:
                            column.CellTemplate = CreateIntEditCellTemplate("RowData.Row.UserFieldsObject." + uf.FieldName);
                            break;

                        case VskladUserFieldType.String:
                        default:
                            break;
                    }

                    tree.Columns.Add(column);
                }
            }
            finally
            {
                tree.EndInit();
            }
        }


        /// <summary>
        /// Filled by SetData's deferred callback and null before it. Totals, navigation and
        /// allocation read these lists, so they only give results once a document has been loaded.
        /// </summary>
        private ObservableCollection<Product> products = null;
        private List<Product> dtProducts = null;
        private List<Product> specProducts = null;

        /// <summary>
        /// Navigation order over all product rows, rebuilt on each SetData. It is created once and
        /// cleared rather than replaced.
        /// </summary>
        private List<Product> sortedProducts = new List<Product>();

        /// <summary>
        /// Returns the live list itself, so callers see later rebuilds and must not modify it.
        /// </summary>
        public List<Product> SortedProducts
        {
            get { return sortedProducts; }
        }


        #region Подсчет итогов

        /// <summary>
        /// Registers a custom total for each expense slot and each monetary or weight field. All
        /// items use SummaryItemType.Custom, so view_CustomSummary supplies their values instead of
        /// the grid adding up visible rows.
        /// </summary>
        private void ReCreateTotalSummary()
        {
            tree.TotalSummary.Clear();
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses1", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses2", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses3", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses4", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses5", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses6", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses7", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses8", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "AdditionalExpenses9", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "Brutto", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "Netto", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "InvoiceCost", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "InvoiceCostNat", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "CustomsCost", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "StatisticalCost", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "PaymentSbor", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "PaymentDuty", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "PaymentExcise", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "PaymentNDS", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "PaymentSafeDuty", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "PaymentAntidemping", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "PaymentSpecial", SummaryType = DevExpress.Data.SummaryItemType.Custom });
            tree.TotalSummary.Add(new TreeListSummaryItem() { FieldName = "CostPrice", SummaryType = DevExpress.Data.SummaryItemType.Custom });
        }

        /// <summary>
        /// Per-field running totals. Each is recomputed from scratch in the Start phase of its
        /// summary and then handed to the grid during Calculate.
        /// </summary>
        decimal? sumBrutto = new decimal?(0), sumNetto = new decimal?(0);
        decimal? sumInvoiceCost = new decimal?(0), sumInvoiceCostNat = new decimal?(0);
        decimal? sumCustomsCost = new decimal?(0), sumStatisticalCost = new decimal?(0);
        decimal? sumPaymentSbor = new decimal?(0), sumPaymentDuty = new decimal?(0);
        decimal? sumPaymentExcise = new decimal?(0), sumPaymentNDS = new decimal?(0);
        decimal? sumPaymentSafeDuty = new decimal?(0), sumPaymentAntidemping = new decimal?(0);
        decimal? sumPaymentSpecial = new decimal?(0);

        decimal? sumAdditionalExpenses = new decimal?(0);
        decimal? sumAdditionalExpenses1 = new decimal?(0);
        decimal? sumAdditionalExpenses2 = new decimal?(0);
        decimal? sumAdditionalExpenses3 = new decimal?(0);
        decimal? sumAdditionalExpenses4 = new decimal?(0);
        decimal? sumAdditionalExpenses5 = new decimal?(0);
        decimal? sumAdditionalExpenses6 = new decimal?(0);
        decimal? sumAdditionalExpenses7 = new decimal?(0);
        decimal? sumAdditionalExpenses8 = new decimal?(0);
        decimal? sumAdditionalExpenses9 = new decimal?(0);

        /// <summary>
        /// For each summary, Start computes the sum once over a fixed list, and Calculate assigns
        /// it as the total. The result is therefore independent of filtering and of the tree's
        /// parent/child duplication.
        /// </summary>
        private void view_CustomSummary(object sender, TreeListCustomSummaryEventArgs e)
        {
            if (e.SummaryItem.FieldName == "AdditionalExpenses")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    // Expense totals come from specification rows only, since allocation writes
                    // expenses there. LINQ Sum over decimal? skips nulls, so values 10, null and
                    // 5.5 give 15.5, and an empty or all-null list gives 0.
                    sumAdditionalExpenses = specProducts.Sum(p => p.AdditionalExpenses);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses;
                }
            }
            else if (e.SummaryItem.FieldName == "AdditionalExpenses1")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumAdditionalExpenses1 = specProducts.Sum(p => p.AdditionalExpenses1);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses1;
                }
            }
            else if (e.SummaryItem.FieldName == "AdditionalExpenses2")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumAdditionalExpenses2 = specProducts.Sum(p => p.AdditionalExpenses2);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses2;
                }
            }
            else if (e.SummaryItem.FieldName == "AdditionalExpenses3")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumAdditionalExpenses3 = specProducts.Sum(p => p.AdditionalExpenses3);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses3;
                }
            }
            else if (e.SummaryItem.FieldName == "AdditionalExpenses4")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumAdditionalExpenses4 = specProducts.Sum(p => p.AdditionalExpenses4);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses4;
                }
            }
            else if (e.SummaryItem.FieldName == "AdditionalExpenses5")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumAdditionalExpenses5 = specProducts.Sum(p => p.AdditionalExpenses5);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses5;
                }
            }
            else if (e.SummaryItem.FieldName == "AdditionalExpenses6")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumAdditionalExpenses6 = specProducts.Sum(p => p.AdditionalExpenses6);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses6;
                }
            }
            else if (e.SummaryItem.FieldName == "AdditionalExpenses7")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumAdditionalExpenses7 = specProducts.Sum(p => p.AdditionalExpenses7);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses7;
                }
            }
            else if (e.SummaryItem.FieldName == "AdditionalExpenses8")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumAdditionalExpenses8 = specProducts.Sum(p => p.AdditionalExpenses8);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses8;
                }
            }
            else if (e.SummaryItem.FieldName == "AdditionalExpenses9")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumAdditionalExpenses9 = specProducts.Sum(p => p.AdditionalExpenses9);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumAdditionalExpenses9;
                }
            }
            else if (e.SummaryItem.FieldName == "Brutto")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    // Weight, cost and payment totals come from declaration and declaration-total
                    // rows (dtProducts), not from specification rows.
                    sumBrutto = dtProducts.Sum(p => p.Brutto);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumBrutto;
                }
            }
            else if (e.SummaryItem.FieldName == "Netto")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumNetto = dtProducts.Sum(p => p.Netto);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumNetto;
                }
            }
            else if (e.SummaryItem.FieldName == "InvoiceCost")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumInvoiceCost = dtProducts.Sum(p => p.InvoiceCost);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumInvoiceCost;
                }
            }
            else if (e.SummaryItem.FieldName == "InvoiceCostNat")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumInvoiceCostNat = dtProducts.Sum(p => p.InvoiceCostNat);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumInvoiceCostNat;
                }
            }
            else if (e.SummaryItem.FieldName == "CustomsCost")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumCustomsCost = dtProducts.Sum(p => p.CustomsCost);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumCustomsCost;
                }
            }
            else if (e.SummaryItem.FieldName == "StatisticalCost")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumStatisticalCost = dtProducts.Sum(p => p.StatisticalCost);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumStatisticalCost;
                }
            }
            else if (e.SummaryItem.FieldName == "PaymentSbor")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumPaymentSbor = dtProducts.Sum(p => p.PaymentSbor);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumPaymentSbor;
                }
            }
            else if (e.SummaryItem.FieldName == "PaymentDuty")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumPaymentDuty = dtProducts.Sum(p => p.PaymentDuty);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumPaymentDuty;
                }
            }
            else if (e.SummaryItem.FieldName == "PaymentExcise")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumPaymentExcise = dtProducts.Sum(p => p.PaymentExcise);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumPaymentExcise;
                }
            }
            else if (e.SummaryItem.FieldName == "PaymentNDS")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumPaymentNDS = dtProducts.Sum(p => p.PaymentNDS);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumPaymentNDS;
                }
            }
            else if (e.SummaryItem.FieldName == "PaymentSafeDuty")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumPaymentSafeDuty = dtProducts.Sum(p => p.PaymentSafeDuty);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumPaymentSafeDuty;
                }
            }
            else if (e.SummaryItem.FieldName == "PaymentAntidemping")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumPaymentAntidemping = dtProducts.Sum(p => p.PaymentAntidemping);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumPaymentAntidemping;
                }
            }
            else if (e.SummaryItem.FieldName == "PaymentSpecial")
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    sumPaymentSpecial = dtProducts.Sum(p => p.PaymentSpecial);
                }
                else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    e.TotalValue = sumPaymentSpecial;
                }
            }
        }
        #endregion

        /// <summary>
        /// Raised, with this control as sender, whenever the view's focused row changes, so the
        /// host can follow FocusedProduct.
        /// </summary>
        public event EventHandler FocusedRowChanged;

        /// <summary>
        /// Null when nothing is focused or when the focused row is not a Product.
        /// </summary>
        public Product FocusedProduct
        {
            get
            {
                return view.FocusedRow as Product;
            }
        }

        private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (this.FocusedRowChanged != null)
                this.FocusedRowChanged(this, new EventArgs());
        }

        /// <summary>
        /// Every decimal or nullable decimal column is displayed through VNumericEdit's converter
        /// and formatter, so read-only cells look the same as cells shown in the numeric editor.
        /// </summary>
        private void view_CustomColumnDisplayText(object sender, TreeListCustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldType == typeof(decimal?) || e.Column.FieldType == typeof(decimal))
                e.DisplayText = DALRETRO.CommonControls.VNumericEdit.GetFormatedText(DALRETRO.CommonControls.VNumericEdit.GetDecimalValue(e.Value, true));
        }

        public TreeListControl TreeListControl
        {
            get { return tree; }
        }

        /// <summary>
        /// Expands every ancestor first so the node is visible, then focuses it. With
        /// isExpandChilds set, the node's whole subtree is expanded too. A null node is ignored.
        /// </summary>
        public void NavigateToNode(TreeListNode node, bool isExpandChilds = false)
        {
            if (node != null)
            {
                for (TreeListNode n = node.ParentNode; n != null; n = n.ParentNode)
                    n.IsExpanded = true;

                view.FocusedNode = node;

                if (isExpandChilds)
                    ExpandChilds(node);
            }
        }
        
        /// <summary>
        /// Recursive depth-first expansion of a node and all its descendants.
        /// </summary>
        private void ExpandChilds(TreeListNode node)
        {
            if (node == null)
                return;

            node.IsExpanded = true;

            foreach (TreeListNode childNode in node.Nodes)
                ExpandChilds(childNode);
        }

        /// <summary>
        /// Searches forward for the next cell whose parameter status equals status. Rows are walked
        /// in sortedProducts order and columns by VisibleIndex. With no focused cell, the search
        /// starts from the first product and first column. When the end is reached and counter is
        /// 0, it focuses the first cell and searches once more with counter 1, so the search wraps
        /// at most once and cannot recurse forever.
        /// </summary>
        public void MoveNextStatus(int counter, VskladParameterStatus status)
        {
            ColumnBase currentColumn = view.FocusedColumn;
            Product currentRow = view.FocusedRow as Product;

            if (currentColumn == null)
                currentColumn = GetFirstColumn();

            if (currentRow == null)
                currentRow = GetFirstProduct();

            if (currentColumn == null || currentRow == null)
                return;

            // On the starting row the column is advanced before any check, so the focused cell
            // itself is never reported as the next match.
            Product firstRow = currentRow;
            while (currentRow != null)
            {
                while (currentColumn != null)
                {
                    if (currentRow == firstRow)
                    {
                        currentColumn = GetNextColumn(currentColumn);
                    }
                    else if (currentColumn.VisibleIndex == 0)
                    {
                        if (IsStatus(currentRow, currentColumn, status))
                        {
                            TreeListNode node = view.GetNodeByContent(currentRow);
                            if (node != null)
                            {
                                NavigateToNode(node, false);
                                view.FocusedColumn = currentColumn;
                                return;
                            }
                            currentColumn = GetNextColumn(currentColumn);
                        }
                        else
                        {
                            currentColumn = GetNextColumn(currentColumn);
                        }
                    }
                    else
                    {
                        currentColumn = GetNextColumn(currentColumn);
                    }

                    // A match focuses the row's node and the column and ends the search. If the
                    // product has no node in the view, the search continues.
                    if (currentColumn != null && IsStatus(currentRow, currentColumn, status))
                    {
                        TreeListNode node = view.GetNodeByContent(currentRow);
                        if (node != null)
                        {
                            NavigateToNode(node, false);
                            view.FocusedColumn = currentColumn;
                            return;
                        }
                    }
                }

                // End of the row's columns: move to the next product in navigation order and start
                // again from its first column.
                currentRow = GetNextProduct(currentRow);
                currentColumn = GetFirstColumn();
            }

            // Nothing found after the start. The first product and first column are focused and
            // one more pass is made from there. If that pass finds nothing either, focus stays on
            // the first cell.
            if (products.Count > 0 && counter == 0)
            {
                TreeListNode node = view.GetNodeByContent(GetFirstProduct());
                NavigateToNode(node, false);
                view.FocusedColumn = GetFirstColumn();
                MoveNextStatus(1, status);
            }
        }

        /// <summary>
        /// Backward counterpart of MoveNextStatus. Columns are stepped towards lower VisibleIndex
        /// and rows through GetPrevProduct. With counter 0 the search wraps once to the last
        /// product and last column.
        /// </summary>
        public void MovePrevStatus(int counter, VskladParameterStatus status)
        {
            ColumnBase currentColumn = view.FocusedColumn;
            Product currentRow = view.FocusedRow as Product;

            if (currentColumn == null)
                currentColumn = GetFirstColumn();

            if (currentRow == null)
                currentRow = GetFirstProduct();

            if (currentColumn == null || currentRow == null)
                return;

            // After switching rows, this flag makes the first check use the last column directly
            // instead of stepping past it.
            bool testCurrentColumn = false;
            for (Product product = currentRow; product != null; product = GetPrevProduct(product))
            {
                while (currentColumn != null)
                {
                    if (testCurrentColumn)
                        testCurrentColumn = false;
                    else
                        currentColumn = GetPrevColumn(currentColumn);

                    if (currentColumn != null && IsStatus(currentRow, currentColumn, status))
                    {
                        TreeListNode node = view.GetNodeByContent(currentRow);
                        if (node != null)
                        {
                            NavigateToNode(node, false);
                            view.FocusedColumn = currentColumn;
                            return;
                        }
                    }
                }

                currentRow = GetPrevProduct(currentRow);
                currentColumn = GetLastColumn();
                testCurrentColumn = true;
            }

            if (products.Count > 0 && counter == 0)
            {
                TreeListNode node = view.GetNodeByContent(GetLastProduct());
                NavigateToNode(node, false);
                view.FocusedColumn = GetLastColumn();
                MovePrevStatus(1, status);
            }
        }

        /// <summary>
        /// Maps a column to the product's status for that parameter. Columns not listed here have
        /// no status and always return false, so the navigation skips them.
        /// </summary>
        private bool IsStatus(Product product, ColumnBase column, VskladParameterStatus status)
        {
            if (column == clmBrutto)
                return product.BruttoStatus == status;
            if (column == clmNetto)
                return product.NettoStatus == status;
            if (column == clmInvoiceCost)
                return product.InvoiceCostStatus == status;
            if (column == clmInvoiceCostNat)
                return product.InvoiceCostNatStatus == status;
            if (column == clmPaymentSbor)
                return product.PaymentSborStatus == status;
            if (column == clmPaymentDuty)
                return product.PaymentDutyStatus == status;
            if (column == clmPaymentExcise)
                return product.PaymentExciseStatus == status;
            if (column == clmPaymentNDS)
                return product.PaymentNDSStatus == status;
            if (column == clmPaymentSafeDuty)
                return product.PaymentSafeDutyStatus == status;
            if (column == clmPaymentAntidemping)
                return product.PaymentAntidempingStatus == status;
            if (column == clmPaymentSpecial)
                return product.PaymentSpecialStatus == status;
            if (column == clmCustomsCost)
                return product.CustomsCostStatus == status;
            if (column == clmGoodsQuantity)
                return product.GoodsQuantityStatus == status;
            if (column == clmUnitQualifierCode)
                return product.UnitQualifierCodeStatus == status;
            if (column == clmUnitQualifierName)
                return product.UnitQualifierNameStatus == status;
            if (column == clmProductNumber)
                return product.ProductTitleStatus == status;
            return false;
        }

        #region Вспомогательные функции для навигации

        /// <summary>
        /// Column at visible index 0, or null when the tree has no columns or none is at index 0.
        /// </summary>
        private ColumnBase GetFirstColumn()
        {
            if (!tree.Columns.Any())
                return null;
            return tree.Columns.FirstOrDefault(c => c.VisibleIndex == 0);
        }

        /// <summary>
        /// Column with the highest VisibleIndex; the maximum is computed over all columns, hidden
        /// ones included.
        /// </summary>
        private ColumnBase GetLastColumn()
        {
            if (!tree.Columns.Any())
                return null;
            return tree.Columns.FirstOrDefault(c => c.VisibleIndex == tree.Columns.Max(a => a.VisibleIndex));
        }

        /// <summary>
        /// Returns the column one visible position to the right, or null past the last one, which
        /// ends the column loop in the navigation.
        /// </summary>
        private ColumnBase GetNextColumn(ColumnBase currentColumn)
        {
            return tree.Columns.FirstOrDefault(c => c.VisibleIndex == currentColumn.VisibleIndex + 1);
        }

        /// <summary>
        /// Returns the column whose VisibleIndex is one lower than the current one.
        /// </summary>
        private ColumnBase GetPrevColumn(ColumnBase currentColumn)
        {
            return tree.Columns.FirstOrDefault(c => c.VisibleIndex == currentColumn.VisibleIndex - 1);
        }

        /// <summary>
        /// First and last products follow sortedProducts, not the grid's displayed order; both
        /// return null when no document is loaded or it has no products.
        /// </summary>
        private Product GetFirstProduct()
        {
            if (sortedProducts.Count == 0)
                return null;
            return sortedProducts[0];
        }

        private Product GetLastProduct()
        {
            if (sortedProducts.Count == 0)
                return null;
            return sortedProducts[sortedProducts.Count - 1];
        }

        /// <summary>
        /// Next product in navigation order, or null when the row is not in sortedProducts or is
        /// the last one. Example: in a list of three, the row at index 2 returns null.
        /// </summary>
        private Product GetNextProduct(Product currentRow)
        {
            int index = sortedProducts.IndexOf(currentRow);
            if (index != -1)
            {
                index++;
                if (index < sortedProducts.Count)
                    return sortedProducts[index];
            }
            return null;
        }

        /// <summary>
        /// Previous product in navigation order, or null for the first row or for a row not in
        /// sortedProducts.
        /// </summary>
        private Product GetPrevProduct(Product currentRow)
        {
            int index = sortedProducts.IndexOf(currentRow);
            if (index != -1)
            {
                index--;
                if (index > -1)
                    return sortedProducts[index];
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Supplies the list built in the constructor to the combo editor each time the editor
        /// settings load.
        /// </summary>
        private void isVTOEditSettings_Loaded(object sender, RoutedEventArgs e)
        {
            ((DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings)sender).ItemsSource = vtoDispList;
        }


        #region Работа с доп. расходами

        /// <summary>
        /// Opens the allocation dialog for one expense slot. With addColumn, the slot is new and
        /// gets a default name. Otherwise the existing name is edited and the amount reallocated.
        /// Nothing changes unless the dialog returns true.
        /// </summary>
        public void ShowAllocateAdditionalExpensesWindow(VskladParameterType parameter, bool addColumn)
        {
            string name = addColumn ? VskladContext.GetDefaultNameForAddExpenses(document) 
                : VskladContext.GetAdditionalExpensesName(document, parameter);

            var window = new DALRETRO.Vsklad.VskladAllocateAdditionalExpensesWindow();
            window.Owner = WindowHelper.GetWindow(this);
            window.eAddExpensesTitle.Text = name;
            bool? result = window.ShowDialog();
            if (result == true)
            {
                // An empty amount is treated as 0 and still allocated, which overwrites the slot's
                // values on the specification rows.
                decimal summa = window.eSumma.NumericValue.HasValue ? window.eSumma.NumericValue.Value : 0;
                var mode = window.AllocateAdditionalExpensesMode;
                name = window.eAddExpensesTitle.Text;

                // The name and visibility flag are stored on the document before the column is
                // added. The header binding then shows the new name at once.
                VskladContext.SetAdditionalExpensesName(document, parameter, name);
                VskladContext.SetVisibleAdditionalExpenses(document, parameter, true);

                if (addColumn)
                {
                    AddAdditionalExpensesColumn(document, parameter);

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
                    {
                        // для корректной работы прокрутки доп. расходов надо выждать момент наложения лейаута колонок
                        System.Threading.Thread.Sleep(200);

                        // прокрутить чтобы последняя колонка была крайней правой
                        tree.View.ChangeHorizontalScrollOffsetBy(25000d);
                    }));

                    // Usage metric, counted only when a new expense column is created.
                    Metrics.Inc("cost_add_additional_expenses");
                }

                Cursor = Cursors.Wait;
                ThreadUtils.ProcessMessage();
                // Allocation runs inside a data update so the grid refreshes once. The cursor is
                // restored in finally even if allocation throws.
                tree.BeginDataUpdate();
                try
                {
                    // The amount is spread over specification rows only, which is why the expense
                    // totals in view_CustomSummary sum specProducts.
                    VskladContext.AllocateAdditionalExpenses(specProducts, summa, mode, parameter);
                }
                finally
                {
                    tree.EndDataUpdate();
                    Cursor = Cursors.Arrow;
                }

                tree.RefreshData();

                // Payments depend on the allocated expenses, so the owner recomputes them after
                // every successful allocation.
                if (this.VskladGTDDocument != null)
                    this.VskladGTDDocument.AllocatePayments();
            }
        }

        /// <summary>
        /// Clicking the total of any expense column reopens the allocation dialog for that slot.
        /// The column's FieldName is mapped back to its parameter. Clicks on other totals are
        /// ignored.
        /// </summary>
        private void TextBlockTotalSummary_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            GridColumnData columnData = (GridColumnData)((TextBlock)sender).Tag;

            if (columnData.Column.FieldName == "AdditionalExpenses" ||
                columnData.Column.FieldName == "AdditionalExpenses1" ||
                columnData.Column.FieldName == "AdditionalExpenses2" ||
                columnData.Column.FieldName == "AdditionalExpenses3" ||
                columnData.Column.FieldName == "AdditionalExpenses4" ||
                columnData.Column.FieldName == "AdditionalExpenses5" ||
                columnData.Column.FieldName == "AdditionalExpenses6" ||
                columnData.Column.FieldName == "AdditionalExpenses7" ||
                columnData.Column.FieldName == "AdditionalExpenses8" ||
                columnData.Column.FieldName == "AdditionalExpenses9")
            {
                // Pending cell edits are committed first so the allocation works on the values the
                // user has just typed.
                view.CommitEditing();

                var param = VskladContext.GetParameterByAdditionalExpensesName(columnData.Column.FieldName);
                ShowAllocateAdditionalExpensesWindow(param, false);
            }
        }

        #endregion

        /// <summary>
        /// Переопределил фильтр строк
        /// </summary>        
        private void view_CustomNodeFilter(object sender, TreeListNodeFilterEventArgs e)
        {
            // Критерии фильтрации берем из DataControl
            var value = view.DataControl.FilterCriteria;
            // With no filter criteria set, the node is left to the grid's default handling.
            if (value == null)
                return;

            // The node's object is tested against the current criteria using its type's property
            // descriptors. When it matches, all its ancestors are expanded so a matching child row
            // can be seen.
            if (new ExpressionEvaluator(TypeDescriptor.GetProperties(e.Node.Content.GetType()), value, false).Fit(e.Node.Content))
                MakeNodeVisible(e.Node); // если условию удовлетворяет дочерний узел открываем и родительский
        }

        /// <summary>
        /// Рекурсивно разворачиваю родителей
        /// </summary>        
        private static void MakeNodeVisible(TreeListNode node)
        {
            // родитель корневого уже не нужно разворачивать
            if (node.ParentNode == null) return;

            node.ParentNode.IsExpanded = true;
            MakeNodeVisible(node.ParentNode);
        }

        /// <summary>
        /// Clears every filter on the tree, not only the auto-filter row.
        /// </summary>
        public void ClearAutoFilterRow()
        {
            tree.FilterString = String.Empty;
        }

        private void View_CellValueChanging(object sender, TreeListCellValueChangedEventArgs e)
        {
            // статус ОС был протерян после того как приходит пустая строка в результат получения кода статус таможни при запросе декларации
            // теперь после заполнения статуса ОС выполняем PostEditor для блокировки статуса
            if ((e.Column != null) && (e.Column.FieldName == "OS"))
                ((TreeListView)sender).PostEditor();
        }

        /// <summary>
        /// Opens the details window for the focused row. A row with an empty or zero quantity is
        /// refused with a warning. A confirmed dialog triggers payment reallocation on the owner.
        /// </summary>
        private void miDetails_Click(object sender, RoutedEventArgs e)
        {
            // The menu item is only enabled for a focused specification product (see
            // ContextMenu_Opened), so FocusedRow is expected to be a Product here.
            Product product = (Product)view.FocusedRow;

            if (!product.GoodsQuantity.HasValue || product.GoodsQuantity.Value == 0)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "На выбранном товаре не заполнено количество.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var detailsWindow = new DetailsWindow(document, product, this);
            detailsWindow.Owner = WindowHelper.GetWindow(this);
            bool? result = detailsWindow.ShowDialog();
            if (result == true && this.VskladGTDDocument != null)
                this.VskladGTDDocument.AllocatePayments();
        }

        /// <summary>
        /// Enables Details only when a row is focused and it is a specification product; all other
        /// row types get a disabled item.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            miDetails.IsEnabled = view.FocusedRow != null && ((Product)view.FocusedRow).ProductType == VskladProductType.SpecificationProduct;
        }

        /// <summary>
        /// Numbers child rows 1, 2, 3 and so on in collection order, but only when a
        /// SequentialNumber column exists. Rows with a ParentKey are numbered and root rows are
        /// skipped. Example: root DT, spec A, spec B gives A=1 and B=2, and the root keeps its old
        /// value.
        /// </summary>
        private void InitSequentialNumber()
        {
            if (tree.Columns.FirstOrDefault(a => a.FieldName == "SequentialNumber") != null)
            {
                try
                {
                    // Numbering happens inside a data update, so the grid refreshes once after all
                    // rows are numbered rather than once per row.
                    tree.BeginDataUpdate();
                    int count = 1;
                    foreach (var e in products.Where(a => a.ParentKey.HasValue))
                    {
                        e.SequentialNumber = count;
                        count++;
                    }
                }
                finally
                {
                    tree.EndDataUpdate();
                }
            }
        }
    }
}
