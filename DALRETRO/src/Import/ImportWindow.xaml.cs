/*
 * Hosts the import window, in which tabular data is loaded into a grid and prepared for transfer
 * into a target object. The constructor checks the runtime type of that object to choose one of
 * three import modes, runs the matching column menu initializer and shows or hides the ribbon send
 * buttons to match. It then creates an ExDataTable, binds it to the grid and subscribes to its
 * error and warning cell collections and to the shared Buffer. The Buffer subscription is removed
 * when the window closes. Lookup lists for cell editors are built lazily and cached per window,
 * and PopulateColumns rebuilds the grid columns from the table's columns.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Commands;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.AppServices.Import;
using DALRETRO.AppServices.KTRUVed;
using DALRETRO.Converters;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Document;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.Validators;
using DALRETRO.Properties;
using DALRETRO.Search;
using static DALRETRO.VRibbon;
using ParameterType = DALRETRO.Domain.Enum.ParameterType;
using CSVLoader = DALRETRO.Infrastructure.Import.CSVLoader;
using ExcelLoader = DALRETRO.Infrastructure.Import.ExcelLoader;

#endregion

namespace DALRETRO.Import
{
	public partial class ImportWindow : DXRibbonWindow
    {
        #region Private variables

        /// <summary>
        /// Set once in the constructor from the type of the document argument, and decides which
        /// column menu and send buttons the window shows.
        /// </summary>
        private ImportMode importMode;
	    private readonly FormatDTCatalogsManager formatDTCatalogsManager;
	    private readonly ErrorsNavigator errorsNavigator;
        private readonly ExpressDTTab expressDTTab;
        private ImportWindowState importWindowState;
        private bool isInterrupt;
	    private object document;

        private readonly BitmapImage imageCheck;
        private readonly BitmapImage imageAdd;
        private readonly BitmapImage imageKey;

        private readonly List<BarSubItem> containerSlotItems = new List<BarSubItem>();

        private ExDataTable dataTable;
        private GridColumn activeColumn;

        private ProgressBarEdit progress;

        private readonly CountryToNameConverter countryToNameConverter = new CountryToNameConverter();
        private readonly CurrencyToNameConverter currencyToNameConverter = new CurrencyToNameConverter();
        private readonly UnitToNameConverter unitToNameConverter = new UnitToNameConverter();
        private readonly PackingViewToCodeConverter packingViewToCodeConverter = new PackingViewToCodeConverter();
        private readonly PreferenceToCodeConverter preferenceToCodeConverter = new PreferenceToCodeConverter();
        private readonly PresentedDocumentCodeConverter presentedDocumentCodeConverter = new PresentedDocumentCodeConverter();
        private readonly TransportMarkToDisplayNameConverter transportMarkToDisplayNameConverter = new TransportMarkToDisplayNameConverter();
        private readonly EnsTruIdentifierConverter ensTruIdentifierConverter = new EnsTruIdentifierConverter();
        private readonly UnitCombinedToNameConverter unitCombinedToNameConverter = new UnitCombinedToNameConverter();
        private readonly ContainerTypeToCodeConverter _containerTypeToCodeConverter = new ContainerTypeToCodeConverter();
        private List<DocumentCode> presentedDocumentCodeList;
        private List<string> isPackingList;
        private List<string> procedureList;
        private List<string> energyEdIzmList;

        /// <summary>
        /// Starting number of container slots. containerSlotCount below begins at this value of 10.
        /// </summary>
        private const int DefaultContainerSlotCount = 10;
        private const string ContainerNumbersTitle = "Номера контейнеров (через запятую)";
        private int containerSlotCount = DefaultContainerSlotCount;
        private BarSubItem itemContainersGroup;
        private BarButtonItem itemAddContainerSlot;

        private ExcelLoader excelLoader;
        private CSVLoader csvLoader;
        private TextBlock statusCountErrors;
        private TextBlock statusCountWarnings;
        private ImportDocument impDoc;
        private const string ComboBoxSchemeFiller = "_____________________________________";
        private SearchReplaceImportWindow replaceWindow;

	    #endregion

		#region public properties

        public bool IsParentClosing;

        /// <summary>
        /// The constructor sets this to -1 before any import runs. It is publicly settable, so
        /// other code can record a count here.
        /// </summary>
        public int AddedPresentedDocumentsCount { get; set; }

	    public int AddedEnsTruIdentifiersCount { get; set; }

	    #endregion

        #region ctor

        /// <summary>
        /// InitializeComponent must run before any of the XAML-named buttons are touched below. A
        /// null document matches none of the type checks and reaches the final throw, as does any
        /// unlisted type.
        /// </summary>
        public ImportWindow(object document, FormatDTCatalogsManager formatDTCatalogsManager = null, ErrorsNavigator errorsNavigator = null, ExpressDTTab expressDTTab = ExpressDTTab.Other)
        {
	        this.formatDTCatalogsManager = formatDTCatalogsManager;
	        this.errorsNavigator = errorsNavigator;
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            AddedPresentedDocumentsCount = -1;
            AddedEnsTruIdentifiersCount = -1;

            this.document = document;

            // Any of these eleven document types selects product import. The branches below then
            // pick a column layout per type.
            if (document is Specification || document is FormatDt || document is GoodsTS || document is Nomenclature || document is ExpressDT || document is PurchaseInvoice || document is PurchaseInvoicePT
                || document is ExpenseInvoice || document is FSReceipt || document is FSExpense || document is MnrProductComplianceCatalog)
            {
                importMode = ImportMode.Products;
            }
            else if (document is ICollection<Document>)
            {
                importMode = ImportMode.PresentedDocuments;
            }
            else if (document is ObservableCollection<EnsTruIdentifier>)
            {
                importMode = ImportMode.EnsTruIdentifiers;
            }
            else
            {
                throw new Exception("Не определен тип данных");
            }

            bSendToDocument.Visibility = document != null ? Visibility.Visible : Visibility.Collapsed;
            bClearAndSendToDocument.Visibility = document != null ? Visibility.Visible : Visibility.Collapsed;

            bCreateSpecification.IsVisible = document == null;
            bCreateFormatDT.IsVisible = document == null;
            bNeedGrouping.IsVisible = false;
            // Only FormatDt gets the large ribbon style for the column-guessing button. Every
            // other type gets small-with-text.
            bGuessColumnsLink.RibbonStyle = document is FormatDt ? RibbonItemStyles.Large : RibbonItemStyles.SmallWithText;

            this.expressDTTab = expressDTTab;

            if (importMode == ImportMode.Products)
            {
                // Reset to false on every product import before the type checks, so only GoodsTS
                // and Nomenclature end up with it true.
                UnitValidator.Allow1C = false;
                if (document is GoodsTS)
                {
                    UnitValidator.Allow1C = true;
                    InitColumnMenuGoodsTS();
                }
                else if (document is Nomenclature)
                {
                    UnitValidator.Allow1C = true;
                    InitColumnMenuNomenclature();
                }
                else if (document is ExpressDT)
                {
                    // ExpressDT has two separate column layouts. With the default
                    // ExpressDTTab.Other the constructor throws, so callers importing into
                    // ExpressDT must pass Tab1 or Tab2.
                    if (this.expressDTTab == ExpressDTTab.Tab1)
                    {
                        InitColumnMenuExpressDT();
                    }
                    else if (this.expressDTTab == ExpressDTTab.Tab2)
                    {
                        InitColumnMenuExpressDT2();
                    }
                    else
                    {
                        throw new Exception("Не указана вкладка для импорта Спецификации ДТЭГ");
                    }
                }
                else if (document is PurchaseInvoice)
                {
                    InitColumnMenuPurchaseInvoice();
                }
                else if (document is PurchaseInvoicePT)
                {
                    InitColumnMenuPurchaseInvoicePT();
                }
                else if (document is ExpenseInvoice)
                {
                    InitColumnMenuExpenseInvoice();
                }
                else if (document is FSReceipt fsReceipt)
                {
                    // The PT layout is chosen only when IsPT compares equal to true. Any other
                    // value, including null if the flag is nullable, selects the ordinary layout.
                    InitColumnMenuFSReceipt(fsReceipt.IsPT == true);
                }
                else if (document is FSExpense)
                {
                    InitColumnMenuFSExpense();
                }
                else if (document is MnrProductComplianceCatalog)
                {
                    // This catalog has its own pair of send buttons, so the generic send buttons
                    // made visible above are collapsed again.
                    InitColumnMenuMnrProductCompliance();
                    bSendToMnrProductCompliance.Visibility = Visibility.Visible;
                    bClearAndSendToMnrProductCompliance.Visibility = Visibility.Visible;
                    bSendToDocument.Visibility = Visibility.Collapsed;
                    bClearAndSendToDocument.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Only Specification and FormatDt reach this branch, because every other
                    // product type has its own case above. They share the generic menu and are the
                    // only ones offered the grouping option.
                    InitColumnMenu();
                    bNeedGrouping.IsVisible = true;
                }
            }
            else if (importMode == ImportMode.PresentedDocuments)
            {
                // Presented documents use a dedicated send button, and the service group is hidden
                // because it does not apply to this mode.
                InitColumnMenuPresentedDocuments();
                bSendToDocument.Visibility = Visibility.Collapsed;
                bClearAndSendToDocument.Visibility = Visibility.Collapsed;
                bSendToPresentedDocuments.Visibility = Visibility.Visible;
                groupService.IsVisible = false;
            }
			else if (importMode == ImportMode.EnsTruIdentifiers)
			{
			    InitColumnMenuEnsTruIdentifiers();
				bSendToDocument.Visibility = Visibility.Collapsed;
				bClearAndSendToDocument.Visibility = Visibility.Collapsed;
			    bSendToEnsTruIdentifiers.Visibility = Visibility.Visible;
				groupService.IsVisible = false;
			}

	        // The table's date comes from the catalogs manager's DocumentDate when a manager is
	        // supplied, and from today's date otherwise.
	        dataTable = new ExDataTable(formatDTCatalogsManager != null ? formatDTCatalogsManager.DocumentDate : DateTime.Today);
	        // These handlers are attached before the table becomes the grid's source, so every
	        // later change to the error and warning cell sets reaches them.
	        dataTable.ErrorCells.CollectionChanged += ErrorCells_CollectionChanged;
	        dataTable.WarningCells.CollectionChanged += WarningCells_CollectionChanged;
            grid.ItemsSource = dataTable;

            // Pack URIs relative to the DALRETRO assembly's resources. All three images are loaded
            // once per window.
            imageCheck = new BitmapImage(
                new Uri(@"/DALRETRO;component/Images/check_16x16.png", UriKind.Relative));

            imageAdd = new BitmapImage(
                new Uri(@"/DALRETRO;component/Images/add_16x16.png", UriKind.Relative));

            imageKey = new BitmapImage(
                new Uri(@"/DALRETRO;component/Images/key_16x16.png", UriKind.Relative));

            RefreshButtons();
            LoadSchemes();
            RefreshSendDataButtons();

            // Clicks on the schemes combo box's custom button are routed through this command to
            // OnExecuteMethod.
            ICommand deleteMethod = new DelegateCommand<object>(OnExecuteMethod);
            comboSchemas.SetValue(ClickCommandProvider.CustomButtonClickCommandProperty, deleteMethod);
            // Buffer is shared outside this window. The handler is removed in ImportWindow_Closed
            // so a closed window stops reacting to it and is no longer referenced from its event
            // list.
            Buffer.BufferChanged += Buffer_BufferChanged;
            Closed += ImportWindow_Closed;
        }

        private void ImportWindow_Closed(object sender, EventArgs e)
        {
            Buffer.BufferChanged -= Buffer_BufferChanged;
        }

        #endregion

        #region event handlers

        private void Buffer_BufferChanged(object sender, EventArgs e)
        {
            // Re-evaluated on every buffer change, so the Paste button tracks whether the current
            // buffer content can be pasted here.
            bPaste.IsEnabled = AllowPasteParameters();
        }

        /// <summary>
        /// Moves focus to a zero-size temporary TextBox and then back to the element that had it.
        /// This forces that element through a lost-focus and got-focus cycle, and the helper is
        /// removed straight away. Nothing happens when no element in this window's focus scope has
        /// focus.
        /// </summary>
        public void SaveFocusedElement()
        {
            // Принудительно фокусируемся на том же месте
            IInputElement box = FocusManager.GetFocusedElement(this);

            if (box != null)
            {
                TextBox focusHelperBox = new TextBox { Width = 0, Height = 0 };
                dockPanel.Children.Add(focusHelperBox);
                focusHelperBox.Focus();
                box.Focus();
                dockPanel.Children.Remove(focusHelperBox);
            }
        }

        public ImportWindowState ImportWindowState
        {
            get { return importWindowState; }
        }

        /// <summary>
        /// Forwards the stop request to whichever of the Excel loader and import document exist.
        /// isInterrupt is set in every case, so code that checks the flag can stop too.
        /// </summary>
        public void DoInterrupt()
        {
            if (excelLoader != null) excelLoader.DoInterrupt();
            if (impDoc != null) impDoc.DoInterrupt();
            isInterrupt = true;
        }

        public object Document
        {
            get { return document; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// The catalog is queried on the first call only. The ordered list is then reused for the
        /// window's lifetime, so catalog changes made later are not seen here.
        /// </summary>
        private List<DocumentCode> GetPresentedDocumentCodeList()
        {
            if (presentedDocumentCodeList == null)
            {
                presentedDocumentCodeList = Context.SessionManager.Catalogs.DocumentCodeCatalog.GetAllOrdered().ToList();
            }

            return presentedDocumentCodeList;
        }

        /// <summary>
        /// Built on first use and the same list instance is returned every time. Any caller that
        /// modifies it changes what later callers see.
        /// </summary>
        private List<string> GetIsPackingList()
        {
            if (isPackingList == null)
            {
                isPackingList = new List<string>()
                {
                    "БЕЗ УПАКОВКИ",
                    "С УПАКОВКОЙ",
                    "БЕЗ УПАКОВКИ В ОБОРУДОВАННЫХ ЕМКОСТЯХ ТРАНСПОРТНОГО СРЕДСТВА",
                };
            }

            return isPackingList;
        }

        private List<string> GetProcedureList()
        {
            if (procedureList == null)
            {
                procedureList = new List<string>()
                {
                    "ИМ-77",
                    "ЭК-77",
                    "ИМ-78",
                    "ЭК-78",
                };
            }

            return procedureList;
        }

        /// <summary>
        /// Same lazy pattern as the other lookup lists, holding two fixed unit strings.
        /// </summary>
        private List<string> GetEnergyEdIzmList()
	    {
	        if (energyEdIzmList == null)
	        {
	            energyEdIzmList = new List<string>()
	                              {
	                                  "ЛС",
	                                  "КВТ",
	                              };
	        }

	        return energyEdIzmList;
	    }

        /// <summary>
        /// Discards every existing grid column and creates one per table column, with all changes
        /// batched between BeginInit/BeginUpdate and their matching End calls. This avoids
        /// redrawing the grid for each column added.
        /// </summary>
        private void PopulateColumns(GridControl grid, ExDataTable table)
        {
            grid.BeginInit();
            grid.Columns.BeginUpdate();
            grid.Columns.Clear();

            foreach (ExDataColumn column in table.Columns)
            {
                // The TwoWay binding to ColumnName.StrValue writes grid edits back into the cell
                // object's StrValue. Tag keeps the source ExDataColumn so later code can recover
                // it from the GridColumn. The header shows an icon when the column has an
                // expression.
                GridColumn gridColumn = new GridColumn
                {
                    AllowSorting = DefaultBoolean.True,
                    DisplayMemberBinding = new Binding(column.ColumnName + ".StrValue") { Mode = BindingMode.TwoWay },
                    Tag = column,
                    Header = new HeaderObj
                    {
                        Title = GetHeaderTitle(column.ColumnName, column.Caption),
                        VisibleExpressionIcon = column.HasExpression ? Visibility.Visible : Visibility.Collapsed
                    },
                    Width = column.Width,
                    CellTemplateSelector = new ImportTemplateSelector(),
                };

                grid.Columns.Add(gridColumn);
            }

            grid.Columns.EndUpdate();
            grid.EndInit();
        }

        /// <summary>
        /// Prefixes the caption with the bracketed column name. For example, column "B" with title
        /// "Quantity" gives "[B] Quantity".
        /// </summary>
        private static string GetHeaderTitle(string columnName, string title)
        {
            return $"[{columnName}] {title}";
        }

	    /// <summary>
	    /// Returns the display text that Enumerations.GetEnumDescription produces for the given
	    /// parameter type.
	    /// </summary>
	    private string GetHeaderNameByParameterType(ParameterType parameterType)
	    {
	        return Enumerations.GetEnumDescription(parameterType);
	    }
        #endregion
    }
}
