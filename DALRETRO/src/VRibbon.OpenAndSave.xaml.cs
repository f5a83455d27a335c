/*
 * Opens documents in tabs, makes copies of documents, and saves whatever document the active
 * ribbon tab holds. Opening and copying create the tab first. Loading through Context is then
 * queued on the dispatcher at ApplicationIdle priority, so the empty tab appears before the
 * document is loaded, assigned and checked for another user's lock. The three invoice kinds first
 * search the open tabs by ID and reuse a match instead of loading again. Each save method requires
 * the active tab to be of its own type. It shows the wait cursor and disables that tab's editors
 * around the Context call, re-enabling them in a finally block.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Docking;
using Microsoft.Win32;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Core;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using static DALRETRO.Helpers.WindowHelper;
using DALRETRO.Helpers;
using DALRETRO.AppServices;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.AppServices.Cloud;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VRibbon.xaml
    /// </summary>
    public partial class VRibbon
    {
        #region Create / Create Copy
        /// <summary>
        /// Opens a new FSReceipt tab holding a copy of doc. The header's State and EventDate are
        /// captured first, and EventDate is set to today before loading, so LoadFSReceipt and
        /// CreateDocumentCopy both see today's date. Inside the deferred action the captured values
        /// are written back to the loaded object after the copy is made, and only then is the copy
        /// handed to the tab.
        /// </summary>
        void CreateFSReceiptCopy(DALRETRO.Domain.Models.Documents.FSReceipt doc)
        {
            // BeginWaitCursor pumps pending render work so the cursor shows at once. The finally
            // block runs as soon as BeginInvoke returns, so the cursor is already back to Arrow
            // while the queued copy is still being built.
            BeginWaitCursor();
            try
            {
                var state = doc.DocHeader.State;
                var eventDate = doc.DocHeader.EventDate;
                doc.DocHeader.EventDate = DateTime.Today;
                // doc now refers to the object returned by LoadFSReceipt. The lambda captures this
                // reference, so the copy and the restore of State and EventDate both act on the
                // loaded object.
                doc = Context.LoadFSReceipt(doc);
                // The tab is added immediately with no document. It only receives one when the
                // queued action runs.
                VFSReceiptTabItem tab = AddFSReceiptTabItem();

                // ApplicationIdle runs the lambda after the dispatcher has finished
                // higher-priority layout, render and input work, which lets the new tab be shown
                // before the copy is built.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    var copy = Context.CreateDocumentCopy(doc);
                    doc.DocHeader.EventDate = eventDate;
                    doc.DocHeader.State = state;
                    // The source is not attached to any tab, so its header is unlocked once the
                    // copy exists.
                    Context.UnlockDocument(doc.DocHeader);
                    // The copy is assigned last, after the source's date and state have been
                    // restored.
                    tab.FSReceipt = copy;
                }
                    ));

                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Same steps as CreateFSReceiptCopy, for an FSExpense. After copying, it also unlocks the
        /// header of the FormatDt linked to the source.
        /// </summary>
        void CreateFSExpenseCopy(DALRETRO.Domain.Models.Documents.FSExpense doc)
        {
            BeginWaitCursor();
            try
            {
                var state = doc.DocHeader.State;
                var eventDate = doc.DocHeader.EventDate;
                doc.DocHeader.EventDate = DateTime.Today;
                doc = Context.LoadFSExpense(doc);
                VFSExpenseTabItem tab = AddFSExpenseTabItem();

                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    var copy = Context.CreateDocumentCopy(doc);
                    doc.DocHeader.EventDate = eventDate;
                    doc.DocHeader.State = state;
                    Context.UnlockDocument(doc.DocHeader);
                    // When FormatDt is null, the ?. operator makes the argument null, and
                    // UnlockDocument is still called with that null.
                    Context.UnlockDocument(doc.FormatDt?.DocHeader);
                    tab.FSExpense = copy;
                }
                    ));

                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Same steps as CreateFSReceiptCopy, for a CSReceipt, with a single unlock of the source
        /// header.
        /// </summary>
        void CreateCSReceiptCopy(DALRETRO.Domain.Models.Documents.CSReceipt doc)
        {
            BeginWaitCursor();
            try
            {
                var state = doc.DocHeader.State;
                var eventDate = doc.DocHeader.EventDate;
                doc.DocHeader.EventDate = DateTime.Today;
                doc = Context.LoadCSReceipt(doc);
                VCSReceiptTabItem tab = AddCSReceiptTabItem();

                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    var copy = Context.CreateDocumentCopy(doc);
                    doc.DocHeader.EventDate = eventDate;
                    doc.DocHeader.State = state;
                    Context.UnlockDocument(doc.DocHeader);
                    tab.CSReceipt = copy;
                }
                   ));

                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Always adds a new tab without searching the open ones, so opening the same specification
        /// twice gives two tabs. The deferred action loads it, assigns it, and warns if the tab
        /// reports a lock holder.
        /// </summary>
        private void OpenSpecification(DALRETRO.Domain.Models.Documents.Specification specification)
        {
            VSpecificationTabItem tab = AddSpecificationTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadSpecification(specification);
                tab.Specification = doc;
                // LockUser is read only after the document is assigned. Any value other than null
                // or empty shows a warning naming that user, but the tab stays open with the
                // document loaded.
                if (!string.IsNullOrEmpty(tab.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tab.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
                ));

            // The main menu is closed right away, before the queued load has run.
            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// The first flag given to AddFormatDTTabItem is true only when the document type is
        /// CSExpense; the second is always false.
        /// </summary>
        private void OpenFormatDT(DALRETRO.Domain.Models.Documents.FormatDt formatDT)
        {
            VFormatDTTabItem tab = AddFormatDTTabItem(formatDT.DocHeader.DocType == Domain.Enum.DocType.CSExpense, false);

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadFormatDt(formatDT);
                tab.FormatDT = doc;
                if (!string.IsNullOrEmpty(tab.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tab.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
                ));

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Same deferred load-and-lock-warning sequence as OpenSpecification, for a GoodsTS
        /// document in a new tab.
        /// </summary>
        private void OpenGoodsTS(DALRETRO.Domain.Models.Documents.GoodsTS goodsTS)
        {
            VGoodsTSTabItem tab = AddGoodsTSTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadGoodsTS(goodsTS);
                tab.GoodsTS = doc;
                if (!string.IsNullOrEmpty(tab.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tab.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            ));

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Same deferred load-and-lock-warning sequence, for a Nomenclature document in a new tab.
        /// </summary>
        private void OpenNomenclature(DALRETRO.Domain.Models.Documents.Nomenclature nomenclature)
        {
            VNomenclatureTabItem tab = AddNomenclatureTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadNomenclature(nomenclature);
                tab.Nomenclature = doc;
                if (!string.IsNullOrEmpty(tab.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tab.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            ));

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Same deferred load-and-lock-warning sequence, for an ExpressDT document in a new tab.
        /// </summary>
        private void OpenExpressDT(DALRETRO.Domain.Models.Documents.ExpressDT expressDT)
        {
            VExpressDTTabItem tab = AddExpressDTTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadExpressDT(expressDT);
                tab.ExpressDT = doc;
                if (!string.IsNullOrEmpty(tab.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tab.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
                ));

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Scans tabs.Items in order and returns the PurchaseInvoice of the first
        /// VPurchaseInvoiceTabItem whose document ID equals id. Returns null when no open tab
        /// matches, including when there are no tabs at all.
        /// </summary>
        public Domain.Models.Documents.PurchaseInvoice GetPurchaseInvoiceFromTabs(Guid id)
        {
            foreach (DXTabItem dxTabItem in this.tabs.Items)
            {
                if (dxTabItem is VPurchaseInvoiceTabItem)
                {
                    if (((VPurchaseInvoiceTabItem)dxTabItem).PurchaseInvoice.ID == id)
                    {
                        return ((VPurchaseInvoiceTabItem)dxTabItem).PurchaseInvoice;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// If an open purchase invoice tab already has the same ID, that tab is selected and, when
        /// navigateToProduct is given, its products editor jumps to that product; nothing is
        /// reloaded. Otherwise a new tab is added and loaded at ApplicationIdle, with navigation
        /// applied after the document is assigned.
        /// </summary>
        public void OpenPurchaseInvoice(DALRETRO.Domain.Models.Documents.PurchaseInvoice purchaseInvoice, Guid? navigateToProduct = null)
        {
            foreach (DXTabItem dxTabItem in this.tabs.Items)
            {
                if (dxTabItem is VPurchaseInvoiceTabItem)
                {
                    if (((VPurchaseInvoiceTabItem)dxTabItem).PurchaseInvoice.ID.Equals(purchaseInvoice.ID))
                    {
                        this.tabs.SelectedItem = dxTabItem;
                        VPurchaseInvoiceTabItem tab = (VPurchaseInvoiceTabItem)dxTabItem;
                        if (navigateToProduct.HasValue)
                        {
                            tab.VPurchaseInvoiceDocument.vProductsEditor.NavigateToProduct(navigateToProduct.Value);
                        }
                        // This early return also skips closing mainMenu, which only happens on the
                        // new-tab path.
                        return;
                    }
                }
            }
            // No open tab matched, so a fresh tab is created and filled by the queued action
            // below.
            VPurchaseInvoiceTabItem tb = AddPurchaseInvoiceTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadPurchaseInvoice(purchaseInvoice);
                tb.PurchaseInvoice = doc;
                if (navigateToProduct.HasValue)
                {
                    // Runs after tb.PurchaseInvoice is set, so navigation targets the loaded
                    // document's products.
                    tb.VPurchaseInvoiceDocument.vProductsEditor.NavigateToProduct(navigateToProduct.Value);
                }
                // The lock warning comes after navigation, so the editor is already positioned
                // when the message box appears.
                if (!string.IsNullOrEmpty(tb.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tb.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
                ));

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Same linear search as GetPurchaseInvoiceFromTabs, over VPurchaseInvoicePTTabItem tabs;
        /// returns null when none matches.
        /// </summary>
        public Domain.Models.Documents.PurchaseInvoicePT GetPurchaseInvoicePTFromTabs(Guid id)
        {
            foreach (DXTabItem dxTabItem in this.tabs.Items)
            {
                if (dxTabItem is VPurchaseInvoicePTTabItem)
                {
                    if (((VPurchaseInvoicePTTabItem)dxTabItem).PurchaseInvoicePT.ID == id)
                    {
                        return ((VPurchaseInvoicePTTabItem)dxTabItem).PurchaseInvoicePT;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same reuse-or-open logic as OpenPurchaseInvoice, for the PT variant. A matching tab is
        /// selected and optionally navigated; otherwise a new tab is loaded at ApplicationIdle.
        /// </summary>
        public void OpenPurchaseInvoicePT(DALRETRO.Domain.Models.Documents.PurchaseInvoicePT purchaseInvoice, Guid? navigateToProduct = null)
        {
            foreach (DXTabItem dxTabItem in this.tabs.Items)
            {
                if (dxTabItem is VPurchaseInvoicePTTabItem)
                {
                    if (((VPurchaseInvoicePTTabItem)dxTabItem).PurchaseInvoicePT.ID == purchaseInvoice.ID)
                    {
                        this.tabs.SelectedItem = dxTabItem;
                        if (navigateToProduct.HasValue)
                        {
                            ((VPurchaseInvoicePTTabItem)dxTabItem).VPurchaseInvoicePTDocument.vProductsEditor.NavigateToProduct(navigateToProduct.Value);
                        }
                        // Returning here skips both the new tab and the closing of mainMenu.
                        return;
                    }
                }
            }
            // No match among open tabs; a new tab is created and the load is deferred.
            VPurchaseInvoicePTTabItem tb = AddPurchaseInvoicePTTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadPurchaseInvoicePT(purchaseInvoice);
                tb.PurchaseInvoicePT = doc;
                if (navigateToProduct.HasValue)
                {
                    tb.VPurchaseInvoicePTDocument.vProductsEditor.NavigateToProduct(navigateToProduct.Value);
                }
                if (!string.IsNullOrEmpty(tb.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tb.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
                ));

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Same linear search, over VExpenseInvoiceTabItem tabs; returns the first document whose
        /// ID equals id, or null.
        /// </summary>
        public Domain.Models.Documents.ExpenseInvoice GetExpenseInvoiceFromTabs(Guid id)
        {
            foreach (DXTabItem dxTabItem in this.tabs.Items)
            {
                if (dxTabItem is VExpenseInvoiceTabItem)
                {
                    if (((VExpenseInvoiceTabItem)dxTabItem).ExpenseInvoice.ID == id)
                    {
                        return ((VExpenseInvoiceTabItem)dxTabItem).ExpenseInvoice;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same reuse-or-open logic as OpenPurchaseInvoice, for expense invoices, including
        /// optional navigation to a product.
        /// </summary>
        public void OpenExpenseInvoice(DALRETRO.Domain.Models.Documents.ExpenseInvoice expenseInvoice, Guid? navigateToProduct = null)
        {
            foreach (DXTabItem dxTabItem in this.tabs.Items)
            {
                if (dxTabItem is VExpenseInvoiceTabItem)
                {
                    if (((VExpenseInvoiceTabItem)dxTabItem).ExpenseInvoice.ID == expenseInvoice.ID)
                    {
                        this.tabs.SelectedItem = dxTabItem;
                        if (navigateToProduct.HasValue)
                        {
                            ((VExpenseInvoiceTabItem)dxTabItem).VExpenseInvoiceDocument.vProductsEditor.NavigateToProduct(navigateToProduct.Value);
                        }
                        // Returning here skips both the new tab and the closing of mainMenu.
                        return;
                    }
                }
            }
            // No match among open tabs; a new tab is created and filled by the deferred action.
            VExpenseInvoiceTabItem tb = AddExpenseInvoiceTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadExpenseInvoice(expenseInvoice);
                tb.ExpenseInvoice = doc;
                if (navigateToProduct.HasValue)
                {
                    tb.VExpenseInvoiceDocument.vProductsEditor.NavigateToProduct(navigateToProduct.Value);
                }
                if (!string.IsNullOrEmpty(tb.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tb.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            ));

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Unlike the invoice methods, this does not look for an already open tab. It always adds
        /// one, loads the FSReceipt at ApplicationIdle, and optionally navigates to a product
        /// before the lock check.
        /// </summary>
        private void OpenFSReceipt(DALRETRO.Domain.Models.Documents.FSReceipt fsReceipt, Guid? navigateToProduct = null)
        {
            VFSReceiptTabItem tab = AddFSReceiptTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadFSReceipt(fsReceipt);
                tab.FSReceipt = doc;
                if (navigateToProduct.HasValue)
                {
                    tab.VFSReceipt.vProductsEditor.NavigateToProduct(navigateToProduct.Value);
                }
                if (!string.IsNullOrEmpty(tab.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tab.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            ));

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Same as OpenFSReceipt, for an FSExpense, with navigation through the tab's VFSExpense
        /// editor.
        /// </summary>
        private void OpenFSExpense(DALRETRO.Domain.Models.Documents.FSExpense fsExpense, Guid? navigateToProduct = null)
        {
            VFSExpenseTabItem tab = AddFSExpenseTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadFSExpense(fsExpense);
                tab.FSExpense = doc;
                if (navigateToProduct.HasValue)
                {
                    tab.VFSExpense.vProductsEditor.NavigateToProduct(navigateToProduct.Value);
                }
                if (!string.IsNullOrEmpty(tab.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tab.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            ));

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Same as OpenFSReceipt, for a CSReceipt, with navigation through the tab's VCSReceipt
        /// editor.
        /// </summary>
        private void OpenCSReceipt(DALRETRO.Domain.Models.Documents.CSReceipt csReceipt, Guid? navigateToProduct = null)
        {
            VCSReceiptTabItem tab = AddCSReceiptTabItem();

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var doc = Context.LoadCSReceipt(csReceipt);
                tab.CSReceipt = doc;
                if (navigateToProduct.HasValue)
                {
                    tab.VCSReceipt.vProductsEditor.NavigateToProduct(navigateToProduct.Value);
                }
                if (!string.IsNullOrEmpty(tab.LockUser))
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), String.Format("Документ заблокирован пользователем: {0}.", tab.LockUser), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            ));

            mainMenu.IsOpen = false;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Each ribbon create-button handler simply forwards to the matching Create method.
        /// </summary>
        private void vCreate_ButtonCreateDTClick_1(object sender, EventArgs e)
        {
            CreateFormatDT();
        }

        private void vCreate_ButtonCreateGoodsTSClick_1(object sender, EventArgs e)
        {
            CreateGoodsTS();
        }

        private void vCreate_ButtonCreateNomenclatureClick(object sender, EventArgs e)
        {
            CreateNomenclature();
        }

        private void vCreate_ButtonCreateExpressDTClick(object sender, EventArgs e)
        {
            CreateExpressDT();
        }

        #endregion

        #region Save Methods
        /// <summary>
        /// Saves the specification in the active tab, throwing if the active tab is not a
        /// specification. Editors are disabled during the Context call and re-enabled in finally,
        /// so they come back even when the save throws. The exception itself still propagates to
        /// the caller.
        /// </summary>
        public void SaveSpecification()
        {
            VSpecificationTabItem tab = this.tabs.SelectedItem as VSpecificationTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является спецификацией.");
            }
            BeginWaitCursor();
            tab.VSpecificationDocument.DisableEditors();
            try
            {
                Context.SaveSpecification(tab.Specification);
            }
            finally
            {
                tab.VSpecificationDocument.EnableEditors();
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Dispatches to the save method for the active tab's type, and the first matching type
        /// check wins. No branch handles VSpecificationTabItem, so Save does nothing when a
        /// specification tab, or a tab of any unlisted type, is active.
        /// </summary>
        public void Save()
        {
            if (this.tabs.SelectedItem is VFormatDTTabItem)
            {
                SaveFormatDT();
            }
            else if (this.tabs.SelectedItem is VGoodsTSTabItem)
            {
                SaveGoodsTS();
            }
            else if (this.tabs.SelectedItem is VNomenclatureTabItem)
            {
                SaveNomenclature();
            }
            else if (this.tabs.SelectedItem is VExpressDTTabItem)
            {
                SaveExpressDT();
            }
            else if (this.tabs.SelectedItem is VPurchaseInvoiceTabItem)
            {
                SavePurchaseInvoice();
            }
            else if (this.tabs.SelectedItem is VPurchaseInvoicePTTabItem)
            {
                SavePurchaseInvoicePT();
            }
            else if (this.tabs.SelectedItem is VExpenseInvoiceTabItem)
            {
                SaveExpenseInvoice();
            }
            else if (this.tabs.SelectedItem is VFSReceiptTabItem)
            {
                SaveFSReceipt();
            }
            else if (this.tabs.SelectedItem is VFSExpenseTabItem)
            {
                SaveFSExpense();
            }
            else if (this.tabs.SelectedItem is VCSReceiptTabItem)
            {
                SaveCSReceipt();
            }
            else if (this.tabs.SelectedItem is VskladGTDTabItem)
            {
                SaveVskladGTD();
            }
        }

        /// <summary>
        /// Same guard, disable, save and re-enable sequence as SaveSpecification, for the FormatDT
        /// tab.
        /// </summary>
        public void SaveFormatDT()
        {
            VFormatDTTabItem tab = this.tabs.SelectedItem as VFormatDTTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"Экспорт в ДТ\".");
            }
            BeginWaitCursor();
            tab.VFormatDTDocument.DisableEditors();
            try
            {
                Context.SaveFormatDt(tab.FormatDT);
            }
            finally
            {
                tab.VFormatDTDocument.EnableEditors();
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Saves the GoodsTS locally and to the cloud, passing a ConflictResolver owned by this
        /// window. The result is checked in a fixed order: cancel returns silently; an error shows
        /// a modal warning window; a copy result opens a copy of the tab's document; otherwise a
        /// success message is shown. The finally block runs on every one of these returns.
        /// </summary>
        public void SaveGoodsTS()
        {
            VGoodsTSTabItem tab = this.tabs.SelectedItem as VGoodsTSTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"Товары ТС\".");
            }
            BeginWaitCursor();
            tab.VGoodsTSDocument.DisableEditors();
            try
            {
                ConflictResolver cr = new ConflictResolver(WindowHelper.GetWindow(this));
                var saveRes = Context.SaveLocalAndCloudGoodsTS(tab.GoodsTS, cr);

                // IsCancel is checked before IsError and IsCopy, so a cancelled save never shows
                // any message.
                if (saveRes.IsCancel)
                {
                    return;
                }

                if (saveRes.IsError)
                {
                    // SaveWarningWindow is owned by this window and opened with ShowDialog, so the
                    // save method waits until the user closes it.
                    var win = new SaveWarningWindow(saveRes.Error);
                    win.Owner = WindowHelper.GetWindow(this);
                    win.ShowDialog();
                    return;
                }

                if (saveRes.IsCopy)
                {
                    // The copy is made from tab.GoodsTS, the document as it stands after the save
                    // attempt.
                    CreateGoodsTSCopy(tab.GoodsTS);
                    return;
                }

                // This success message uses the standard MessageBox, whereas the lock warnings in
                // this class use DXMessageBox.
                MessageBox.Show(WindowHelper.GetWindow(this), "Документ успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            }
            finally
            {
                tab.VGoodsTSDocument.EnableEditors();
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Validates before saving. A Description that is null or trims to zero length, such as "
        /// ", shows a warning, focuses the description editor and returns. In that case neither the
        /// wait cursor nor the editor disabling has started.
        /// </summary>
        public void SaveNomenclature()
        {
            VNomenclatureTabItem tab = this.tabs.SelectedItem as VNomenclatureTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является документом \"Обработка номенклатуры\".");
            }
            if ((tab.Nomenclature.Description == null) || (tab.Nomenclature.Description.Trim().Length == 0))
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Введите описание.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                tab.VNomenclatureDocument.eDescription.Focus();
                return;
            }
            BeginWaitCursor();
            tab.VNomenclatureDocument.DisableEditors();
            try
            {
                Context.SaveNomenclature(tab.Nomenclature);
            }
            finally
            {
                tab.VNomenclatureDocument.EnableEditors();
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Same guard, disable, save and re-enable sequence as SaveSpecification, for the ExpressDT
        /// tab.
        /// </summary>
        public void SaveExpressDT()
        {
            VExpressDTTabItem tab = this.tabs.SelectedItem as VExpressDTTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"ДТЭГ\".");
            }
            BeginWaitCursor();
            tab.VExpressDTDocument.DisableEditors();
            try
            {
                Context.SaveExpressDT(tab.ExpressDT);
            }
            finally
            {
                tab.VExpressDTDocument.EnableEditors();
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Same pattern as SaveSpecification; the purchase invoice is saved with false as the
        /// second argument to Context.SavePurchaseInvoice.
        /// </summary>
        public void SavePurchaseInvoice()
        {
            VPurchaseInvoiceTabItem tab = this.tabs.SelectedItem as VPurchaseInvoiceTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            BeginWaitCursor();
            tab.VPurchaseInvoiceDocument.DisableEditors();
            try
            {
                Context.SavePurchaseInvoice(tab.PurchaseInvoice, false);
            }
            finally
            {
                tab.VPurchaseInvoiceDocument.EnableEditors();
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Same pattern as SaveSpecification, for the PT purchase invoice tab.
        /// </summary>
        public void SavePurchaseInvoicePT()
        {
            VPurchaseInvoicePTTabItem tab = this.tabs.SelectedItem as VPurchaseInvoicePTTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            BeginWaitCursor();
            tab.VPurchaseInvoicePTDocument.DisableEditors();
            try
            {
                Context.SavePurchaseInvoicePT(tab.PurchaseInvoicePT);
            }
            finally
            {
                tab.VPurchaseInvoicePTDocument.EnableEditors();
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Same pattern as SaveSpecification; the expense invoice is saved with false as the second
        /// argument.
        /// </summary>
        public void SaveExpenseInvoice()
        {
            VExpenseInvoiceTabItem tab = this.tabs.SelectedItem as VExpenseInvoiceTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            BeginWaitCursor();
            tab.VExpenseInvoiceDocument.DisableEditors();
            try
            {
                Context.SaveExpenseInvoice(tab.ExpenseInvoice, false);
            }
            finally
            {
                tab.VExpenseInvoiceDocument.EnableEditors();
                EndWaitCursor();
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Each save handler calls SaveFocusedElement before the matching save method, so that step
        /// runs first on every ribbon save.
        /// </summary>
        private void bSaveSpecification_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            SaveSpecification();
        }

        private void bSaveFile_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            // Delegates to biSaveFile_Click with a null sender and null event args.
            biSaveFile_Click(null, null);
        }
        #endregion

        #region Wait Cursor Methods

        /// <summary>
        /// Sets the wait cursor, then synchronously invokes an empty delegate at Background
        /// priority. Background is lower than Render, so the call returns only after pending
        /// rendering has been processed, and the wait cursor is visible before the long synchronous
        /// work that follows on the UI thread.
        /// </summary>
        public void BeginWaitCursor()
        {
            this.Cursor = Cursors.Wait;
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
        }

        /// <summary>
        /// Always resets to the Arrow cursor rather than restoring whatever cursor was set before
        /// BeginWaitCursor.
        /// </summary>
        public void EndWaitCursor()
        {
            this.Cursor = Cursors.Arrow;
        }

        #endregion

        /// <summary>
        /// Adds a product to the active specification, throwing the same exception as
        /// SaveSpecification when the active tab is of another type.
        /// </summary>
        private void bAddSpecificationProduct_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            VSpecificationTabItem tab = this.tabs.SelectedItem as VSpecificationTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является спецификацией.");
            }
            tab.VSpecificationDocument.AddProduct();
        }

        /// <summary>
        /// Deletes the current product of the active specification, with the same active-tab guard
        /// and exception.
        /// </summary>
        private void bDeleteSpecificationProduct_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            VSpecificationTabItem tab = this.tabs.SelectedItem as VSpecificationTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является спецификацией.");
            }
            tab.VSpecificationDocument.DeleteProduct();
        }

        /// <summary>
        /// Commits the focused element, then saves the FormatDT in the active tab.
        /// </summary>
        private void bSaveFormatDT_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            SaveFormatDT();
        }

        /// <summary>
        /// Commits the focused element, then runs the cloud-aware GoodsTS save with its cancel,
        /// error and copy outcomes.
        /// </summary>
        private void bSaveGoodsTS_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            SaveGoodsTS();
        }

        /// <summary>
        /// Commits the focused element, then runs the nomenclature save, which can stop early on an
        /// empty description.
        /// </summary>
        private void bSaveNomenclature_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            SaveNomenclature();
        }

        /// <summary>
        /// Commits the focused element, then saves the ExpressDT in the active tab.
        /// </summary>
        private void bSaveExpressDT_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            SaveExpressDT();
        }

        /// <summary>
        /// Every document-specific save-to-file button routes to the same biSaveFile_Click, with
        /// null sender and args.
        /// </summary>
        private void bSaveFormatDTFile_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            biSaveFile_Click(null, null);
        }

        /// <summary>
        /// Same file-save route as the FormatDT button, for GoodsTS.
        /// </summary>
        private void bSaveGoodsTSFile_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            biSaveFile_Click(null, null);
        }

        /// <summary>
        /// Same file-save route, for nomenclature.
        /// </summary>
        private void bSaveNomenclatureFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            biSaveFile_Click(null, null);
        }

        /// <summary>
        /// Same file-save route, for ExpressDT.
        /// </summary>
        private void bSaveExpressDTFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            biSaveFile_Click(null, null);
        }
    }
}
