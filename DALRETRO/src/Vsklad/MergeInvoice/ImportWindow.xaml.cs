/*
 * Loads an Excel or CSV file into one shared table, lets the user map each file column to a
 * product parameter twice (as a match key in the key grid and as a value to replace in the replace
 * grid), and previews the outcome in a result grid before applying it to the document. Both import
 * handlers run the same order of steps: load the table, copy the start row, derive column titles,
 * build both mapping grids, then build the result table and hook its change events. Clicking a
 * column header rebuilds that grid's column menu. The ShowGridMenu handlers record the clicked
 * column and tick parameters already in use, and picking a menu item writes the parameter onto
 * that column. Error buttons walk the key or replace error cells, and Apply runs only once keys
 * are valid and no error cells remain.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Helpers;
using DALRETRO.Infrastructure.Vsklad;
using ErrortType = DALRETRO.Infrastructure.Import.ErrortType;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Vsklad;
using System.Data;
using DevExpress.Xpf.Core;

namespace DALRETRO.Vsklad.MergeInvoice
{
    /// <summary>
    /// Окно импорта данных из файла
    /// </summary>
    public partial class ImportWindow : DXRibbonWindow
    {
        /// <summary>
        /// Tree that receives the applied result; bApply_Click wraps the apply in BeginDataUpdate
        /// and EndDataUpdate on it.
        /// </summary>
        private readonly TreeListControl tree;
        /// <summary>
        /// Supplies the user field list, the additional-expense titles and visibility flags for the
        /// menus, and is handed to both loaders and to the result table.
        /// </summary>
        private readonly Document document;
        private ExcelLoader excelLoader;
        private CSVLoader csvLoader;
        /// <summary>
        /// The imported table shared by the key and replace grids. Each column carries its
        /// KeyParameter and ReplaceParameter mapping, and each cell is a CellDataType. It is null
        /// until the first import, so Apply and the start-row spin edit check it first.
        /// </summary>
        private ExDataTable dataTable;
        /// <summary>
        /// Key-grid column whose header menu was last shown, set in viewKey_ShowGridMenu;
        /// item_ItemClick writes the chosen key parameter onto it and does nothing while it is
        /// null.
        /// </summary>
        private GridColumn activeKeyColumn;
        /// <summary>
        /// Replace-grid counterpart of activeKeyColumn, set in viewReplace_ShowGridMenu.
        /// </summary>
        private GridColumn activeReplaceColumn;
        /// <summary>
        /// Built from the document and dataTable on each import; it is the result grid's source and
        /// does the final Apply.
        /// </summary>
        private ResultDataTable resultDataTable;
        /// <summary>
        /// Glyph shown on menu items whose parameter is already mapped to a column of the grid.
        /// </summary>
        private readonly BitmapImage imageCheck;
        /// <summary>
        /// Shared style given to every column that PopulateColumns and PopulateResultColumns
        /// create.
        /// </summary>
        private readonly Style gridColumnStyle;

        /// <summary>
        /// Only stores the document and tree and loads resources; no data is loaded here, so
        /// dataTable and resultDataTable stay null until an import succeeds.
        /// </summary>
        public ImportWindow(Document document, TreeListControl tree)
        {
            InitializeComponent();
            //Инициализация
            this.document = document;
            this.tree = tree;
            Uri uriCheck = new Uri("/DALRETRO;component/Images/check_16x16.png", UriKind.Relative);
            imageCheck = new BitmapImage(uriCheck);
            // FindResource throws when the key is missing, so the window must be able to resolve
            // this style.
            gridColumnStyle = (Style)FindResource("gridColumnStyle");
        }

        /// <summary>
        /// Binds the error counters to the Count of the current table's two error collections; it
        /// is called after each import because each import creates a new table with its own
        /// collections, and SetBinding replaces the earlier binding.
        /// </summary>
        private void BindErrorCounts()
        {
            //Извлечение ошибок
            var bindingKey = new Binding("Count") { Source = dataTable.ErrorKeyCells, Mode = BindingMode.OneWay };
            txtCountKeyErrors.SetBinding(TextBlock.TextProperty, bindingKey);

            var bindingReplace = new Binding("Count") { Source = dataTable.ErrorReplaceCells, Mode = BindingMode.OneWay };
            txtCountReplaceErrors.SetBinding(TextBlock.TextProperty, bindingReplace);
        }
               
        private void bImportExcel_ItemClick_1(object sender, ItemClickEventArgs e) 
        {
            // The filter offers .xlsx and .xls files; cancelling the dialog leaves the current
            // table and grids untouched.
            var dlg = new OpenFileDialog { Filter = @"*Файлы Excel|*.xlsx;*.xls" };
            bool? res = dlg.ShowDialog(WindowHelper.GetWindow(this));
            if (res != true) return;

            //Блокировать курсор мыши. Показать крутяк.
            Cursor = Cursors.Wait;
            // Invoking an empty delegate at Background priority blocks until the dispatcher has
            // handled all higher-priority work, including rendering, so the wait cursor is drawn
            // before the blocking file open starts.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.ThreadStart(delegate { }));
            // This try only restores the cursor; if the loader constructor throws, the exception
            // leaves the handler before the outer try is entered.
            try
            {
                //Открыть файл
                excelLoader = new ExcelLoader(dlg.FileName, document);
            }
            finally
            {
                //Убрать крутяк с курсора
                Cursor = Cursors.Arrow;
            }
            // The outer finally calls Close on the loader however this block ends: a sheet loaded,
            // the sheet dialog cancelled, or loading threw.
            try
            {
                var sheets = excelLoader.GetAllSheetNames();
                string defSheetName = excelLoader.GetDefaultSheetName();
                // With one sheet, or none, the default sheet name is used without asking; with
                // more, for example three, a dialog opens with the default preselected, and
                // cancelling it leaves sheetName empty so nothing is loaded.
                bool isShowDlg = sheets.Count > 1;
                string sheetName = string.Empty;           
                if (!isShowDlg)
                {
                    sheetName = defSheetName;
                }
                else
                {
                    var dlgChoose = new ExcelChooseTableSheetWindow(sheets, defSheetName) { Owner = this };
                    res = dlgChoose.ShowDialog();
                    if (res == true)
                    {
                        sheetName = dlgChoose.SelectedSheet;
                    }
                }
                if (!string.IsNullOrEmpty(sheetName))
                {
                    //Блокировать курсор мыши. Показать крутяк.
                    Cursor = Cursors.Wait;
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                        new System.Threading.ThreadStart(delegate { }));
                    try
                    {
                        //загрузить из файла
                        dataTable = excelLoader.LoadFromFile(sheetName);
                        // The new table takes the start row the user already set in the spin edit.
                        dataTable.StartRowImport = (int)spinEditStartRow.Value;
                        //очистить грид ключа

                        gridKey.Columns.Clear();
                        gridKey.ItemsSource = dataTable;

                        gridReplace.Columns.Clear();
                        gridReplace.ItemsSource = dataTable;
                        Title = string.Format("Импорт из файла - {0}", Path.GetFileName(dlg.FileName));

                        //Выставить автоматически заголовки колонок из ексель файла
                        SetHeaderColumns(true);
                        SetHeaderColumns(false);

                        PopulateColumns(gridKey, dataTable, true);
                        PopulateColumns(gridReplace, dataTable, false);

                        // A new result table is built per import; ColumnsChanged is hooked before
                        // the first PopulateResultColumns so later column changes rebuild the
                        // result grid.
                        resultDataTable = new ResultDataTable(document, dataTable);
                        gridResult.Columns.Clear();
                        gridResult.ItemsSource = resultDataTable;
                        resultDataTable.ColumnsChanged += ResultDataTable_ColumnsChanged;
                        PopulateResultColumns();

                        // Hooked last, after the result table exists, because the handler uses
                        // resultDataTable when IsKeyValid changes.
                        dataTable.PropertyChanged += DataTable_PropertyChanged;
                    }
                    finally
                    {
                        //Убрать крутяк с курсора
                        Cursor = Cursors.Arrow;
                    }
                }
            }
            finally
            {
                excelLoader.Close();
            }
            // Also reached when no sheet was chosen; dataTable then holds whatever an earlier
            // import left, and it is null only if none has loaded, which ends the handler here.
            if (dataTable == null) return;
            BindErrorCounts();
            gridKey.Focus();
            viewKey.Focus();
            // The replace grid's first cell is selected first, then the key grid's. The message
            // appears when the key grid has no columns or the table has no rows.
            if (gridReplace.Columns.Count > 0 && dataTable.Rows.Count > 0)
            {
                viewReplace.SelectCell(gridReplace.GetRowHandleByListIndex(0), gridReplace.Columns[0]);
            }

            if (gridKey.Columns.Count > 0 && dataTable.Rows.Count > 0)
            {
                viewKey.SelectCell(gridKey.GetRowHandleByListIndex(0), gridKey.Columns[0]);                
            }
            else
            {
                DXMessageBox.Show(this, "Отсутствуют данные для загрузки.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Reacts only to IsKeyValid. Header key icons are refreshed and results recalculated. When
        /// keys become invalid, the result grid is rebuilt so only fixed columns remain; when
        /// valid, CalcAll runs a second time.
        /// </summary>
        private void DataTable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsKeyValid")
            {
                RefreshResultHeader();
                resultDataTable.CalcAll();
                if (!dataTable.IsKeyValid)
                {
                    PopulateResultColumns();
                }
                else
                {
                    resultDataTable.CalcAll();
                }
            }
        }

        /// <summary>
        /// Rebuilds the result grid whenever the result table reports a change to its column set.
        /// </summary>
        private void ResultDataTable_ColumnsChanged(object sender, EventArgs e)
        {
            PopulateResultColumns();
        }

        /// <summary>
        /// Derives, for each table column, the title of its key mapping (isKey true) or replace
        /// mapping (false). A user field takes the caption of the document field with the same
        /// FieldName, or stays empty when none matches. Any other parameter takes its enum
        /// description. An unmapped column gets the "Назначить!" placeholder, the same text
        /// item_ItemClick writes when a mapping is removed.
        /// </summary>
        private void SetHeaderColumns(bool isKey)
        {

            //Блокировать курсор мыши. Показать крутяк.
            Cursor = Cursors.Wait;
            // The finally restores the arrow cursor even if a lookup throws.
            try
            {
                //Пройти по всем колонкам
                foreach (ExDataColumn dtCol in dataTable.Columns)
                {
                    var pi = isKey ? dtCol.KeyParameter : dtCol.ReplaceParameter;
                    if (pi != null)
                    {
                        //Получить заголовок
                        string header = string.Empty;
                        if (pi.Parameter == VskladParameterType.UserField)
                        {
                            var userField = document.UserFieldsInfo.FirstOrDefault(a => a.FieldName == pi.UserFieldName);
                            if (userField != null)
                            {
                                header = userField.Caption;
                            }
                        }
                        else
                        {
                            header = GetHeaderNameByParameter(pi.Parameter);
                        }
                        if (isKey)
                        {
                            dtCol.KeyParameterTitle = header;
                        }
                        else
                        {
                            dtCol.ReplaceParameterTitle = header;
                        }
                    }
                    else
                    {
                        if (isKey)
                        {
                            dtCol.KeyParameterTitle = "Назначить!";
                        }
                        else
                        {
                            dtCol.ReplaceParameterTitle = "Назначить!";
                        }                        
                    }
                }

            }
            finally
            {
                //Убрать крутяк с курсора
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Builds one grid column per table column, in table order; MoveNextError and MovePrevError
        /// rely on this order when they index grid.Columns by ExDataColumn.Ordinal. Each column
        /// binds, for example, "F3.StrValue" for table column F3: the cell object stored in that
        /// column and its StrValue, two-way so edits go back to the cell. Tag keeps the
        /// ExDataColumn, which item_ItemClick and the error navigation read. BeginInit and
        /// BeginUpdate bracket the rebuild so the grid processes the changes together.
        /// </summary>
        private void PopulateColumns(GridControl grid, ExDataTable table, bool isKeys)
        {
            grid.BeginInit();
            grid.Columns.BeginUpdate();
            grid.Columns.Clear();

            foreach (ExDataColumn dtCol in table.Columns)
            {
                string title = isKeys ? dtCol.KeyParameterTitle : dtCol.ReplaceParameterTitle;
                var gridCol = new GridColumn
                {
                    AllowSorting = DevExpress.Utils.DefaultBoolean.True,
                    DisplayMemberBinding = new Binding(string.Format("{0}.StrValue", dtCol.ColumnName))
                    {
                        Mode = BindingMode.TwoWay
                    },
                    Tag = dtCol,
                    Header = new HeaderObj(dtCol, isKeys)
                    {
                        Title = GetHeaderTitle(dtCol.ColumnName, title)
                    },
                    Width = dtCol.Width,
                    Style = gridColumnStyle
                };

                grid.Columns.Add(gridCol);
            }
            grid.Columns.EndUpdate();
            grid.EndInit();
        }

        /// <summary>
        /// Rebuilds the result grid from resultDataTable. Columns are ordered fixed first, then
        /// key, then the rest, and key and other columns are shown only while IsKeyValid is true.
        /// For example, with two fixed, one key and three other columns, invalid keys show two
        /// columns and valid keys show all six. Result columns get a fixed width of 200 and a
        /// HeaderObj with no table column. RefreshResultHeader runs last so the key icons match the
        /// new columns.
        /// </summary>
        private void PopulateResultColumns()
        {
            gridResult.BeginInit();
            gridResult.Columns.BeginUpdate();
            gridResult.Columns.Clear();

            var listFixedCols = new List<ResultColumn>();
            var listKeyCols = new List<ResultColumn>();
            var listOtherCols = new List<ResultColumn>();
            // Each column lands in exactly one list: IsFixed takes priority over IsKey.
            foreach (ResultColumn dtCol in resultDataTable.Columns)
            {
                if (dtCol.IsFixed)
                {
                    listFixedCols.Add(dtCol);
                }
                else
                {
                    if (dtCol.IsKey)
                    {
                        listKeyCols.Add(dtCol);
                    }
                    else
                    {
                        listOtherCols.Add(dtCol);
                    }
                }

            }

            var listAllCols = new List<ResultColumn>();
            listAllCols.AddRange(listFixedCols);
            if (dataTable.IsKeyValid)
            {
                listAllCols.AddRange(listKeyCols);
                listAllCols.AddRange(listOtherCols);
            }
            foreach (var dtCol in listAllCols)
            {
                var gridCol = new GridColumn
                {
                    AllowSorting = DevExpress.Utils.DefaultBoolean.True,
                    DisplayMemberBinding = new Binding(string.Format("{0}.StrValue", dtCol.ColumnName))
                    {
                        Mode = BindingMode.TwoWay
                    },
                    Tag = dtCol,
                    Header = new HeaderObj(null, dtCol.IsKey)
                    {
                        Title = dtCol.Caption
                    },
                    Width = 200,
                    Style = gridColumnStyle
                };
                gridResult.Columns.Add(gridCol);
            }

            gridResult.Columns.EndUpdate();
            gridResult.EndInit();
            RefreshResultHeader();
        }

        /// <summary>
        /// Reads back the HeaderObj and ResultColumn stored by PopulateResultColumns. The key icon
        /// is visible only for key columns while the table's keys are valid, so invalidating keys
        /// hides every icon without rebuilding the grid.
        /// </summary>
        private void RefreshResultHeader()
        {
            foreach (GridColumn col in gridResult.Columns)
            {
                HeaderObj header = (HeaderObj)col.Header;
                ResultColumn dtCol = (ResultColumn)col.Tag;

                header.VisibleKeyIcon = dtCol.IsKey && dataTable.IsKeyValid ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only a left click on a column header opens the menu; the menu is rebuilt in key mode and
        /// shown at the clicked element. Clicks on cells pass through.
        /// </summary>
        private void gridKey_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) 
        {
            var hitInfo = viewKey.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null)
            {
                //заголовок столбца
                if (hitInfo.InColumnHeader)
                {
                    InitColumnMenu(true, viewKey);                    
                    viewKey.GridMenu.ShowPopup(e.OriginalSource as UIElement);
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds the whole column menu on each header click, so it reflects the
        /// document's current expense flags and user fields. Key mode adds eight identifying items
        /// the replace menu lacks: ProductID, ProductName, BarCode, ProductGTDLine,
        /// ProductModification, SerNum, AlcVol and Volume. Each item's Tag holds a ParameterInfo
        /// with IsKey set, which tells item_ItemClick which grid's active column to change.
        /// </summary>
        private void InitColumnMenu(bool isKeys, TableView view)
        {
            view.ColumnMenuCustomizations.Clear();

            // The removal actions for built-in grid menu items are added again after the clear,
            // ahead of the mapping items.
            RemovePopupMenuItems(view);

            if (isKeys)
            {
                AddMenuItem(view, VskladParameterType.ProductID, isKeys);
                AddMenuItem(view, VskladParameterType.ProductName, isKeys);
                AddMenuItem(view, VskladParameterType.BarCode, isKeys);
            }
            AddMenuItem(view, VskladParameterType.ProductDescription, isKeys);
            AddMenuItem(view, VskladParameterType.ProductCode, isKeys);
            AddMenuItem(view, VskladParameterType.CustomsGroup, isKeys);
            AddMenuItem(view, VskladParameterType.ProductCountry, isKeys);
            AddMenuItem(view, VskladParameterType.ProductGTD, isKeys);
            AddMenuItem(view, VskladParameterType.ProductGTDSeries, isKeys);
            AddMenuItem(view, VskladParameterType.ProductGTDNumber, isKeys);

            if (isKeys)
            {
                AddMenuItem(view, VskladParameterType.ProductGTDLine, isKeys);
            }
            AddMenuItem(view, VskladParameterType.ProductKTDCode, isKeys);
            AddMenuItem(view, VskladParameterType.ProductKTDTitle, isKeys);
            AddMenuItem(view, VskladParameterType.AlcoCode, isKeys);
            AddMenuItem(view, VskladParameterType.MarkingOfTheGood, isKeys);
            AddMenuItem(view, VskladParameterType.ProductAccountingCode, isKeys);

            if (isKeys)
            {
                AddMenuItem(view, VskladParameterType.ProductModification, isKeys);
                AddMenuItem(view, VskladParameterType.SerNum, isKeys);
                AddMenuItem(view, VskladParameterType.AlcVol, isKeys);
                AddMenuItem(view, VskladParameterType.Volume, isKeys);
            }

            AddMenuItem(view, VskladParameterType.MarkProductType, isKeys);
            //Количество
            BarSubItem numberSubMenu = new BarSubItem { Content = "Количество" };
            AddMenuItem(numberSubMenu, VskladParameterType.Amount, isKeys);
            AddMenuItem(numberSubMenu, VskladParameterType.AmountPlace, isKeys);
            AddMenuItem(numberSubMenu, VskladParameterType.AmountPack, isKeys);
            view.ColumnMenuCustomizations.Add(numberSubMenu);
            //Вес
            BarSubItem weightSubMenu = new BarSubItem { Content = "Вес" };
            AddMenuItem(weightSubMenu, VskladParameterType.Weight, isKeys);
            AddMenuItem(weightSubMenu, VskladParameterType.Price, isKeys);
            view.ColumnMenuCustomizations.Add(weightSubMenu);
            //Преференции
            BarSubItem priceBenefitsSubMenu = new BarSubItem { Content = "Преференции" };
            AddMenuItem(priceBenefitsSubMenu, VskladParameterType.ProductBenefitsPrice, isKeys);
            AddMenuItem(priceBenefitsSubMenu, VskladParameterType.ProductBenefitsPriceDiscount, isKeys);
            AddMenuItem(priceBenefitsSubMenu, VskladParameterType.ProductBenefitsPriceDiscountPart, isKeys);
            AddMenuItem(priceBenefitsSubMenu, VskladParameterType.ProductBenefitsSumCost, isKeys);
            view.ColumnMenuCustomizations.Add(priceBenefitsSubMenu);
            //Характеристики
            BarSubItem propSubMenu = new BarSubItem { Content = "Характеристики" };
            AddMenuItem(propSubMenu, VskladParameterType.ProductCharColor, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.ProductCharSize, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.ProductCharMaterial, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.SpecFeather, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.SpecShlyam, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.SpecPuh, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.ProductInfo, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.PropertySaleCoef, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.PropertyItemComment, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.PropertyStockNum, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.PropertyStockPlace, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.PropertyBarCodeTare, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.PropertyBarCodeTrade, isKeys);
            AddMenuItem(propSubMenu, VskladParameterType.PropertyExciseRate, isKeys);
            view.ColumnMenuCustomizations.Add(propSubMenu);
            //Платежи
            BarSubItem paySubMenu = new BarSubItem { Content = "Платежи" };
            AddMenuItem(paySubMenu, VskladParameterType.AddedCostAccrual, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.AddedCostWeightSummary, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.AddedCostSum, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.AddedCostChargeMethod, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.AddedCostAccrualRate, isKeys);

            AddMenuItem(paySubMenu, VskladParameterType.AddedCostAccrualRateValue, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCost, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostUSD, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostAmount, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostRate, isKeys);

            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostRateValue, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostTurnoverTax, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostTurnoverTaxUSD, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostTurnoverTaxAmount, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostTurnoverTaxRate, isKeys);

            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostTurnoverTaxRateValue, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostLegalCost, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostLegalCostUSD, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostLegalCostAmount, isKeys);
            AddMenuItem(paySubMenu, VskladParameterType.CustomsCostLegalCostRate, isKeys);

            // These five exchange-rate items are added to the top level, not to paySubMenu, and
            // appear above the payments submenu, which is added only after them.
            AddMenuItem(view, VskladParameterType.PayerCource, isKeys);
            AddMenuItem(view, VskladParameterType.PaymentCource, isKeys);
            AddMenuItem(view, VskladParameterType.PayerExchangeRate, isKeys);
            AddMenuItem(view, VskladParameterType.PaymentExchangeRate, isKeys);
            AddMenuItem(view, VskladParameterType.CourceDate, isKeys);

            view.ColumnMenuCustomizations.Add(paySubMenu);
            //Дополнительный расходы
            var costSubMenu = new BarSubItem { Content = "Дополнительные расходы" };            
            if(document.VisibleAddExpenses)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)    
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if (document.VisibleAddExpenses1)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses1,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs1,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if(document.VisibleAddExpenses2)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses2,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs2,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)          
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if (document.VisibleAddExpenses3)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses3,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs3,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)        
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if (document.VisibleAddExpenses4)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses4,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs4,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)        
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if (document.VisibleAddExpenses5)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses5,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs5,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if (document.VisibleAddExpenses6)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses6,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs6,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)                
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if (document.VisibleAddExpenses7)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses7,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs7,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)   
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if (document.VisibleAddExpenses8)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses8,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs8,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)       
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if (document.VisibleAddExpenses9)
            {
                var item = new BarButtonItem
                {
                    Content = document.TitleAddExpenses9,
                    Tag = new ParameterInfo
                    {
                        Parameter = VskladParameterType.Costs9,
                        IsKey = isKeys,
                        ParameterType = typeof(decimal?)
                    }
                };
                item.ItemClick += item_ItemClick;
                costSubMenu.ItemLinks.Add(item);
            }
            if(costSubMenu.ItemLinks.Count > 0)
            {
                view.ColumnMenuCustomizations.Add(costSubMenu);
            }

            // One item per document user field. All of them share Parameter UserField and are told
            // apart by UserFieldName. Decimal and Double both map to decimal?, and a field type
            // not listed leaves ParameterType unset.
            if(document.UserFieldsInfo.Count > 0)
            {
                //Пользовательские поля
                var userFieldSubMenu = new BarSubItem { Content = "Пользовательские поля" };
                foreach (var uf in document.UserFieldsInfo)
                {
                    var pi = new ParameterInfo
                    {
                        Parameter = VskladParameterType.UserField,
                        UserFieldName = uf.FieldName,
                        UserFieldType = uf.FieldType,
                        IsKey = isKeys
                    };
                    switch (uf.FieldType)
                    {
                        case VskladUserFieldType.Bool: pi.ParameterType = typeof(bool); break;
                        case VskladUserFieldType.DateTime: pi.ParameterType = typeof(DateTime?); break;
                        case VskladUserFieldType.Decimal:
                        case VskladUserFieldType.Double: pi.ParameterType = typeof(decimal?); break;
                        case VskladUserFieldType.Int: pi.ParameterType = typeof(int?); break;
                        case VskladUserFieldType.String: pi.ParameterType = typeof(string); break;
                        default: break;
                    }
                    var item = new BarButtonItem
                    {
                        Content = uf.Caption,
                        Tag = pi
                    };
                    item.ItemClick += item_ItemClick;
                    userFieldSubMenu.ItemLinks.Add(item);
                }
                view.ColumnMenuCustomizations.Add(userFieldSubMenu);
            }
            // A separator and then the "not assigned" item, whose Parameter is None;
            // item_ItemClick treats it as removing the mapping, and RefreshCheckItems skips it so
            // it stays enabled.
            var separatorItem = new BarItemLinkSeparator();
            view.ColumnMenuCustomizations.Add(separatorItem);
            //МЕНЮ дополнительное
            var notAssignItem = new BarButtonItem
            {
                Content = "Не присвоено наименование",
                Tag = ParameterInfo.Create(VskladParameterType.None, isKeys)
            };
            notAssignItem.ItemClick += item_ItemClick;
            view.ColumnMenuCustomizations.Add(notAssignItem);
        }

        /// <summary>
        /// The caption is the parameter's enum description, the same text SetHeaderColumns uses for
        /// headers, so menu and header read alike. This overload adds to the top level of the menu.
        /// </summary>
        private void AddMenuItem(TableView view, VskladParameterType pt, bool isKey)
        {
            var item = new BarButtonItem
            {
                Content = GetHeaderNameByParameter(pt),
                Tag = ParameterInfo.Create(pt, isKey)
            };
            item.ItemClick += item_ItemClick;
            view.ColumnMenuCustomizations.Add(item);
        }

        /// <summary>
        /// Same as the overload above but adds into a submenu.
        /// </summary>
        private void AddMenuItem(BarSubItem subItem, VskladParameterType pt, bool isKey)
        {
            var item = new BarButtonItem
            {
                Content = GetHeaderNameByParameter(pt),
                Tag = ParameterInfo.Create(pt, isKey)
            };
            item.ItemClick += item_ItemClick;
            subItem.ItemLinks.Add(item);
        }

        /// <summary>
        /// Applies a menu choice to the active column of the grid that the item's IsKey names. With
        /// no active column nothing changes. Choosing the parameter the column already has returns
        /// at once. None resets the title, clears that grid's error type on each cell of the column
        /// and then removes the mapping; any other choice stores the ParameterInfo and takes the
        /// title from the item's caption. The mapping grid and the result grid are then refreshed.
        /// </summary>
        private void item_ItemClick(object sender, ItemClickEventArgs e)
        {
            //Блокировать курсор мыши. Показать крутяк.
            Cursor = Cursors.Wait;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.ThreadStart(delegate { }));
            try
            {
                // The sender is the item built in InitColumnMenu, whose Tag is always a
                // ParameterInfo.
                var item = (BarItem)sender;
                var pi = (ParameterInfo)item.Tag;
                GridColumn grcol = pi.IsKey ? activeKeyColumn : activeReplaceColumn;
                if (grcol != null)
                {
                    var dtCol = (ExDataColumn)grcol.Tag;

                    var prevParameterInfo = pi.IsKey ? dtCol.KeyParameter : dtCol.ReplaceParameter;
                    // Both Parameter and UserFieldName must match, so switching a column from one
                    // user field to another is not treated as a repeat. This early return skips
                    // the refreshes and Activate, while the finally still restores the cursor.
                    if (prevParameterInfo != null && prevParameterInfo.Parameter == pi.Parameter && prevParameterInfo.UserFieldName == pi.UserFieldName)
                    {
                        //Снятие задания на одном поле. Отменяем...
                        return;
                    }
                    if (pi.Parameter == VskladParameterType.None)
                    {
                        if (pi.IsKey)
                        {
                            dtCol.KeyParameterTitle = "Назначить!";
                            ((HeaderObj)grcol.Header).Title = GetHeaderTitle(dtCol.ColumnName, dtCol.KeyParameterTitle);
                            // Each cell value is cast to CellDataType, so every cell of the
                            // imported table must hold one.
                            foreach (DataRow row in dataTable.Rows)
                            {
                                var cell = (CellDataType)row[dtCol];
                                cell.ErrorKeyType = ErrortType.None;
                            }
                            dtCol.KeyParameter = null;
                        }
                        else
                        {                        
                            dtCol.ReplaceParameterTitle = "Назначить!";
                            ((HeaderObj)grcol.Header).Title = GetHeaderTitle(dtCol.ColumnName, dtCol.ReplaceParameterTitle);
                            foreach (DataRow row in dataTable.Rows)
                            {
                                var cell = (CellDataType)row[dtCol];
                                cell.ErrorReplaceType = ErrortType.None;
                            }
                            dtCol.ReplaceParameter = null;
                        }
                    }
                    else
                    {
                        if (pi.IsKey)
                        {
                            dtCol.KeyParameter = pi;
                            // The title comes from the clicked caption; for expense and user field
                            // items that is the document's own title or caption.
                            dtCol.KeyParameterTitle = (string)item.Content;
                            ((HeaderObj)grcol.Header).Title = GetHeaderTitle(dtCol.ColumnName, dtCol.KeyParameterTitle);
                        }
                        else
                        {
                            dtCol.ReplaceParameter = pi;
                            dtCol.ReplaceParameterTitle = (string)item.Content;
                            ((HeaderObj)grcol.Header).Title = GetHeaderTitle(dtCol.ColumnName, dtCol.ReplaceParameterTitle);
                        }
                    }
                    // Only the grid whose mapping changed is refreshed, and the result grid in
                    // both cases.
                    if (pi.IsKey)
                    {
                        gridKey.RefreshData();
                    }
                    else
                    {
                        gridReplace.RefreshData();
                    }
                    gridResult.RefreshData();
                }
            }
            finally
            {
                //Убрать крутяк с курсора
                Cursor = Cursors.Arrow;
            }
            // Brings the window back to the foreground after the popup closes.
            Activate();
        }

        private string GetHeaderNameByParameter(VskladParameterType parameter)
        {
            return Domain.Enumerations.GetEnumDescription(parameter);
        }

        /// <summary>
        /// For column F2 and the placeholder title this yields "[F2] Назначить!".
        /// </summary>
        private string GetHeaderTitle(string columnName, string title)
        {
            return string.Format("[{0}] {1}", columnName, title);
        }

        /// <summary>
        /// Adds removal actions for the grid's built-in column menu items by name, so the header
        /// menu shows only the mapping entries added by InitColumnMenu.
        /// </summary>
        private void RemovePopupMenuItems(TableView view)
        {
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "BestFit" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "BestFitColumns" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearGrouping" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearGroupSummarySorting" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemFullCollapse" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemFullExpand" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupBox" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupColumn" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupSummaryEditor" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "GroupInterval" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Day" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Month" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "None" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Smart" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Year" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortBySummary" }); 
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "UnboundExpressionEditor" });            
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemUnGroupColumn" });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ClearFilter"});
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearSorting"});
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemColumnChooser"});
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "FilterEditor"}); 
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Left"});
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "None"});
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Right"});
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "FixedStyle"});
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "SearchPanel"});
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortAscending"});
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortDescending"});
            
        }

        /// <summary>
        /// Applies only when a table is loaded, its keys are valid and both error collections are
        /// empty, checked in that order with a separate message for each.
        /// </summary>
        private void bApply_Click(object sender, RoutedEventArgs e)
        {
            if (dataTable == null)
            {
                DXMessageBox.Show(this, "Данные для импорта отсутствуют.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if(!dataTable.IsKeyValid)
            {
                DXMessageBox.Show(this, "Необходимо выбрать ключевые поля.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (dataTable.ErrorKeyCells.Count > 0 || dataTable.ErrorReplaceCells.Count > 0)
            {
                DXMessageBox.Show(this, "Необходимо исправить ошибки.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            //Блокировать курсор мыши. Показать крутяк.
            Cursor = Cursors.Wait;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.ThreadStart(delegate { }));
            try
            {
                // The tree enters a batch update before Apply. The finally ends it even if Apply
                // throws, and the window is closed inside the try, before the batch ends.
                tree.BeginDataUpdate();
                resultDataTable.Apply();
                // Reached only after Apply returns without throwing.
                Metrics.Inc("cost_merge_invoice");
                Close();
            }
            finally
            {
                tree.EndDataUpdate();
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The spin edit value is a one-based row number; newStart and oldStart are zero-based. If
        /// either is past the last row, the whole table is validated; otherwise only the range
        /// between them is. With 50 rows, moving from 3 to 5 calls ValidateRange(4, 2), while
        /// moving from 50 to 51 gives newStart 50, which is not below 50, so the whole table is
        /// validated. The changing handler keeps the value at most one past the row count.
        /// </summary>
        private void spinEditStartRow_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            dataTable.StartRowImport = (int)spinEditStartRow.Value;
            int newStart = Convert.ToInt32(e.NewValue) - 1;
            int oldStart = Convert.ToInt32(e.OldValue) - 1;
            if (newStart >= dataTable.Rows.Count || oldStart >= dataTable.Rows.Count)
            {
                dataTable.Validate();
            }
            else
            {
                dataTable.ValidateRange(newStart, oldStart);
            }
            gridKey.RefreshData();
            gridReplace.RefreshData();
        }

        /// <summary>
        /// Enter in the spin edit moves focus to the key grid.
        /// </summary>
        private void spinEditStartRow_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                gridKey.Focus();
            }
        }

        /// <summary>
        /// Reacts only to column header menus. It records the column so item_ItemClick knows where
        /// a choice goes, then refreshes the tick marks on a snapshot of the menu items.
        /// </summary>
        private void viewKey_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            if (e.MenuType == GridMenuType.Column)
            {
                activeKeyColumn = (GridColumn)e.MenuInfo.Column;
                List<IBarManagerControllerAction> items = viewKey.ColumnMenuCustomizations.ToList();
                RefreshCheckItems(items, true);
            }
        }

        /// <summary>
        /// Walks the menu items recursively. A parameter already mapped in this grid gets the check
        /// glyph and is disabled, so through the menu each parameter can sit on at most one column
        /// per grid. Links inside submenus are cast to BarButtonItemLink, which holds because
        /// InitColumnMenu puts only BarButtonItems into them. Removal actions and the separator
        /// fail both type tests and are ignored, and None items are skipped so they stay enabled.
        /// </summary>
        private void RefreshCheckItems(System.Collections.IList items, bool isKeys)
        {
            foreach (var item in items)
            {
                if (item is BarSubItem)
                {
                    var subItem = (BarSubItem)item;
                    RefreshCheckItems(subItem.ItemLinks.Select(a => ((BarButtonItemLink)a).Item).ToList(), isKeys);
                }
                else if (item is BarButtonItem)
                {
                    var barButtonItem = (BarButtonItem)item;
                    if (barButtonItem.Tag is ParameterInfo)
                    {
                        if (((ParameterInfo)barButtonItem.Tag).Parameter != VskladParameterType.None)
                        {
                            if (IsCheckedParameter(dataTable, (ParameterInfo)barButtonItem.Tag, isKeys))
                            {
                                barButtonItem.Glyph = imageCheck;
                                barButtonItem.IsEnabled = false;
                            }
                            else
                            {
                                barButtonItem.Glyph = null;
                                barButtonItem.IsEnabled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when any column of the table already carries a mapping with the same Parameter and
        /// UserFieldName in the key or replace role. Non-user parameters have no user field name on
        /// either side and so compare equal on that part.
        /// </summary>
        private bool IsCheckedParameter(DataTable table, ParameterInfo parameterInfo, bool isKeys)
        {
            foreach (ExDataColumn col in table.Columns)
            {
                var pi = isKeys ? col.KeyParameter : col.ReplaceParameter;
                if (pi != null && parameterInfo != null)
                {
                    if (pi.Parameter == parameterInfo.Parameter && pi.UserFieldName == parameterInfo.UserFieldName)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replace-grid counterpart of viewKey_ShowGridMenu.
        /// </summary>
        private void viewReplace_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            if (e.MenuType == GridMenuType.Column)
            {
                activeReplaceColumn = (GridColumn)e.MenuInfo.Column;
                List<IBarManagerControllerAction> items = viewReplace.ColumnMenuCustomizations.ToList();
                RefreshCheckItems(items, false);
            }
        }

        /// <summary>
        /// Replace-grid counterpart of gridKey_PreviewMouseLeftButtonUp; the menu is built without
        /// the key-only items.
        /// </summary>
        private void gridReplace_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = viewReplace.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null)
            {
                //заголовок столбца
                if (hitInfo.InColumnHeader)
                {
                    InitColumnMenu(false, viewReplace);
                    viewReplace.GridMenu.ShowPopup(e.OriginalSource as UIElement);
                }
            }
        }

        /// <summary>
        /// Same steps as the Excel import but with no sheet choice and no wait cursor. The filter
        /// accepts both .csv and .cvs, and the finally calls Close on the loader whether loading
        /// succeeded or threw.
        /// </summary>
        private void bImportOther_ItemClick(object sender, ItemClickEventArgs e)
        {            
            var dlg = new OpenFileDialog { Filter = @"*Файлы CSV,CVS|*.cvs;*.csv"};
            bool? res = dlg.ShowDialog(WindowHelper.GetWindow(this));
            if (res != true) return;

            //Открыть файл
            csvLoader = new CSVLoader(dlg.FileName, document);
            try
            {
                //загрузить из файла
                dataTable = csvLoader.LoadFromFile();
                dataTable.StartRowImport = (int)spinEditStartRow.Value;
                //очистить грид ключа
                gridKey.Columns.Clear();
                gridKey.ItemsSource = dataTable;

                gridReplace.Columns.Clear();
                gridReplace.ItemsSource = dataTable;
                Title = string.Format("Импорт из файла - {0}", Path.GetFileName(dlg.FileName));

                //Выставить автоматически заголовки колонок из файла
                SetHeaderColumns(true);
                SetHeaderColumns(false);

                PopulateColumns(gridKey, dataTable, true);
                PopulateColumns(gridReplace, dataTable, false);

                resultDataTable = new ResultDataTable(document, dataTable);
                gridResult.Columns.Clear();
                gridResult.ItemsSource = resultDataTable;
                resultDataTable.ColumnsChanged += ResultDataTable_ColumnsChanged;
                PopulateResultColumns();

                dataTable.PropertyChanged += DataTable_PropertyChanged;                
            }
            finally
            {
                csvLoader.Close();
            }
            BindErrorCounts();
            gridKey.Focus();
            viewKey.Focus();
            if (gridReplace.Columns.Count > 0 && dataTable.Rows.Count > 0)
            {
                viewReplace.SelectCell(gridReplace.GetRowHandleByListIndex(0), gridReplace.Columns[0]);
            }

            if (gridKey.Columns.Count > 0 && dataTable.Rows.Count > 0)
            {
                viewKey.SelectCell(gridKey.GetRowHandleByListIndex(0), gridKey.Columns[0]);
            }
            else
            {
                DXMessageBox.Show(this, "Отсутствуют данные для загрузки.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }        

        /// <summary>
        /// Moves focus to the next error cell of the given grid. With nothing focused it first
        /// selects the first cell. Errors are sorted by column, then row. The search looks first
        /// lower in the same column and then at the first error of any later column. With focus at
        /// column 2, row 5 and errors at (2,3), (2,8) and (4,1), it goes to (2,8); from row 9 it
        /// goes to (4,1). When nothing follows, focus stays put.
        /// </summary>
        private void MoveNextError(GridControl grid)
        {
            var view = (TableView)grid.View;

            var currRow = grid.GetFocusedRow() as DataRowView;
            if (currRow == null || view.FocusedColumn == null)
            {
                if (dataTable.Rows.Count > 0 && dataTable.Columns.Count > 0)
                {
                    view.SelectCell(grid.GetRowHandleByListIndex(0), grid.Columns[0]);
                    currRow = grid.GetFocusedRow() as DataRowView;
                }
            }
            if (currRow != null && view.FocusedColumn != null)
            {
                var row = currRow.Row;

                var currCol = (ExDataColumn)view.FocusedColumn.Tag;

                var currCell = (CellDataType)row[currCol];

                // The key grid walks key errors and the replace grid walks replace errors; each
                // cell's row position is its index in dataTable.Rows.
                var listCells = (grid == gridKey ? dataTable.ErrorKeyCells : dataTable.ErrorReplaceCells)
                    .OrderBy(a => a.Column.Ordinal)
                    .ThenBy(a => dataTable.Rows.IndexOf(a.Row)).ToList();

                // The current cell is excluded by reference, so it is never chosen even if it is
                // itself an error.
                var nextError = listCells.FirstOrDefault(a => a != currCell && a.Column.Ordinal == currCol.Ordinal && dataTable.Rows.IndexOf(a.Row) > dataTable.Rows.IndexOf(row));

                if (nextError == null)
                {
                    nextError = listCells.FirstOrDefault(a => a != currCell && a.Column.Ordinal > currCol.Ordinal);
                }
                if (nextError != null)
                {
                    view.ClearSelection();

                    int rowHandle = grid.GetRowHandleByListIndex(dataTable.Rows.IndexOf(nextError.Row));
                    view.FocusedRowHandle = rowHandle;

                    // Indexing grid.Columns by the table column's Ordinal works because
                    // PopulateColumns adds grid columns in table order.
                    view.FocusedColumn = grid.Columns[nextError.Column.Ordinal];
                    view.SelectCell(rowHandle, grid.Columns[nextError.Column.Ordinal]);                    
                }
            }
        }

        /// <summary>
        /// Mirror of MoveNextError with both sort keys descending. It looks first higher in the
        /// same column, then at the first match among earlier columns, which is the bottom-most
        /// error of the nearest earlier column. With focus at column 4, row 1 and errors at (2,3)
        /// and (2,8), it goes to (2,8).
        /// </summary>
        private void MovePrevError(GridControl grid)
        {
            var view = (TableView)grid.View;

            var currRow = grid.GetFocusedRow() as DataRowView;
            if(currRow == null || view.FocusedColumn == null)
            {
                if (dataTable.Rows.Count > 0 && dataTable.Columns.Count > 0)
                {
                    view.SelectCell(grid.GetRowHandleByListIndex(0), grid.Columns[0]);
                    currRow = grid.GetFocusedRow() as DataRowView;
                }
            }
            if (currRow != null && view.FocusedColumn != null)
            {
                var row = currRow.Row;                

                var currCol = (ExDataColumn)view.FocusedColumn.Tag;

                var currCell = (CellDataType)row[currCol];

                var listCells = (grid == gridKey ? dataTable.ErrorKeyCells : dataTable.ErrorReplaceCells)
                    .OrderByDescending(a => a.Column.Ordinal)
                    .ThenByDescending(a => dataTable.Rows.IndexOf(a.Row)).ToList();                

                var prevError = listCells.FirstOrDefault(a => a != currCell && a.Column.Ordinal == currCol.Ordinal && dataTable.Rows.IndexOf(a.Row) < dataTable.Rows.IndexOf(row));
                if (prevError == null)
                {
                    prevError = listCells.FirstOrDefault(a => a != currCell && a.Column.Ordinal < currCol.Ordinal);
                }
                if (prevError != null)
                {
                    view.ClearSelection();
                    
                    int rowHandle = grid.GetRowHandleByListIndex(dataTable.Rows.IndexOf(prevError.Row));                    
                    view.FocusedRowHandle = rowHandle;
                    view.FocusedColumn = grid.Columns[prevError.Column.Ordinal];

                    view.SelectCell(rowHandle, grid.Columns[prevError.Column.Ordinal]);                    
                }
            }
        }

        private void bMovePrevKeyError_Click(object sender, RoutedEventArgs e)
        {
            MovePrevError(gridKey);
        }

        private void bMoveNextKeyError_Click(object sender, RoutedEventArgs e)
        {
            MoveNextError(gridKey);
        }

        private void bMovePrevReplaceError_Click(object sender, RoutedEventArgs e)
        {
            MovePrevError(gridReplace);
        }

        private void bMoveNextReplaceError_Click(object sender, RoutedEventArgs e)
        {
            MoveNextError(gridReplace);
        }

        /// <summary>
        /// Cancels any change while no table is loaded. A decimal value above the row count plus
        /// one is rejected, so with 20 rows the highest start row is 21.
        /// </summary>
        private void spinEditStartRow_EditValueChanging(object sender, EditValueChangingEventArgs e)
        {
            if(dataTable == null)
            {
                e.IsCancel = true;
                e.Handled = true;
                return;
            }
            if (e.NewValue is decimal)
            {
                decimal newValue = (decimal)e.NewValue;
                if (newValue > dataTable.Rows.Count + 1)
                {
                    e.IsCancel = true;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// False while nothing is loaded; otherwise the loaded table decides.
        /// </summary>
        public bool IsExistsCalcReplaceParameter()
        {
            return dataTable != null && dataTable.IsExistsCalcReplaceParameter();
        }
    }
}
