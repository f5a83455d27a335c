using DevExpress.Data.Async;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using GongSolutions.Wpf.DragDrop;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Domain.Expressions;
using DALRETRO.Helpers;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor : UserControl
    {
        #region [ Field Definitions ]

        private readonly FormatDTCatalogsManager formatDTCatalogsManager;
        private readonly ErrorsNavigator errorsNavigator;

        /// <summary>
        /// Running totals for ten additional expense columns, one field per column index.
        /// </summary>
        private decimal sumAddExpenses1, sumAddExpenses2, sumAddExpenses3, sumAddExpenses4, sumAddExpenses5;
        private decimal sumAddExpenses6, sumAddExpenses7, sumAddExpenses8, sumAddExpenses9, sumAddExpenses10;

        public GridColumnsChooser gridColumnsChooser;
        private IExpressionDocument expressionDocument;
        private bool isReadOnly = false;
        /// <summary>
        /// Bindable list of goods shown in the grid; the default is null, so the editor starts with
        /// no rows until a list is bound.
        /// </summary>
        public static readonly DependencyProperty ProductsProperty =
            DependencyProperty.Register("Products", typeof(IList), typeof(VProductsEditor), new PropertyMetadata(null));

        private BarButtonItem itemCalcField, itemCalcTariffRateAttribute;
        private GridColumn activeColumn;

        public ProductsEditorView productsEditorView;
        private bool isNeedRefreshData = false;
        private bool isColumnHeaderClick = false;
        private Window ownerWindow;
        private bool isSorting = false;
        public bool AllowCustomsSort { get; set; }

#if false // repeat: AllowCustomRowFilter stands in VProductsEditor.SortingAndFiltering.xaml.cs (the fuller copy, over allowCustomRowFilter)
        /// <summary>
        /// The public switch and the private field below are separate values, and setting one does
        /// not change the other.
        /// </summary>
        public bool AllowCustomRowFilter { get; set; }
#endif
        private bool allowCustomRowFilter = false;
        private bool isFilterChanging = false;

        /// <summary>
        /// Holds the grid sort state, so a new sort can be compared with the one before it.
        /// </summary>
        private List<GridSortInfo> prevSortInfoList = new List<GridSortInfo>();
        /// <summary>
        /// Maps an index in the source list to a grid row handle; each source index has at most one
        /// entry.
        /// </summary>
        private readonly Dictionary<int, int> dictSourceIndexRowHandle = new Dictionary<int, int>();
        private List<object> filteredRows = new List<object>();
        #endregion

        #region [ Properties ]

        public DALRETRO.Domain.Models.Documents.DocHeader DocHeader { get; set; }
        public FormatDTCatalogsManager FormatDTCatalogsManager => formatDTCatalogsManager;
        public VFormatDTDocument vFormatDTDocument { get; set; }

        #endregion

        #region [ Constructors ]

        /// <summary>
        /// Both managers are stored as given; the copy, sort and row filter switches start on, and
        /// callers turn them off after construction.
        /// </summary>
        public VProductsEditor(FormatDTCatalogsManager formatDTCatalogsManager, ErrorsNavigator errorsNavigator)
        {
            InitializeComponent();

            this.formatDTCatalogsManager = formatDTCatalogsManager;
            this.errorsNavigator = errorsNavigator;

            this.Unloaded += (s, e) =>
            {
                // Cleared before the layout is saved, so a filter typed in this session is not
                // stored with the layout and does not come back on the next load.
                grid.FilterString = string.Empty;

                // Runs on every unload, so the layout is saved each time the editor leaves the
                // visual tree, not only when the document closes.
                SaveGridLayout();
            };

            this.AllowCopyPaste = true;
            this.AllowCustomsSort = true;
            this.AllowCustomRowFilter = true;
        }

        #endregion

        #region [ Methods ]

        public bool AllowCopyPaste { get; set; }

        /// <summary>
        /// Saves the current grid layout under a key chosen by the editor kind in
        /// productsEditorView.
        /// </summary>
        public void SaveGridLayout()
        {
            // The layout key depends on both the view type and productsEditorView; a value with no
            // case here is not saved, and the grid keeps no layout between sessions for it.
            if (grid.View is TableView)
            {
                switch (productsEditorView)
                {
                    case ProductsEditorView.Specific:
                        GridHelper.SaveLayout(GridLayoutView.BaseSpecification, grid);
                        break;
                    case ProductsEditorView.DTProducts:
                        GridHelper.SaveLayout(GridLayoutView.SpecificationDTProduct, grid);
                        break;
                    case ProductsEditorView.DTProductsAuto:
                        GridHelper.SaveLayout(GridLayoutView.SpecificationDTAuto, grid);
                        break;
                    case ProductsEditorView.GoodsTS:
                        GridHelper.SaveLayout(GridLayoutView.GoodsTS, grid);
                        break;
                    case ProductsEditorView.Nomenclature:
                        GridHelper.SaveLayout(GridLayoutView.NomenclatureDocument, grid);
                        break;
                    case ProductsEditorView.ExpressDT:
                        GridHelper.SaveLayout(GridLayoutView.ExpressDT, grid);
                        break;
                    case ProductsEditorView.ExpressDT2:
                        GridHelper.SaveLayout(GridLayoutView.ExpressDT2, grid);
                        break;
                    case ProductsEditorView.PurchaseInvoicve:
                        GridHelper.SaveLayout(GridLayoutView.PurchaseInvoice, grid);
                        break;
                    case ProductsEditorView.PurchaseInvoicvePT:
                        GridHelper.SaveLayout(GridLayoutView.PurchaseInvoicePT, grid);
                        break;
                    case ProductsEditorView.ExpenseInvoice:
                        GridHelper.SaveLayout(GridLayoutView.ExpenseInvoice, grid);
                        break;
                    case ProductsEditorView.FSReceipt:
                        GridHelper.SaveLayout(GridLayoutView.FSReceipt, grid);
                        break;
                    case ProductsEditorView.FSReceiptPT:
                        GridHelper.SaveLayout(GridLayoutView.FSReceiptPT, grid);
                        break;
                    case ProductsEditorView.FSReceipt77:
                        GridHelper.SaveLayout(GridLayoutView.FSReceipt77, grid);
                        break;
                    case ProductsEditorView.FSExpense:
                        GridHelper.SaveLayout(GridLayoutView.FSExpense, grid);
                        break;
                    case ProductsEditorView.FSExpensePT:
                        GridHelper.SaveLayout(GridLayoutView.FSExpensePT, grid);
                        break;
                    case ProductsEditorView.CSReceipt:
                        GridHelper.SaveLayout(GridLayoutView.CSReceipt, grid);
                        break;
                    case ProductsEditorView.CSExpense:
                        GridHelper.SaveLayout(GridLayoutView.CSExpense, grid);
                        break;
                    case ProductsEditorView.MnrProductComplianceCatalog:
                        GridHelper.SaveLayout(GridLayoutView.MnrProductComplianceCatalog, grid);
                        break;
                }

            }

            // In a tree list view only the purchase invoice layout is saved; every other editor
            // kind shown as a tree is skipped.
            if (grid.View is TreeListView)
            {
                // Uses the same layout key as the table view case for PurchaseInvoicve, so the
                // table and tree list views read and write one stored layout.
                if (productsEditorView == ProductsEditorView.PurchaseInvoicve)
                    GridHelper.SaveLayout(GridLayoutView.PurchaseInvoice, grid);
            }
        }

        #endregion
    }
}
