/*
 * Hosts one FSExpense document in a tab of a shared DXTabControl and keeps a shared VRibbon, the
 * main window title and the status bar in step with it. The constructor builds the VFSExpense
 * view, a text-plus-close-image header and two ErrorsNavigator instances (one for expense
 * products, one for FormatDt products). It also subscribes to buffer, grid-selection and inner-tab
 * events. Assigning the FSExpense property binds the document, subscribes to its change events and
 * runs the Refresh* methods, which most other members also call. Most refreshes act only while
 * this tab is selected, because the ribbon is shared by all tabs. CloseTab may save, then unlocks
 * both headers, and DeleteTab detaches every handler before removing the tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Helpers;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Info;
using IC = System.Collections.Specialized;

namespace DALRETRO.Components.FreeStoreComponents
{
	/// <summary>
	/// Everything except the constructor reads fsExpense, so the FSExpense property must be
	/// assigned before any refresh, selection or close path runs.
	/// </summary>
	public class VFSExpenseTabItem : VBaseTabItem
	{
		#region members
		/// <summary>
		/// Shared tab control that holds this item; selection checks against it scope every ribbon
		/// update, and DeleteTab removes the item from it.
		/// </summary>
		private readonly DXTabControl tabs;
		private readonly VRibbon ribbon;
        /// <summary>
        /// Navigator for the expense product list; RefreshWarnings shows its WarningsCount when not
        /// in FormatDT mode.
        /// </summary>
        private readonly ErrorsNavigator errorsNavigator;
        /// <summary>
        /// Navigator for the FormatDt product list; its count is shown instead while IsFormatDT is
        /// true.
        /// </summary>
        private readonly ErrorsNavigator errorsNavigatorDT;
		private readonly VFSExpense vFSExpense;
		private readonly Grid gridHeader;
		private readonly TextBlock tbHeader;
		private FSExpense fsExpense;
        /// <summary>
        /// Filled by RefreshWindowHeader from the user out-parameter of the lock check; it only
        /// changes while this tab is selected and the main window is found.
        /// </summary>
        public string LockUser;
        #endregion
        #region  properties
        public ErrorsNavigator ErrorsNavigator
        {
            get { return errorsNavigator; }
        }
        public ErrorsNavigator ErrorsNavigatorDT
        {
            get { return errorsNavigatorDT; }
        }
        #endregion
        #region FormatDT

        /// <summary>
        /// FormatDT view nested in vFSExpense; its editors and inner tab control are subscribed in
        /// the constructor and unsubscribed in DeleteTab.
        /// </summary>
        public VFormatDTDocument VFormatDT
        {
            get { return vFSExpense.vFormatDT; }
        }

        #endregion
        #region constructors

		public VFSExpenseTabItem(DXTabControl tabs, VRibbon ribbon)
		{
			this.tabs = tabs;
			this.ribbon = ribbon;
            
		    // Both navigators share one PropertyChanged handler, so a WarningsCount change in
		    // either one refreshes the single ribbon counter, which then shows the navigator
		    // matching the current mode.
		    errorsNavigator = new ErrorsNavigator
		    {
		        AllowTnved = false,
		        AllowFSExpense = true,
                AllowQty = false,
                AllowNetto = false,
                AllowRestrictionSign = false,
                AllowTnvedUnitQty = false,
                AllowDopCode = false
		    };
		    errorsNavigator.PropertyChanged += ErrorsNavigator_PropertyChanged;
            errorsNavigatorDT = new ErrorsNavigator
                {
                    AllowDopCode = true
                };
            errorsNavigatorDT.PropertyChanged += ErrorsNavigator_PropertyChanged;
            // The view must exist before the subscriptions further down, because VFormatDT and
            // vProductsEditor are reached through it.
            vFSExpense = new VFSExpense(ribbon, errorsNavigator, errorsNavigatorDT, this);
            Content = vFSExpense;

			var imgSource = new BitmapImage(new Uri("/DALRETRO;component/Images/FSExpense_16x16.png", UriKind.Relative));
			Icon = new System.Windows.Controls.Image
					{
						Source = imgSource
					};


			var imgSourceClose = new BitmapImage(new Uri("/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));

			// Fixed-width header: column 0 (star) holds the title text, column 1 is 22 px wide for
			// the 18 px close image.
			gridHeader = new Grid() { Width = 165 };
			gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
			gridHeader.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(22) });
			tbHeader = new TextBlock();
			gridHeader.Children.Add(tbHeader);
			var imgCloseTab = new System.Windows.Controls.Image { Source = imgSourceClose, Width = 18, Height = 18 };
			gridHeader.Children.Add(imgCloseTab);
			imgCloseTab.SetValue(Grid.ColumnProperty, 1);
			// Hover feedback only: a drop shadow while the pointer is over the close image,
			// removed on leave.
			imgCloseTab.MouseEnter += (s, a) => imgCloseTab.Effect = new DropShadowEffect { BlurRadius = 12 };
			imgCloseTab.MouseLeave += (s, a) => imgCloseTab.Effect = null;
			imgCloseTab.MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;

			Header = gridHeader;

			// The ribbon is shared across document types, so every other document's pages are
			// hidden before the expense pages are shown; RefreshRibbonPages repeats the same list.
			ribbon.HideSpecificDocumentPages();
			ribbon.HideGoodsTSPages();
			ribbon.HideNomenclaturePages();
			ribbon.HideExpressDTPages();
			ribbon.HideFormatDTPages();
			ribbon.HideExpenseInvoicePages();
			ribbon.HidePurchaseInvoicePages();
			ribbon.HidePurchaseInvoicePTPages();
			ribbon.HideFSReceiptPages();
			ribbon.HideCSReceiptPages();
			ribbon.HideVskladGTDPages();
			ribbon.ShowFSExpensePages();

            // Each subscription here has a matching removal in DeleteTab; leaving one attached
            // would keep refreshing ribbon buttons on behalf of a closed tab.
            Buffer.BufferChanged += new EventHandler(Buffer_BufferChanged);
            vFSExpense.vProductsEditor.SelectionChanged += new EventHandler(vProductsEditor_SelectionChanged);

            VFormatDT.vDTProductsEditor.SelectionChanged += new EventHandler(VDTProductsEditor_SelectionChanged);
            VFormatDT.vDTAutoEditor.SelectionChanged += new EventHandler(VDTAutoEditor_SelectionChanged);

            VFormatDT.tabControl.SelectionChanged += new TabControlSelectionChangedEventHandler(TabControl_SelectionChanged);
		}

        /// <summary>
        /// Inner tab index 0 is the products editor, so a selection in it only matters while that
        /// tab is visible.
        /// </summary>
        void VDTProductsEditor_SelectionChanged(object sender, EventArgs e)
        {
            if (VFormatDT.tabControl.SelectedIndex == 0)
		      RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Same rule for the auto editor, which sits at inner tab index 1.
        /// </summary>
        void VDTAutoEditor_SelectionChanged(object sender, EventArgs e)
        {
            if (VFormatDT.tabControl.SelectedIndex == 1)
		      RefreshRibbonStateButtons();
        }
		#endregion events
		#region events

		/// <summary>
		/// When CheckAndApplyMarkingMode returns true the handler stops and neither shows FormatDT
		/// pages nor refreshes buttons.
		/// </summary>
		private void TabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
		{
            if (ribbon.CheckAndApplyMarkingMode())
                return;
            ribbon.ShowFormatDTPages(false, false);
            RefreshRibbonStateButtons();
		}

        void vProductsEditor_SelectionChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        void Buffer_BufferChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        void imgCloseTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseTab();
        }

        /// <summary>
        /// Only WarningsCount changes are relevant; other navigator properties are ignored.
        /// </summary>
        void ErrorsNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WarningsCount")
                RefreshWarnings();
        }

        /// <summary>
        /// Null checks on the ribbon and its counter text block; the counter picks a navigator by
        /// IsFormatDT, so it is refreshed again whenever the mode changes.
        /// </summary>
        private void RefreshWarnings()
        {
            if(ribbon != null && ribbon.tbWarningsCount != null)
                ribbon.tbWarningsCount.Text = IsFormatDT ? errorsNavigatorDT.WarningsCount.ToString() : errorsNavigator.WarningsCount.ToString();
        }

        #endregion events
        #region properties

        /// <summary>
        /// Setter order matters: the view and navigators get the document first, then read-only is
        /// decided, then events are subscribed and all refreshes run, since the refreshes read the
        /// state set earlier.
        /// </summary>
        public FSExpense FSExpense
		{
			get { return fsExpense; }
			set
			{
				fsExpense = value;
				vFSExpense.Document = value;
                // The "as" casts pass null to SetProducts when a Products collection is not an
                // ObservableCollection<Product>.
                errorsNavigator.SetProducts(fsExpense.DocHeader.Products as ObservableCollection<Product>);
                errorsNavigatorDT.SetProducts(fsExpense.FormatDt.DocHeader.Products as ObservableCollection<Product>);
                SetEnabledButtons(true);

				// Read-only is only ever raised here: without the Update license it is forced on,
				// otherwise a held document (IsHeld == true) makes it read-only; an already true
				// value is not reset.
				if (!Context.AllowLic(LicItem.RsTovarMain, LicOper.Update))
					vFSExpense.IsReadOnly = true;

				if (!vFSExpense.IsReadOnly)
					vFSExpense.IsReadOnly = fsExpense.IsHeld == true;

				fsExpense.StateChanged += fsExpense_StateChanged;
				fsExpense.PropertyChanged += fsExpense_PropertyChanged;
				fsExpense.DocHeader.PropertyChanged += Header_PropertyChanged;
				fsExpense.Items.CollectionChanged += Items_CollectionChanged;
                fsExpense.FormatDt.Items.CollectionChanged += Items_CollectionChanged1;
                fsExpense.FormatDt.PropertyChanged += formatDT_PropertyChanged;
				tabs.SelectionChanged += tabs_SelectionChanged;

                RefreshWarnings();
				RefreshHeader();
				RefreshWindowHeader();
				RefreshRibbonStateButtons();
				RefreshStatusBar();
				RefreshRibbonPages();
				// Closing the splash at ApplicationIdle lets the queued layout and render work for
				// the new tab finish first.
				Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
					new Action(
						() =>
							{
								if (DXSplashScreen.IsActive)
									DXSplashScreen.Close();
							}));
			}
		}
        /// <summary>
        /// Only grouping type and held state change which FormatDT buttons are enabled.
        /// </summary>
        void formatDT_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GroupingTypeInt" || e.PropertyName == "IsHeld")
                RefreshRibbonStateButtons();
        }
        /// <summary>
        /// Runs on FormatDt item changes, but the status bar still counts fsExpense.Items, not the
        /// FormatDt items.
        /// </summary>
        void Items_CollectionChanged1(object sender, IC.NotifyCollectionChangedEventArgs e)
        {
            RefreshStatusBar();
            RefreshRibbonStateButtons();
        }
        void fsExpense_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsHeld")
                RefreshRibbonStateButtons();
        }
		void Items_CollectionChanged(object sender, IC.NotifyCollectionChangedEventArgs e)
		{
			RefreshStatusBar();
			RefreshRibbonStateButtons();
		}

		/// <summary>
		/// The status bar is shared, so only the selected tab writes its product count there.
		/// </summary>
		public void RefreshStatusBar()
		{
			if (object.Equals(tabs.SelectedItem, this))
				ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", fsExpense.Items.Count);
		}

		/// <summary>
		/// Without the Update license, header edits do not refresh anything.
		/// </summary>
		private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!Context.AllowLic(LicItem.RsTovarMain, LicOper.Update))
				return;

			// Number, EventDate and Comment appear in the tab text or window title; an ID change
			// only affects the delete buttons, which need a non-empty ID.
			if (e.PropertyName == "Number" || e.PropertyName == "EventDate" || e.PropertyName == "Comment")
			{
				RefreshHeader();
				RefreshWindowHeader();
				RefreshRibbonStateButtons();
			}
			else if (e.PropertyName == "ID")
				RefreshRibbonStateButtons();
		}

		private void fsExpense_StateChanged(object sender, PropertyChangedEventArgs e)
		{
			RefreshHeader();
			RefreshWindowHeader();
		}

		/// <summary>
		/// Example: Number non-zero, IsPartReserve not true, IsReserve true, state modified,
		/// Comment "abc" gives "[" + NumberView + "] резерв* abc"; Number 0 shows "Новый" instead
		/// of the bracketed number.
		/// </summary>
		private void RefreshHeader()
		{
			tbHeader.Text = fsExpense.DocHeader.Number != 0
				? string.Format("[{0}]", fsExpense.DocHeader.NumberView)
			        : "Новый";

            // The final else binds to the inner if, so exactly one of four labels is appended:
            // part reserve first, then reserve, then held, then not held.
            if (FSExpense.IsPartReserve == true)
                tbHeader.Text += " частичный резерв";
            else if (FSExpense.IsReserve)
                tbHeader.Text += " резерв";
            else
                if (fsExpense.IsHeld == true)
			      tbHeader.Text += " проведен";
			else tbHeader.Text += " не проведен";

            // A trailing "*" marks unsaved changes, meaning any state other than Unchanged.
            if (fsExpense.State != PersistentState.Unchanged)
                tbHeader.Text += "*";

            // The comment is appended after a space even when empty; a null Comment adds nothing
            // beyond the space.
            tbHeader.Text += " " + fsExpense.DocHeader.Comment;
		    tbHeader.ToolTip = tbHeader.Text;
            
		}

		/// <summary>
		/// The window title belongs to whichever tab is selected, so unselected tabs leave it
		/// alone.
		/// </summary>
		private void RefreshWindowHeader()
		{
			if (tabs.SelectedItem != this)
				return;

			var mainWindow = (global::DALRETRO.MainWindow)Helpers.WindowHelper.GetWindow(ribbon);

			if (mainWindow != null)
			{
                string msg;
                string user;
                
				// The title shows a lock note when the document is locked or when the Update
				// license is missing; in the second case msg is whatever the lock check returned.
				bool islocking = Context.CheckIsLockingDocumet(fsExpense.DocHeader, out msg, out user);
                LockUser = user;

                if (!islocking)
                    islocking = !Context.AllowLic(LicItem.RsTovarMain, LicOper.Update);

				// Slots: optional PT-based suffix, number or "Новый", event date as dd.MM.yyyy,
				// then the lock note in parentheses or nothing.
				mainWindow.Title = string.Format("[Расход СС/СТЗ (ИМ-4077/ИМ-4078){0}]-{1} от {2} {3}",
                    fsExpense.IsPT == true ? " (на основе ПТ)" : "",
                    fsExpense.DocHeader.Number != 0 ? fsExpense.DocHeader.NumberView : "Новый",
					fsExpense.DocHeader.EventDate.ToString("dd.MM.yyyy"),
					islocking ? "(" + msg + ")" : string.Empty
					);


				if (fsExpense.IsHeld == true)
					mainWindow.Title += " проведен";

				if (fsExpense.State != PersistentState.Unchanged)
					mainWindow.Title += "*";

				// Unlike the tab header, the title adds the comment only when it is non-blank
				// after trimming.
				if (fsExpense.DocHeader.Comment != null && fsExpense.DocHeader.Comment.Trim().Length > 0)
					mainWindow.Title += " - " + fsExpense.DocHeader.Comment;
			}
		}

		public VFSExpense VFSExpense
		{
			get { return vFSExpense; }
		}
		#endregion properties
		#region override

		/// <summary>
		/// Returns false only when the user cancels; in every other path both headers are unlocked
		/// and the tab is removed.
		/// </summary>
		public override bool CloseTab()
		{
			if (fsExpense.State != PersistentState.Unchanged)
			{
                string msg;
                string lockuser;
			    var islocking = Context.CheckIsLockingDocumet(fsExpense.DocHeader, out msg, out lockuser);
                // Saving is offered under the same condition that enables the save buttons: SS
                // license, not locked, and either not held or part-reserved; otherwise changes are
                // dropped without asking.
                if (Info.LicContext.LicenseData.IsAllowSS && !islocking && (fsExpense.IsHeld != true || fsExpense.IsPartReserve == true))
				{
					switch (DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
					{
						case MessageBoxResult.No:
							break;
						case MessageBoxResult.Yes:
						{
							// Editors are disabled and the wait cursor shown only around the save,
							// and the finally restores both. If the save throws, the exception
							// leaves CloseTab before unlocking and the tab stays open.
							ribbon.BeginWaitCursor();
							vFSExpense.DisableEditors();
							try
							{
                                Context.SaveFSExpense(fsExpense, false, false);
							}
							finally
							{
								vFSExpense.EnableEditors();
								ribbon.EndWaitCursor();
							}
							break;
						}
						case MessageBoxResult.Cancel:
							return false;
					}
				}
			}

			// Both the expense header and the FormatDt header are unlocked; the null-conditional
			// passes null when FormatDt is missing.
			Context.UnlockDocument(fsExpense.DocHeader);
			Context.UnlockDocument(fsExpense.FormatDt?.DocHeader);

			DeleteTab();

			// Checked after DeleteTab has removed this item, so zero means this was the last
			// document tab.
			if (tabs.Items.Count == 0)
			{
				var mainWindow = (MainWindow)Helpers.WindowHelper.GetWindow(ribbon);
				if (mainWindow != null)
					mainWindow.SetDefaultTitle();
			}

			return true;
		}

		/// <summary>
		/// Focus is saved and the warnings status hidden before the tab is torn down.
		/// </summary>
		private void DeleteTab()
		{
			ribbon.SaveFocusedElement();
			ribbon.statusWarinings.IsVisible = false;

			// These removals mirror the subscriptions in the FSExpense setter and constructor one
			// for one; removing via new EventHandler works because delegates match by target and
			// method.
			fsExpense.StateChanged -= fsExpense_StateChanged;
			fsExpense.PropertyChanged -= fsExpense_PropertyChanged;
			fsExpense.DocHeader.PropertyChanged -= Header_PropertyChanged;
			fsExpense.Items.CollectionChanged -= Items_CollectionChanged;
            fsExpense.FormatDt.Items.CollectionChanged -= Items_CollectionChanged1;
            fsExpense.FormatDt.PropertyChanged -= formatDT_PropertyChanged;
			tabs.SelectionChanged -= tabs_SelectionChanged;

            Buffer.BufferChanged -= new EventHandler(Buffer_BufferChanged);
            vFSExpense.vProductsEditor.SelectionChanged -= new EventHandler(vProductsEditor_SelectionChanged);

            VFormatDT.vDTProductsEditor.SelectionChanged -= new EventHandler(VDTProductsEditor_SelectionChanged);
            VFormatDT.vDTAutoEditor.SelectionChanged -= new EventHandler(VDTAutoEditor_SelectionChanged);

            VFormatDT.tabControl.SelectionChanged -= new TabControlSelectionChangedEventHandler(TabControl_SelectionChanged);
            
            // The catalogs manager and both views release their own bindings and subscriptions
            // before the tab leaves the control.
            vFSExpense.formatDTCatalogsManager.UnBindingDocument(fsExpense);
			vFSExpense.Unsubscribe();
            VFormatDT.Unsubscribe();
			
			tabs.Items.Remove(this);

			// Selecting index 0 lets the remaining tab's tabs_SelectionChanged rebuild the ribbon
			// for its document.
			if (tabs.Items.Count > 0)
				tabs.SelectedIndex = 0;
			else
			{
				// With no tabs left, the ribbon returns to its idle layout: the toolbar goes
				// below, the main menu is closed then reopened so it ends up open, and the expense
				// and FormatDT pages are hidden.
				ribbon.ribbon.ToolbarShowMode = RibbonQuickAccessToolbarShowMode.ShowBelow;
				ribbon.mainMenu.IsOpen = false;
				ribbon.mainMenu.IsOpen = true;
				ribbon.HideFSExpensePages();
                ribbon.HideFormatDTPages();
			}
		}

		/// <summary>
		/// Setting the tab's read-only state also pushes it into the view, so editors follow the
		/// ribbon state.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return base.IsReadOnly;
			}
			set
			{
				base.IsReadOnly = value;
				vFSExpense.IsReadOnly = value;
			}
		}
		#endregion override
		#region events

		/// <summary>
		/// Every open tab handles this event; each refresh method checks whether its own tab is
		/// selected, so only the newly selected tab updates the ribbon.
		/// </summary>
		private void tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
		{
            if (ribbon.CheckAndApplyMarkingMode())
                return;

			RefreshWindowHeader();
			RefreshRibbonStateButtons();
			RefreshRibbonPages();
			RefreshStatusBar();
		}
		#endregion events
		#region private

        /// <summary>
        /// Import needs Insert permission in addition to the flag; the other four buttons take the
        /// flag as given.
        /// </summary>
        private void SetEnabledButtons(bool value)
        {
            ribbon.bAddFSExpenseProduct.IsEnabled = value;
            ribbon.bDeleteFSExpenseProduct.IsEnabled = value;

            ribbon.bAddFormatDTProduct.IsEnabled = value;
            ribbon.bDeleteFormatDTProduct.IsEnabled = value;

            ribbon.bImport.IsEnabled = value;
            if (ribbon.bImport.IsEnabled)
                ribbon.bImport.IsEnabled = Context.AllowLic(LicItem.RsTovarMain, LicOper.Insert);

        }

	    #endregion private
		#region public
        /// <summary>
        /// Buttons are enabled only once a document has been assigned.
        /// </summary>
        public void RefreshLicButtons()
        {
            SetEnabledButtons(fsExpense != null);

        }

		/// <summary>
		/// Two branches by IsFormatDT: the FormatDT branch returns early, and the expense branch
		/// runs otherwise; both require this tab to be selected.
		/// </summary>
		public void RefreshRibbonStateButtons()
		{
			if (object.Equals(tabs.SelectedItem, this))
			{
                if (IsFormatDT)
                {
                    FormatDt dtItem = FSExpense.FormatDt;
                    // GroupDT and GroupExport are grouped views whose products cannot be added,
                    // copied, cut, pasted or deleted here.
                    bool isgroup = dtItem.GroupingType == FormatDTGroupType.GroupDT ||
                                   dtItem.GroupingType == FormatDTGroupType.GroupExport;

                    string msg;
                    string user;
                    // Editing is disabled when the DT header is locked, the expense is held, or
                    // the SS license is missing; each check runs only if the previous one did not
                    // disable.
                    bool isDisable = Context.CheckIsLockingDocumet(dtItem.DocHeader, out msg, out user);
                    if (!isDisable)
                        isDisable = fsExpense.IsHeld == true;

                    
                    if (!isDisable)
                        isDisable = !Info.LicContext.LicenseData.IsAllowSS;

                    ribbon.bCopyProducts.IsVisible = true;
                    ribbon.bPasteProducts.IsVisible = true;
                    ribbon.bCutProducts.IsVisible = true;

                    ribbon.IsReadOnly = isDisable;
                    // Deleting is only possible for a DT that has been saved, meaning its ID is
                    // not Guid.Empty.
                    ribbon.bDeleteFormatDT.IsEnabled = (!isDisable && dtItem.DocHeader.ID != Guid.Empty);
                    ribbon.biDeleteFormatDT.IsEnabled = ribbon.bDeleteFormatDT.IsEnabled;

                    ribbon.bAddFormatDTProduct.IsEnabled = (!isDisable && !isgroup);

                    ribbon.statusWarinings.IsVisible = true;
                    RefreshWarnings();

                    if (isgroup)
                    {
                        ribbon.bCopyProducts.IsVisible = false;
                        ribbon.bCutProducts.IsVisible = false;
                        ribbon.bPasteProducts.IsVisible = false;

                        ribbon.bDeleteFormatDTProduct.IsEnabled = false;
                        ribbon.bSyncProductCatalog.IsEnabled = false;
                        ribbon.bDopTrebov.IsEnabled = false;
                        ribbon.bAddAddExpenses.IsEnabled = false;
                    }
                    else
                    {
                        ribbon.bCopyProducts.IsVisible = true;
                        ribbon.bCutProducts.IsVisible = true;
                        ribbon.bPasteProducts.IsVisible = true;
                        ribbon.bSyncProductCatalog.IsEnabled = !isDisable;
                        ribbon.bDopTrebov.IsEnabled = !isDisable;
                        // Paste only makes sense when the buffer holds Product data.
                        ribbon.bPasteProducts.IsEnabled = !isDisable && Buffer.DataType == typeof(Product);
                        // Selection comes from the grid on the active inner tab (0 products, 1
                        // auto); any other index leaves it false.
                        bool isSelectGrid = false;
                        
                        if (VFormatDT.tabControl.SelectedIndex == 0)
                            isSelectGrid = GridHelper.GetSelectedRows(VFormatDT.vDTProductsEditor.grid).Count > 0;
                        if (VFormatDT.tabControl.SelectedIndex == 1)
                            isSelectGrid = GridHelper.GetSelectedRows(VFormatDT.vDTAutoEditor.grid).Count > 0;

                        ribbon.bCopyProducts.IsEnabled = isSelectGrid;
                        // Non-short-circuit & gives the same result as && on two bools here.
                        ribbon.bCutProducts.IsEnabled = !isDisable & isSelectGrid;
                        ribbon.bDeleteFormatDTProduct.IsEnabled = !isDisable & isSelectGrid;

                        ribbon.bAddAddExpenses.IsEnabled = (!isDisable && Context.AllowAddAddExpenses(dtItem));
                    }
                    //данное действие больше не поддерживаем
                    ribbon.bKedenExcelReportTransit.IsEnabled = false;
                    ribbon.bKedenExcelReportTransit.IsVisible = false;

                    // Write-off belongs to the expense view only, so it is hidden in FormatDT
                    // mode.
                    ribbon.bWriteOffFromStore.IsVisible = false;

                    return;
                }

				// The lock result is kept separately because the reserve, pool and save buttons
				// depend on the lock alone, while isDisable1 also includes held state and license.
				string msg1;
                string user1;
				bool isLocking1 = Context.CheckIsLockingDocumet(fsExpense.DocHeader, out msg1, out user1);
				bool isDisable1 = isLocking1;
                if (!isDisable1)
                    isDisable1 = fsExpense.IsHeld == true;

                if (!isDisable1)
                    isDisable1 = !Info.LicContext.LicenseData.IsAllowSS;

                // These buttons stay enabled for a held document that is part-reserved, which
                // isDisable1 would otherwise block.
                ribbon.bFLK.IsEnabled = Info.LicContext.LicenseData.IsAllowSS && !isLocking1 && (fsExpense.IsHeld != true || fsExpense.IsPartReserve == true);
				ribbon.bFSMinusProductsDetails.IsEnabled = Info.LicContext.LicenseData.IsAllowSS && !isLocking1 && (fsExpense.IsHeld != true || fsExpense.IsPartReserve == true);
                ribbon.bLookupIdentifiersFSExpense.IsEnabled = Info.LicContext.LicenseData.IsAllowSS && !isLocking1 && (fsExpense.IsHeld != true || fsExpense.IsPartReserve == true);
                ribbon.bSaveFSExpense.IsEnabled = Info.LicContext.LicenseData.IsAllowSS && !isLocking1 && (fsExpense.IsHeld != true || fsExpense.IsPartReserve == true);
				ribbon.biSaveFSExpense.IsEnabled = Info.LicContext.LicenseData.IsAllowSS && !isLocking1 && (fsExpense.IsHeld != true || fsExpense.IsPartReserve == true);
				ribbon.bReports.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
				ribbon.bIdentificationStatement.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
				ribbon.bIdentificationStatementFS.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;

                //копировать - вставить
                ribbon.bCopyProducts.IsVisible = true;
                ribbon.bPasteProducts.IsVisible = true;
                ribbon.bCutProducts.IsVisible = true;

                ribbon.IsReadOnly = isDisable1;
				ribbon.bDeleteFSExpense.IsEnabled = (!isDisable1 && (fsExpense.DocHeader.ID != Guid.Empty));
				ribbon.biDeleteFSExpense.IsEnabled = ribbon.bDeleteFSExpense.IsEnabled;

				ribbon.bAddFSExpenseProduct.IsEnabled = !isDisable1;
				ribbon.bAddFormatDTProduct.IsEnabled = !isDisable1;

                ribbon.bWriteOffFromStore.IsVisible = true;
                ribbon.bWriteOffFromStore.IsEnabled = !isDisable1;

				ribbon.statusWarinings.IsVisible = true;
                RefreshWarnings();

                ribbon.bCopyProducts.IsVisible = true;
                ribbon.bCutProducts.IsVisible = true;
                ribbon.bPasteProducts.IsVisible = true;
                ribbon.bPasteProducts.IsEnabled = !isDisable1 && Buffer.DataType == typeof(Product);

                // Copy only needs a selection; cut and delete also need an editable document.
                bool isSelectGrid1 = GridHelper.GetSelectedRows(vFSExpense.vProductsEditor.grid).Count > 0;
                ribbon.bCopyProducts.IsEnabled = isSelectGrid1;
                ribbon.bCutProducts.IsEnabled = !isDisable1 & isSelectGrid1;
                ribbon.bDeleteFSExpenseProduct.IsEnabled = !isDisable1 & isSelectGrid1;

                ribbon.bRecalc.IsEnabled = !isDisable1;

				// Three mutually exclusive states pick the visible buttons: part reserve, held
				// (reserve or pooled), and not held; visibility is only written when it differs.
				if (fsExpense.IsPartReserve == true)
				{
					if (ribbon.bPoolStackFSExpense.IsVisible)
						ribbon.bPoolStackFSExpense.IsVisible = false;
					if (ribbon.bUnPoolStackFSExpense.IsVisible)
						ribbon.bUnPoolStackFSExpense.IsVisible = false;
					if (!ribbon.bReserveExpense.IsVisible)
						ribbon.bReserveExpense.IsVisible = true;
					if (!ribbon.bUnreserveExpense.IsVisible)
						ribbon.bUnreserveExpense.IsVisible = true;

                    ribbon.bReserveExpense.IsEnabled = !isLocking1;
					ribbon.bUnreserveExpense.IsEnabled = !isLocking1;

                    // In part reserve, recalculation is enabled regardless of isDisable1.
                    ribbon.bRecalc.IsEnabled = true;
				}
				else if (fsExpense.IsHeld == true)
				{
					if (ribbon.bPoolStackFSExpense.IsVisible)
						ribbon.bPoolStackFSExpense.IsVisible = false;
					if (ribbon.bReserveExpense.IsVisible)
						ribbon.bReserveExpense.IsVisible = false;

					if (fsExpense.IsReserve)
					{
						if (ribbon.bUnPoolStackFSExpense.IsVisible)
							ribbon.bUnPoolStackFSExpense.IsVisible = false;
						if (!ribbon.bUnreserveExpense.IsVisible)
							ribbon.bUnreserveExpense.IsVisible = true;

						ribbon.bUnreserveExpense.IsEnabled = !isLocking1;
					}
					else
					{
						if (!ribbon.bUnPoolStackFSExpense.IsVisible)
							ribbon.bUnPoolStackFSExpense.IsVisible = true;
						ribbon.bUnPoolStackFSExpense.IsEnabled = !isLocking1;
						if (ribbon.bUnreserveExpense.IsVisible)
							ribbon.bUnreserveExpense.IsVisible = false;
					}

					// A held, non-part-reserved document cannot be recalculated or written off.
					ribbon.bRecalc.IsEnabled = false;
					ribbon.bWriteOffFromStore.IsEnabled = false;
				}
				else
				{
					if (!ribbon.bPoolStackFSExpense.IsVisible)
						ribbon.bPoolStackFSExpense.IsVisible = true;
					if (ribbon.bUnPoolStackFSExpense.IsVisible)
						ribbon.bUnPoolStackFSExpense.IsVisible = false;
					if (!ribbon.bReserveExpense.IsVisible)
						ribbon.bReserveExpense.IsVisible = true;
					if (ribbon.bUnreserveExpense.IsVisible)
						ribbon.bUnreserveExpense.IsVisible = false;

					ribbon.bPoolStackFSExpense.IsEnabled = !isLocking1;
					ribbon.bReserveExpense.IsEnabled = !isLocking1;
				}

				// Written only on change, because the setter also pushes the value into the view.
				if (IsReadOnly != isDisable1)
					IsReadOnly = isDisable1;

                //Если лиц не позволяет работать с приходом, то выключим все кнопки на ленте
                if(!Info.LicContext.LicenseData.IsAllowSS)
                {
                    ribbon.bPoolStackFSExpense.IsEnabled = false;
                    ribbon.bUnPoolStackFSExpense.IsEnabled = false;
                    ribbon.bReserveExpense.IsEnabled = false;
                    ribbon.bUnreserveExpense.IsEnabled = false;
                    ribbon.bRecalc.IsEnabled = false;
                    ribbon.bReports.IsEnabled = false;
                    ribbon.bFLK.IsEnabled = false;
                    ribbon.bFSMinusProductsDetails.IsEnabled = false;
                    ribbon.bLookupIdentifiersFSExpense.IsEnabled = false;

                    ribbon.bIdentificationStatement.IsEnabled = false;
                    ribbon.bIdentificationStatementFS.IsEnabled = false;
                    
                    ribbon.bSaveFSExpense.IsEnabled = false;
                    ribbon.biSaveFSExpense.IsEnabled = false;
                }

			}
		}

		/// <summary>
		/// Hides every page set, this document's own included, then shows exactly one: FormatDT
		/// pages or expense pages.
		/// </summary>
		private void RefreshRibbonPages()
		{
            if (tabs.SelectedItem == this)
			{
				ribbon.HideSpecificDocumentPages();
                ribbon.HideFormatDTPages();
				ribbon.HideNomenclaturePages();
				ribbon.HideExpressDTPages();
				ribbon.HideGoodsTSPages();
				ribbon.HideExpenseInvoicePages();
				ribbon.HidePurchaseInvoicePages();
				ribbon.HidePurchaseInvoicePTPages();
				ribbon.HideFSReceiptPages();
				ribbon.HideFSExpensePages();
                ribbon.HideCSReceiptPages();
                ribbon.HideVskladGTDPages();

                if (IsFormatDT)
                    ribbon.ShowFormatDTPages(true, false);
                else
				    ribbon.ShowFSExpensePages();
			}
		}

        /// <summary>
        /// Like the inner-tab handler, stops early when marking mode is applied; otherwise rebuilds
        /// pages, buttons and the warnings counter for FormatDT mode.
        /// </summary>
        public void SetFormatDTMode()
        {
            if (ribbon.CheckAndApplyMarkingMode())
                return;
                
            RefreshRibbonPages();
            RefreshRibbonStateButtons();
            RefreshWarnings();
        }

        /// <summary>
        /// Hides the marking and containers pages, which the expense view does not use, and skips
        /// the marking-mode check.
        /// </summary>
        public void SetFSExpenseMode()
        {
            ribbon.pageMarkingDocument.IsVisible = false;
            ribbon.pageContainersDocument.IsVisible = false;

            RefreshRibbonPages();
            RefreshRibbonStateButtons();
            RefreshWarnings();
        }

        /// <summary>
        /// Mode flag read from the view; it decides which branch, pages and navigator are used
        /// everywhere above.
        /// </summary>
        public bool IsFormatDT
        {
            get { return vFSExpense.IsFormatDT; }
        }
		#endregion public
	}
}
