/*
 * Shows the product catalog in a DevExpress grid that loads rows in the background, and lets the
 * user add, edit, delete, clear, copy and report on entries. The constructor builds the fixed and
 * user-defined columns, restores the saved grid layout and enables buttons from license checks.
 * The Loaded handler then creates the query and the instant-feedback data source and binds the
 * grid to it. Each change is written through productCatalogContext, after which the data source is
 * refreshed and focus is restored by ID. Row IDs are read through GetIdByRowHandle, which waits
 * until the row has loaded. The layout is saved again when the window unloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Data.Async.Helpers;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.ServerMode;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Reports;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Helpers;
using DALRETRO.Report;
namespace DALRETRO.Spr
{
    using ProductCatalog = DALRETRO.Domain.Models.Catalogs.ProductCatalog;
    public partial class NomenclatureWindow : DXWindow
    {
        /// <summary>
        /// Catalog context used for every read, write, delete and clear in this window; it is
        /// obtained once in the constructor.
        /// </summary>
        private readonly ProductCatalogContext productCatalogContext;

        /// <summary>
        /// Query over all catalog entries, assigned in the Loaded handler and used as the data
        /// source's queryable source.
        /// </summary>
        private System.Linq.IQueryable<Domain.Models.Catalogs.ProductCatalog> products;

        /// <summary>
        /// Stays null until DXWindow_Loaded runs, so every handler that calls Refresh on it depends
        /// on Loaded having happened first.
        /// </summary>
        private EntityInstantFeedbackDataSource entityInstantFeedbackDataSource;

        public NomenclatureWindow()
        {
            InitializeComponent();

            WindowHelper.SetSmallIcon(this);

            // Columns are built before anything else because CreateColumns ends by restoring the
            // saved layout, which can only apply to columns that already exist.
            this.CreateColumns();

            InitColumnMenu(this.view);

            this.productCatalogContext = Context.GetProductCatalogContext();

            // The filter tip stays visible unless the user has turned it off; VTip_CloseTip
            // records that choice.
            if (!Context.SessionManager.UserSettingsManager.TipsSettings.IsVisibleFilterTip)
            {
                this.vTip.Visibility = Visibility.Collapsed;
            }

            // Saving on Unloaded pairs with the RestoreLayout call in CreateColumns, so column
            // order and widths carry over to the next time the window opens.
            this.Unloaded += (s, e) =>
            {
                GridHelper.SaveLayout(GridLayoutView.NomenclatureSpr, this.grid);
            };

            Context.SessionManager.Catalogs.ManufacturerCatalog.Reload();

            // These license checks only set the buttons' initial state; the add, edit, delete and
            // clear handlers also ask EditSprChecker at click time and return early if it refuses.
            bAdd.IsEnabled = Context.AllowLic(LicItem.Spr, LicOper.Add);
            bEdit.IsEnabled = Context.AllowLic(LicItem.Spr, LicOper.Edit);
            bDelete.IsEnabled = Context.AllowLic(LicItem.Spr, LicOper.Delete);

            this.bCopyProducts.IsEnabled = Context.AllowLic(LicItem.Spr, LicOper.CopyProduct);
        }

        /// <summary>
        /// Removes grouping, sorting, best-fit and search-panel entries from the column header
        /// menu. Each action removes one built-in menu item, matched by its ItemName string.
        /// </summary>
        private static void InitColumnMenu(TableView aView)
        {
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemClearGrouping" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemGroupBox" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemGroupColumn" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemGroupSummaryEditor" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemUnGroupColumn" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "SearchPanel" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemSortAscending" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemSortDescending" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "BestFit" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "BestFitColumns" });
            aView.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemClearSorting" });
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeButton(this);

            // Only builds the query here; the instant-feedback source below runs it and fetches
            // rows in the background.
            this.products = this.productCatalogContext.GetAllProductCatalog();

            // KeyExpression "ID" makes the entity's ID the row key, which FocusRow and
            // GetIdByRowHandle rely on when they look rows up or read values by the "ID" field.
            this.entityInstantFeedbackDataSource = new EntityInstantFeedbackDataSource()
            {
                KeyExpression = "ID",
                QueryableSource = this.products,
                AreSourceRowsThreadSafe = true
            };

            // The grid binds to the source's Data object rather than the query, so rows can appear
            // as they load and unloaded cells read as NotLoadedObject.
            this.grid.ItemsSource = this.entityInstantFeedbackDataSource.Data;

            // Sets the count shown at load time; later changes arrive through
            // grid_PropertyChanged.
            this.RefreshCountRows();
            this.grid.RefreshData();
        }



        /// <summary>
        /// Maps one ParameterType to a grid column with a fixed field name, width and control name,
        /// then sets the header from the enum's description. For example, Manufacturer binds
        /// ManufacturerID and shows the manufacturer's name through a combo-box lookup.
        /// </summary>
        private GridColumn CreateColumn(ParameterType fieldType)
        {
            GridColumn column = new GridColumn();

            switch (fieldType)
            {
                case ParameterType.ArticleDT:
                    column.FieldName = "ArticleDT";
                    column.Width = 120;
                    column.Name = "clmArticleDT";
                    break;
                case ParameterType.Article:
                    column.FieldName = "Article";
                    column.Width = 120;
                    column.Name = "clmArticle";
                    break;
                case ParameterType.Manufacturer:
                    column.FieldName = "ManufacturerID";
                    column.Width = 120;
                    column.Name = "clmManufacturer";
                    // The combo box turns the stored ManufacturerID into a display name by
                    // matching it against each manufacturer's ID and showing
                    // ManufacturerName.Name.
                    column.EditSettings = new ComboBoxEditSettings
                    {
                        ItemsSource = Context.SessionManager.Catalogs.ManufacturerCatalog.GetManufacturers(),
                        DisplayMember = "ManufacturerName.Name",
                        ValueMember = "ID"
                    };
                    break;
                case ParameterType.ProductModel:
                    column.FieldName = "Model";
                    column.Width = 120;
                    column.Name = "clmModel";
                    break;
                case ParameterType.ProductBrand:
                    column.FieldName = "Brand";
                    column.Width = 120;
                    column.Name = "clmBrand";
                    break;
                case ParameterType.Trademark:
                    column.FieldName = "Trademark";
                    column.Width = 120;
                    column.Name = "clmTrademark";
                    break;
                case ParameterType.Name:
                    column.FieldName = "Name";
                    column.Width = 250;
                    column.Name = "clmName";
                    break;
                case ParameterType.TnvedCode:
                    column.FieldName = "TnvedCode";
                    column.Width = 90;
                    column.Name = "clmTnvedCode";
                    // The cell template comes from the grid's resources; FindResource throws if no
                    // resource has that key.
                    column.CellTemplate = (DataTemplate) (this.grid.FindResource("tnvedTemplate"));
                    break;
                case ParameterType.DopCode:
                    column.FieldName = "DopCode";
                    column.Width = 70;
                    column.Name = "clmDopCode";
                    column.CellTemplate = (DataTemplate) (this.grid.FindResource("dopCodeTemplate"));
                    break;
                case ParameterType.GoodyName:
                    column.FieldName = "GoodyName";
                    column.Width = 250;
                    column.Name = "clmGoodyName";
                    break;
                default:
                    // Any ParameterType without a case above is rejected, so a new type needs its
                    // own case before CreateColumns can request it.
                    throw new Exception("Неопределен тип параметра.");
            }

            column.Header = Domain.Enumerations.GetEnumDescription(fieldType);
            return column;
        }

        /// <summary>
        /// The order of these calls is the default column order, used whenever no saved layout
        /// overrides it.
        /// </summary>
        private void CreateColumns()
        {
            this.grid.Columns.Add(this.CreateColumn(ParameterType.Article));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.Manufacturer));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.ArticleDT));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.TnvedCode));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.DopCode));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.Name));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.GoodyName));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.ProductModel));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.ProductBrand));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.Trademark));

            // Each user field binds through the UserFieldsObject path. For a field named Color the
            // column gets FieldName "UserFieldsObject.Color" and Name "clmColor". Automatic
            // filtering is turned off for these columns.
            var userFields = Context.GetUserFields();
            foreach (UserFieldSettings userField in userFields)
            {
                var column = new GridColumn()
                {
                    FieldName = "UserFieldsObject." + userField.FieldName,
                    Name = "clm" + userField.FieldName,
                    Header = userField.Caption,
                    Width = 120,
                    AllowAutoFilter = false
                };

                // Bool fields get a check box and DateTime fields a date editor; every other type
                // keeps the grid's default text editor.
                if (userField.FieldType == UserColumnType.Bool)
                {
                    column.EditSettings = new CheckEditSettings();
                }
                else if (userField.FieldType == UserColumnType.DateTime)
                {
                    column.EditSettings = new DateEditSettings();
                }

                this.grid.Columns.Add(column);
            }

            // Restoring runs last so that the saved layout covers the user-field columns as well
            // as the fixed ones.
            GridHelper.RestoreLayout(GridLayoutView.NomenclatureSpr, this.grid);
        }

        /// <summary>
        /// A new empty entry is edited in a modal dialog. It is saved only when the dialog returns
        /// true; the source is then refreshed and the grid moves to the new entry by its ID.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            if (!EditSprChecker.CheckAllowEditSpr(this))
            {
                return;
            }

            ProductCatalog product = new ProductCatalog();

            Window window = new EditNomenclatureWindow(product, true);
            window.Owner = this;
            window.Title = "Новая запись";

            bool? dialogResult = window.ShowDialog();

            if (dialogResult == true)
            {
                this.productCatalogContext.SaveProductCatalogByID(product);
                this.entityInstantFeedbackDataSource.Refresh();
                this.FocusRow(product.ID);
            }
        }

        private void bEdit_Click(object sender, RoutedEventArgs e)
        {
            if (!EditSprChecker.CheckAllowEditSpr(this))
            {
                return;
            }

            // Editing needs a focused data row; otherwise a warning is shown and nothing opens.
            if (!this.grid.IsValidRowHandle(view.FocusedRowHandle))
            {
                DXMessageBox.Show(this, "Выберите запись.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The dialog edits the row object taken from the grid, and the same object is saved if
            // the user confirms.
            ProductCatalog product = this.GetFocusedProduct();
            Window window = new EditNomenclatureWindow(product, true);
            window.Title = "Правка";
            window.Owner = this;

            bool? dialogResult = window.ShowDialog();

            if (dialogResult == true)
            {
                // Unlike the add path, the edit path marks the entity Modified before it is passed
                // to SaveProductCatalogByID.
                product.State = Domain.Models.PersistentState.Modified;
                this.productCatalogContext.SaveProductCatalogByID(product);
                this.entityInstantFeedbackDataSource.Refresh();
                this.FocusRow(product.ID);
            }
        }

        /// <summary>
        /// Looks up the row whose ID matches. Because the grid loads asynchronously, FindRowByValue
        /// is also given the FocusRow(object) overload as a callback, which moves focus once the
        /// lookup finishes. If the returned handle is already valid, focus moves at once.
        /// </summary>
        private void FocusRow(Guid id)
        {
            var rowHandle = this.grid.DataController.FindRowByValue("ID", id, FocusRow);
            if (this.grid.IsValidRowHandle(rowHandle))
            {
                this.FocusRow(rowHandle);
            }
        }

        /// <summary>
        /// The callback receives the row handle as a boxed object, so it is cast back to int.
        /// </summary>
        private void FocusRow(object rowHandle)
        {
            this.view.MoveFocusedRow((int) rowHandle);
        }

        /// <summary>
        /// Reads the ID of a row. While the row has not loaded, GetRowValue returns
        /// NotLoadedObject, so the loop keeps pumping the dispatcher and reading again. It has no
        /// timeout and returns only once a real value arrives.
        /// </summary>
        private Guid GetIdByRowHandle(int rowHandle)
        {
            object id = this.grid.DataController.GetRowValue(rowHandle, "ID");

            while (id is NotLoadedObject)
            {
#pragma warning disable 0618
                // An empty delegate at Background priority makes the UI thread first handle
                // higher-priority pending work, such as load completions, before the next read.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                    new ThreadStart(delegate { }));
#pragma warning restore 0618
                id = this.grid.DataController.GetRowValue(rowHandle, "ID");
            }

            return (Guid) id;
        }

        /// <summary>
        /// The focused row can be either the entity itself or a thread-safe proxy around it; both
        /// forms are handled, and the result is null when the focused row is neither.
        /// </summary>
        private ProductCatalog GetFocusedProduct()
        {
            if (view.FocusedRow is ProductCatalog)
                return view.FocusedRow as ProductCatalog;

            // For the proxy form, the entity is taken from OriginalRow.
            var f = view.FocusedRow as ReadonlyThreadSafeProxyForObjectFromAnotherThread;

            return f?.OriginalRow as ProductCatalog;
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!EditSprChecker.CheckAllowEditSpr(this))
            {
                return;
            }

            // Uses the selected rows, or falls back to the single focused row when nothing is
            // selected.
            int[] rowHandles = view.GetSelectedRowHandles();
            if (rowHandles == null || rowHandles.Length == 0)
            {
                if (this.grid.IsValidRowHandle(view.FocusedRowHandle))
                {
                    rowHandles = new int[] { view.FocusedRowHandle };
                }
            }

            if (rowHandles != null && rowHandles.Length != 0)
            {
                MessageBoxResult dialogResult = DXMessageBox.Show(this, "Вы действительно хотите удалить выбранные записи?",
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (dialogResult == MessageBoxResult.Yes)
                {
                    // The empty background dispatch lets the wait cursor render before the
                    // possibly slow ID reads and the delete begin.
                    this.Cursor = Cursors.Wait;
#pragma warning disable 0618
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                        new ThreadStart(delegate { }));
#pragma warning restore 0618
                    try
                    {
                        // IDs are collected before deleting because row handles no longer point to
                        // the same rows after the refresh.
                        var ids = new List<Guid>();

                        foreach (var id in rowHandles)
                        {
                            ids.Add(this.GetIdByRowHandle(id));
                        }

                        // Chooses where focus goes after the delete: the row after the last
                        // selected handle, or if that is not valid, the row before the first one.
                        // For handles 4, 5 and 6 it tries 7, and if 7 is past the end it uses 3.
                        // Its ID is read now, while the handle still refers to that row.
                        Guid nextIdFocus = Guid.Empty;
                        var nextHandle = rowHandles[rowHandles.Length - 1] + 1;
                        if (!this.grid.IsValidRowHandle(nextHandle))
                        {
                            nextHandle = rowHandles[0] - 1;
                        }

                        if (this.grid.IsValidRowHandle(nextHandle))
                        {
                            nextIdFocus = this.GetIdByRowHandle(nextHandle);
                        }

                        this.productCatalogContext.DeleteProductCatalogs(ids);
                        this.entityInstantFeedbackDataSource.Refresh();

                        // Guid.Empty means no neighbouring row was found, so focus is left where
                        // the refresh puts it.
                        if (!nextIdFocus.Equals(Guid.Empty))
                        {
                            this.FocusRow(nextIdFocus);
                        }
                    }
                    finally
                    {
                        // The cursor is reset even if reading IDs or deleting throws.
                        this.Cursor = Cursors.Arrow;
                    }
                }
            }
            else
            {
                DXMessageBox.Show(this, "Выберите записи.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Records that the filter tip should no longer be shown.
        /// </summary>
        private void VTip_CloseTip(object sender, EventArgs e)
        {
            Context.HideFilterTip();
        }

        private void RefreshCountRows()
        {
            // The invariant culture keeps the count format the same on every system locale.
            this.tbCountProducts.Text = grid.VisibleRowCount.ToString(CultureInfo.InvariantCulture);
        }

        private void grid_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only VisibleRowCount changes update the label; other grid property changes are
            // ignored.
            if (e.PropertyName == "VisibleRowCount")
            {
                this.RefreshCountRows();
            }
        }

        private void bClearAll_Click(object sender, RoutedEventArgs e)
        {
            if (!EditSprChecker.CheckAllowEditSpr(this))
            {
                return;
            }
            // Clearing the whole catalog needs explicit confirmation, and no row is refocused
            // afterwards.
            MessageBoxResult dialogResult = DXMessageBox.Show(this,
                "Вы действительно хотите полностью очистить номенклатурный справочник?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (dialogResult == MessageBoxResult.Yes)
            {
                this.productCatalogContext.ClearProductCatalogs();
                this.entityInstantFeedbackDataSource.Refresh();
            }
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {

        }

        /// <summary>
        /// Converts the chosen catalog entries into document Product objects and places them in the
        /// application's Buffer. Only a marker string built from the buffered data's hash code goes
        /// on the system clipboard. This handler does not call EditSprChecker, unlike the other
        /// change handlers.
        /// </summary>
        private void bCopyProducts_Click(object sender, RoutedEventArgs e)
        {
            var rowHandles = view.GetSelectedRowHandles();
            if (rowHandles == null || rowHandles.Length == 0)
            {
                if (this.grid.IsValidRowHandle(view.FocusedRowHandle))
                {
                    rowHandles = new int[] { view.FocusedRowHandle };
                }
            }

            if (rowHandles != null && rowHandles.Length != 0)
            {
                var ids = new List<Guid>();

                foreach (var id in rowHandles)
                {
                    ids.Add(this.GetIdByRowHandle(id));
                }

                // Entities are fetched by ID from the context rather than taken from the grid
                // rows.
                var productCatalogs = this.productCatalogContext.GetProductsFromCatalogByIds(ids);

                var products = new List<Domain.Models.Documents.Product>();
                foreach (var productCatalog in productCatalogs)
                {
                    Domain.Models.Documents.Product product = new Domain.Models.Documents.Product();

                    // Each entry is passed to FillProductCatalog before Assign copies its values
                    // into the Product.
                    this.productCatalogContext.FillProductCatalog(productCatalog);

                    product.Assign(productCatalog);

                    // The manufacturer is stored as a name, resolved from the session catalog. If
                    // the ID is empty or no named manufacturer is found, Product.Manufacturer
                    // keeps whatever Assign set.
                    if (productCatalog.ManufacturerID.HasValue)
                    {
                        Manufacturer dtManufacturer = Context.SessionManager.Catalogs.ManufacturerCatalog.GetManufacturerByID(productCatalog.ManufacturerID.Value);
                        if (dtManufacturer != null && dtManufacturer.ManufacturerName != null)
                        {
                            product.Manufacturer = dtManufacturer.ManufacturerName.Name;
                        }
                    }

                    products.Add(product);
                }

                Buffer.SetData(products, typeof(Domain.Models.Documents.Product));
                // The marker ties the clipboard text to the current buffer contents through their
                // hash code.
                Clipboard.SetText("DALRETRO_OBJECT_" + Buffer.Data.GetHashCode());
            }
            else
            {
                DXMessageBox.Show(this, "Выберите товары.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// The report covers every visible data row, so it follows the current filter rather than
        /// the selection.
        /// </summary>
        private void bReport_Click(object sender, RoutedEventArgs e)
        {
            var rowHandles = GetDataRowHandles();

            if (rowHandles.Count == 0)
            {
                DXMessageBox.Show(this, "Выберите товары.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var ids = new List<Guid>();

            foreach (var id in rowHandles)
            {
                ids.Add(this.GetIdByRowHandle(id));
            }

            // The builder gets entities freshly loaded by ID, and the template window that
            // receives it produces the report.
            var bilder = new NomenclatureReportBuilder(this.productCatalogContext.GetProductsFromCatalogByIds(ids));
            Window window = new ReportTemplatesWindow(ReportType.Nomenclature, bilder);
            window.Owner = this;
            window.ShowDialog();
        }

        /// <summary>
        /// Walks visible indexes from 0 to VisibleRowCount - 1, converts each to a row handle and
        /// keeps only handles the grid reports as valid.
        /// </summary>
        private List<int> GetDataRowHandles()
        {
            var rowHandles = new List<int>();
            for (var index = 0; index < this.grid.VisibleRowCount; index++)
            {
                var i = this.grid.GetRowHandleByVisibleIndex(index);
                if (this.grid.IsValidRowHandle(i))
                {
                    rowHandles.Add(i);
                }
            }

            return rowHandles;
        }

        /// <summary>
        /// The source, grid and row count are refreshed after the check window closes, whatever it
        /// returned, so any changes it made to the catalog appear.
        /// </summary>
        private void bCheckNomenclature_Click(object sender, RoutedEventArgs e)
        {
            Window window = new CheckNomenclatureWindow();
            window.Owner = this;
            window.ShowDialog();
            this.entityInstantFeedbackDataSource.Refresh();
            this.grid.RefreshData();
            this.RefreshCountRows();
        }
    }
}
