/*
 * Exports a DT format document to one or more XML files, and opens the modal documents manager
 * with its event handlers. SaveDTFile runs one of two check dialogs, asks for a target path, lets
 * Postprocessing pass the products to the converter chosen by the document's import schema tag,
 * then calls ElCopyBuilder.Build once or once per chunk of products, naming chunk files through
 * GetDtFileName. OpenDocumentsManager creates a new VDocumentsManager on each call, attaches its
 * handlers, shows it modally and detaches handlers once it closes. The unpool and open handlers
 * act on that instance's current selection.
 */
using AutoMapper;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.AppServices.FSRegistry;
using DALRETRO.AppServices.Grouping;
using DALRETRO.AppServices.Import;
using DALRETRO.AppServices.Import.Converters;
using DALRETRO.Components;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Infrastructure;
using DALRETRO.Infrastructure.Import.Excel;
using DALRETRO.Infrastructure.Logger;
using LoadingIndicators.WPF;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Linq;



namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VRibbon.xaml
    /// </summary>
    public partial class VRibbon : UserControl
    {

        #region Работа с файлом



        /// <summary>
        /// Сохранение формата ДТ
        /// </summary>
        /// <param name="formatDT"></param>
        /// <param name="errorsNavigator"></param>
        /// <param name="sortedParentProducts"></param>
        /// <param name="maxProducts"></param>
        private void SaveDTFile(FormatDt formatDT, ErrorsNavigator errorsNavigator, List<Product> sortedParentProducts, int maxProducts = 999, FSExpense fsExpesne = null)
        {

            // Reset on every call before either check runs, so the checks start from false
            // whatever an earlier operation left in the property.
            formatDT.UseFLKCSExpense = false;

            // When an FSExpense is supplied, the expense-specific check is used, otherwise the
            // general one. A false result from either ends the save before the file dialog
            // appears.
            if (fsExpesne != null && formatDT != null)
            {
                if (OpenFormatDTForFSExpenseFLK(formatDT, fsExpesne, errorsNavigator.WarningsCount, true, true) == false) return;
            }
            else
            {
                if (formatDT != null && OpenFLK(formatDT, errorsNavigator.WarningsCount, true, true) == false) return;
            }

            // The suggested file name is derived from the document, and the filter restricts the
            // dialog to XML files.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = Context.GetDTFileName(formatDT),
                Filter = "*.xml|*.xml"
            };

            // Postprocessing and building run only after the user confirms a path, so cancelling
            // the dialog leaves the document unchanged.
            if (saveFileDialog.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                // The finally block below restores the cursor even if postprocessing or any Build
                // call throws.
                BeginWaitCursor();

                try
                {
                    // One resolution object, owned by the current window, is created per save and
                    // shared by every file built below.
                    IVoidedDocumentsResolution voidedResolution = new VoidedDocumentsResolution(WindowHelper.GetWindow(this));

                    Stopwatch stopwatch = TimeLogger.Start();

                    // Postprocessing runs once on the whole document before any splitting, and its
                    // duration is logged under "dt".
                    Postprocessing(formatDT);

                    TimeLogger.Stop(stopwatch, "dt", "Postprocessing");

                    // Splitting happens only when the product count strictly exceeds the limit.
                    // Exactly 999 products with the default limit still produce a single file
                    // under the chosen name.
                    if (sortedParentProducts.Count > maxProducts)
                    {
                        // The iteration suffix is needed only when at least two full chunks exist,
                        // because full chunks all share the same count in their names. Example
                        // with limit 999: 2500 products gives true and files dt_999_1, dt_999_2,
                        // dt_502. With 1500 products it gives false, and the files are dt_999 and
                        // dt_501.
                        bool needLastNumber = sortedParentProducts.Count >= maxProducts * 2;

                        List<Product> productsForFL = new List<Product>();

                        // Counts the files written so far. It starts at 0 and is incremented
                        // before each Build, so the first suffix is 1.
                        int iterCount = 0;

                        foreach (Product item in sortedParentProducts)
                        {
                            productsForFL.Add(item);

                            // A full chunk is written immediately and the list is cleared for the
                            // next one. The order of sortedParentProducts is kept across files.
                            if (productsForFL.Count == maxProducts)
                            {
                                iterCount++;

                                ElCopyBuilder.Build(formatDT, GetDtFileName(saveFileDialog.FileName, productsForFL.Count, needLastNumber, iterCount), voidedResolution, productsForFL, fsExpesne);

                                productsForFL.Clear();
                            }
                        }

                        // Handles the leftover products after the last full chunk. When the count
                        // is an exact multiple of the limit, the remainder is empty and no extra
                        // file is written (1998 products give only dt_999_1 and dt_999_2).
                        if (productsForFL.Count > 0)
                        {
                            // Full chunks are flushed inside the loop, so the remainder is always
                            // smaller than maxProducts. This therefore always sets the flag to
                            // false, and the last file is named by its count alone, which cannot
                            // clash with the full-chunk names.
                            if (needLastNumber) needLastNumber = productsForFL.Count == maxProducts;

                            iterCount++;

                            ElCopyBuilder.Build(formatDT, GetDtFileName(saveFileDialog.FileName, productsForFL.Count, needLastNumber, iterCount), voidedResolution, productsForFL, fsExpesne);
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файлы сохранены.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        // At or below the limit, the whole product list goes to one file at the
                        // exact path the user chose.
                        ElCopyBuilder.Build(formatDT, saveFileDialog.FileName, voidedResolution, sortedParentProducts, fsExpesne);

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    }
                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Inserts the product count, and optionally the chunk number, between the base name and
        /// the extension of the chosen path. Example: "C:\d\dt.xml", 999, needPostfix true,
        /// iteration 2 gives "C:\d\dt_999_2.xml". With needPostfix false it gives
        /// "C:\d\dt_999.xml".
        /// </summary>
        private string GetDtFileName(string originalName, int countProducts, bool needPostfix, int iterCount)
        {

            string path = Path.GetDirectoryName(originalName);
            string fileName = Path.GetFileNameWithoutExtension(originalName);
            string extension = Path.GetExtension(originalName);

            string newName;

            if (needPostfix)
            {
                newName = string.Format("{0}_{1}_{2}", fileName, countProducts, iterCount);
            }
            else
            {
                newName = string.Format("{0}_{1}", fileName, countProducts);
            }

            // If the chosen name has no directory part, GetDirectoryName yields an empty string
            // and Path.Combine returns just the new file name.
            return Path.Combine(path, newName + extension);
        }

        /// <summary>
        /// Для удаления повторных процедур кода ТН, которые возможны из-за ошибок импорта
        /// </summary>
        /// <param name="formatDt"></param>
        private void Postprocessing(FormatDt formatDt)
        {
            // A null document is ignored, so callers need not check first.
            if (formatDt is null) return;

            // The converter is chosen by the schema tag the document was imported with. If no
            // converter is registered for that tag, the products are left as they are.
            IConverter converter = ConverterResolver.GetConverter(formatDt.ImportSchemaTag);

            if (converter != null)
            {
                // The converter receives a separate List built from DocHeader.Products. The
                // Product objects in it are the same instances the document holds.
                List<Product> products = formatDt.DocHeader.Products.ToList();

                // Grid updates are suspended only when the selected tab is a DT format tab.
                // Otherwise the converter runs without touching any grid.
                VFormatDTTabItem tab = tabs.SelectedItem as VFormatDTTabItem;

                if (tab != null)
                {
                    // Both the products grid and the auto grid are suspended, so they do not
                    // refresh on each change the converter makes.
                    tab.VFormatDTDocument.vDTProductsEditor.grid.BeginDataUpdate();
                    tab.VFormatDTDocument.vDTAutoEditor.grid.BeginDataUpdate();
                }

                try
                {
                    converter.BeforeExportToFile(products);
                }
                finally
                {
                    // The matching EndDataUpdate calls sit in finally, so the grids resume even if
                    // the converter throws.
                    if (tab != null)
                    {
                        tab.VFormatDTDocument.vDTProductsEditor.grid.EndDataUpdate();
                        tab.VFormatDTDocument.vDTAutoEditor.grid.EndDataUpdate();
                    }
                }

            }
        }

        #endregion



        /// <summary>
        /// Handles the export ribbon command for the "Goods TS" specification tab. It runs the
        /// check, lets the user choose a document status, and saves the specification.
        /// </summary>
        private void bExportSbuh_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // Pending edits in the focused editor are committed first, so the check below sees the
            // latest values.
            SaveFocusedElement();

            VGoodsTSTabItem tab = tabs.SelectedItem as VGoodsTSTabItem;

            // Any other active tab is reported with an exception rather than ignored.
            if (tab == null) throw new Exception("Активная вкладка не является спецификацией \"Товары ТС\".");

            if (OpenFLK(tab.GoodsTS, tab.ErrorsNavigator.WarningsCount, true, true) == false) return;

            // The status window opens with the specification's current status and is owned by this
            // control's window.
            CostStatusWindow costStatusWindow = new CostStatusWindow(tab.GoodsTS.DocumentStatus) { Owner = WindowHelper.GetWindow(this) };

            // The status is replaced and the specification saved only when the dialog returns
            // true. Cancelling leaves both unchanged.
            if (costStatusWindow.ShowDialog() == true)
            {
                tab.GoodsTS.DocumentStatus = costStatusWindow.GetDocumentStatus();
                SaveGoodsTS();
            }
        }

        /// <summary>
        /// Commits the value of the focused editor by moving focus briefly to a hidden TextBox and
        /// back. An editor whose binding updates on lost focus, which is the WPF default for
        /// TextBox.Text, then pushes its text to the source.
        /// </summary>
        public void SaveFocusedElement()
        {
            var control = FocusManager.GetFocusedElement(WindowHelper.GetWindow(this));
            // If nothing in the window has focus, there is nothing to commit.
            if (control == null) return;

            // The zero size keeps the temporary box invisible while it exists.
            TextBox tb = new TextBox() { Width = 0, Height = 0 };
            dockPanel.Children.Add(tb);
            tb.Focus();
            // Focus is returned to the original control before the temporary box is removed, so
            // the user's caret position is kept.
            control.Focus();
            dockPanel.Children.Remove(tb);
        }

        private void bDocumentsManager_Click(object sender, EventArgs e)
        {
            OpenDocumentsManager();
        }


        /// <summary>
        /// Runs the documents-manager migration behind a splash screen and records completion in
        /// the database properties.
        /// </summary>
        async void Migrate()
        {

            // The splash is shown only if none is already active, which avoids a second instance.
            if (!DevExpress.Xpf.Core.DXSplashScreen.IsActive)
                DevExpress.Xpf.Core.DXSplashScreen.Show<MigrateDocumentsManagerWindow>();
            try
            {
                await Context.MigrateDocumentManager();
                // The completion flag is written only after the migration task finishes without
                // throwing.
                DbProperties.SetValue("DocManagerMigrated", "1");
            }
            finally
            {
                // The splash is closed in finally, so it disappears even when the migration fails.
                if (DevExpress.Xpf.Core.DXSplashScreen.IsActive)
                    DevExpress.Xpf.Core.DXSplashScreen.Close();
            }
        }

        /// <summary>
        /// Opens the documents manager as a modal window. docType selects the page to show first,
        /// and DocType.None is the default.
        /// </summary>
        public void OpenDocumentsManager(DocType docType = DocType.None)
        {
            // Migrate is async void and returns at its first await, so the code below continues
            // while the migration may still be running.
            if (Context.NeedMigrateDocumentManager())
                Migrate();


            // A new view is created on each call, so handlers never accumulate on a reused
            // instance.
            vDocumentsManager = new VDocumentsManager();

            //Обработчики событий страницы Спецификации
            vDocumentsManager.ButtonCreateCopySpecificationClick += vDocumentsManager_ButtonCreateCopySpecificationClick_1;
            //Обработчики событий страницы ФорматДТ
            vDocumentsManager.ButtonCreateCopyFormatDTClick += vDocumentsManager_ButtonCreateCopyFormatDTClick_1;
            vDocumentsManager.ButtonCreateCopyGoodsTSClick += vDocumentsManager_ButtonCreateCopyGoodsTSClick_1;
            vDocumentsManager.ButtonCreateCopyVskladGTDClick += vDocumentsManager_ButtonCreateCopyVskladGTDClick;
            vDocumentsManager.ButtonCreateCopyNomenclatureClick += vDocumentsManager_ButtonCreateCopyNomenclatureClick_1;
            vDocumentsManager.ButtonCreateCopyExpressDTClick += vDocumentsManager_ButtonCreateCopyExpressDTClick_1;
            vDocumentsManager.ButtonCreateCopyPurchaseInvoiceClick += VDocumentsManager_ButtonCreateCopyPurchaseInvoiceClick;
            vDocumentsManager.ButtonCreateCopyPurchaseInvoicePTClick += VDocumentsManager_ButtonCreateCopyPurchaseInvoicePTClick;
            vDocumentsManager.ButtonCreateCopyFSReceiptClick += VDocumentsManager_ButtonCreateCopyFSReceiptClick;
            vDocumentsManager.ButtonCreateCopyFSReceipt77Click += VDocumentsManager_ButtonCreateCopyFSReceipt77Click;
            vDocumentsManager.ButtonCreateCopyFSExpenseClick += VDocumentsManager_ButtonCreateCopyFSExpenseClick;
            vDocumentsManager.ButtonCreateCopyExpenseInvoiceClick += VDocumentsManager_ButtonCreateCopyExpenseInvoiceClick;
            vDocumentsManager.ButtonCreateCopyCSReceiptClick += VDocumentsManager_ButtonCreateCopyCSReceiptClick;
            vDocumentsManager.ButtonCreateCopyCSExpenseClick += VDocumentsManager_ButtonCreateCopyCSExpenseClick;

            vDocumentsManager.ButtonOpenSpecificationClick += vDocumentsManager_ButtonOpenSpecificationClick_1;
            vDocumentsManager.ButtonOpenFormatDTClick += vDocumentsManager_ButtonOpenFormatDTClick_1;
            vDocumentsManager.ButtonOpenGoodsTSClick += vDocumentsManager_ButtonOpenGoodsTSClick_1;
            vDocumentsManager.ButtonOpenVskladGTDClick += vDocumentsManager_ButtonOpenVskladGTDClick;
            vDocumentsManager.ButtonOpenNomenclatureClick += vDocumentsManager_ButtonOpenNomenclatureClick_1;
            vDocumentsManager.ButtonOpenExpressDTClick += vDocumentsManager_ButtonOpenExpressDTClick_1;
            vDocumentsManager.ButtonOpenPurchaseInvoiceClick += VDocumentsManager_ButtonOpenPurchaseInvoiceClick;
            vDocumentsManager.ButtonOpenPurchaseInvoicePTClick += VDocumentsManager_ButtonOpenPurchaseInvoicePTClick;
            vDocumentsManager.ButtonOpenFSReceiptClick += VDocumentsManager_ButtonOpenFSReceiptClick;
            vDocumentsManager.ButtonOpenFSReceipt77Click += VDocumentsManager_ButtonOpenFSReceipt77Click;
            vDocumentsManager.ButtonOpenFSExpenseClick += VDocumentsManager_ButtonOpenFSExpenseClick;
            vDocumentsManager.ButtonOpenExpenseInvoiceClick += VDocumentsManager_ButtonOpenExpenseInvoiceClick;
            vDocumentsManager.ButtonOpenCSReceiptClick += VDocumentsManager_ButtonOpenCSReceiptClick;
            vDocumentsManager.ButtonOpenCSExpenseClick += VDocumentsManager_ButtonOpenCSExpenseClick;

            // Delete buttons for most document kinds share one handler. VskladGTD has its own
            // delete handler.
            vDocumentsManager.ButtonDeleteSpecificationClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteFormatDTClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteGoodsTSClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteVskladGTDClick += vDocumentsManager_ButtonDeleteVskladGTD;
            vDocumentsManager.ButtonDeleteNomenclatureClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteExpressDTClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeletePurchaseInvoiceClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeletePurchaseInvoicePTClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteFSReceiptClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteFSReceipt77Click += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteFSExpenseClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteExpenseInvoiceClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteCSReceiptClick += vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteCSExpenseClick += vDocumentsManager_ButtonDeleteDocument;

            vDocumentsManager.ButtonUnpoolCSReceiptClick += vDocumentsManager_ButtonUnpoolCSReceiptClick;
            vDocumentsManager.ButtonUnpoolCSExpenseClick += vDocumentsManager_ButtonUnpoolCSExpenseClick;

            vDocumentsManager.ButtonRefreshClick += vDocumentsManager_ButtonRefreshClick_1;
            vDocumentsManager.ButtonFormatDTClick += vDocumentsManager_ButtonFormatDTClick_1;

            vDocumentsManager.DateFilterFormatDT += vDocumentsManager_DateFilterFormatDT;

            vDocumentsManager.ButtonMergeCSReceiptWithDtClick += VDocumentsManager_ButtonMergeCSReceiptWithDtClick;
            vDocumentsManager.ButtonMergeFSReceiptWithDtClick += VDocumentsManager_ButtonMergeFSReceiptWithDtClick;
            vDocumentsManager.ButtonMergeFSExpenseWithDtClick += VDocumentsManager_ButtonMergeFSExpenseWithDtClick;
            // The document lists are loaded before the page is selected and before the window is
            // shown.
            RefreshDocumentsManager();

            vDocumentsManager.SetDocType(docType);

            documentsManagerWindow = new DocumentsManagerWindow(vDocumentsManager)
            {
                Owner = WindowHelper.GetWindow(this)
            };
            // ShowDialog blocks until the user closes the manager. Handlers such as the open
            // handlers close it through CloseDocumentsManager.
            documentsManagerWindow.ShowDialog();

            //Обработчики событий страницы Спецификации
            vDocumentsManager.ButtonCreateCopySpecificationClick -= vDocumentsManager_ButtonCreateCopySpecificationClick_1;
            //Обработчики событий страницы ФорматДТ
            vDocumentsManager.ButtonCreateCopyFormatDTClick -= vDocumentsManager_ButtonCreateCopyFormatDTClick_1;
            // After the modal window closes, handlers are detached so that the discarded view no
            // longer holds references to this control through them.
            vDocumentsManager.ButtonCreateCopyGoodsTSClick -= vDocumentsManager_ButtonCreateCopyGoodsTSClick_1;
            vDocumentsManager.ButtonCreateCopyVskladGTDClick -= vDocumentsManager_ButtonCreateCopyVskladGTDClick;
            vDocumentsManager.ButtonCreateCopyNomenclatureClick -= vDocumentsManager_ButtonCreateCopyNomenclatureClick_1;
            vDocumentsManager.ButtonCreateCopyExpressDTClick -= vDocumentsManager_ButtonCreateCopyExpressDTClick_1;
            vDocumentsManager.ButtonCreateCopyPurchaseInvoiceClick -= VDocumentsManager_ButtonCreateCopyPurchaseInvoiceClick;
            vDocumentsManager.ButtonCreateCopyPurchaseInvoicePTClick -= VDocumentsManager_ButtonCreateCopyPurchaseInvoicePTClick;
            vDocumentsManager.ButtonCreateCopyFSReceiptClick -= VDocumentsManager_ButtonCreateCopyFSReceiptClick;
            vDocumentsManager.ButtonCreateCopyFSReceipt77Click -= VDocumentsManager_ButtonCreateCopyFSReceipt77Click;
            vDocumentsManager.ButtonCreateCopyFSExpenseClick -= VDocumentsManager_ButtonCreateCopyFSExpenseClick;
            vDocumentsManager.ButtonCreateCopyCSReceiptClick -= VDocumentsManager_ButtonCreateCopyCSReceiptClick;
            vDocumentsManager.ButtonCreateCopyCSExpenseClick -= VDocumentsManager_ButtonCreateCopyCSExpenseClick;

            vDocumentsManager.ButtonOpenSpecificationClick -= vDocumentsManager_ButtonOpenSpecificationClick_1;
            vDocumentsManager.ButtonOpenFormatDTClick -= vDocumentsManager_ButtonOpenFormatDTClick_1;
            vDocumentsManager.ButtonOpenGoodsTSClick -= vDocumentsManager_ButtonOpenGoodsTSClick_1;
            vDocumentsManager.ButtonOpenVskladGTDClick -= vDocumentsManager_ButtonOpenVskladGTDClick;
            vDocumentsManager.ButtonOpenNomenclatureClick -= vDocumentsManager_ButtonOpenNomenclatureClick_1;
            vDocumentsManager.ButtonOpenExpressDTClick -= vDocumentsManager_ButtonOpenExpressDTClick_1;
            vDocumentsManager.ButtonOpenPurchaseInvoiceClick -= VDocumentsManager_ButtonOpenPurchaseInvoiceClick;
            vDocumentsManager.ButtonOpenPurchaseInvoicePTClick -= VDocumentsManager_ButtonOpenPurchaseInvoicePTClick;
            vDocumentsManager.ButtonOpenFSReceiptClick -= VDocumentsManager_ButtonOpenFSReceiptClick;
            vDocumentsManager.ButtonOpenFSReceipt77Click -= VDocumentsManager_ButtonOpenFSReceipt77Click;
            vDocumentsManager.ButtonOpenFSExpenseClick -= VDocumentsManager_ButtonOpenFSExpenseClick;
            vDocumentsManager.ButtonOpenExpenseInvoiceClick -= VDocumentsManager_ButtonOpenExpenseInvoiceClick;
            vDocumentsManager.ButtonOpenCSReceiptClick -= VDocumentsManager_ButtonOpenCSReceiptClick;
            vDocumentsManager.ButtonOpenCSExpenseClick -= VDocumentsManager_ButtonOpenCSExpenseClick;

            vDocumentsManager.ButtonDeleteSpecificationClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteFormatDTClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteGoodsTSClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteVskladGTDClick -= vDocumentsManager_ButtonDeleteVskladGTD;
            vDocumentsManager.ButtonDeleteNomenclatureClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteExpressDTClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeletePurchaseInvoiceClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeletePurchaseInvoicePTClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteExpenseInvoiceClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteFSReceiptClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteFSReceipt77Click -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteFSExpenseClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteCSReceiptClick -= vDocumentsManager_ButtonDeleteDocument;
            vDocumentsManager.ButtonDeleteCSExpenseClick -= vDocumentsManager_ButtonDeleteDocument;

            vDocumentsManager.ButtonUnpoolCSReceiptClick -= vDocumentsManager_ButtonUnpoolCSReceiptClick;
            vDocumentsManager.ButtonUnpoolCSExpenseClick -= vDocumentsManager_ButtonUnpoolCSExpenseClick;

            vDocumentsManager.ButtonRefreshClick -= vDocumentsManager_ButtonRefreshClick_1;
            vDocumentsManager.ButtonFormatDTClick -= vDocumentsManager_ButtonFormatDTClick_1;

            vDocumentsManager.DateFilterFormatDT -= vDocumentsManager_DateFilterFormatDT;

            vDocumentsManager.ButtonMergeCSReceiptWithDtClick -= VDocumentsManager_ButtonMergeCSReceiptWithDtClick;
            vDocumentsManager.ButtonMergeFSReceiptWithDtClick -= VDocumentsManager_ButtonMergeFSReceiptWithDtClick;
            vDocumentsManager.ButtonMergeFSExpenseWithDtClick -= VDocumentsManager_ButtonMergeFSExpenseWithDtClick;
        }
        /// <summary>
        /// Cancels posting for the CSReceipt documents selected in the manager, after the user
        /// confirms.
        /// </summary>
        private void vDocumentsManager_ButtonUnpoolCSReceiptClick(object sender, EventArgs e)
        {
            if (DXMessageBox.Show(this, "Вы действительно хотите отменить проводку выбранных документов?", "Внимание."
                , MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            List<DocumentInfoView> selectedDocuments = vDocumentsManager.SelectedDocuments;

            // A null selection ends the handler silently, after the confirmation has already been
            // answered.
            if (selectedDocuments == null) return;

            // Each selected item is cast to CSReceipt, so a selection of another kind throws
            // InvalidCastException. Only held receipts are kept, ordered by event date with the
            // oldest first.
            List<CSReceipt> receipts = selectedDocuments
                .Select(a => (CSReceipt)a.Document)
                .Where(a => a.IsHeld == true)
                .OrderBy(a => a.DocHeader.EventDate)
                .ToList();

            BeginWaitCursor();

            // The finally block restores the cursor and reloads the manager's lists even if
            // unposting throws.
            try
            {
                CSRegistryContext.UnPoolStackCSReceipts(receipts);
            }
            finally
            {
                EndWaitCursor();
                RefreshDocumentsManager();
            }

            // The success message is reached only when UnPoolStackCSReceipts returns normally.
            MessageBox.Show(WindowHelper.GetWindow(this), "Проводка выбранных документов успешно отменена.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);

        }
        /// <summary>
        /// Same flow as the receipt handler, but for selected FormatDt documents, which are passed
        /// to UnPoolStackCSExpenses.
        /// </summary>
        private void vDocumentsManager_ButtonUnpoolCSExpenseClick(object sender, EventArgs e)
        {
            if (DXMessageBox.Show(this, "Вы действительно хотите отменить проводку выбранных документов?", "Внимание."
                , MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            List<DocumentInfoView> selectedDocuments = vDocumentsManager.SelectedDocuments;

            if (selectedDocuments == null) return;

            // Each selected item is cast to FormatDt. Only held documents are kept, oldest event
            // date first.
            List<FormatDt> serviceDTs = selectedDocuments
                .Select(a => (FormatDt)a.Document)
                .Where(a => a.IsHeld == true)
                .OrderBy(a => a.DocHeader.EventDate)
                .ToList();

            BeginWaitCursor();

            try
            {
                CSRegistryContext.UnPoolStackCSExpenses(serviceDTs);
            }
            finally
            {
                EndWaitCursor();
                RefreshDocumentsManager();
            }

            MessageBox.Show(WindowHelper.GetWindow(this), "Проводка выбранных документов успешно отменена.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        /// <summary>
        /// Opens the purchase invoice selected in the manager, or switches to its tab if one is
        /// already open.
        /// </summary>
        private void VDocumentsManager_ButtonOpenPurchaseInvoiceClick(object sender, EventArgs e)
        {
            // The manager is closed first. The selected document is still read from
            // vDocumentsManager afterwards.
            CloseDocumentsManager();

            foreach (DevExpress.Xpf.Core.DXTabItem item in tabs.Items)
            {
                // Tabs are matched by invoice ID, so the same invoice is never opened in a second
                // tab.
                if (item is VPurchaseInvoiceTabItem)
                {
                    if (((VPurchaseInvoiceTabItem)item).PurchaseInvoice.ID.Equals(((PurchaseInvoice)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = item;
                        mainMenu.IsOpen = false;
                        return;
                    }
                }
            }

            // No existing tab matched, so a new one is opened. The main menu is closed on both
            // paths.
            OpenPurchaseInvoice((PurchaseInvoice)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;
        }
        /// <summary>
        /// Same flow as the purchase invoice handler, for PurchaseInvoicePT documents and their
        /// tabs.
        /// </summary>
        private void VDocumentsManager_ButtonOpenPurchaseInvoicePTClick(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (DevExpress.Xpf.Core.DXTabItem item in tabs.Items)
            {
                if (item is VPurchaseInvoicePTTabItem)
                {
                    // Matching is done by ID against the selected document cast to
                    // PurchaseInvoicePT.
                    if (((VPurchaseInvoicePTTabItem)item).PurchaseInvoicePT.ID.Equals(((PurchaseInvoicePT)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = item;
                        mainMenu.IsOpen = false;
                        return;
                    }
                }
            }

            OpenPurchaseInvoicePT((PurchaseInvoicePT)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;
        }
    }
}
