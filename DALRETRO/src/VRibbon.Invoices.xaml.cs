/*
 * Ribbon and main-menu handlers for three kinds of invoice tabs (purchase, purchase PT and
 * expense) and for two report exports. Each document handler takes the selected tab, casts it to
 * the tab type it expects and throws when the cast fails, then works on that tab's model through
 * Context or RegistryContext. Long calls sit between BeginWaitCursor and EndWaitCursor in
 * try/finally, so the cursor is restored even when the call throws. Save, delete and product-edit
 * handlers call SaveFocusedElement before touching the model. Menu-item handlers close mainMenu
 * and then reuse the ribbon handlers or the same save methods.
 */
using DevExpress.Data.Extensions;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Internal;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Registry;
using DALRETRO.AppServices.Reports.FS;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using Microsoft.Win32;
using Microsoft.Xaml.Behaviors.Core;
using Sector.Account.Domain.Models;
using Sector.Cloud;
using Sector.Registry;
using Sector.Registry.Models;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using U2UConsult.RichHtmlTextBlock;

namespace DALRETRO
{
    //Текущее состояние кнопки "Развернуть дерево" (показываем то состояние, в которое перейдем, если нажмем на эту кнопку)
    public partial class VRibbon : UserControl
    {
        /// <summary>
        /// Only bExpand's glyph and caption change; the tab's IsExpanded value is read and never
        /// altered. The button stays in step only if this is called again after each expand or
        /// collapse.
        /// </summary>
        public void RefreshButtonExpandPurchaseInvoice(VPurchaseInvoiceTabItem purchaseInvoiceTabItem)
        {
            if (!purchaseInvoiceTabItem.IsExpanded)
            {
                bExpand.LargeGlyph = imgExpand;
                bExpand.Content = "Развернуть дерево";
            }
            else
            {
                bExpand.LargeGlyph = imgCollapsed;
                bExpand.Content = "Свернуть дерево";
            }
        }

        /// <summary>
        /// Runs the PurchaseInvoiceDistributor allocations chosen in the AllocatePurchaseInvoice
        /// dialog over the selected purchase invoice's items. The order is fixed: brutto, netto,
        /// invoice cost, customs cost, sbor. Any combination of checkboxes, including none, is
        /// accepted.
        /// </summary>
        private void bCalc_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            var vTabItem = tabs.SelectedItem as VPurchaseInvoiceTabItem;
            if (vTabItem == null)
            {
                // Reached when the ribbon button is pressed while a tab of another type, or no
                // tab, is selected; the cast yields null.
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            var grid = vTabItem.VPurchaseInvoiceDocument.vProductsEditor.grid;

            var dlg = new AllocatePurchaseInvoice { Owner = this.GetWindow() };
            // ShowDialog returns bool?, so both cancel and closing the window (false) give up
            // before any value changes.
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            BeginWaitCursor();
            // BeginDataUpdate holds grid refreshes while many item values change. The finally
            // block pairs it with EndDataUpdate even if an allocation throws; without that the
            // grid would stay in update mode.
            grid.BeginDataUpdate();
            try {
                var distributor = new PurchaseInvoiceDistributor(vTabItem.PurchaseInvoice.Items);
                // IsChecked is bool?; an indeterminate (null) checkbox counts as unchecked, the
                // same as false.
                if (dlg.chkBrutto.IsChecked == true)
                {
                    distributor.AllocateBrutto();
                }
                if (dlg.chkNetto.IsChecked == true)
                {
                    distributor.AllocateNetto();
                }
                if (dlg.chkInvoiceCost.IsChecked == true)
                {
                    distributor.AllocateInvoiceCost();
                }
                if (dlg.chkCustomsCost.IsChecked == true)
                {
                    distributor.AllocateCustomsCost();
                }
                if (dlg.chkSbor.IsChecked == true) {
                    distributor.AllocateSbor();
                }
            } finally {
                grid.EndDataUpdate();
                EndWaitCursor();
            }
        }
        /// <summary>
        /// After a Yes answer the expense invoice is marked for deletion in Context and its tab is
        /// closed; No leaves both the model and the tab unchanged.
        /// </summary>
        private void bDeleteExpenseInvoice_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            // The negated pattern leaves vTabItem definitely assigned after the throw branch, so
            // the code below can use it without a null check.
            if (!(tabs.SelectedItem is VExpenseInvoiceTabItem vTabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            if (DXMessageBox.Show(this.GetWindow(),
                    "Вы действительно хотите удалить документ?", "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Context.MarkDocumentDelete(vTabItem.ExpenseInvoice);
                CloseExpenseInvoiceTabItem();
            }
        }

        private void bSaveExpenseInvoice_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            SaveExpenseInvoice();
        }
        /// <summary>
        /// Reuses the shared save-to-file handler with null sender and args. That handler is also
        /// called this way for PT invoices, so it must not depend on its arguments.
        /// </summary>
        private void bSaveExpenseInvoiceFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            biSaveFile_Click(null, null);
        }

        private void bAddExpenseInvoiceProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VExpenseInvoiceTabItem vTabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            vTabItem.VExpenseInvoiceDocument.AddProduct();
        }
        private void bDeleteExpenseInvoiceProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VExpenseInvoiceTabItem vTabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            vTabItem.VExpenseInvoiceDocument.DeleteProduct();
        }

        /// <summary>
        /// Menu version of the ribbon save: the menu is closed first, then the same two steps run.
        /// </summary>
        private void biSaveExpenseInvoice_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            SaveFocusedElement();
            SaveExpenseInvoice();
        }

        private void biDeleteExpenseInvoice_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            // Passing nulls works because the ribbon handler ignores sender and e.
            // SaveFocusedElement, the type check and the confirmation all run inside it.
            bDeleteExpenseInvoice_ItemClick(null, null);
        }

        private void vCreate_ButtonExpenseInvoiceNewClick(object sender, EventArgs e)
        {
            // The info window opens with empty strings, DateTime.MinValue, null and false. On OK,
            // CreateExpenseInvoice receives the three registration numbers, the finished-product
            // name, the regime and the rewrite flag read back from the window.
            var wnd = new ExpenseInvoiceInfoWindow("", DateTime.MinValue, "", "",null, false)
            {
                Owner = this.GetWindow()
            };
            if (wnd.ShowDialog() != true)
            {
                return;
            }
            CreateExpenseInvoice(wnd.RegNumber1, wnd.RegNumber2, wnd.RegNumber3, wnd.NameFinishedProduct, wnd.Regime, wnd.IsRewrite);
        }


        /// <summary>
        /// Pooling needs a FreeStore. Without one a warning is shown and the method returns before
        /// the confirmation question, so nothing reaches Context.
        /// </summary>
        private void bPoolStackPurchaseInvoice_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VPurchaseInvoiceTabItem vTabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            var model = vTabItem.PurchaseInvoice;
            if (model.FreeStore == null)
            {
                DXMessageBox.Show(this, "Выберите склад.", "Внимание.",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (DXMessageBox.Show(this, "Вы действительно хотите провести документ?", "Внимание.",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                BeginWaitCursor();
                try {
                    Context.PoolStackPurchaseInvoice(model);
                } finally {
                    EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Unpooling asks no confirmation and checks no store; the model goes straight to
        /// Context.UnPoolStackPurchaseInvoice.
        /// </summary>
        private void bUnPoolStackPurchaseInvoice_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VPurchaseInvoiceTabItem vTabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            var model = vTabItem.PurchaseInvoice;
            BeginWaitCursor();
            try {
                Context.UnPoolStackPurchaseInvoice(model);
            } finally {
                EndWaitCursor();
            }
        }

        private void bPoolStackExpenseInvoice_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VExpenseInvoiceTabItem vTabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            var model = vTabItem.ExpenseInvoice;

            // The destination store is required only when the tab's move-store checkbox is checked
            // (true, not null). Otherwise DestFreeStore may stay null.
            if (vTabItem.VExpenseInvoiceDocument.chkMoveStore.IsChecked == true && model.DestFreeStore == null)
            {
                DXMessageBox.Show(this, "Выберите склад назначения.", "Внимание.",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // OpenFLK gets the model, the tab's current warning count and true. A false result
            // stops pooling before the confirmation question is asked.
            if (!OpenFLK(model, vTabItem.ErrorsNavigator.WarningsCount, true))
            {
                return;
            }

            if (DXMessageBox.Show(this, "Вы действительно хотите провести документ?", "Внимание.",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {

                BeginWaitCursor();
                try
                {

                    Context.PoolStackExpenseInvoice(model);


                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }

        private void bUnPoolStackExpenseInvoice_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VExpenseInvoiceTabItem vTabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            var model = vTabItem.ExpenseInvoice;
            BeginWaitCursor();
            try {
                Context.UnPoolStackExpenseInvoice(model);
            } finally {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// FS report export runs in three steps: pick reports, store and period in FSReportWindow,
        /// choose an .xlsx path, then build. Cancelling either dialog returns with nothing built.
        /// </summary>
        private void vCreate_ButtonReportFSClick(object sender, EventArgs e) {
            var reports = FSReportBuilder.GetAvailableReports();
            var wnd = new FSReportWindow(reports) {
                Owner = this.GetWindow()
            };
            if (wnd.ShowDialog() != true) {
                return;
            }
            // The default name is Отчет_, the store type, the store name, the end date as
            // yyyy-MM-dd, and the current time as yyyyMMdd_HHmmss. Two exports of the same store
            // and end date made a second apart get different names.
            var dlg = new SaveFileDialog {
                FileName = $"Отчет_{wnd.StoreType}_{wnd.StoreName}_{wnd.EndDate:yyyy-MM-dd}_{DateTime.Now:yyyyMMdd_HHmmss}",
                Filter = "*.xlsx|*.xlsx"
            };
            if (dlg.ShowDialog() != true) {
                return;
            }
            var fileName = dlg.FileName;
            BeginWaitCursor();
            try {
                // BeginInvoke only queues the work and returns. The finally block therefore
                // restores the cursor before the report exists, and Build runs later on the UI
                // thread at ApplicationIdle priority. Exceptions from Build or Process.Start are
                // raised from the dispatcher, not caught by this try. The lambda reads wnd's
                // properties after the dialog has closed.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => {
                    FSReportBuilder.Build(fileName, wnd.BeginDate, wnd.EndDate, wnd.SelectedReports, wnd.SelectedStore);
                    System.Diagnostics.Process.Start(fileName);
                }));
                // The menu closes right after queuing, so it is gone before the idle-time build
                // starts.
                mainMenu.IsOpen = false;
            } finally {
                EndWaitCursor();
            }
        }

        private void vCreate_ButtonReportSTZClick(object sender, EventArgs e) {
            var reports = STZReportBuilder.GetAvailable();
            var wnd = new STZReportWindow(reports) {
                Owner = this.GetWindow()
            };
            if (wnd.ShowDialog() != true) {
                return;
            }
            // The debug branch builds an in-memory DebugReport synchronously with a progress
            // window; the other branch writes an .xlsx file the same way as the FS report.
            if (wnd.IsDebugReport) {
                var progress = new RegistryProgress();
                var progressWindow = new RegistryProgressWindow {
                    Title = "Построение отладочного отчета...",
                    Owner = this.GetWindow(),
                    AllowClosing = false,
                };
                // Show is modeless, so execution continues into DoReport. AllowClosing is false
                // while the report runs; the finally block sets it back to true before Close, so
                // the window closes even when DoReport throws.
                progressWindow.Show();
                // The handler is attached before DoReport starts, so each progress change copies
                // State and Percent into the window and then calls ThreadUtils.ProcessMessage
                // twice.
                progress.ProgressChanged += (s, args) => {
                    progressWindow.txtState.Text = progress.State;
                    progressWindow.progressBar.Value = progress.Percent;
                    ThreadUtils.ProcessMessage();
                    ThreadUtils.ProcessMessage();
                };
                var report = new DebugReport();
                try {
                    report.DoReport(wnd.BeginDate, wnd.EndDate, wnd.StoreCode, progress);
                } finally {
                    progressWindow.AllowClosing = true;
                    progressWindow.Close();
                }
                // Any pending pool-stack entry or any error sends the user to the modal errors
                // window. Only when both lists are empty does the information message appear,
                // followed by the modeless DebugReportWindow, which also receives this control.
                if (report.NeedPoolStack.Count > 0 || report.Errors.Count > 0) {
                    var dlg = new DebugReportErrorsWindow(report) {
                        Owner = this.GetWindow()
                    };
                    dlg.ShowDialog();
                }
                else {
                    DXMessageBox.Show(this, 
                        $"Регистр ошибок не содержит!", 
                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);

                    var dlg = new DebugReportWindow(report, this) {
                        Owner = this.GetWindow()
                    };
                    dlg.Show();
                }
            }
            else {
                // The default name is Сводный_отчет_сэз_ plus the current time as yyyyMMdd_HHmmss;
                // unlike the FS name, it carries no store or period.
                var dlg = new SaveFileDialog {
                    FileName = $"Сводный_отчет_сэз_{DateTime.Now:yyyyMMdd_HHmmss}",
                    Filter = "*.xlsx|*.xlsx"
                };
                if (dlg.ShowDialog() != true) {
                    return;
                }
                var fileName = dlg.FileName;
                BeginWaitCursor();
                try {
                    // This is the same deferred pattern as the FS export, so the cursor is
                    // restored before the build. Here the store is passed as wnd.StoreCode rather
                    // than a selected store object.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => {
                        STZReportBuilder.Build(fileName, wnd.BeginDate, wnd.EndDate, wnd.SelectedReports, wnd.StoreCode);
                        System.Diagnostics.Process.Start(fileName);
                    }));
                    mainMenu.IsOpen = false;
                } finally {
                    EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Copies the focused product's name to the clipboard. With no focused row, or a focused
        /// row that is not a Product, the clipboard is left unchanged.
        /// </summary>
        private void bCopyName_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VPurchaseInvoiceTabItem vTabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            var model = vTabItem.PurchaseInvoice;
            // The as cast gives null for a missing or non-Product row; that null is what the
            // following check handles.
            var selectedProduct = vTabItem.VPurchaseInvoiceDocument.vProductsEditor.grid.View.FocusedRow as Product;
            if (selectedProduct != null)
            {
                var sb = new StringBuilder();
                sb.Append(selectedProduct.Name);
                // For complex or two-part products the names of matching items are appended after
                // the selected name, separated by spaces, in display order.
                if (selectedProduct.ProductType == ProductType.Complex || selectedProduct.ProductType == ProductType.Two)
                {
                    // Only the item whose KeyId equals the selected product's ParentKeyId (its
                    // parent row in the tree grid) is added.
                    foreach (var prod in model.Items.Where(p => selectedProduct.ParentKeyId == p.KeyId).OrderBy(p => p.OrderView).ToList())
                    {
                        // Each appended name gets a leading space. For example, a selected "Screw"
                        // whose parent row is named "Kit" is copied as "Screw Kit"; a simple
                        // product is copied as its own name only.
                        sb.Append(" " + prod.Name);
                    }
                }
                Clipboard.SetText(sb.ToString());
            }

        }

        /// <summary>
        /// This is the PT counterpart of the expense delete: mark for deletion in Context after
        /// Yes, then close the PT tab. The error text names the "Приход" document type for PT tabs
        /// too.
        /// </summary>
        private void bDeletePurchaseInvoicePT_ItemClick(object sender, ItemClickEventArgs e) {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VPurchaseInvoicePTTabItem vTabItem)) {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            if (DXMessageBox.Show(this.GetWindow(),
                    "Вы действительно хотите удалить документ?", "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                Context.MarkDocumentDelete(vTabItem.PurchaseInvoicePT);
                ClosePurchaseInvoicePTTabItem();
            }
        }

        private void bSavePurchaseInvoicePT_ItemClick(object sender, ItemClickEventArgs e) {
            SaveFocusedElement();
            SavePurchaseInvoicePT();
        }
        /// <summary>
        /// This goes to the same shared save-to-file handler as the expense invoice file button;
        /// the selected tab decides what is written.
        /// </summary>
        private void bSavePurchaseInvoicePTFile_ItemClick(object sender, ItemClickEventArgs e) {
            SaveFocusedElement();
            biSaveFile_Click(null, null);
        }

        private void bAddPurchaseInvoicePTProduct_ItemClick(object sender, ItemClickEventArgs e) {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VPurchaseInvoicePTTabItem vTabItem)) {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            vTabItem.VPurchaseInvoicePTDocument.AddProduct();
        }
        private void bDeletePurchaseInvoicePTProduct_ItemClick(object sender, ItemClickEventArgs e) {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VPurchaseInvoicePTTabItem vTabItem)) {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            vTabItem.VPurchaseInvoicePTDocument.DeleteProduct();
        }

        /// <summary>
        /// Like the plain purchase invoice, a PT invoice needs a FreeStore before the confirmation
        /// is asked. The pooling itself goes through the PT-specific Context method.
        /// </summary>
        private void bPoolStackPurchaseInvoicePT_ItemClick(object sender, ItemClickEventArgs e) {
            if (!(tabs.SelectedItem is VPurchaseInvoicePTTabItem vTabItem)) {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            var model = vTabItem.PurchaseInvoicePT;
            if (model.FreeStore == null) {
                DXMessageBox.Show(this, "Выберите склад.", "Внимание.",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (DXMessageBox.Show(this, "Вы действительно хотите провести документ?", "Внимание.",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                BeginWaitCursor();
                try {
                    Context.PoolStackPurchaseInvoicePT(model);
                } finally {
                    EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Unpooling a PT invoice, like the other unpool handlers, runs without confirmation.
        /// </summary>
        private void bUnPoolStackPurchaseInvoicePT_ItemClick(object sender, ItemClickEventArgs e) {
            if (!(tabs.SelectedItem is VPurchaseInvoicePTTabItem vTabItem)) {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            var model = vTabItem.PurchaseInvoicePT;
            BeginWaitCursor();
            try {
                Context.UnPoolStackPurchaseInvoicePT(model);
            } finally {
                EndWaitCursor();
            }
        }

        private void biSavePurchaseInvoicePT_Click(object sender, EventArgs e) {
            mainMenu.IsOpen = false;
            SaveFocusedElement();
            SavePurchaseInvoicePT();
        }

        private void biDeletePurchaseInvoicePT_Click(object sender, EventArgs e) {
            mainMenu.IsOpen = false;
            bDeletePurchaseInvoicePT_ItemClick(null, null);
        }

        /// <summary>
        /// Unlike the expense invoice, a new PT invoice is created directly, with no info window to
        /// collect values first.
        /// </summary>
        private void vCreate_ButtonPurchaseInvoicePTNewClick(object sender, EventArgs e) {
            CreatePurchaseInvoicePT();
        }
        /// <summary>
        /// Recalculates remains for the selected expense invoice through RegistryContext, passing
        /// null as the second argument. No confirmation is asked, and the cursor is restored in
        /// finally even if the calculation throws.
        /// </summary>
        private void bCalcRemainQty_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VExpenseInvoiceTabItem vTabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            var model = vTabItem.ExpenseInvoice;
            BeginWaitCursor();
            try {
                RegistryContext.CalcRemains(model, null);
            } finally {
                EndWaitCursor();
            }
        }
    }
}
