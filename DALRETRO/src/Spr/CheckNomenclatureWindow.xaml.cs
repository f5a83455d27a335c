/*
 * Shows the product catalog rows returned by GetConflictProductsAsync in a grid, lets the user
 * edit or delete them, and offers to build a unique index once none are left. The constructor
 * builds the columns before any data arrives; Loaded fills an observable collection bound to the
 * grid and sets two flags, one for remaining conflicts and one for an existing unique index. Edit
 * and delete both save through the shared ProductCatalogContext, rebind the grid, query the
 * conflicts again and end in RefreshNoConflictInfo, which turns the two flags into panel
 * visibility.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DALRETRO.Spr
{
    using ProductCatalog = DALRETRO.Domain.Models.Catalogs.ProductCatalog;
    public partial class CheckNomenclatureWindow : DXWindow
    {
        /// <summary>
        /// Created once in the constructor and used for every load, save, delete and index call in
        /// this window.
        /// </summary>
        private readonly ProductCatalogContext productCatalogContext;

        /// <summary>
        /// Set only in DXWindow_Loaded; deletions remove items from it directly, so the grid is
        /// updated without reloading from the database.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ProductCatalog> source;
        /// <summary>
        /// Hides txtNeedIndex when true; it is set on load, checked again before creating the
        /// index, and set to true once creation succeeds.
        /// </summary>
        private bool uniqueIndexExists;
        /// <summary>
        /// On load it comes from the row count; after an edit or delete it is queried from the
        /// database again, and bCreateIndex is enabled only when it is false.
        /// </summary>
        private bool conflictExists;

        public CheckNomenclatureWindow()
        {
            this.InitializeComponent();

            // CreateColumns must run after InitializeComponent, because it adds to this.grid and
            // looks up cell templates in the grid's resources.
            this.productCatalogContext = Context.GetProductCatalogContext();
            this.CreateColumns();
        }

        private async void bEdit_Click(object sender, RoutedEventArgs e)
        {
            if (!EditSprChecker.CheckAllowEditSpr(this))
            {
                return;
            }

            var product = GetFocusedProduct();
            if (product == null)
            {
                DXMessageBox.Show(this, "Выберите запись.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The dialog is given the focused product object itself, and on OK that same instance
            // is marked Modified and saved.
            var dialog = new EditNomenclatureWindow(product, true)
            {
                Title = "Правка",
                Owner = this
            };

            if (dialog.ShowDialog() == true)
            {
                product.State = DALRETRO.Domain.Models.PersistentState.Modified;
                this.productCatalogContext.SaveProductCatalogByID(product);

                // Setting ItemsSource to null and back makes the grid rebind to the same
                // collection so the edited values show; focus and selection are then put back on
                // the edited product.
                this.grid.ItemsSource = null;
                this.grid.ItemsSource = this.source;
                this.view.ClearSelection();
                this.view.FocusedRow = product;
                this.view.SelectRow(this.view.FocusedRowHandle);

                // An edit may have resolved a conflict, so the database is asked again rather than
                // relying on the rows still listed.
                this.conflictExists = await this.productCatalogContext.ConflictExistsAsync();
                this.bCreateIndex.IsEnabled = !this.conflictExists;
            }

            // Also runs after a cancelled dialog, when it just reapplies the unchanged flags.
            this.RefreshNoConflictInfo();
        }

        private async void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!EditSprChecker.CheckAllowEditSpr(this))
            {
                return;
            }

            var rowHandles = this.view.GetSelectedRowHandles();
            if (rowHandles == null || rowHandles.Length == 0)
            {
                // Если не выбрана ни одна запись, возьмем текущую.
                if (this.grid.IsValidRowHandle(this.view.FocusedRowHandle))
                {
                    rowHandles = new int[] { this.view.FocusedRowHandle };
                }
            }

            if (rowHandles != null && rowHandles.Length > 0)
            {
                if (DXMessageBox.Show(this, "Вы действительно хотите удалить выбранные записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The Background-priority Invoke with an empty delegate lets queued work of
                    // higher priority, such as rendering, run first, so the wait cursor shows
                    // before the synchronous delete starts.
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.Background,
                        new System.Threading.ThreadStart(() => { return; }));

                    try
                    {
                        // IDs are read before anything changes, because row handles refer to the
                        // grid's current rows and stop matching once items leave the source.
                        var productIDs = new List<Guid>();
                        foreach (var rowHandle in rowHandles)
                        {
                            productIDs.Add(this.GetIdByRowHandle(rowHandle));
                        }

                        // Picks the row to focus afterwards: the one after the last selected
                        // handle, otherwise the one before the first. With handles 3,4,5 in ten
                        // rows it is 6; with 8,9 in ten rows 10 is invalid, so 7; if every row is
                        // deleted neither is valid and nextId stays Guid.Empty.
                        var nextId = Guid.Empty;
                        var nextHandle = rowHandles[rowHandles.Length - 1] + 1;
                        if (!this.grid.IsValidRowHandle(nextHandle))
                        {
                            nextHandle = rowHandles[0] - 1;
                        }
                        if (this.grid.IsValidRowHandle(nextHandle))
                        {
                            nextId = this.GetIdByRowHandle(nextHandle);
                        }

                        // Rows are removed from the database first, then from the local
                        // collection; an ID not found in the collection is skipped.
                        this.productCatalogContext.DeleteProductCatalogs(productIDs);
                        foreach (var id in productIDs)
                        {
                            var product = this.source.FirstOrDefault(x => x.ID == id);
                            if (product != null)
                            {
                                this.source.Remove(product);
                            }
                        }

                        this.grid.ItemsSource = null;
                        this.grid.ItemsSource = this.source;

                        // Guid.Empty marks that there is no neighbouring row, in which case focus
                        // and selection are left as the rebind leaves them.
                        if (!nextId.Equals(Guid.Empty))
                        {
                            this.view.ClearSelection();
                            this.view.FocusedRow = this.source.FirstOrDefault(x => x.ID == nextId);
                            this.view.SelectRow(this.view.FocusedRowHandle);
                        }

                        this.conflictExists = await this.productCatalogContext.ConflictExistsAsync();
                        this.bCreateIndex.IsEnabled = !this.conflictExists;
                    }
                    finally
                    {
                        // Restores the cursor even if the delete or the conflict query throws.
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                    }
                }
            }
            else
            {
                DXMessageBox.Show(this, "Выберите записи.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            this.RefreshNoConflictInfo();
        }

        private ProductCatalog GetFocusedProduct()
        {
            // Returns null when FocusedRow is null or is not a ProductCatalog.
            if (this.view.FocusedRow is ProductCatalog)
            {
                return (ProductCatalog)this.view.FocusedRow;
            }

            return null;
        }

        private Guid GetIdByRowHandle(int rowHandle)
        {
            // The unboxing cast throws if the ID cell is null or not a Guid.
            return (Guid)this.grid.DataController.GetRowValue(rowHandle, "ID");
        }

        /// <summary>
        /// Maps one ParameterType to a column: bound field, width, name, and either a cell template
        /// or an editor, with the header taken from the enum description. Any value without a case
        /// throws.
        /// </summary>
        private GridColumn CreateColumn(ParameterType parameterType)
        {
            var result = new GridColumn();

            // Свойства колонки.
            switch (parameterType)
            {
                case ParameterType.ArticleDT:
                    result.FieldName = "ArticleDT";
                    result.Width = 120;
                    result.Name = "clmArticleDT";
                    break;
                case ParameterType.Article:
                    result.FieldName = "Article";
                    result.Width = 150;
                    result.Name = "clmArticle";
                    // FindResource throws if the grid has no resource with this key.
                    result.CellTemplate = (System.Windows.DataTemplate)this.grid.FindResource("articleTemplate");
                    break;
                case ParameterType.Manufacturer:
                    result.FieldName = "ManufacturerID";
                    result.Width = 150;
                    result.Name = "clmManufacturer";
                    // The column stores ManufacturerID but shows the manufacturer name through the
                    // combo box; the list is read once, when the column is created.
                    result.EditSettings = new DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings
                    {
                        ItemsSource = Context.SessionManager.Catalogs.ManufacturerCatalog.GetManufacturers(),
                        DisplayMember = "ManufacturerName.Name",
                        ValueMember = "ID"
                    };
                    break;
                case ParameterType.ProductModel:
                    result.FieldName = "Model";
                    result.Width = 120;
                    result.Name = "clmModel";
                    result.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { TextWrapping = TextWrapping.Wrap };
                    break;
                case ParameterType.ProductBrand:
                    result.FieldName = "Brand";
                    result.Width = 120;
                    result.Name = "clmBrand";
                    result.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { TextWrapping = TextWrapping.Wrap };
                    break;
                case ParameterType.Name:
                    result.FieldName = "Name";
                    result.Width = 250;
                    result.Name = "clmName";
                    result.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { TextWrapping = TextWrapping.Wrap };
                    break;
                case ParameterType.TnvedCode:
                    result.FieldName = "TnvedCode";
                    result.Width = 90;
                    result.Name = "clmTnvedCode";
                    result.CellTemplate = (System.Windows.DataTemplate)this.grid.FindResource("tnvedTemplate");
                    break;
                case ParameterType.GoodyName:
                    result.FieldName = "GoodyName";
                    result.Width = 250;
                    result.Name = "clmGoodyName";
                    result.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { TextWrapping = TextWrapping.Wrap };
                    break;
                default:
                    throw new Exception("Неопределен тип параметра.");
            }

            // Заголовок.
            result.Header = Enumerations.GetEnumDescription(parameterType);

            return result;
        }

        /// <summary>
        /// The eight fixed columns appear in the order added here, not the order of the switch
        /// cases.
        /// </summary>
        private void CreateColumns()
        {
            this.grid.Columns.Add(this.CreateColumn(ParameterType.Article));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.Manufacturer));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.ArticleDT));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.TnvedCode));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.Name));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.GoodyName));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.ProductModel));
            this.grid.Columns.Add(this.CreateColumn(ParameterType.ProductBrand));

            var userFieldsSettingsList = Context.GetUserFields();
            foreach (var userFieldSettings in userFieldsSettingsList)
            {
                // User fields are bound through the UserFieldsObject path and have auto filter
                // turned off; Bool gets a check box, DateTime a date editor, and any other type
                // the default editor.
                var column = new GridColumn
                {
                    FieldName = "UserFieldsObject." + userFieldSettings.FieldName,
                    Name = "clm" + userFieldSettings.FieldName,
                    Header = userFieldSettings.Caption,
                    Width = 120,
                    AllowAutoFilter = false
                };

                if (userFieldSettings.FieldType == UserColumnType.Bool)
                {
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.CheckEditSettings();
                }
                else if (userFieldSettings.FieldType == UserColumnType.DateTime)
                {
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.DateEditSettings();
                }

                this.grid.Columns.Add(column);
            }
        }

        private async void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var productList = await this.productCatalogContext.GetConflictProductsAsync();

            this.source = new System.Collections.ObjectModel.ObservableCollection<ProductCatalog>(productList);
            this.grid.ItemsSource = this.source;

            // Both the flag and the button come from the row count alone; with no rows, no
            // conflicts are assumed and index creation is allowed.
            this.conflictExists = this.source.Count > 0;
            this.bCreateIndex.IsEnabled = this.source.Count == 0;

            this.uniqueIndexExists = await this.productCatalogContext.UniqueIndexExistsAsync();

            this.RefreshNoConflictInfo();
        }

        private async void bCreateIndex_Click(object sender, RoutedEventArgs e)
        {
            // The check is repeated here, not taken from Loaded, so an index that has appeared
            // since then is reported instead of created again.
            this.uniqueIndexExists = await this.productCatalogContext.UniqueIndexExistsAsync();
            if (this.uniqueIndexExists)
            {
                DXMessageBox.Show(this, "Уникальный индекс уже присутствует.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                this.RefreshNoConflictInfo();
                return;
            }

            this.Cursor = System.Windows.Input.Cursors.Wait;
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Background,
                new System.Threading.ThreadStart(() => { return; }));

            try
            {
                // The unique index is created before the non-unique one is deleted, and the flag
                // is set in between; if the deletion throws, the flag still records the new index,
                // the cursor is restored and the success message is skipped.
                await this.productCatalogContext.CreateUniqueIndexAsync();
                this.uniqueIndexExists = true;
                await this.productCatalogContext.DeleteNotUniqueIndexAsync();
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }

            DXMessageBox.Show(this, "Уникальный индекс успешно создан.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            this.RefreshNoConflictInfo();
        }

        private void RefreshNoConflictInfo()
        {
            // The no-conflict panel shows only when conflictExists is false, and txtNeedIndex only
            // when uniqueIndexExists is false.
            this.borderNoConflict.Visibility = this.conflictExists ? Visibility.Collapsed : Visibility.Visible;
            this.txtNeedIndex.Visibility = this.uniqueIndexExists ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
