/*
 * Hosts the editing view for one FormatDt document. It holds header editors for either the
 * declaration mode or the CS expense mode, two product grid editors on separate tabs that always
 * receive the same item collection, and the marking and containers editors. Assigning Document
 * binds the catalog manager, works out the read-only state, picks the flat Items or the grouped
 * GroupItems and hands the result to every child editor. Changing WayDTGrouping asks the user, may
 * run a pre-check, regroups through the group manager and rebinds both grids. The constructor
 * subscribes to session-wide store events, which Unsubscribe detaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DALRETRO.Info;
using DALRETRO.AppServices;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Catalogs;
using System.ComponentModel;
using System.Xml.Linq;
using DALRETRO.Controls;
using System.IO;
using DALRETRO.Converters;
using System.Windows.Markup;
using System.Windows.Automation.Peers;
using DALRETRO.Core;
using DALRETRO.Helpers;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DevExpress.Xpf.Data;
using DALRETRO.CommonControls;
using System.Collections.ObjectModel;

namespace DALRETRO.Components.FormatDTComponents
{
    /// <summary>
    /// Interaction logic for VFormatDTDocument.xaml
    /// </summary>
    public partial class VFormatDTDocument : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed at construction. When true, the CS expense header expander is shown instead of the
        /// declaration one, the auto tab is hidden and the main grid uses the CSExpense view. The
        /// grouping tips, column arrangement and unmatched-field marking are also skipped.
        /// </summary>
        private readonly bool isCSExpense;

        private bool isFSExpense;

        /// <summary>
        /// Assigning the current value does nothing; any change re-applies
        /// UpdateFSExpenseControlsVisibility. The customs payment columns are switched on only in
        /// the Document setter and after a regroup, so a value set after Document reaches the grid
        /// only at the next regroup.
        /// </summary>
        public bool IsFSExpense
        {
            get
            {
                return isFSExpense;
            }
            set
            {
                if (isFSExpense == value) return;

                isFSExpense = value;

                UpdateFSExpenseControlsVisibility();
            }
        }

        private FSExpense fsExpenseDocument;

        /// <summary>
        /// Setting it rebinds the payment code editor to this object, so that editor reads and
        /// writes the FSExpense while the rest of the view stays bound to the FormatDt.
        /// </summary>
        public FSExpense FSExpenseDocument
        {
            get
            {
                return fsExpenseDocument;
            }
            set
            {
                fsExpenseDocument = value;

                eFSPaymentCode.DataContext = fsExpenseDocument;
            }
        }

        /// <summary>
        /// Source for the grouping combo. The Document setter looks entries up by GroupType and
        /// falls back to the UnGroup entry. The details popup uses Single to find the
        /// UseGroupAttribute and Tnved entries, and Single throws unless exactly one entry matches
        /// each.
        /// </summary>
        private readonly WayDTGroupList wayDTGroupList = new WayDTGroupList();
        /// <summary>
        /// InitializeComponent has to run first because UpdateFSExpenseControlsVisibility and the
        /// rest of the body use named controls. The catalog manager is created before the child
        /// editors, which take it as a constructor argument; one manager instance is shared by both
        /// product editors and the containers editor. Passing isWithoutLoadingIndicator as true
        /// skips the splash screen on first load.
        /// </summary>
        public VFormatDTDocument(VRibbon ribbon, AppServices.ErrorsNavigator.ErrorsNavigator errorsNavigator, bool isCSExpense = false, bool isWithoutLoadingIndicator = false)
        {
            InitializeComponent();
            UpdateFSExpenseControlsVisibility();

            if (isWithoutLoadingIndicator == false) Loaded += VFormatDTDocument_Loaded;

            this.ribbon = ribbon;
            this.errorsNavigator = errorsNavigator;
            this.isCSExpense = isCSExpense;

            formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();

            // The session catalog is reloaded before the first fill of the store combo so it
            // starts from current data; the subscriptions below keep it current afterwards.
            Context.SessionManager.Catalogs.FreeStores.Reload();
            ReloadFreeStores();

            // These handlers sit on session-wide objects, so those objects keep this control
            // reachable until Unsubscribe removes them.
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged += SpecialProcedures_PropertyChanged;
            Context.SessionManager.Catalogs.FreeStores.Reloaded += FreeStores_Reloaded;

            vDTProductsEditor = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
            vDTProductsEditor.vFormatDTDocument = this;
            tabDT.Content = vDTProductsEditor;

            vDTAutoEditor = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
            vDTAutoEditor.vFormatDTDocument = this;
            tabDTAuto.Content = vDTAutoEditor;

            vMarkingEditor = new VMarkingEditor();
            // The Document property is still unset at this point in construction; the marking
            // editor gets the real document when Document is assigned.
            vMarkingEditor.Document = Document;
            tabDTMarking.Content = vMarkingEditor;
            tabDTMarking.Icon = new Image { Source = new BitmapImage(new Uri("/DALRETRO;component/Images/edit_template_32x32.png", UriKind.Relative)) };

            vContainersEditor = new VContainersEditor(formatDTCatalogsManager);
            tabDTContainers.Content = vContainersEditor;
            tabDTContainers.Icon = new Image { Source = new BitmapImage(new Uri("/DALRETRO;component/Images/list_32x32.png", UriKind.Relative)) };

            // In CS expense mode only the CS header and the main products tab are shown, the tab
            // is retitled and focus starts on the first registration number editor. Declaration
            // mode starts focus on the regime editor instead.
            if (isCSExpense)
            {
                expanderFormatDT.Visibility = Visibility.Collapsed;
                expanderCSExpense.Visibility = Visibility.Visible;
                tabDTAuto.Visibility = Visibility.Collapsed;

                tabDT.Header = "Расход по ИМ-4070, ЭК-3170";

                eRegNum1.Focus();
            }
            else
            {
                expanderCSExpense.Visibility = Visibility.Collapsed;
                expanderFormatDT.Visibility = Visibility.Visible;

                eRegime.Focus();
            }

            // A single converter instance serves all six country editors of both header variants.
            var countryValueConveter = new CountryValueConveter();
            eSrcCountry.EditValueConverter = countryValueConveter;
            eDstCountry.EditValueConverter = countryValueConveter;
            eContractCountry.EditValueConverter = countryValueConveter;
            eCSSrcCountry.EditValueConverter = countryValueConveter;
            eCSDstCountry.EditValueConverter = countryValueConveter;
            eCSContractCountry.EditValueConverter = countryValueConveter;

            eSrcCountry.ItemsSource = formatDTCatalogsManager.Countries;
            eDstCountry.ItemsSource = formatDTCatalogsManager.Countries;
            eContractCountry.ItemsSource = formatDTCatalogsManager.Countries;
            eRegime.ItemsSource = formatDTCatalogsManager.Regimes;
            eInvCostCurrency.ItemsSource = formatDTCatalogsManager.Currencies;

            eCSSrcCountry.ItemsSource = formatDTCatalogsManager.Countries;
            eCSDstCountry.ItemsSource = formatDTCatalogsManager.Countries;
            eCSContractCountry.ItemsSource = formatDTCatalogsManager.Countries;
            // The CS regime list is a separate collection built once from a filter over the
            // catalog regimes. Because && binds tighter than ||, each direction is matched
            // together with its code, giving seven direction/code pairs in all. A regime with a
            // listed code but another direction is left out.
            eCSRegime.ItemsSource = new ObservableCollection<GtdRegime>(formatDTCatalogsManager.Regimes.Where(a => a.DirectionType == GtdDirectionEnum.Export && a.Code == 40 || a.DirectionType == GtdDirectionEnum.Import && a.Code == 31 || a.DirectionType == GtdDirectionEnum.Export && a.Code == 70 || a.DirectionType == GtdDirectionEnum.TransitExport && a.Code == 80 || a.DirectionType == GtdDirectionEnum.TransitImport && a.Code == 80 || a.DirectionType == GtdDirectionEnum.Export && a.Code == 77 || a.DirectionType == GtdDirectionEnum.Import && a.Code == 77));
            eCSInvCostCurrency.ItemsSource = formatDTCatalogsManager.Currencies;

            // Grouping tips are only used in declaration mode. Each tip is hidden if the user
            // settings turned it off. When only the first remains, it takes the second tip's
            // colour; when both remain, the first tip's link is disabled.
            if (!isCSExpense)
            {
                if (!Context.SessionManager.UserSettingsManager.TipsSettings.IsVisibleGropingTip)
                {
                    vTip.Visibility = Visibility.Collapsed;
                }

                if (!Context.SessionManager.UserSettingsManager.TipsSettings.IsVisibleGropingTip2)
                {
                    vTip2.Visibility = Visibility.Collapsed;
                }

                if (vTip.Visibility == Visibility.Visible && vTip2.Visibility == Visibility.Collapsed)
                {
                    vTip.Color = vTip2.Color;
                }

                if (vTip.Visibility == Visibility.Visible && vTip2.Visibility == Visibility.Visible)
                {
                    vTip.link.IsEnabled = false;
                }
            }

            DataContextChanged += VFormatDTDocument_DataContextChanged;
        }

        /// <summary>
        /// Detaches both session-wide handlers subscribed in the constructor. The owner calls this
        /// when the view is discarded, so later store reloads and setting changes no longer reach
        /// it.
        /// </summary>
        public void Unsubscribe()
        {
            Context.SessionManager.Catalogs.FreeStores.Reloaded -= FreeStores_Reloaded;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged -= SpecialProcedures_PropertyChanged;
        }

        private void FreeStores_Reloaded(object sender, EventArgs e)
        {
            ReloadFreeStores();
        }

        /// <summary>
        /// A change to any special-procedures property, not only the current store, rebuilds the
        /// store list.
        /// </summary>
        private void SpecialProcedures_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReloadFreeStores();
        }

        /// <summary>
        /// Builds the CS free store choices from the session catalog. With
        /// AllowCreateDocsOtherStores, every store is offered. Otherwise only the store whose ID
        /// equals CurrentStore is offered, and an empty list is used when no current store is set.
        /// For example, with the permission off and CurrentStore 5, the list holds just the store
        /// with ID 5, or nothing if no store has that ID.
        /// </summary>
        private void ReloadFreeStores()
        {
            var freeStoress = Context.SessionManager.Catalogs.FreeStores.GetFreeStores();
            var storeID = Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore;

            if (Context.SessionManager.UserSettingsManager.SpecialProcedures.AllowCreateDocsOtherStores)
            {
                eCSFreeStore.ItemsSource = freeStoress.ToList();
            }
            else if (storeID != null)
            {
                eCSFreeStore.ItemsSource = freeStoress.Where(a => a.ID == storeID.Value).ToList();
            }
            else
            {
                eCSFreeStore.ItemsSource = new List<FreeStore>();
            }
        }

        /// <summary>
        /// Set by the owning tab item. RemoveAddExpensesColumn calls back into it to refresh the
        /// ribbon buttons, so it has to be assigned before any added-expense visibility change.
        /// </summary>
        public VFormatDTTabItem VFormatDTTabItem { get; set; }

        /// <summary>
        /// Only a FormatDt data context syncs the date editors; any other value leaves them as they
        /// are.
        /// </summary>
        private void VFormatDTDocument_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is FormatDt)
            {
                var document = (FormatDt)e.NewValue;
                SetDate(document.DocHeader.EventDate);
            }
        }

        /// <summary>
        /// Both handlers are detached while the value is written, so this programmatic update does
        /// not re-enter eDate_EditValueChanged and write the date back into the header. eRegNum2
        /// shares the same handler and always shows the same date as eDate.
        /// </summary>
        private void SetDate(DateTime date)
        {
            eDate.EditValueChanged -= eDate_EditValueChanged;
            eRegNum2.EditValueChanged -= eDate_EditValueChanged;

            eDate.EditValue = date;
            eRegNum2.EditValue = date;

            eDate.EditValueChanged += eDate_EditValueChanged;
            eRegNum2.EditValueChanged += eDate_EditValueChanged;
        }

        /// <summary>
        /// Handles edits from both eDate and eRegNum2. The data context is cast to FormatDt, so it
        /// has to be one when the user edits. A cleared value, or a date later than the licence
        /// stop date, is rejected by restoring the header date; for example, with a stop date at
        /// the end of a month, picking the next day shows the warning and puts the previous header
        /// date back. Any other date is written to DocHeader.EventDate.
        /// </summary>
        private void eDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            var document = (FormatDt)DataContext;

            if (e.NewValue == null)
            {
                SetDate(document.DocHeader.EventDate);
            }
            else if (e.NewValue is DateTime && (DateTime)e.NewValue > LicContext.LicenseData.StopDate)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Невозможно установить дату, больше чем дата окончания действия программы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                SetDate(document.DocHeader.EventDate);
            }
            else
            {
                document.DocHeader.EventDate = (DateTime)e.NewValue;
            }

        }

        /// <summary>
        /// Suspends data updates in both product grids; each call has to be balanced by
        /// EnableEditors, which ends them.
        /// </summary>
        public void DisableEditors()
        {
            vDTProductsEditor.grid.BeginDataUpdate();
            vDTAutoEditor.grid.BeginDataUpdate();
        }

        public void EnableEditors()
        {
            vDTProductsEditor.grid.EndDataUpdate();
            vDTAutoEditor.grid.EndDataUpdate();
        }

        /// <summary>
        /// The getter returns the stored flag. The setter pushes the same value to every header
        /// editor of both modes, the grouping combo, the merge option and all four child editors.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                eDate.IsReadOnly = value;
                eRegime.IsReadOnly = value;
                eSrcCountry.IsReadOnly = value;
                eDstCountry.IsReadOnly = value;
                eContractCountry.IsReadOnly = value;
                eInvCostCurrency.IsReadOnly = value;
                eFSPaymentCode.IsReadOnly = value;

                comboWayGrouping.IsReadOnly = value;

                vDTProductsEditor.IsReadOnly = value;
                vDTAutoEditor.IsReadOnly = value;
                vMarkingEditor.IsReadOnly = value;
                vContainersEditor.IsReadOnly = value;

                chkMergeIdenticalProducts.IsReadOnly = value;

                eRegNum1.IsReadOnly = value;
                eRegNum2.IsReadOnly = value;
                eRegNum3.IsReadOnly = value;
                eCSFreeStore.IsReadOnly = value;
                eOrderNumber.IsReadOnly = value;
                eExpenseDate.IsReadOnly = value;
                eCSRegime.IsReadOnly = value;
                eCSSrcCountry.IsReadOnly = value;
                eCSDstCountry.IsReadOnly = value;
                eCSContractCountry.IsReadOnly = value;
                eCSInvCostCurrency.IsReadOnly = value;
                eCSRegime.IsReadOnly = value;
                eCSSrcCountry.IsReadOnly = value;
                eCSDstCountry.IsReadOnly = value;
                eCSContractCountry.IsReadOnly = value;
                eCSInvCostCurrency.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Shows the payment code label and editor only for FS expenses, and in that case also
        /// hides both grouping tips. Turning IsFSExpense off only hides the payment code controls;
        /// tips hidden earlier stay hidden. Called from the constructor, the IsFSExpense setter and
        /// when switching back to a product tab.
        /// </summary>
        private void UpdateFSExpenseControlsVisibility()
        {
            Visibility visibilityFSControl = IsFSExpense == true ? Visibility.Visible : Visibility.Collapsed;

            tbFSPaymentCode.Visibility = visibilityFSControl;
            eFSPaymentCode.Visibility = visibilityFSControl;

            if (IsFSExpense)
            {
                vTip.Visibility = Visibility.Collapsed;
                vTip2.Visibility = Visibility.Collapsed;
            }
        }

        private readonly AppServices.ErrorsNavigator.ErrorsNavigator errorsNavigator;

        public readonly FormatDTCatalogsManager formatDTCatalogsManager;

        public readonly VProductsEditor vDTProductsEditor;

        public readonly VProductsEditor vDTAutoEditor;

        public readonly VMarkingEditor vMarkingEditor;

        public readonly VContainersEditor vContainersEditor;

        private readonly VRibbon ribbon;

        private bool isReadOnly = false;

        private FormatDt document;

        /// <summary>
        /// The order of steps matters. The catalog manager is bound first, then the read-only state
        /// is worked out and the current grouping is picked. DataContext is set next, which syncs
        /// the date editors through DataContextChanged. Headers are then handed to the grid
        /// editors, and each grid's view is chosen before its Products are assigned, so the columns
        /// match the flat or grouped data they receive.
        /// </summary>
        public FormatDt Document
        {
            get { return document; }
            set
            {
                document = value;

                formatDTCatalogsManager.BindingDocument(document);

                string h0;
                string userName;
                // The lock check runs first. Licence and held-state checks can only turn read-only
                // on, never off. A SelectedGTD document becomes read-only if its licence flag is
                // missing or it is held. Other types depend on the DALRETRO licence flag.
                IsReadOnly = Context.CheckIsLockingDocumet(document.DocHeader, out h0, out userName);

                if (document.DocHeader.DocType == DALRETRO.Domain.Enum.DocType.SelectedGTD)
                {
                    if (IsReadOnly == false)
                    {
                        IsReadOnly = !DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                    }

                    if (isReadOnly == false)
                    {
                        IsReadOnly = document.IsHeld == true;
                    }
                }
                else
                {
                    if (IsReadOnly == false)
                    {
                        IsReadOnly = !DALRETRO.Info.LicContext.LicenseData.IsAllowDALRETRO;
                    }                    
                }

                // The field is written directly, bypassing the WayDTGrouping setter, so loading a
                // document never prompts or regroups. When no list entry has the document's
                // grouping type, the UnGroup entry is shown.
                wayDTGrouping = wayDTGroupList.FirstOrDefault(a => document.GroupingType == a.GroupType);

                if (wayDTGrouping == null) wayDTGrouping = wayDTGroupList.First(a => a.GroupType == FormatDTGroupType.UnGroup);

                this.DataContext = document;
                vDTProductsEditor.DocHeader = document.DocHeader;
                vDTAutoEditor.DocHeader = document.DocHeader;
                vMarkingEditor.Document = document;
                vContainersEditor.Document = document;

                // None and UnGroup mean a flat list, and both grids get Items. Any other grouping
                // type gives both grids the grouped GroupItems tree and passes true to
                // SetProductsEditorView. In declaration mode only, it also arranges columns, marks
                // the fields that blocked grouping and shows the ungrouped-products message.
                if (document.GroupingType == FormatDTGroupType.None || document.GroupingType == FormatDTGroupType.UnGroup)
                {
                    if (isCSExpense)
                    {
                        vDTProductsEditor.SetProductsEditorView(ProductsEditorView.CSExpense, false);
                    }
                    else
                    {
                        vDTProductsEditor.SetProductsEditorView(ProductsEditorView.DTProducts, false);
                    }

                    vDTAutoEditor.SetProductsEditorView(ProductsEditorView.DTProductsAuto, false);

                    vDTProductsEditor.Products = document.Items;
                    vDTAutoEditor.Products = document.Items;
                }
                else
                {
                    if (isCSExpense)
                    {
                        vDTProductsEditor.SetProductsEditorView(ProductsEditorView.CSExpense, true);
                    }
                    else
                    {
                        vDTProductsEditor.SetProductsEditorView(ProductsEditorView.DTProducts, true);
                    }
                    
                    vDTAutoEditor.SetProductsEditorView(ProductsEditorView.DTProductsAuto, true);

                    vDTProductsEditor.Products = document.GroupItems;
                    vDTAutoEditor.Products = document.GroupItems;

                    vDTProductsEditor.DoTreeViewFocusedRowChanged();
                    vDTAutoEditor.DoTreeViewFocusedRowChanged();

                    if (!isCSExpense)
                    {
                        vDTProductsEditor.DoTreeViewColumnsArrangement();
                        vDTAutoEditor.DoTreeViewColumnsArrangement();

                        FormatDTGroupManager formatDTGroupManager = GroupManager.GetGroupManager(document);
                        formatDTGroupManager.SetUnmatchedFields(document.GroupingType);

                        ShowUngroupedProductsMessage(formatDTGroupManager);
                    }
                }

                // This only switches the customs payment columns on; nothing here turns them off
                // when IsFSExpense is false.
                if (IsFSExpense)
                {
                    vDTProductsEditor.SetCustomsPaymentColumnsVisible(true);
                }

                // The combo's edit value is bound back to WayDTGrouping with this control as the
                // source. With the PropertyChanged trigger, each pick goes straight to the setter,
                // which asks for confirmation before anything is regrouped.
                comboWayGrouping.ItemsSource = wayDTGroupList;

                var binding = new Binding("WayDTGrouping") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

                comboWayGrouping.SetBinding(ComboBoxEdit.EditValueProperty, binding);

                // Order numbers come from the document's free store; the list is null when no
                // store is chosen.
                eOrderNumber.ItemsSource = document.FreeStore != null ? document.FreeStore.GetOrderNumbers() : null;

                document.PropertyChanged += Document_PropertyChanged;

            }
        }

        /// <summary>
        /// Shows nothing when every product was grouped. When the ungrouped count equals the
        /// header's product count, no product met the grouping conditions and a fixed message is
        /// shown. Otherwise the count is shown with a phrase whose form StringHelper.GetDeclension
        /// picks for that number; for example, with 10 products and 3 left out, the message starts
        /// with 3 and says the unmatched data is marked red.
        /// </summary>
        private void ShowUngroupedProductsMessage(FormatDTGroupManager formatDTGroupManager)
        {
            var ungroupedProductsCount = formatDTGroupManager.UngroupedProductsCount;

            if (ungroupedProductsCount > 0)
            {
                if (ungroupedProductsCount == document.DocHeader.ProductCount)
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), "Нет товаров, удовлетворяющим условиям группировки.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), string.Format("{0} {1}. Несовпавшие данные, препятствующие группировке, отмечены красным цветом.", ungroupedProductsCount, StringHelper.GetDeclension(ungroupedProductsCount, "товар не объединен", "товара не объединено", "товаров не объединены")), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// A change to any of the ten VisibleAddExpensesN flags removes the matching column from
        /// both grids. A FreeStore change reloads the order numbers from the new store, clears the
        /// selection and empties OrderNumber, since a number picked for the old store is no longer
        /// in the list.
        /// </summary>
        private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VisibleAddExpenses1" || e.PropertyName == "VisibleAddExpenses2" || e.PropertyName == "VisibleAddExpenses3" || e.PropertyName == "VisibleAddExpenses4" || e.PropertyName == "VisibleAddExpenses5" || e.PropertyName == "VisibleAddExpenses6" || e.PropertyName == "VisibleAddExpenses7" || e.PropertyName == "VisibleAddExpenses8" || e.PropertyName == "VisibleAddExpenses9" || e.PropertyName == "VisibleAddExpenses10")
            {
                RemoveAddExpensesColumn(e.PropertyName);
            }

            if (e.PropertyName == "FreeStore")
            {
                eOrderNumber.ItemsSource = document.FreeStore != null ? document.FreeStore.GetOrderNumbers() : null;
                eOrderNumber.SelectedItem = null;
                document.OrderNumber = "";
            }
        }

        /// <summary>
        /// Maps VisibleAddExpensesN to the column field AddExpensesN, for example
        /// VisibleAddExpenses7 to AddExpenses7. It then removes that column from each grid that has
        /// it and refreshes the ribbon buttons through the owning tab item. The new value of the
        /// flag is not looked at.
        /// </summary>
        private void RemoveAddExpensesColumn(string visiblePropertyName)
        {
            string fieldName = "";

            switch (visiblePropertyName)
            {
                case "VisibleAddExpenses1":
                    fieldName = "AddExpenses1";
                    break;
                case "VisibleAddExpenses2":
                    fieldName = "AddExpenses2";
                    break;
                case "VisibleAddExpenses3":
                    fieldName = "AddExpenses3";
                    break;
                case "VisibleAddExpenses4":
                    fieldName = "AddExpenses4";
                    break;
                case "VisibleAddExpenses5":
                    fieldName = "AddExpenses5";
                    break;
                case "VisibleAddExpenses6":
                    fieldName = "AddExpenses6";
                    break;
                case "VisibleAddExpenses7":
                    fieldName = "AddExpenses7";
                    break;
                case "VisibleAddExpenses8":
                    fieldName = "AddExpenses8";
                    break;
                case "VisibleAddExpenses9":
                    fieldName = "AddExpenses9";
                    break;
                case "VisibleAddExpenses10":
                    fieldName = "AddExpenses10";
                    break;
            }

            if (fieldName != null)
            {
                var firstOrDefault = vDTProductsEditor.grid.Columns.FirstOrDefault(a => a.FieldName == fieldName);
                if (firstOrDefault != null)
                {
                    vDTProductsEditor.grid.Columns.Remove(firstOrDefault);
                }
                firstOrDefault = vDTAutoEditor.grid.Columns.FirstOrDefault(a => a.FieldName == fieldName);
                if (firstOrDefault != null)
                {
                    vDTAutoEditor.grid.Columns.Remove(firstOrDefault);
                }

                VFormatDTTabItem.RefreshRibbonStateButtons();
            }
        }

        /// <summary>
        /// The grouping way currently applied to the document. It is written only on Document
        /// assignment and after a confirmed regroup.
        /// </summary>
        private WayDTGroupItem wayDTGrouping;

        /// <summary>
        /// Picking UnGroup while UnGroup is already applied returns at once with no prompt.
        /// Otherwise focus is cleared in the main grid so no cell stays focused while items are
        /// replaced, and the user is asked; the question differs when the same way is picked again.
        /// On No nothing changes, but PropertyChanged is still raised below, so the bound combo
        /// reads back the unchanged value and shows it again.
        /// </summary>
        public WayDTGroupItem WayDTGrouping
        {
            get
            {
                return wayDTGrouping;
            }
            set
            {
                if (value.GroupType == FormatDTGroupType.UnGroup && wayDTGrouping.GroupType == FormatDTGroupType.UnGroup) return;

                var view = vDTProductsEditor.grid.View as TableView;

                if (view != null)
                {
                    view.FocusedRow = null;
                    view.FocusedColumn = null;
                }

                if (DXMessageBox.Show(WindowHelper.GetWindow(this), value != wayDTGrouping ? "Перегруппировать товары в соответствии с выбранным способом?" : "Перегруппировать товары заново тем же способом?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    FormatDTGroupManager formatDTGroupManager = GroupManager.GetGroupManager(document);

                    // The pre-check runs only when leaving a flat state (UnGroup or None). If it
                    // finds errors, the error list is shown and grouping goes ahead only when that
                    // dialog returns true. Moving between two grouped ways skips the check.
                    bool needCheck = wayDTGrouping.GroupType == FormatDTGroupType.UnGroup || wayDTGrouping.GroupType == FormatDTGroupType.None;
                    bool doGroup = true;

                    if (needCheck)
                    {
                        Cursor = Cursors.Wait;

                        // An empty delegate invoked at Background priority lets the dispatcher
                        // first process pending higher-priority work such as rendering, so the
                        // wait cursor appears before the blocking call.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));

                        bool flkIsExistErrors;

                        try
                        {
                            flkIsExistErrors = formatDTGroupManager.CheckIsFlkExisitErorrs(value.GroupType);
                        }
                        finally
                        {
                            Cursor = Cursors.Arrow;
                        }

                        if (flkIsExistErrors)
                        {
                            var w = new FLKWindow { Owner = WindowHelper.GetWindow(this), DataContext = formatDTGroupManager.ErrorList };

                            if (w.ShowDialog() != true)
                            {
                                doGroup = false;
                            }
                        }
                    }

                    if (doGroup)
                    {
                        Cursor = Cursors.Wait;

                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));

                        try
                        {
                            // The new way is stored and both grids are detached from their
                            // products before Execute rebuilds the items. The errors navigator
                            // stays in update mode until the finally block ends it, even if
                            // grouping throws.
                            wayDTGrouping = value;
                            document.GroupingType = value.GroupType;

                            vDTProductsEditor.Products = null;
                            vDTAutoEditor.Products = null;

                            errorsNavigator.BeginUpdate();

                            formatDTGroupManager.Execute(value.GroupType);

                            if (value.GroupType == FormatDTGroupType.UnGroup || value.GroupType == FormatDTGroupType.None)
                            {
                                vDTProductsEditor.SetProductsEditorView(isCSExpense ? ProductsEditorView.CSExpense : ProductsEditorView.DTProducts, false);
                                vDTAutoEditor.SetProductsEditorView(ProductsEditorView.DTProductsAuto, false);

                                vDTProductsEditor.Products = document.Items;
                                vDTAutoEditor.Products = document.Items;
                            }
                            else
                            {
                                // For a grouped result, the virtual group rows are attached to the
                                // document's product calculator and the current grid layouts are
                                // saved. Only then are the views switched and GroupItems bound.
                                Context.GetProductCalculator(document).AttachProducts(document.GroupItems.Where(p => p.IsVirtual).ToList());

                                vDTProductsEditor.SaveGridLayout();
                                vDTAutoEditor.SaveGridLayout();

                                vDTProductsEditor.SetProductsEditorView(isCSExpense ? ProductsEditorView.CSExpense : ProductsEditorView.DTProducts, true);
                                vDTAutoEditor.SetProductsEditorView(ProductsEditorView.DTProductsAuto, true);

                                vDTProductsEditor.Products = document.GroupItems;
                                vDTAutoEditor.Products = document.GroupItems;

                                vDTProductsEditor.DoTreeViewColumnsArrangement();
                                vDTAutoEditor.DoTreeViewColumnsArrangement();

                                ShowUngroupedProductsMessage(formatDTGroupManager);
                            }

                            // These refreshes run for both flat and grouped outcomes, so headers,
                            // marking product numbers and container rows follow the new item
                            // structure.
                            if (IsFSExpense)
                            {
                                vDTProductsEditor.SetCustomsPaymentColumnsVisible(true);
                            }

                            vDTProductsEditor.RefreshHeaders();
                            vDTAutoEditor.RefreshHeaders();

                            vMarkingEditor.RefreshProductNumberItems();

                            vContainersEditor.RefreshRows();
                        }
                        finally
                        {
                            errorsNavigator.EndUpdate();
                            Cursor = Cursors.Arrow;
                        }
                    }
                }

                // Raised whether or not the user confirmed, followed by a status bar update.
                OnPropertyChanged("WayDTGrouping");

                RefreshStatusBar();
            }
        }

        /// <summary>
        /// In flat mode the status shows Items.Count. In grouped mode it also shows the number of
        /// top-level rows, counted as GroupItems whose ParentKeyId is null or Guid.Empty; for
        /// example, 10 items forming 3 top-level rows show 10 and 3.
        /// </summary>
        private void RefreshStatusBar()
        {
            if (document.GroupingType == FormatDTGroupType.None || document.GroupingType == FormatDTGroupType.UnGroup)
            {
                ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", document.Items.Count);
            }
            else
            {
                int count = document.GroupItems.Count(item => item.ParentKeyId == Guid.Empty || item.ParentKeyId == null);
                ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}; (Кол-во товаров в ДТ: {1})", document.Items.Count, count);
            }
        }

        /// <summary>
        /// Clears any filter on both grids, toggling IsFilterEnabled off and on, so the new row
        /// cannot be hidden. The product is added to the flat Items collection and takes the
        /// document's invoice currency. It is then made the only selected and focused row in both
        /// grids.
        /// </summary>
        public void AddProduct()
        {
            vDTProductsEditor.grid.FilterString = "";
            vDTProductsEditor.grid.IsFilterEnabled = false;
            vDTProductsEditor.grid.IsFilterEnabled = true;

            vDTAutoEditor.grid.FilterString = "";
            vDTAutoEditor.grid.IsFilterEnabled = false;
            vDTAutoEditor.grid.IsFilterEnabled = true;

            var product = document.Items.Add();
            product.InvCurrency = document.InvCostCurrency;

            ((TableView)vDTProductsEditor.grid.View).ClearSelection();
            vDTProductsEditor.FocusedRow = product;
            ((TableView)vDTProductsEditor.grid.View).SelectRow(vDTProductsEditor.grid.View.FocusedRowHandle);

            ((TableView)vDTAutoEditor.grid.View).ClearSelection();
            vDTAutoEditor.FocusedRow = product;
            ((TableView)vDTAutoEditor.grid.View).SelectRow(vDTAutoEditor.grid.View.FocusedRowHandle);
        }

        /// <summary>
        /// Returns the focused row of the product grid on the active tab. It returns null on the
        /// marking or containers tab, or when that row is not a Product.
        /// </summary>
        public Product GetFocusedProduct()
        {
            if (tabControl.SelectedItem == tabDT)
            {
                return vDTProductsEditor.grid.View.FocusedRow as Product;
            }

            if (tabControl.SelectedItem == tabDTAuto)
            {
                return vDTAutoEditor.grid.View.FocusedRow as Product;
            }

            return null;
        }

        /// <summary>
        /// Uses the same tab rule as GetFocusedProduct: null unless a product tab is active.
        /// </summary>
        public VProductsEditor GetActiveGridControl()
        {
            if (tabControl.SelectedItem == tabDT)
            {
                return vDTProductsEditor;
            }

            if (tabControl.SelectedItem == tabDTAuto)
            {
                return vDTAutoEditor;
            }

            return null;
        }

        /// <summary>
        /// Takes the selected rows of the active product grid, warns and stops when none is
        /// selected, and deletes only after confirmation. Removals are batched between BeginUpdate
        /// and EndUpdate, and EndUpdate runs even if a removal throws. Open editors are closed and
        /// selections cleared afterwards so neither grid keeps a removed row.
        /// </summary>
        public void DeleteProduct()
        {
            var window = WindowHelper.GetWindow(this);

            List<object> list = null;

            if (tabControl.SelectedItem == tabDT)
            {
                list = GridHelper.GetSelectedRows(vDTProductsEditor.grid);
            }
            else if (tabControl.SelectedItem == tabDTAuto)
            {
                list = GridHelper.GetSelectedRows(vDTAutoEditor.grid);
            }

            if (list.Count == 0)
            {
                DXMessageBox.Show(window, "Выберите товар!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (DXMessageBox.Show(window, "Удалить выбранные товары?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Document.Items.BeginUpdate();
                try
                {
                    foreach (Product item in list)
                    {
                        document.Items.Remove(item);
                    }
                }
                finally
                {
                    Document.Items.EndUpdate();
                }

                vDTProductsEditor.grid.View.CloseEditor();
                vDTAutoEditor.grid.View.CloseEditor();

                ((TableView)vDTProductsEditor.grid.View).ClearSelection();
                ((TableView)vDTAutoEditor.grid.View).ClearSelection();
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        /// <summary>
        /// Carries the focused row over when switching between the two product tabs. The marking
        /// and containers tabs hide both header expanders. Returning to a product tab shows the
        /// header for the current mode and re-applies the FS expense rules, which may hide the tips
        /// again.
        /// </summary>
        private void tabControl_SelectionChanged_1(object sender, TabControlSelectionChangedEventArgs e)
        {
            var oldSelectedItem = e.OldSelectedItem as DXTabItem;

            if (oldSelectedItem != null)
            {
                var newSelectedItem = e.NewSelectedItem as DXTabItem;

                if (newSelectedItem != null)
                {
                    var vProductsEditor = oldSelectedItem.Content as VProductsEditor;
                    if (vProductsEditor != null)
                    {
                        var vProductsEditor1 = newSelectedItem.Content as VProductsEditor;
                        if (vProductsEditor1 != null)
                        {
                            vProductsEditor1.FocusedRow = vProductsEditor.FocusedRow;
                        }
                    }

                    if (newSelectedItem.Content is VMarkingEditor || newSelectedItem.Content is VContainersEditor)
                    {
                        expanderCSExpense.Visibility = Visibility.Collapsed;
                        expanderFormatDT.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (isCSExpense)
                        {
                            expanderCSExpense.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            expanderFormatDT.Visibility = Visibility.Visible;
                        }

                        UpdateFSExpenseControlsVisibility();
                    }
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// Warning navigation acts only on the grid of the active product tab; on other tabs it
        /// does nothing.
        /// </summary>
        public void MoveNextWarning()
        {
            if (tabControl.SelectedItem == tabDT)
            {
                vDTProductsEditor.MoveToNextWarning();
            }
            else if (tabControl.SelectedItem == tabDTAuto)
            {
                vDTAutoEditor.MoveToNextWarning();
            }
        }

        /// <summary>
        /// Mirrors MoveNextWarning in the other direction.
        /// </summary>
        public void MovePrevWarning()
        {
            if (tabControl.SelectedItem == tabDT)
            {
                vDTProductsEditor.MoveToPrevWarning();
            }
            else if (tabControl.SelectedItem == tabDTAuto)
            {
                vDTAutoEditor.MoveToPrevWarning();
            }
        }

        /// <summary>
        /// Closing the first tip records that through Context and hands its colour and the enabled
        /// link to the second tip.
        /// </summary>
        private void VTip_CloseTip(object sender, EventArgs e)
        {
            Context.HideGroupingTip();

            vTip2.link.IsEnabled = true;
            vTip2.Color = vTip.Color;
        }

        /// <summary>
        /// Swaps the two tips' margins, colours and z-indexes, so they trade places. The link is
        /// enabled on one tip only: when vTip's old index was 0, vTip takes vTip2's index and gets
        /// the enabled link; otherwise vTip2 does. Does nothing when neither tip is visible.
        /// </summary>
        private void vTip_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (vTip.Visibility != Visibility.Visible && vTip2.Visibility != Visibility.Visible) return;

            var currentMargin = vTip.Margin;
            var tmp = vTip.Color;
            var zIndex = FrameworkElementExtensions.GetZIndex(vTip);

            vTip.Margin = vTip2.Margin;
            vTip2.Margin = currentMargin;

            vTip.Color = vTip2.Color;
            vTip2.Color = tmp;

            FrameworkElementExtensions.SetZIndex(vTip, FrameworkElementExtensions.GetZIndex(vTip2));
            FrameworkElementExtensions.SetZIndex(vTip2, zIndex);

            if (zIndex == 0)
            {
                vTip2.link.IsEnabled = false;
                vTip.link.IsEnabled = true;
            }
            else
            {
                vTip2.link.IsEnabled = true;
                vTip.link.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirrors VTip_CloseTip: it records the second tip as closed and gives the first tip the
        /// enabled link and the second tip's colour.
        /// </summary>
        private void vTip2_CloseTip(object sender, EventArgs e)
        {
            Context.HideGroupingTip2();

            vTip.link.IsEnabled = true;
            vTip.Color = vTip2.Color;
        }

        /// <summary>
        /// Works on the document held by the catalog manager. A new column starts with the default
        /// name; otherwise the dialog opens with the parameter's current name. On OK an empty sum
        /// counts as 0, the possibly edited name is stored and the column is marked visible. When
        /// adding, both grids get the column and the active one scrolls to it. The sum is then
        /// spread over a list copy of Items with both grids suspended, and the grids are refreshed
        /// after the suspension ends.
        /// </summary>
        public void ShowAllocateAddExpensesWindow(DALRETRO.Domain.Enum.ParameterType parameter, bool addColumn)
        {
            var document = (FormatDt)formatDTCatalogsManager.Document;

            string addExpensesName = addColumn ? Context.GetDefaultNameForAddExpenses(document) : Context.GetAddExpensesName(document, parameter);

            var addExpensesWindow = new AllocateAddExpensesWindow { Owner = WindowHelper.GetWindow(this) };
            addExpensesWindow.eAddExpensesTitle.Text = addExpensesName;
            var dialogResult = addExpensesWindow.ShowDialog();

            if (dialogResult == true)
            {
                var addExpenses = addExpensesWindow.eSumma.NumericValue.HasValue ? addExpensesWindow.eSumma.NumericValue.Value : 0M;
                var mode = addExpensesWindow.AllocateAddExpensesMode;
                addExpensesName = addExpensesWindow.eAddExpensesTitle.Text;

                Context.SetAddExpensesName(document, parameter, addExpensesName);
                Context.SetVisibleAddExpenses(document, parameter, true);

                if (addColumn)
                {
                    vDTProductsEditor.AddAddExpensesColumn(document, parameter);
                    vDTAutoEditor.AddAddExpensesColumn(document, parameter);
                    // Tab index 0 is the main products tab; any other index scrolls the auto grid.
                    if (tabControl.SelectedIndex == 0)
                        GridHelper.ScrollGridToLastColumn(vDTProductsEditor.grid);
                    else
                        GridHelper.ScrollGridToLastColumn(vDTAutoEditor.grid);

                    Metrics.Inc("dalretro_formatdt_add_addexpenses");
                }

                Cursor = Cursors.Wait;
                ThreadUtils.ProcessMessage();

                vDTProductsEditor.grid.BeginDataUpdate();
                vDTAutoEditor.grid.BeginDataUpdate();

                try
                {
                    Context.AllocateAddExpenses(document.Items.ToList(), addExpenses, mode, parameter);
                }
                finally
                {
                    vDTProductsEditor.grid.EndDataUpdate();
                    vDTAutoEditor.grid.EndDataUpdate();

                    Cursor = Cursors.Arrow;
                }

                vDTProductsEditor.grid.RefreshData();
                vDTAutoEditor.grid.RefreshData();
            }
        }

        /// <summary>
        /// Runs once: the handler detaches itself, then shows the loading splash screen unless one
        /// is already active.
        /// </summary>
        private void VFormatDTDocument_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= VFormatDTDocument_Loaded;

            if (!DXSplashScreen.IsActive)
            {
                DXSplashScreen.Show<DALRETRO.Controls.LoadingSplashScreen>();
            }
        }

        private bool isPopupOpened = false;

        /// <summary>
        /// The flag blocks a second popup while one is open. The popup markup is built as a string
        /// and parsed at runtime, so markup errors surface only when the button is clicked.
        /// Grouping types with Annex1 list the exception fields and name their base way in the
        /// intro text; the others list the plain Fields.
        /// </summary>
        private void bWayGroupingDetails_Click(object sender, RoutedEventArgs e)
        {
            if (isPopupOpened) return;

            // The parser context maps the default and x namespaces for the WPF markup, and a local
            // prefix for the DALRETRO assembly, which the items panel type needs.
            var ctx = new ParserContext();
            ctx.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            ctx.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            ctx.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            ctx.XmlnsDictionary.Add("local", "clr-namespace:DALRETRO;assembly=DALRETRO");

            // The grouping item comes from the data context of the nearest Border above the
            // clicked button.
            var item = UIHelper.FindVisualParent<Border>(sender as DependencyObject).DataContext as WayDTGroupItem;
            bool isAdvanced = item.GroupType == FormatDTGroupType.UseGroupAttributeAndAnnex1 || item.GroupType == FormatDTGroupType.TnvedAndAnnex1;

            string exceptionTextWay = string.Empty;
            if(isAdvanced)
            {
                if(item.GroupType == FormatDTGroupType.UseGroupAttributeAndAnnex1)
                {
                    exceptionTextWay = wayDTGroupList.Single(a => a.GroupType == FormatDTGroupType.UseGroupAttribute).Name;
                }
                else if (item.GroupType == FormatDTGroupType.TnvedAndAnnex1)
                {
                    exceptionTextWay = wayDTGroupList.Single(a => a.GroupType == FormatDTGroupType.Tnved).Name;
                }
            }

            // For Annex1 types the intro names the base way whose fields are compared for every
            // code; other types get a single introductory sentence.
            string notExceptionText = isAdvanced ? $@"
                <TextBlock Foreground=""White"" TextWrapping=""Wrap"" Margin=""0,5"">
                    Если код ТН ВЭД <Run FontWeight=""Bold"" Text=""не входит""/> в список исключений (Приложение 1)"", товары группируются по признаку полного совпадения тех же данных, что и при способе «{exceptionTextWay}».
                </TextBlock>
                <TextBlock Foreground=""White"" TextWrapping=""Wrap""  Margin=""0,0,0,10"">
                    Если код ТН ВЭД <Run FontWeight=""Bold"" Text=""входит""/> в список исключений (Приложение 1)"", дополнительно будет учтено совпадение следующих данных:
                </TextBlock>" : @"
                <TextBlock Text=""Товары группируются по признаку полного совпадения следующих данных:"" Foreground=""White"" TextWrapping=""Wrap"" Margin=""0 0 0 10""/>";

            // Doubled braces keep the literal {Binding .} inside the interpolated string. The
            // popup is parsed at runtime with the "local" prefix mapped to the DALRETRO assembly.
            var tooltipWindowXaml = $@"
                <Popup StaysOpen=""False"" AllowsTransparency=""True"" PopupAnimation=""Fade"" IsOpen=""False"" >
                    <Grid>
                        <Grid.ColumnDefinitions>
                            <ColumnDefinition/>
                            <ColumnDefinition/>
                        </Grid.ColumnDefinitions>
                        <Border CornerRadius=""6"" Padding=""24,20,24,15"" Opacity="".95"" Background=""#242424"" Width=""430"">
                            <StackPanel Margin=""0 5"">
                                {notExceptionText}
                                <ItemsControl  Margin=""0,0,0,10"">
                                    <ItemsControl.ItemTemplate>
                                        <DataTemplate>
                                            <BulletDecorator Margin=""5 1 0 0"">
                                                <BulletDecorator.Bullet>
                                                    <Ellipse Width=""4"" Height=""4"" Fill=""White"" />
                                                </BulletDecorator.Bullet>
                                                <BulletDecorator.Child>
                                                    <TextBlock Text=""{{Binding .}}"" Foreground=""White"" TextWrapping=""Wrap"" FontSize=""12"" Margin=""7,-1.7,0,0""/>
                                                </BulletDecorator.Child>
                                            </BulletDecorator>
                                        </DataTemplate>
                                    </ItemsControl.ItemTemplate>
                                    <ItemsControl.ItemsPanel>
                                        <ItemsPanelTemplate>
                                            <local:WayDTGroupingPopupContainer ColumnsNumber=""2""/>
                                        </ItemsPanelTemplate>
                                    </ItemsControl.ItemsPanel>
                                </ItemsControl>
                                <TextBlock Text=""Примечание"" Foreground=""White"" FontWeight=""Bold""/>
                                <TextBlock Text=""Если заполнено поле «Характеристика товара», то при группировке будет учтено совпадение в поле «Наименование товара»."" Foreground=""White"" TextWrapping=""Wrap""/>
                            </StackPanel>
                        </Border>
                        <Path Grid.Column=""1"" Fill=""#242424"" Opacity="".95"" Data=""M -1,15 L 15,7.5 L -1,0"" Margin=""0,15"" HorizontalAlignment=""Right"" VerticalAlignment=""Top""/>
                    </Grid>
                </Popup>";

            var popup = (Popup)XamlReader.Load(new MemoryStream(Encoding.UTF8.GetBytes(tooltipWindowXaml)), ctx);

            var button = sender as Button;
            // The ItemsControl is searched for inside the Border that is the first child of the
            // popup's Grid. The two-column layout comes from the items panel declared in the
            // markup.
            var itemsControl = UIHelper.FindVisualChildren<ItemsControl>((popup.Child as Grid)?.Children[0] as Border).FirstOrDefault();
            itemsControl.ItemsSource = isAdvanced ? item.ExceptionFields : item.Fields;
            // The popup opens to the left of the button's content, shifted 12 units up and 5 units
            // left.
            popup.PlacementTarget = button.Content as UIElement;
            popup.Placement = PlacementMode.Left;
            popup.VerticalOffset = -12;
            popup.HorizontalOffset = -5;

            // Leaving either the button or the popup closes it and clears the flag, so the next
            // click can open a new popup.
            button.MouseLeave += (ss, ee) =>
              {
                  if (popup != null) popup.IsOpen = false;
                  isPopupOpened = false;
              };

            popup.MouseLeave += (ss, ee) =>
            {
                if (popup != null) popup.IsOpen = false;
                isPopupOpened = false;
            };

            popup.IsOpen = true;
            isPopupOpened = true;
        }

        private ICommand comboWayGroupingChangedCommand;

        public ICommand ComboWayGroupingChangedCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                return comboWayGroupingChangedCommand ?? (comboWayGroupingChangedCommand = new RelayCommand(ExecuteComboWayGroupingChanged, null));
            }
        }

        /// <summary>
        /// Anything but a WayDTGroupItem is ignored. A valid item goes through the WayDTGrouping
        /// setter, with its prompt and regroup.
        /// </summary>
        private void ExecuteComboWayGroupingChanged(object parameter)
        {
            var wayDTGroupingItem = parameter as WayDTGroupItem;

            if (wayDTGroupingItem != null)
            {
                WayDTGrouping = wayDTGroupingItem;
            }
        }
        #region Dummy window automation peer - to suppress UITests from tracking this window

        /// <summary>
        /// Returns a peer with a fixed name, the Window control type and no children, so UI
        /// automation sees this control as an empty window and none of its inner controls.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new DummyWindowAutomationPeer(this);
        }

        public class DummyWindowAutomationPeer : FrameworkElementAutomationPeer
        {
            public DummyWindowAutomationPeer(FrameworkElement owner) : base(owner) { }

            protected override string GetNameCore()
            {
                return "DummyWindowAutomationPeer";
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.Window;
            }

            protected override List<AutomationPeer> GetChildrenCore()
            {
                return new List<AutomationPeer>();
            }
        }

        #endregion
    }
}
