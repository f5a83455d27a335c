/*
 * Hosts the editor for one receipt document in a DevExpress tab and keeps the shared ribbon, main
 * window title, status bar and tab header in step with that document. The constructor builds the
 * view, a tab header with a close image, and switches the ribbon to receipt pages. The document
 * arrives later through the CSReceipt setter, which subscribes to its change events and runs every
 * refresh. Because the ribbon and main window are shared between tabs, most refresh methods act
 * only while this tab is selected. Closing offers to save changes, unlocks the document, detaches
 * the handlers and removes the tab.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Info;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALRETRO
{
	public class VCSReceiptTabItem : VBaseTabItem
	{
		private readonly DXTabControl tabs;
		private readonly VRibbon ribbon;
		private readonly ErrorsNavigator errorsNavigator;
		private readonly VCSReceipt vCSReceipt;
		private readonly Grid gridHeader;
		private readonly TextBlock tbHeader;
		/// <summary>
		/// Stays null until the CSReceipt setter runs, and the refresh methods dereference it
		/// without a check, so a document must be assigned before this tab is selected or
		/// refreshed.
		/// </summary>
		private CSReceipt csReceipt;
		/// <summary>
		/// Filled by RefreshWindowHeader with the user name that the lock check reports for the
		/// document.
		/// </summary>
		public string LockUser;

		public ErrorsNavigator ErrorsNavigator
		{
			get
			{
				return errorsNavigator;
			}
		}

		public bool IsExpanded { get; set; }

		public VCSReceiptTabItem(DXTabControl tabs, VRibbon ribbon)
		{
			this.tabs = tabs;
			this.ribbon = ribbon;

			errorsNavigator = new ErrorsNavigator();
			errorsNavigator.AllowTnved = false;
			errorsNavigator.PropertyChanged += errorsNavigator_PropertyChanged;

			vCSReceipt = new VCSReceipt(ribbon, errorsNavigator);
      Content = vCSReceipt;

			// Relative pack URIs load images compiled as resources into the DALRETRO assembly.
			var bi = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/FSReceipt_16x16.png", UriKind.Relative));
			Icon = new Image() { Source = bi };

			var biClose = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));
			// The first column takes the remaining width for the title text, and the 22 px second
			// column holds the 18 px close image.
			gridHeader = new Grid() { Width = 145 };

			gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
			gridHeader.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(22) });

			tbHeader = new TextBlock();
			gridHeader.Children.Add(tbHeader);

			var imgCloseTab = new Image() { Source = biClose, Width = 18, Height = 18 };
			gridHeader.Children.Add(imgCloseTab);
			imgCloseTab.SetValue(Grid.ColumnProperty, 1);
			imgCloseTab.
				MouseEnter += (s, a) =>
				{
					imgCloseTab.Effect = new System.Windows.Media.Effects.DropShadowEffect() { BlurRadius = 12 };
				};
			imgCloseTab.
				MouseLeave += (s, a) =>
				{
					imgCloseTab.Effect = null;
				};
			imgCloseTab.
				MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;
			Header = gridHeader;

			// Every other document type's pages are hidden first, so only the receipt pages stay
			// visible on the shared ribbon.
			ribbon.HideSpecificDocumentPages();

			ribbon.HideGoodsTSPages();
			ribbon.HideNomenclaturePages();
			ribbon.HideExpressDTPages();
			ribbon.HideFormatDTPages();
			ribbon.HideExpenseInvoicePages();
			ribbon.HideCSExpensePages();
			ribbon.HidePurchaseInvoicePages();
			ribbon.HidePurchaseInvoicePTPages();
			ribbon.HideFSReceiptPages();
			ribbon.HideFSExpensePages();
			ribbon.HideVskladGTDPages();
			ribbon.HideCSRemain();

			ribbon.ShowCSReceiptPages();

			// The paste button depends on what the buffer holds, so any buffer change re-evaluates
			// the ribbon buttons.
			Buffer.BufferChanged += Buffer_BufferChanged;

			vCSReceipt.vProductsEditor.SelectionChanged += vDTProductsEditor_SelectionChanged;
		}

		private void vDTProductsEditor_SelectionChanged(object sender, EventArgs e)
		{
			RefreshRibbonStateButtons();
		}

		private void Buffer_BufferChanged(object sender, EventArgs e)
		{
			RefreshRibbonStateButtons();
		}

		private void imgCloseTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			CloseTab();
		}

		private void errorsNavigator_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "WarningsCount")
				RefreshWarnings();
		}

		private void RefreshWarnings()
		{
			// Guards against a ribbon whose warnings text block has not been created.
			if (ribbon != null && ribbon.tbWarningsCount != null)
				ribbon.tbWarningsCount.Text =
					errorsNavigator.WarningsCount.ToString();
		}

		public CSReceipt CSReceipt
		{
			get
			{
				return csReceipt;
			}
			set
			{
				csReceipt = value;
				vCSReceipt.Document = value;
				// The `as` cast hands SetProducts null if Products is not an
				// ObservableCollection<Product>.
				errorsNavigator.SetProducts(csReceipt.DocHeader.Products as ObservableCollection<Product>);
				SetEnabledButtons(true);

				// Read-only is decided in two steps: a missing edit license forces it, and
				// otherwise a held document is read-only.
				if (!Context.AllowLic(Domain.Enum.LicItem.CSReciept, Domain.Enum.LicOper.Edit))
					vCSReceipt.IsReadOnly = true;
				if (!vCSReceipt.IsReadOnly)
					vCSReceipt.IsReadOnly = (csReceipt.IsHeld == true);

				// These subscriptions are removed again in DeleteTab.
				csReceipt.StateChanged += purchaseInvoice_StateChanged;
				csReceipt.PropertyChanged += PurchaseInvoice_PropertyChanged;
				csReceipt.DocHeader.PropertyChanged += Header_PropertyChanged;
				csReceipt.Items.CollectionChanged += Items_CollectionChanged;
				
				tabs.SelectionChanged += tabs_SelectionChanged;

				RefreshWarnings();
				RefreshHeader();
				RefreshWindowHeader();
				RefreshRibbonStateButtons();
				RefreshStatusBar();
				RefreshRibbonPages();

				// Queued at ApplicationIdle, so the splash screen closes only after pending layout
				// and rendering of the loaded document are done.
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { if (DXSplashScreen.IsActive) DXSplashScreen.Close(); }));
			}
		}

		/// <summary>
		/// Held state decides which of the post and unpost buttons is shown, and whether the
		/// document is read-only.
		/// </summary>
		void PurchaseInvoice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsHeld")
				RefreshRibbonStateButtons();
		}

		private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			RefreshStatusBar();
			RefreshRibbonStateButtons();
		}

		public void RefreshStatusBar()
		{
			// The status bar is shared, so only the selected tab writes its product count.
			if (object.Equals(tabs.SelectedItem, this))
			{
				ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", csReceipt.Items.Count);
			}
		}

		private void Header_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Without the edit license, header changes do not refresh the tab text, title or
			// buttons.
			if (!Context.AllowLic(Domain.Enum.LicItem.CSReciept, Domain.Enum.LicOper.Edit))
				return;

			if (e.PropertyName == "Number" || e.PropertyName == "EventDate" || e.PropertyName == "Comment")
			{
				RefreshHeader();
				RefreshWindowHeader();
				RefreshRibbonStateButtons();
			}
			else if (e.PropertyName == "ID")
			{
				RefreshRibbonStateButtons();
			}
		}

		private void purchaseInvoice_StateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RefreshHeader();
			RefreshWindowHeader();
		}

		private void RefreshHeader()
		{
			// Example: NumberView "12", held, modified, comment "x" gives "[12] проведен* x". A
			// null comment leaves a trailing space.
			tbHeader.Text = csReceipt.DocHeader.Number == 0 ? "Новый" : string.Format("[{0}]", csReceipt.DocHeader.NumberView);
			if (csReceipt.IsHeld == true)
				tbHeader.Text += " проведен";
			if (csReceipt.State != PersistentState.Unchanged)
				tbHeader.Text += "*";
			tbHeader.Text += " " + csReceipt.DocHeader.Comment;
			tbHeader.ToolTip = tbHeader.Text;
		}

		private void RefreshWindowHeader()
    {
			// Reference comparison: the window title belongs to whichever tab is selected.
			if (tabs.SelectedItem != this) return;

			var mw = (MainWindow)WindowHelper.GetWindow(ribbon);
			if (mw != null)
			{
				string errmessage;
				string username;
				bool isLock = Context.CheckIsLockingDocumet(csReceipt.DocHeader, out errmessage, out username);
				LockUser = username;
				// An unlocked document is still shown as locked when the edit license is missing.
				// The bracketed text then uses whatever message the lock check returned.
				if (!isLock)
					isLock = !Context.AllowLic(Domain.Enum.LicItem.CSReciept, Domain.Enum.LicOper.Edit);

				// Example: number view "12" dated 5 March, unlocked, gives "[Приход в ТС
				// (ИМ-70)]-12 от 05.03.yyyy " followed by the held and modified marks.
				mw.Title = string.Format("[Приход в ТС (ИМ-70)]-{0} от {1} {2}", csReceipt.DocHeader.Number == 0 ? "Новый" : csReceipt.DocHeader.NumberView, csReceipt.DocHeader.EventDate.ToString("dd.MM.yyyy"), isLock ? ("(" + errmessage + ")") : string.Empty);
				
				if (csReceipt.IsHeld == true)
					mw.Title += " проведен";
				if (csReceipt.State != PersistentState.Unchanged)
					mw.Title += "*";
				// Unlike the tab header, the comment is appended only when it is not blank.
				if (csReceipt.DocHeader.Comment != null && csReceipt.DocHeader.Comment.Trim().Length > 0)
					mw.Title += " - " + csReceipt.DocHeader.Comment;
			}
		}

		public VCSReceipt VCSReceipt
		{
			get
			{
				return vCSReceipt;
			}
		}

		public override bool CloseTab()
		{
			var showSave = csReceipt.State != PersistentState.Unchanged;

			// A read-only ribbon means edits cannot be made here, so no save prompt is shown.
			if (showSave && ribbon.IsReadOnly)
				showSave = false;

			if (showSave)
			{
				switch (DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
				{
					// No discards the changes and continues closing.
					case MessageBoxResult.No:
						break;
					case MessageBoxResult.Yes:
						ribbon.BeginWaitCursor();

						// Editors are disabled during the save, and the finally block restores
						// them and the cursor. An exception from the save still escapes CloseTab,
						// skipping unlock and removal, so the tab stays open.
						vCSReceipt.DisableEditors();
						try
						{
							Context.SaveCSReceipt(csReceipt);
						}
						finally
						{
							vCSReceipt.EnableEditors();
							ribbon.EndWaitCursor();
						}

						break;
					case MessageBoxResult.Cancel:
						// Cancel leaves the tab open and reports that it was not closed.
						return false;
				}
			}

			// Unlock runs after any save and before the handlers are detached.
			Context.UnlockDocument(csReceipt.DocHeader);
			DeleteTab();

			// Once the last tab is gone, the main window title falls back to its default.
			if (tabs.Items.Count == 0)
			{
				var mw = (MainWindow)WindowHelper.GetWindow(ribbon);
				if (mw != null)
					mw.SetDefaultTitle();
			}

			return true;
		}

		private void DeleteTab()
		{
			// Detaches document, buffer, editor and tab-selection handlers so the removed tab no
			// longer reacts to shared events.
			ribbon.SaveFocusedElement();
			ribbon.statusWarinings.IsVisible = false;

			csReceipt.StateChanged -= purchaseInvoice_StateChanged;
			csReceipt.PropertyChanged -= PurchaseInvoice_PropertyChanged;
			csReceipt.DocHeader.PropertyChanged -= Header_PropertyChanged;
			csReceipt.Items.CollectionChanged -= Items_CollectionChanged;
			
			tabs.SelectionChanged -= tabs_SelectionChanged;
			Buffer.BufferChanged -= Buffer_BufferChanged;
			vCSReceipt.vProductsEditor.SelectionChanged -= vDTProductsEditor_SelectionChanged;
			vCSReceipt.formatDTCatalogsManager.UnBindingDocument(csReceipt);
			vCSReceipt.Unsubscribe();

			tabs.Items.Remove(this);
			// The first remaining tab becomes selected. With no tabs left, the quick access
			// toolbar is hidden, the main menu is closed and reopened, and the receipt pages are
			// hidden.
			if (tabs.Items.Count > 0)
			{
				tabs.SelectedIndex = 0;
			}
			else
			{
				ribbon.ribbon.ToolbarShowMode = RibbonQuickAccessToolbarShowMode.Hide;
				ribbon.mainMenu.IsOpen = false;
				ribbon.mainMenu.IsOpen = true;

				ribbon.HideCSReceiptPages();
			}
		}

		/// <summary>
		/// Setting this also sets the editor view's read-only state.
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

				vCSReceipt.IsReadOnly = value;
			}
		}

		/// <summary>
		/// Fires for any selection change in the tab control. Each refresh it calls checks for
		/// itself whether this tab is selected.
		/// </summary>
		void tabs_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
		{
			RefreshWindowHeader();
			RefreshRibbonStateButtons();
			RefreshRibbonPages();
			RefreshStatusBar();
		}

		/// <summary>
		/// Import is enabled only when value is true and the license allows import.
		/// </summary>
		private void SetEnabledButtons(bool value)
		{
			ribbon.bImport.IsEnabled = value;
			if (ribbon.bImport.IsEnabled)
				ribbon.bImport.IsEnabled = Context.AllowLic(Domain.Enum.LicItem.CSReciept, Domain.Enum.LicOper.Import);
		}

		public void RefreshLicButtons()
		{
			// Import stays disabled until a document has been assigned.
			SetEnabledButtons(this.csReceipt != null);
		}

		/// <summary>
		/// Recomputes read-only and every receipt button for the selected tab. A locked document is
		/// read-only and leaves the reports and FLK buttons untouched. A held one is read-only,
		/// with reports following IsAllowSS and FLK disabled. Otherwise read-only follows a missing
		/// IsAllowSS.
		/// </summary>
		private void RefreshRibbonStateButtons()
		{
			if (object.Equals(tabs.SelectedItem, this))
			{
				string errmessage;
				string username;

				bool isReadOnly = Context.CheckIsLockingDocumet(csReceipt.DocHeader, out errmessage, out username);

				// Проведен
				if (!isReadOnly && csReceipt.IsHeld == true)
				{
					isReadOnly = true;
					ribbon.bReports.IsEnabled = LicContext.LicenseData.IsAllowSS;
					ribbon.bFLK.IsEnabled = !isReadOnly;
				}

				// Example: unlocked, not held, IsAllowSS true gives isReadOnly false, with reports
				// and FLK enabled.
				if (!isReadOnly)
				{
					isReadOnly = !LicContext.LicenseData.IsAllowSS;
					ribbon.bReports.IsEnabled = !isReadOnly;
					ribbon.bFLK.IsEnabled = !isReadOnly;
				}

				// Команды
				ribbon.bCopyProducts.IsVisible = true;
				ribbon.bPasteProducts.IsVisible = true;
				ribbon.bCutProducts.IsVisible = true;

				ribbon.IsReadOnly = isReadOnly;
				// Deleting needs a document already saved with a non-empty ID and editable.
				ribbon.bDeleteCSReceipt.IsEnabled = !isReadOnly && csReceipt.DocHeader.ID != Guid.Empty;
				ribbon.biDeleteCSReceipt.IsEnabled = ribbon.bDeleteCSReceipt.IsEnabled;

				// Состояние и кол-во предупреждений
				ribbon.statusWarinings.IsVisible = true;
				RefreshWarnings();

				ribbon.bCopyProducts.IsVisible = true;
				ribbon.bCutProducts.IsVisible = true;
				ribbon.bPasteProducts.IsVisible = true;

				ribbon.bCSAllocate.IsEnabled = !isReadOnly;
				ribbon.bCSAllocate.IsVisible = true;

				// Paste works only while the buffer holds Product data.
				ribbon.bPasteProducts.IsEnabled = !isReadOnly && Buffer.DataType == typeof(Product);

				bool selectedRowsExist = GridHelper.GetSelectedRows(vCSReceipt.vProductsEditor.grid).Count > 0;
				ribbon.bCopyProducts.IsEnabled = selectedRowsExist;
				// The non-short-circuit & evaluates both operands, but the result matches &&.
				ribbon.bCutProducts.IsEnabled = !isReadOnly & selectedRowsExist;
				ribbon.bDeleteCSReceiptProduct.IsEnabled = !isReadOnly & selectedRowsExist;

				// A held document shows only unpost, and an unheld one only post. Visibility is
				// written only when it differs.
				if (csReceipt.IsHeld == true)
				{
					if (ribbon.bPoolStackCSReceipt.IsVisible)
						ribbon.bPoolStackCSReceipt.IsVisible = false;

					if (!ribbon.bUnPoolStackCSReceipt.IsVisible)
						ribbon.bUnPoolStackCSReceipt.IsVisible = true;
				}
				else
				{
					if (!ribbon.bPoolStackCSReceipt.IsVisible)
						ribbon.bPoolStackCSReceipt.IsVisible = true;

					if (ribbon.bUnPoolStackCSReceipt.IsVisible)
						ribbon.bUnPoolStackCSReceipt.IsVisible = false;
				}

				// Written only on change. The setter also pushes the value to the editor view,
				// replacing the read-only state chosen in the CSReceipt setter.
				if (IsReadOnly != isReadOnly)
					IsReadOnly = isReadOnly;

				ribbon.bPoolStackCSReceipt.IsEnabled = LicContext.LicenseData.IsAllowSS;
				ribbon.bUnPoolStackCSReceipt.IsEnabled = LicContext.LicenseData.IsAllowSS;
			}
		}

		/// <summary>
		/// Re-applies this tab's ribbon pages when it becomes selected, hiding the other document
		/// types' pages first.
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
				ribbon.HideFSExpensePages();
				ribbon.HideFSReceiptPages();
				ribbon.HideVskladGTDPages();

				ribbon.ShowCSReceiptPages();
			}
		}
	}
}
