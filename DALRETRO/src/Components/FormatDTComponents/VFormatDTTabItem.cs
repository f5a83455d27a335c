  /*
   * Hosts one FormatDt document in a tab: either the DT specification or, when isCSExpense is set,
   * the expense variant. Its editor is a VFormatDTDocument, and the tab keeps a ribbon, the main
   * window title, its own tab header and the status bar in step with that document. The
   * constructor builds the header, shows the FormatDT ribbon pages and disables the commands.
   * Assigning FormatDT then binds the document, subscribes to its events and runs every Refresh
   * method. Later changes arrive through those events and re-run the refreshes; most of them act
   * only while this tab is the selected one. CloseTab offers to save, unlocks the document, and
   * DeleteTab removes every subscription and the tab itself.
   */
  using System;
  using System.Linq;
  using System.Collections.ObjectModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.ComponentModel;
  using System.Collections.Specialized;
  
  using DevExpress.Xpf.Core;
  using DevExpress.Xpf.Grid;
  using DevExpress.Data.Filtering;
  using DevExpress.Export;
  
  using DALRETRO.Core;
  using DALRETRO.AppServices;
  using DALRETRO.Domain.Enum;
  using DALRETRO.Domain.Models;
  using DALRETRO.Domain.Models.Catalogs;
  using DALRETRO.Domain.Models.Documents;
  
  
  
  using DALRETRO.Helpers;
  using System.Windows.Media.Imaging;
  using System.Windows.Media.Effects;
  using DALRETRO.AppServices.ErrorsNavigator;
  
  namespace DALRETRO.Components.FormatDTComponents
  {
      /// <summary>
      /// Tab item for one FormatDt document; the ribbon and the outer tab control are passed in,
      /// and this tab only drives the ribbon while it is the selected tab.
      /// </summary>
      public class VFormatDTTabItem : VBaseTabItem
      {
          /// <summary>
          /// Fixed at construction and never changed. It selects the expense variant: icon, title
          /// texts, ErrorsNavigator.AllowCSExpense, the ribbon page set and the expense button
          /// groups.
          /// </summary>
          private readonly bool isCSExpense;
  
          /// <summary>
          /// Null until the FormatDT setter runs; RefreshLicButtons uses that null test to decide
          /// whether commands may be enabled.
          /// </summary>
          private FormatDt formatDT;
          private readonly DXTabControl tabs;
          private readonly VRibbon ribbon;
          private readonly VFormatDTDocument vFormatDT;
          private readonly ErrorsNavigator errorsNavigator;
  
          private readonly Grid gridHeader;
          private readonly TextBlock tbHeader;
          /// <summary>
          /// Holds the lock owner reported by CheckIsLockingDocumet. It is only updated by
          /// RefreshWindowHeader, so it is refreshed only while this tab is selected and a main
          /// window exists.
          /// </summary>
          public string LockUser;
  
          /// <summary>
          /// The navigator must exist before the document view, because the view receives it. The
          /// view also gets a back reference to this tab before it becomes the tab content.
          /// </summary>
          public VFormatDTTabItem(DXTabControl tabs, VRibbon ribbon, bool isCSExpense = false, bool isWithoutLoadingIndicator = false)
          {
              if (tabs == null) { throw new ArgumentNullException("tabs", "tabs is null."); }
              if (ribbon == null) { throw new ArgumentNullException("ribbon", "ribbon is null."); }
  
              this.tabs = tabs;
              this.ribbon = ribbon;
              this.isCSExpense = isCSExpense;
  
              // AllowDopCode is set for every tab; AllowCSExpense only for the expense variant.
              errorsNavigator = new ErrorsNavigator { AllowDopCode = true };
              if (isCSExpense)
              {
                  errorsNavigator.AllowCSExpense = true;
              }
              // Subscribed before any document is loaded, so every later change of WarningsCount
              // reaches the ribbon counter.
              errorsNavigator.PropertyChanged += errorsNavigator_PropertyChanged;
              vFormatDT = new VFormatDTDocument(ribbon, errorsNavigator, isCSExpense, isWithoutLoadingIndicator);
              vFormatDT.VFormatDTTabItem = this;
              base.Content = vFormatDT;
  
              BitmapImage bitmapImage;
              if (isCSExpense)
              {
                  bitmapImage = new BitmapImage(new Uri(@"/DALRETRO;component/Images/FSExpense_16x16.png", UriKind.Relative));
              }
              else
              {
                  bitmapImage = new BitmapImage(new Uri(@"/DALRETRO;component/Images/format_dt_16x16.png", UriKind.Relative));
              }
              base.Icon = new Image { Source = bitmapImage };
              BitmapImage bitmapImage2 = new BitmapImage(new Uri(@"/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));
  
              // Header layout: a 165-pixel grid whose star column holds the title text and whose
              // 22-pixel second column holds the 18x18 close image.
              gridHeader = new Grid { Width = 165 };
              gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
              gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22) });
              tbHeader = new TextBlock();
              gridHeader.Children.Add(tbHeader);
              Image imgCloseTab = new Image { Source = bitmapImage2, Width = 18, Height = 18 };
              gridHeader.Children.Add(imgCloseTab);
              imgCloseTab.SetValue(Grid.ColumnProperty, 1);
              // A drop shadow marks the close image while hovered and is cleared on leave; a left
              // click closes the tab through CloseTab.
              imgCloseTab.MouseEnter += delegate (object s, MouseEventArgs a) { imgCloseTab.Effect = new DropShadowEffect { BlurRadius = 12 }; };
              imgCloseTab.MouseLeave += delegate (object s, MouseEventArgs a) { imgCloseTab.Effect = null; };
              imgCloseTab.MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;
              base.Header = gridHeader;
  
              // Pages of every other document kind are hidden before the FormatDT pages are shown.
              // RefreshRibbonPages repeats the same sequence whenever this tab is selected again.
              ribbon.HideSpecificDocumentPages();
              ribbon.HideGoodsTSPages();
              ribbon.HideNomenclaturePages();
              ribbon.HideExpressDTPages();
              ribbon.HidePurchaseInvoicePages();
              ribbon.HideExpenseInvoicePages();
              ribbon.HidePurchaseInvoicePTPages();
              ribbon.HideFSReceiptPages();
              ribbon.HideFSExpensePages();
              ribbon.HideCSReceiptPages();
              ribbon.HideVskladGTDPages();
              ribbon.ShowFormatDTPages(false, isCSExpense);
              // No document is bound yet, so the commands start disabled; the FormatDT setter
              // enables them.
              SetEnabledButtons(false);
  
              // Each of these subscriptions is removed in DeleteTab, so any subscription added
              // here needs its matching removal there.
              Buffer.BufferChanged += Buffer_BufferChanged;
              vFormatDT.vDTProductsEditor.SelectionChanged += vDTProductsEditor_SelectionChanged;
              vFormatDT.vDTAutoEditor.SelectionChanged += vDTAutoEditor_SelectionChanged;
              vFormatDT.tabControl.SelectionChanged += tabControl_SelectionChanged;
          }
  
          /// <summary>
          /// Only WarningsCount changes are forwarded to the ribbon; other navigator properties are
          /// ignored.
          /// </summary>
          private void errorsNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
          {
              if (e.PropertyName == "WarningsCount")
              {
                  RefreshWarnings();
              }
          }
          /// <summary>
          /// Copies the navigator's warning count into the ribbon text box, skipping the update if
          /// the ribbon or the box is null.
          /// </summary>
          private void RefreshWarnings()
          {
              if (ribbon != null && ribbon.tbWarningsCount != null)
              {
                  ribbon.tbWarningsCount.Text = errorsNavigator.WarningsCount.ToString();
              }
          }
          /// <summary>
          /// Fires when the inner tab switches between the products editor (index 0) and the auto
          /// editor (index 1). When CheckAndApplyMarkingMode returns true, the pages are not
          /// reshown and the buttons are not refreshed.
          /// </summary>
          private void tabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
          {
              if (ribbon.CheckAndApplyMarkingMode())
              {
                  return;
              }
              // Called with this tab's expense flag, as in the constructor and
              // RefreshRibbonPages.
              ribbon.ShowFormatDTPages(false, isCSExpense);
              RefreshRibbonStateButtons();
          }
          /// <summary>
          /// Only the auto editor's selection matters while it is the visible inner tab (index 1);
          /// this matches how RefreshRibbonStateButtons reads the selection.
          /// </summary>
          private void vDTAutoEditor_SelectionChanged(object sender, EventArgs e)
          {
              if (vFormatDT.tabControl.SelectedIndex == 1)
              {
                  RefreshRibbonStateButtons();
              }
          }
          /// <summary>
          /// Only the products editor's selection matters while it is the visible inner tab (index
          /// 0).
          /// </summary>
          private void vDTProductsEditor_SelectionChanged(object sender, EventArgs e)
          {
              if (vFormatDT.tabControl.SelectedIndex == 0)
              {
                  RefreshRibbonStateButtons();
              }
          }
          /// <summary>
          /// Clipboard content decides whether paste is enabled, so every buffer change refreshes
          /// the buttons.
          /// </summary>
          private void Buffer_BufferChanged(object sender, EventArgs e)
          {
              RefreshRibbonStateButtons();
          }
  
          /// <summary>
          /// Each button is first set to value and then, only when that made it enabled, narrowed
          /// by the Kaspi write permission. So false always disables, while true enables only with
          /// the permission. For example, value true without write permission leaves only add and
          /// delete product enabled, because those two are not narrowed.
          /// </summary>
          private void SetEnabledButtons(bool value)
          {
              ribbon.bAddFormatDTProduct.IsEnabled = value;
              ribbon.bDeleteFormatDTProduct.IsEnabled = value;
              ribbon.bImport.IsEnabled = value;
              if (ribbon.bImport.IsEnabled)
              {
                  ribbon.bImport.IsEnabled = Context.AllowLic(LicItem.Kaspi, LicOper.Write);
              }
              ribbon.bFormatDT.IsEnabled = value;
              if (ribbon.bFormatDT.IsEnabled)
              {
                  ribbon.bFormatDT.IsEnabled = Context.AllowLic(LicItem.Kaspi, LicOper.Write);
              }
              ribbon.bExportSe1.IsEnabled = value;
              if (ribbon.bExportSe1.IsEnabled)
              {
                  ribbon.bExportSe1.IsEnabled = Context.AllowLic(LicItem.Kaspi, LicOper.Write);
              }
              ribbon.bDopTrebov.IsEnabled = value;
              if (ribbon.bDopTrebov.IsEnabled)
              {
                  ribbon.bDopTrebov.IsEnabled = Context.AllowLic(LicItem.Kaspi, LicOper.Write);
              }
              ribbon.bSyncProductCatalog.IsEnabled = value;
              if (ribbon.bSyncProductCatalog.IsEnabled)
              {
                  ribbon.bSyncProductCatalog.IsEnabled = Context.AllowLic(LicItem.Kaspi, LicOper.Write);
              }
              ribbon.bExecStatementDT.IsEnabled = value;
              if (ribbon.bExecStatementDT.IsEnabled)
              {
                  ribbon.bExecStatementDT.IsEnabled = Context.AllowLic(LicItem.Kaspi, LicOper.Write);
              }
  
          }
  
          /// <summary>
          /// Enables commands only once a document has been assigned, re-checking the licence for
          /// the licence-gated buttons.
          /// </summary>
          public void RefreshLicButtons()
          {
              SetEnabledButtons(formatDT != null);
          }
  
          public ErrorsNavigator ErrorsNavigator
          {
              get { return errorsNavigator; }
          }
  
          /// <summary>
          /// The assigned value must be non-null, since its DocHeader and Items are dereferenced
          /// straight away. Order: bind the view, hand the products to the navigator, enable
          /// commands, apply read-only, set expressions, subscribe, then refresh everything.
          /// </summary>
          public FormatDt FormatDT
          {
              get { return formatDT; }
              set
              {
                  formatDT = value;
                  vFormatDT.Document = value;
                  // The as cast yields null when Products is not an ObservableCollection of
                  // Product, and the navigator then receives null.
                  errorsNavigator.SetProducts(formatDT.DocHeader.Products as ObservableCollection<Product>);
                  // Buttons enabled here can be disabled again by RefreshRibbonStateButtons below
                  // once lock and posted state are known.
                  SetEnabledButtons(true);
                  // Without the DALRETRO licence the document opens read-only in the editors, even
                  // though the command buttons were just enabled.
                  if (!DALRETRO.Info.LicContext.LicenseData.IsAllowDALRETRO)
                  {
                      vFormatDT.IsReadOnly = true;
                  }
                  // Both editors receive the document, one for the products page and one for the
                  // auto page.
                  vFormatDT.vDTProductsEditor.SetExpression(value);
                  vFormatDT.vDTAutoEditor.SetExpression(value);
                  formatDT.StateChanged += formatDT_StateChanged;
                  formatDT.PropertyChanged += formatDT_PropertyChanged;
                  formatDT.DocHeader.PropertyChanged += Header_PropertyChanged;
                  formatDT.Items.CollectionChanged += Items_CollectionChanged;
                  // The outer tab subscription is made only now, because its handler reads
                  // formatDT.
                  tabs.SelectionChanged += tabs_SelectionChanged;
                  RefreshWarnings();
                  RefreshHeader();
                  RefreshWindowHeader();
                  RefreshRibbonStateButtons();
                  RefreshStatusBar();
                  RefreshRibbonPages();
                  // The splash screen is closed at ApplicationIdle priority, so it stays up until
                  // the dispatcher has finished the pending higher-priority work; it is closed
                  // only if still active.
                  Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                  {
                      if (DXSplashScreen.IsActive)
                      {
                          DXSplashScreen.Close();
                      }
                  }));
              }
          }
          public VFormatDTDocument VFormatDTDocument
          {
              get
              {
                  return vFormatDT;
              }
          }
          /// <summary>
          /// GroupingTypeInt switches hierarchy mode and IsHeld affects the lock, and both change
          /// which buttons are available; other properties are ignored here.
          /// </summary>
          private void formatDT_PropertyChanged(object sender, PropertyChangedEventArgs e)
          {
              if (e.PropertyName == "GroupingTypeInt" || e.PropertyName == "IsHeld")
              {
                  RefreshRibbonStateButtons();
              }
          }
          /// <summary>
          /// A state change, such as Unchanged to modified, adds or removes the trailing asterisk
          /// in both the tab header and the window title.
          /// </summary>
          private void formatDT_StateChanged(object sender, PropertyChangedEventArgs e)
          {
              RefreshHeader();
              RefreshWindowHeader();
          }
  
          private void imgCloseTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
          {
              CloseTab();
          }
          /// <summary>
          /// Returns false only when the user picks Cancel. No discards the changes and Yes saves
          /// them. The prompt appears only with Kaspi read permission, a state other than Unchanged
          /// and a ribbon that is not read-only. If SaveFormatDt throws, the editors and cursor are
          /// restored by finally, but the exception propagates, so the document is neither unlocked
          /// nor removed.
          /// </summary>
          public override bool CloseTab()
          {
              // Auto filter rows in both editors are cleared before closing.
              vFormatDT.vDTProductsEditor.ClearAutoiFilterRow();
              vFormatDT.vDTAutoEditor.ClearAutoiFilterRow();
              if (Context.AllowLic(LicItem.Kaspi, LicOper.Read))
              {
                  bool bHasChanges = formatDT.State != PersistentState.Unchanged;
                  // A read-only ribbon means the changes cannot be saved, so no prompt is shown.
                  if(bHasChanges && ribbon.IsReadOnly)
                  {
                      bHasChanges = false;
                  }
                  if (bHasChanges)
                  {
                      MessageBoxResult result = DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                      switch (result)
                      {
                          case MessageBoxResult.No:
                              break;
                          case MessageBoxResult.Yes:
                              ribbon.BeginWaitCursor();
                              vFormatDT.DisableEditors();
                              try
                              {
                                  Context.SaveFormatDt(formatDT);
                              }
                              finally
                              {
                                  vFormatDT.EnableEditors();
                                  ribbon.EndWaitCursor();
                              }
                              break;
                          case MessageBoxResult.Cancel:
                              return false;
                      }
                  }
              }
              // Reached for No, for Yes after a successful save, and when there are no changes to
              // save; the lock is released before the tab is torn down.
              Context.UnlockDocument(formatDT.DocHeader);
              DeleteTab();
              // After the last tab closes the main window gets its default title; the explicit
              // cast throws if the window is not a MainWindow, and a null window is skipped.
              if (tabs.Items.Count == 0)
              {
                  MainWindow mainWindow = (MainWindow)ribbon.GetWindow();
                  if (mainWindow != null)
                  {
                      mainWindow.SetDefaultTitle();
                  }
              }
              return true;
          }
          /// <summary>
          /// Reverses every subscription made by the constructor and the FormatDT setter, unbinds
          /// the catalogs manager and removes this tab. It then selects the first remaining tab or,
          /// if none is left, hides the quick access toolbar, reopens the main menu and hides the
          /// FormatDT pages.
          /// </summary>
          private void DeleteTab()
          {
              // The focused element is saved before the tab leaves the control.
              ribbon.SaveFocusedElement();
              ribbon.statusWarinings.IsVisible = false;
              formatDT.StateChanged -= formatDT_StateChanged;
              formatDT.PropertyChanged -= formatDT_PropertyChanged;
              formatDT.DocHeader.PropertyChanged -= Header_PropertyChanged;
              formatDT.Items.CollectionChanged -= Items_CollectionChanged;
              tabs.SelectionChanged -= tabs_SelectionChanged;
              Buffer.BufferChanged -= Buffer_BufferChanged;
              vFormatDT.vDTProductsEditor.SelectionChanged -= vDTProductsEditor_SelectionChanged;
              vFormatDT.vDTAutoEditor.SelectionChanged -= vDTAutoEditor_SelectionChanged;
              vFormatDT.tabControl.SelectionChanged -= tabControl_SelectionChanged;
              vFormatDT.formatDTCatalogsManager.UnBindingDocument(formatDT);
              vFormatDT.Unsubscribe();
              tabs.Items.Remove(this);
              if (tabs.Items.Count > 0)
              {
                  tabs.SelectedIndex = 0;
              }
              else
              {
                  ribbon.ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
                  // The menu is set to closed first so that the following assignment to true is a
                  // real change and opens it.
                  ribbon.mainMenu.IsOpen = false;
                  ribbon.mainMenu.IsOpen = true;
                  ribbon.HideFormatDTPages();
              }
          }
          /// <summary>
          /// Setting read-only on the tab also sets it on the hosted document view, so both always
          /// agree.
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
                  vFormatDT.IsReadOnly = value;
              }
          }
          /// <summary>
          /// Every open tab handles this event; each refresh checks SelectedItem itself, so only
          /// the newly selected tab writes to the ribbon and window. Marking mode again cuts the
          /// refresh short.
          /// </summary>
          private void tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
          {
              if (ribbon.CheckAndApplyMarkingMode())
              {
                  return;
              }
              RefreshWindowHeader();
              RefreshRibbonStateButtons();
              RefreshRibbonPages();
              RefreshStatusBar();
          }
          /// <summary>
          /// Adding or removing items changes the product count and may change which rows are
          /// selected.
          /// </summary>
          private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
          {
              RefreshStatusBar();
              RefreshRibbonStateButtons();
          }
          /// <summary>
          /// Ignored without Kaspi read permission. Number and EventDate appear in the header and
          /// title; ID only matters for the delete button, which needs a non-empty ID.
          /// </summary>
          private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
          {
              if (!Context.AllowLic(LicItem.Kaspi, LicOper.Read))
              {
                  return;
              }
              if (e.PropertyName == "Number" || e.PropertyName == "EventDate")
              {
                  RefreshHeader();
                  RefreshWindowHeader();
                  RefreshRibbonStateButtons();
              } else if (e.PropertyName == "ID")
              {
                  RefreshRibbonStateButtons();
              }
          }
          /// <summary>
          /// Runs whether or not this tab is selected, since every tab shows its own header.
          /// Example: a non-expense document with Number 0, modified, not posted and comment "X"
          /// gives "Новая* X". A posted, unchanged document with NumberView "15" and a null comment
          /// gives "[15] проведен " with a trailing space. The tooltip repeats the text.
          /// </summary>
          private void RefreshHeader()
          {
              string newHeader = isCSExpense ? "Новый" : "Новая";
              tbHeader.Text = formatDT.DocHeader.Number == 0 ? newHeader : string.Format("[{0}]", formatDT.DocHeader.NumberView);
              if (formatDT.IsHeld == true)
              {
                  tbHeader.Text += " проведен";
              }
              if (formatDT.State != PersistentState.Unchanged)
              {
                  tbHeader.Text += "*";
              }
              tbHeader.Text += " " + formatDT.DocHeader.Comment;
              tbHeader.ToolTip = tbHeader.Text;
          }
          /// <summary>
          /// Only the selected tab sets the window title. The document counts as locked when
          /// CheckIsLockingDocumet reports a lock or when Kaspi read permission is missing; the
          /// lock state text then appears in parentheses.
          /// </summary>
          private void RefreshWindowHeader()
          {
              if (tabs.SelectedItem != this)
              {
                  return;
              }
              MainWindow mainWindow = (MainWindow)ribbon.GetWindow();
              if (mainWindow != null)
              {
                  string strLockState;
                  string strLockUser;
                  bool documentIsLocked = Context.CheckIsLockingDocumet(formatDT.DocHeader, out strLockState, out strLockUser);
                  LockUser = strLockUser;
                  if (!documentIsLocked)
                  {
                      documentIsLocked = !Context.AllowLic(LicItem.Kaspi, LicOper.Read);
                  }
                  // Same "new" wording as the tab header. The title format differs by variant, and
                  // the event date is always written as dd.MM.yyyy.
                  string newHeader = isCSExpense ? "Новый" : "Новая";
                  string mainFormat = isCSExpense ? "[Расход ТС (ИМ-4070, ЭК-3170, ИМ-7070)]-{0} от {1} {2}" : "[Спецификация для ДТ]-{0} от {1} {2}";
                  mainWindow.Title = string.Format(mainFormat,
                                      formatDT.DocHeader.Number == 0 ? newHeader : formatDT.DocHeader.NumberView,
                                      formatDT.DocHeader.EventDate.ToString("dd.MM.yyyy"),
                                      documentIsLocked ? "(" + strLockState + ")" : string.Empty);
                  if (formatDT.IsHeld == true)
                  {
                      mainWindow.Title += " проведен";
                  }
                  if (formatDT.State != PersistentState.Unchanged)
                  {
                      mainWindow.Title += "*";
                  }
                  // Unlike RefreshHeader, the comment is added only when it is non-empty after
                  // trimming, and it is joined with " - ".
                  if (formatDT.DocHeader.Comment != null && formatDT.DocHeader.Comment.Trim().Length > 0)
                  {
                      mainWindow.Title = mainWindow.Title + " - " + formatDT.DocHeader.Comment;
                  }
              }
          }
          /// <summary>
          /// In ungrouped or None mode only the item count is shown. Otherwise the rows in
          /// GroupItems whose ParentKeyId is empty are counted as well; for example, 10 items with
          /// 3 such rows give "Кол-во товаров: 10; (Кол-во товаров в ДТ: 3)".
          /// </summary>
          public void RefreshStatusBar()
          {
              if (Equals(tabs.SelectedItem, this))
              {
                  if (formatDT.GroupingType == FormatDTGroupType.UnGroup || formatDT.GroupingType == FormatDTGroupType.None)
                  {
                      ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", formatDT.Items.Count);
                  }
                  else
                  {
                      int countDtProducts = formatDT.GroupItems.Count(item => item.ParentKeyId.Equals(Guid.Empty) || item.ParentKeyId == null);
                      ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}; (Кол-во товаров в ДТ: {1})", formatDT.Items.Count, countDtProducts);
                  }
              }
          }
  
          /// <summary>
          /// Only the selected tab applies its state. isHierarchy is true for any grouping other
          /// than UnGroup and None, and in that mode copy, cut and paste are hidden and product
          /// editing commands are disabled.
          /// </summary>
          public void RefreshRibbonStateButtons()
          {
              if (Equals(tabs.SelectedItem, this))
              {
                  bool isHierarchy = (formatDT.GroupingType != FormatDTGroupType.UnGroup && formatDT.GroupingType != FormatDTGroupType.None);
                  string strLockState;
                  string strLockUser;
                  // Lock state is built up in order: a lock held by another user first, then the
                  // posted flag, then the DALRETRO licence. The first reason found wins, and the later
                  // checks only run while the document is still unlocked.
                  bool documentIsLocked = Context.CheckIsLockingDocumet(formatDT.DocHeader, out strLockState, out strLockUser);
                  if (!documentIsLocked)
                  {
                      documentIsLocked = formatDT.IsHeld == true;
                      // For an expense document the reports, export and pick-up buttons depend on
                      // the SS licence, not the lock. The later block may set them again from the
                      // same licence once the DALRETRO check has run.
                      if (isCSExpense)
                      {
                          ribbon.bReports.IsEnabled = DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                          ribbon.bFLK.IsEnabled = !documentIsLocked;
                          ribbon.bExportSe1.IsEnabled = DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                          ribbon.bPickUpDT.IsEnabled = !documentIsLocked;
                      }
                  }
                  if (!documentIsLocked)
                  {
                      documentIsLocked = !DALRETRO.Info.LicContext.LicenseData.IsAllowDALRETRO;
                      if (isCSExpense)
                      {
                          bool isLockedForCSExpense = !DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                          ribbon.bReports.IsEnabled = !isLockedForCSExpense;
                          ribbon.bFLK.IsEnabled = !isLockedForCSExpense;
                          ribbon.bExportSe1.IsEnabled = !isLockedForCSExpense;
                          ribbon.bPickUpDT.IsEnabled = !isLockedForCSExpense;
                      }
                  }
                  // Made visible by default here; the hierarchy branch below hides these three
                  // again.
                  ribbon.bCopyProducts.IsVisible = true;
                  ribbon.bPasteProducts.IsVisible = true;
                  ribbon.bCutProducts.IsVisible = true;
                  // The ribbon's read-only flag follows the lock, and CloseTab reads it to skip
                  // the save prompt.
                  ribbon.IsReadOnly = documentIsLocked;
                  if (!isCSExpense)
                  {
                      ribbon.bReports.IsEnabled = !documentIsLocked;
                      ribbon.bFLK.IsEnabled = !documentIsLocked;
                      ribbon.bExportSe1.IsEnabled = !documentIsLocked;
                  }
                  // Deleting needs an unlocked document that has already been saved, which means a
                  // non-empty ID; the second delete button mirrors the first.
                  ribbon.bDeleteFormatDT.IsEnabled = !documentIsLocked && formatDT.DocHeader.ID != Guid.Empty;
                  ribbon.biDeleteFormatDT.IsEnabled = ribbon.bDeleteFormatDT.IsEnabled;
                  ribbon.bAddFormatDTProduct.IsEnabled = !documentIsLocked && !isHierarchy;
                  ribbon.bAddAddExpenses.IsEnabled = !documentIsLocked;
                  // The warnings status is hidden again by DeleteTab when the tab closes.
                  ribbon.statusWarinings.IsVisible = true;
                  RefreshWarnings();
                  if (isHierarchy)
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
                      ribbon.bSyncProductCatalog.IsEnabled = !documentIsLocked;
                      ribbon.bDopTrebov.IsEnabled = !documentIsLocked;
                      // Paste needs an unlocked document and a buffer holding Product data.
                      ribbon.bPasteProducts.IsEnabled = !documentIsLocked && Buffer.DataType == typeof(Product);
                      bool enablePasteCopyDel = false;
                      // The selection is read from whichever inner tab is visible; any other index
                      // leaves copy, cut and delete disabled.
                      if (vFormatDT.tabControl.SelectedIndex == 0)
                      {
                          enablePasteCopyDel = vFormatDT.vDTProductsEditor.grid.GetSelectedRows().Count > 0;
                      }
                      else if (vFormatDT.tabControl.SelectedIndex == 1)
                      {
                          enablePasteCopyDel = vFormatDT.vDTAutoEditor.grid.GetSelectedRows().Count > 0;
                      }
                      ribbon.bCopyProducts.IsEnabled = enablePasteCopyDel;
                      ribbon.bCutProducts.IsEnabled = !documentIsLocked & enablePasteCopyDel;
                      ribbon.bDeleteFormatDTProduct.IsEnabled = !documentIsLocked & enablePasteCopyDel;
                      // Replaces the value set above with one that also asks Context whether extra
                      // expenses may be added to this document.
                      ribbon.bAddAddExpenses.IsEnabled = !documentIsLocked && DALRETRO.AppServices.Context.AllowAddAddExpenses(formatDT);
                  }
                  // Visibility depends on state. A posted and reserved document shows unreserve
                  // and attach DT; a posted, unreserved one shows the un-pool button. An unposted
                  // document shows pool stack and reserve. The lines below can still hide some of
                  // them from user settings.
                  if (isCSExpense)
                  {
                      ribbon.bCSExpenseLoadData.IsVisible = true;
                      ribbon.bCSExpenseRecalc.IsVisible = true;
                      ribbon.bPickUpDT.IsVisible = true;
                      ribbon.bSplitDocument.IsVisible = true;
                      ribbon.bSyncMnrProductComplianceCatalog.IsVisible = true;
                      if (formatDT.IsHeld == true)
                      {
                          if (ribbon.bCSExpensePoolStack.IsVisible)
                              ribbon.bCSExpensePoolStack.IsVisible = false;
                          if (ribbon.bReserveExpense.IsVisible)
                              ribbon.bReserveExpense.IsVisible = false;
                          if (formatDT.IsReserve)
                          {
                              if (ribbon.bCSExpenseUnPoolStack.IsVisible)
                                  ribbon.bCSExpenseUnPoolStack.IsVisible = false;
                              if (!ribbon.bUnreserveExpense.IsVisible)
                                  ribbon.bUnreserveExpense.IsVisible = true;
                              if (!ribbon.bCSExpenseAttachDt.IsVisible)
                                  ribbon.bCSExpenseAttachDt.IsVisible = true;
                          }
                          else
                          {
                              if (!ribbon.bCSExpenseUnPoolStack.IsVisible)
                                  ribbon.bCSExpenseUnPoolStack.IsVisible = true;
                              if (ribbon.bUnreserveExpense.IsVisible)
                                  ribbon.bUnreserveExpense.IsVisible = false;
                              if (ribbon.bCSExpenseAttachDt.IsVisible)
                                  ribbon.bCSExpenseAttachDt.IsVisible = false;
                          }
                      }
                      else
                      {
                          if (!ribbon.bCSExpensePoolStack.IsVisible)
                              ribbon.bCSExpensePoolStack.IsVisible = true;
                          if (ribbon.bCSExpenseUnPoolStack.IsVisible)
                              ribbon.bCSExpenseUnPoolStack.IsVisible = false;
                          if (!ribbon.bReserveExpense.IsVisible)
                              ribbon.bReserveExpense.IsVisible = true;
                          if (ribbon.bUnreserveExpense.IsVisible)
                              ribbon.bUnreserveExpense.IsVisible = false;
                          if (ribbon.bCSExpenseAttachDt.IsVisible)
                              ribbon.bCSExpenseAttachDt.IsVisible = false;
                      }
                      // For the expense variant the tab's read-only state follows the lock; the
                      // setter also passes it to the document view.
                      if (IsReadOnly != documentIsLocked)
                      {
                          IsReadOnly = documentIsLocked;
                      }
                      // Pool, unpool, reserve and unreserve depend only on the SS licence, not on
                      // the lock; attach DT also needs a reserved document.
                      ribbon.bCSExpenseLoadData.IsEnabled = !documentIsLocked && DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                      ribbon.bCSExpenseRecalc.IsEnabled = !documentIsLocked && DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                      ribbon.bCSExpensePoolStack.IsEnabled = DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                      ribbon.bCSExpenseUnPoolStack.IsEnabled = DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                      ribbon.bReserveExpense.IsEnabled = DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                      ribbon.bUnreserveExpense.IsEnabled = DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                      ribbon.bCSExpenseAttachDt.IsEnabled = formatDT.IsReserve && DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                      ribbon.bSplitDocument.IsEnabled = !documentIsLocked && DALRETRO.Info.LicContext.LicenseData.IsAllowSS;
                      ribbon.bSyncMnrProductComplianceCatalog.IsEnabled = !documentIsLocked;
                      // From here on, an enabled button stays enabled only if unlocked, and a
                      // visible button stays visible only if the matching user setting allows it.
                      // For example, reserve shown for an unposted document is hidden when
                      // EnableReserveInCSExpense is off.
                      if (ribbon.bPickUpDT.IsEnabled) ribbon.bPickUpDT.IsEnabled = !documentIsLocked;
                      if (ribbon.bCSExpenseLoadData.IsEnabled) ribbon.bCSExpenseLoadData.IsEnabled = !documentIsLocked;
                      if (ribbon.bCSExpenseRecalc.IsEnabled) ribbon.bCSExpenseRecalc.IsEnabled = !documentIsLocked;
                      if (ribbon.bPickUpDT.IsVisible)
                          ribbon.bPickUpDT.IsVisible = DALRETRO.AppServices.Context.SessionManager.UserSettingsManager.SpecialProcedures.EnablePickUpDtInCSExpense;
                      bool isExpenseReserveEnabled = DALRETRO.AppServices.Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableReserveInCSExpense;
                      if (ribbon.bCSExpenseAttachDt.IsVisible)
                          ribbon.bCSExpenseAttachDt.IsVisible = isExpenseReserveEnabled;
                      if (ribbon.bReserveExpense.IsVisible)
                          ribbon.bReserveExpense.IsVisible = isExpenseReserveEnabled;
                      if (ribbon.bUnreserveExpense.IsVisible)
                          ribbon.bUnreserveExpense.IsVisible = isExpenseReserveEnabled;
                      if (ribbon.bSplitDocument.IsEnabled)
                          ribbon.bSplitDocument.IsEnabled = !documentIsLocked;
                      if (ribbon.bSplitDocument.IsVisible)
                          ribbon.bSplitDocument.IsVisible = DALRETRO.AppServices.Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableSplitByProductsCountCSExpense;
                      if (ribbon.bSyncMnrProductComplianceCatalog.IsEnabled)
                          ribbon.bSyncMnrProductComplianceCatalog.IsEnabled = !documentIsLocked;
                      if (ribbon.bSyncMnrProductComplianceCatalog.IsVisible)
                          ribbon.bSyncMnrProductComplianceCatalog.IsVisible = DALRETRO.AppServices.Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableSyncMnrProductComplianceCSExpense;
                  }
                  else
                  {
                      // The non-expense variant hides the expense-only buttons listed here.
                      ribbon.bCSExpensePoolStack.IsVisible = false;
                      ribbon.bCSExpenseUnPoolStack.IsVisible = false;
                      ribbon.bCSExpenseLoadData.IsVisible = false;
                      ribbon.bCSExpenseRecalc.IsVisible = false;
                      ribbon.bPickUpDT.IsVisible = false;
                      ribbon.bSplitDocument.IsVisible = false;
                      ribbon.bSyncMnrProductComplianceCatalog.IsVisible = false;
                  }
                  // The Keden transit report exists only for the non-expense variant and is
                  // enabled by the DALRETRO licence alone, regardless of the lock.
                  ribbon.bKedenExcelReportTransit.IsEnabled = !isCSExpense && DALRETRO.Info.LicContext.LicenseData.IsAllowDALRETRO;
                  ribbon.bKedenExcelReportTransit.IsVisible = !isCSExpense;
              }
          }
          /// <summary>
          /// Same hide-then-show sequence as the constructor, applied only while this tab is
          /// selected so another tab's pages are replaced.
          /// </summary>
          private void RefreshRibbonPages()
          {
              if (tabs.SelectedItem == this)
              {
                  ribbon.HideSpecificDocumentPages();
                  ribbon.HideGoodsTSPages();
                  ribbon.HideNomenclaturePages();
                  ribbon.HideExpressDTPages();
                  ribbon.HidePurchaseInvoicePages();
                  ribbon.HideExpenseInvoicePages();
                  ribbon.HidePurchaseInvoicePTPages();
                  ribbon.HideFSReceiptPages();
                  ribbon.HideFSExpensePages();
                  ribbon.HideCSReceiptPages();
                  ribbon.HideVskladGTDPages();
                  ribbon.ShowFormatDTPages(false, isCSExpense);
              }
          }
      }
  }
