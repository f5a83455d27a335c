/*
 * A WPF user control that receives a product list, a document id, name, number and date, and a
 * regime object from its host through SetData. It lets the user choose a procedure and a date,
 * then fills a grid from the MNR context. ShowMNR checks both inputs, picks an export or import
 * direction from the procedure and runs the query. It also records the date and procedure it used.
 * The radio-button handlers rebuild the grid's columns and grouping through ClearGroup and the
 * GroupBy methods. The export handler reuses the stored result unless the date or procedure has
 * changed since, then saves a report with the checked grouping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.MNRServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;
using Microsoft.Win32;

namespace DALRETRO.MNR
{
    /// <summary>
    /// Логика взаимодействия для VMNR.xaml
    /// </summary>
    public partial class VMNR : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Obtained in the constructor; it stays null in design mode, where the constructor returns
        /// early.
        /// </summary>
        private readonly MNRContext mnrContext;
        private List<IMNRProduct> products;
        private Guid documentID;
        private string documentNumber;
        private string documentName;
        /// <summary>
        /// Auto-property with no change notification. The editor shows the value from SetData only
        /// because DoBinding creates the binding after that assignment; later assignments in code
        /// would not reach the editor, while edits in the editor do reach this property.
        /// </summary>
        public DateTime? Date { get; set; }
        private IRegime regime;
        /// <summary>
        /// Last query result, null until the first ShowMNR. The export handler passes this list to
        /// SaveReport.
        /// </summary>
        private List<MNRProductResult> mnrResult;
        /// <summary>
        /// The date and procedure that produced mnrResult. The export handler compares them with
        /// the current values to decide whether to rerun the query.
        /// </summary>
        private DateTime? shownDate;
        private object shownGtdRegime;

        public VMNR()
        {
            this.InitializeComponent();
            // Returning here keeps the designer away from the session and catalogs, so mnrContext
            // and the editor's items stay unset.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            mnrContext = Context.GetMNRContext();
            // Only catalog entries flagged visible are offered, in the catalog's own order.
            var regimes = Context.SessionManager.Catalogs.GtdRegime.GetAllOrdered()
                .Where(a => a.IsVisible)
                .ToList();
            this.eRegime.ItemsSource = regimes;
            InitColumnMenu(this.view);
        }

        /// <summary>
        /// Strips the grouping, sorting, best-fit, search-panel and column-chooser items from the
        /// column header menu. Grouping and sorting can then change only through the radio buttons,
        /// whose handlers rebuild the columns through ClearGroup.
        /// </summary>
        private void InitColumnMenu(TableView view)
        {
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemClearGrouping"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemGroupBox"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemGroupColumn"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemGroupSummaryEditor"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemUnGroupColumn"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "SearchPanel"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemSortAscending"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemSortDescending"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "BestFit"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "BestFitColumns"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemClearSorting"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemColumnChooser"
            });
        }

        /// <summary>
        /// The procedure editor is bound two-way to GtdRegime on the regime object itself, so a
        /// choice made in the editor is written into the object the host passed in. ShowMNR and
        /// export read regime.GtdRegime, not the editor. The document name is copied once as plain
        /// text.
        /// </summary>
        private void DoBinding()
        {
            Binding binding;
            binding = new Binding("GtdRegime");
            binding.Source = this.regime;
            binding.Mode = BindingMode.TwoWay;
            this.eRegime.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

            binding = new Binding("Date");
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            this.eDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

            this.textDocumentName.Text = this.documentName;
        }

        /// <summary>
        /// Must run before the report or export buttons are used, because both dereference regime.
        /// A second call replaces the earlier bindings with ones on the new objects.
        /// </summary>
        public void SetData(List<IMNRProduct> products, Guid documentID, string documentName, DateTime date, IRegime regime, string documentNumber)
        {
            this.products = products;
            this.documentID = documentID;
            this.documentName = documentName;
            this.regime = regime;
            this.Date = date;
            this.documentNumber = documentNumber;
            DoBinding();
        }

        private void ShowMNR()
        {
            // A missing procedure or a missing or MinValue date stops the query and moves focus to
            // the editor at fault; mnrResult and the grid keep their previous contents.
            if (regime.GtdRegime == null)
            {
                MessageBox.Show(WindowHelper.GetWindow(this), @"Выберите процедуру.", @"Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.eRegime.Focus();
                return;
            }

            if (Date == null || Date == DateTime.MinValue)
            {
                MessageBox.Show(WindowHelper.GetWindow(this), @"Введите дату.", @"Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.eDate.Focus();
                return;
            }

            // A Direction value of exactly 2 gives Export; any other value gives Import.
            var direction = regime.GtdRegime != null && regime.GtdRegime.Direction == 2
            ? GtdDirectionEnum.Export
            : GtdDirectionEnum.Import;

            var codeGtdRegime = regime.GtdRegime.Code.ToString();
            // The result is kept for the export, which saves this list and reruns the query only
            // when the date or procedure has changed since.
            mnrResult = mnrContext.GetMNRProducts(products, direction, codeGtdRegime, this.Date.Value, documentID);
            // Recorded together with mnrResult so that the export handler can tell whether the
            // grid still matches the current inputs.
            shownDate = this.Date;
            shownGtdRegime = regime.GtdRegime;
            this.grid.ItemsSource = mnrResult;
            // The export button appears only when the query returned at least one row; an empty
            // result collapses it.
            this.bExportExcel.Visibility = mnrResult.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            Metrics.Inc("dalretro_formatdt_show_mnr");
        }

        /// <summary>
        /// Resets every grouping, restores the visibility of the columns the GroupBy methods hide,
        /// and rebuilds the column collection in a fixed order with VisibleIndex 0 to 13. Each
        /// GroupBy method calls it first, so groupings never stack. Setting clmPosition.SortIndex
        /// to 0 makes position the default sort.
        /// </summary>
        public void ClearGroup()
        {
            this.clmGroupCodeMeraValue.GroupIndex = -1;
            this.clmResolution.GroupIndex = -1;
            this.clmPosition.GroupIndex = -1;
            this.clmCodeMera.Visible = true;
            this.clmResolution.Visible = true;
            this.clmRestrictiveMera.Visible = true;
            this.clmTnvedCode.Visible = true;
            this.clmPosition.SortIndex = 0;
            this.grid.Columns.Clear();
            this.clmGroupCodeMeraValue.VisibleIndex = 0;
            this.grid.Columns.Add(this.clmGroupCodeMeraValue);
            this.clmGroupProductValue.VisibleIndex = 1;
            this.grid.Columns.Add(this.clmGroupProductValue);
            this.clmPosition.VisibleIndex = 2;
            this.grid.Columns.Add(this.clmPosition);
            this.clmTnvedCode.VisibleIndex = 3;
            this.grid.Columns.Add(this.clmTnvedCode);
            this.clmCodeMera.VisibleIndex = 4;
            this.grid.Columns.Add(this.clmCodeMera);
            this.clmResolution.VisibleIndex = 5;
            this.grid.Columns.Add(this.clmResolution);
            this.clmRestrictiveMera.VisibleIndex = 6;
            this.grid.Columns.Add(this.clmRestrictiveMera);
            this.clmComment.VisibleIndex = 7;
            this.grid.Columns.Add(this.clmComment);
            this.clmName.VisibleIndex = 8;
            this.grid.Columns.Add(this.clmName);
            this.clmArticleDT.VisibleIndex = 9;
            this.grid.Columns.Add(this.clmArticleDT);
            this.clmModel.VisibleIndex = 10;
            this.grid.Columns.Add(this.clmModel);
            this.clmBrand.VisibleIndex = 11;
            this.grid.Columns.Add(this.clmBrand);
            this.clmArticle.VisibleIndex = 12;
            this.grid.Columns.Add(this.clmArticle);
            this.clmManufacturer.VisibleIndex = 13;
            this.grid.Columns.Add(this.clmManufacturer);
        }

        public void GroupByCodeMera()
        {
            // BeginInit and EndInit apply all the column changes as one batch. The finally block
            // makes sure EndInit runs even if a step throws.
            grid.BeginInit();
            try
            {
                ClearGroup();
                // These three columns stay hidden while rows are grouped by clmGroupCodeMeraValue.
                // The next GroupBy call or ClearGroup makes them visible again.
                this.clmCodeMera.Visible = false;
                this.clmResolution.Visible = false;
                this.clmRestrictiveMera.Visible = false;
                this.clmGroupCodeMeraValue.GroupIndex = 0;
                this.clmGroupCodeMeraValue.SortIndex = 0;
                this.clmGroupCodeMeraValue.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            }
            finally
            {
                grid.EndInit();
            }
        }

        public void GroupByResolution()
        {
            grid.BeginInit();
            try
            {
                ClearGroup();
                this.clmResolution.GroupIndex = 0;
                this.clmResolution.SortIndex = 0;
                this.clmResolution.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            }
            finally
            {
                grid.EndInit();
            }
        }

        public void GroupByProduct()
        {
            grid.BeginInit();
            try
            {
                ClearGroup();
                this.clmTnvedCode.Visible = false;
                // The group header text for this column is replaced with the row's
                // GroupProductValue in grid_CustomGroupDisplayText.
                this.clmPosition.GroupIndex = 0;
                this.clmPosition.SortIndex = 0;
                this.clmPosition.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            }
            finally
            {
                grid.EndInit();
            }
        }

        private void bCreateReport_Click(object sender, RoutedEventArgs e)
        {
            ShowMNR();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only position groups get custom header text. Other columns, or a row that is not an
        /// MNRProductResult, keep the grid's default text.
        /// </summary>
        private void grid_CustomGroupDisplayText(object sender, CustomGroupDisplayTextEventArgs e)
        {
            if (e.Column == this.clmPosition)
            {
                var row = e.Row as MNRProductResult;
                if (row != null)
                {
                    e.DisplayText = row.GroupProductValue;
                }
            }
        }

        private void rbNone_Checked(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers the column rebuild, and the finally block restores the arrow
            // even if the rebuild throws.
            this.Cursor = Cursors.Wait;
            try
            {
                this.ClearGroup();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void rbCodeMera_Checked(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                this.GroupByCodeMera();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void rbResolution_Checked(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                this.GroupByResolution();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void rbProduct_Checked(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                this.GroupByProduct();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Repeats ShowMNR's input checks first, so that a stale or missing result is never
        /// exported.
        /// </summary>
        private void bExportExcel_Click(object sender, RoutedEventArgs e)
        {
            if (regime.GtdRegime == null)
            {
                MessageBox.Show(WindowHelper.GetWindow(this), @"Выберите процедуру.", @"Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.eRegime.Focus();
                return;
            }

            if (Date == null || Date == DateTime.MinValue)
            {
                MessageBox.Show(WindowHelper.GetWindow(this), @"Введите дату.", @"Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.eDate.Focus();
                return;
            }

            // The procedure is compared by reference, so a distinct but equal catalog object also
            // counts as a change. In that case ShowMNR runs again and refreshes mnrResult and the
            // grid before saving.
            if (mnrResult == null || shownDate != this.Date || !ReferenceEquals(shownGtdRegime, regime.GtdRegime))
            {
                ShowMNR();
            }

            var dialog = new SaveFileDialog();
            // The suggested file name comes from the context, based on the document number; the
            // filter limits the dialog to .xlsx.
            dialog.FileName = mnrContext.GetMNRExcelFileName(documentNumber);
            dialog.Filter = "*.xlsx|*.xlsx";
            if (dialog.ShowDialog() == true)
            {
                MNRGroupType groupType;
                // The grouping written to the file follows the checked radio button. If none is
                // checked, the handler throws instead of guessing.
                if (rbNone.IsChecked == true)
                {
                    groupType = MNRGroupType.None;
                }
                else if (rbCodeMera.IsChecked == true)
                {
                    groupType = MNRGroupType.CodeMera;
                }
                else if (rbResolution.IsChecked == true)
                {
                    groupType = MNRGroupType.Resolution;
                }
                else if (rbProduct.IsChecked == true)
                {
                    groupType = MNRGroupType.Product;
                }
                else
                {
                    throw new Exception("Неопределен тип группировки.");
                }

                this.Cursor = Cursors.Wait;
                // Invoking an empty delegate at Background priority lets the dispatcher first
                // finish pending higher-priority work, such as rendering, so the wait cursor is
                // visible before the blocking save starts.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));

                try
                {
                    // The save runs on the UI thread. The saved path is then passed to
                    // Process.Start, and a failure in either step still restores the cursor.
                    mnrContext.SaveReport(mnrResult, documentName, regime, this.Date.Value, groupType, dialog.FileName);
                    Process.Start(dialog.FileName);
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }
    }
}
