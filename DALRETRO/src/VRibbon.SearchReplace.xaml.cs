/*
 * Partial of the ribbon control holding three ribbon and menu handlers, each of which dispatches
 * on the concrete type of the selected tab in tabs. The product-documents handler pulls the
 * document header from the active tab, checks products against the catalog under a wait cursor,
 * and opens a modal documents window. The find/replace handler keeps at most one modeless
 * SearchReplaceWindow in the replaceWindow field, bound to the active products grid and the tab's
 * catalogs manager; SetSearchWindowRegime switches that window between find and replace mode. The
 * save handler writes the active document to a user-chosen file through Context or VskladContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Components;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.ProductDocuments;
using DALRETRO.Search;
using Microsoft.Win32;

namespace DALRETRO
{
    public partial class VRibbon : UserControl
    {
        #region Обработчики событий

        /// <summary>
        /// Opens the product documents window for the document in the selected tab. If the catalog
        /// check reports mismatches, the user must confirm a warning first.
        /// </summary>
        private void bProductDocuments_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            DocHeader document;

            // Each supported tab type exposes its header through a different path. Any other tab
            // type throws, so a new tab type needs its own branch here.
            if (tabs.SelectedItem is VSpecificationTabItem)
            {
                document = (tabs.SelectedItem as VSpecificationTabItem).Specification.DocHeader;
            }
            else if (tabs.SelectedItem is VFormatDTTabItem)
            {
                document = (tabs.SelectedItem as VFormatDTTabItem).FormatDT.DocHeader;
            }
            else if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                document = (tabs.SelectedItem as VGoodsTSTabItem).GoodsTS.DocHeader;
            }
            else if (tabs.SelectedItem is VNomenclatureTabItem)
            {
                document = (tabs.SelectedItem as VNomenclatureTabItem).Nomenclature.DocHeader;
            }
            else if (tabs.SelectedItem is VExpressDTTabItem)
            {
                // The express tab supplies Header1 rather than a DocHeader property.
                document = (tabs.SelectedItem as VExpressDTTabItem).ExpressDT.Header1;
            }
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                // The FS expense tab takes the header from its nested FormatDt object, not from
                // its own DocHeader.
                document = (tabs.SelectedItem as VFSExpenseTabItem).FSExpense.FormatDt.DocHeader;
            }
            else
            {
                throw new Exception("Не определен тип вкадки.");
            }

            var owner = WindowHelper.GetWindow(this);

            bool isAllMatchesCatalog;

            // The finally block restores the cursor even if the catalog check throws. The
            // exception still propagates, and no window opens.
            BeginWaitCursor();
            try
            {
                isAllMatchesCatalog = Context.GetProductCatalogContext().IsAllProductsMatchesCatalog(document);
            }
            finally
            {
                EndWaitCursor();
            }

            if (!isAllMatchesCatalog)
            {
                var wndWarning = new ProductsNotEqualsCatalogsWarningWindow { Owner = owner };

                // ShowDialog returns bool?. Only an explicit false cancels, so any other result
                // goes on to open the documents window.
                if (wndWarning.ShowDialog() == false)
                    return;
            }

            var wnd = new ProductDocumentsWindow(document) { Owner = owner };
            wnd.ShowDialog();

            // The metric is counted only when the window reports a change, not each time it is
            // opened.
            if (wnd.vProductDocuments.IsChanged)
            {
                Metrics.Inc("dalretro_sopr_docs");
            }
        }


        /// <summary>
        /// Устанавливает в поискном окне закладку Найти или Заменить.
        /// </summary>
        /// <param name="sender">Объект BarButtonItem.</param>
        private void SetSearchWindowRegime(object sender)
        {
            // A no-op when no search window is open. The ribbon click handler also calls this
            // right after creating one.
            if (replaceWindow == null) return;

            // The mode comes from the clicked button's Name, so this relies on sender being a
            // BarButtonItem. Only the name "bFind" selects the find tab; any other button,
            // including one with a null name, selects the replace tab.
            if ((sender as BarButtonItem).Name == "bFind")
                replaceWindow.SetFindRegimeTab();
            else
                replaceWindow.SetReplaceRegimeTab();

            // Reapplied on every call, so the replace tab tracks the current isReadOnly value each
            // time the mode is switched.
            replaceWindow.DisableReplaceTab = isReadOnly;
        }


        /// <summary>
        /// Shared handler for the find and replace buttons. It resolves the catalogs manager for
        /// the selected tab, refuses grouped lists, and then either reuses the open search window
        /// or creates a new one bound to the active products grid.
        /// </summary>
        private void bFindAndReplace_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // The VSpecificationTabItem tab has no branch here, so it reaches the throwing else.
            FormatDTCatalogsManager catalogsManager = null;

            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                catalogsManager = (tabs.SelectedItem as VFormatDTTabItem).VFormatDTDocument.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                catalogsManager = (tabs.SelectedItem as VGoodsTSTabItem).VGoodsTSDocument.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VNomenclatureTabItem)
            {
                catalogsManager = (tabs.SelectedItem as VNomenclatureTabItem).VNomenclatureDocument.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VExpressDTTabItem)
            {
                catalogsManager = (tabs.SelectedItem as VExpressDTTabItem).VExpressDTDocument.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
            {
                catalogsManager = (tabs.SelectedItem as VPurchaseInvoiceTabItem).VPurchaseInvoiceDocument.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
            {
                catalogsManager = (tabs.SelectedItem as VPurchaseInvoicePTTabItem).VPurchaseInvoicePTDocument.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
            {
                catalogsManager = (tabs.SelectedItem as VExpenseInvoiceTabItem).VExpenseInvoiceDocument.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VFSReceiptTabItem)
            {
                catalogsManager = (tabs.SelectedItem as VFSReceiptTabItem).VFSReceipt.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                var tabItem = tabs.SelectedItem as VFSExpenseTabItem;

                // An FS expense tab can show either a FormatDT view or its own view. IsFormatDT
                // picks which view's catalogs manager is used.
                catalogsManager = tabItem.IsFormatDT 
                    ? tabItem.VFormatDT.formatDTCatalogsManager 
                    : tabItem.VFSExpense.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VCSReceiptTabItem)
            {
                catalogsManager = (tabs.SelectedItem as VCSReceiptTabItem).VCSReceipt.formatDTCatalogsManager;
            }
            else
            {
                throw new Exception("Не определен тип вкладки.");
            }

            // Checked before the grid lookup and before reusing an open window. A grouped list
            // therefore blocks the action and also leaves any existing search window where it is.
            if (IsGrouped())
            {
                DXMessageBox.Show(
                    WindowHelper.GetWindow(this),
                    "Поиск и Замена в сгруппированном списке не поддерживается.",
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            DevExpress.Xpf.Grid.GridControl grid = null;
            // The grid comes from the active products editor. If there is no editor, or its grid
            // is null, the method throws below.
            var productsEditor = GetActiveProductsEditor();

            if (productsEditor != null)
                grid = productsEditor.grid;
  
            if (grid == null) throw new Exception("Невозможно обнаружить область поиска!");

            // Only one search window exists at a time. Reusing it keeps the grid and catalogs
            // manager it was created with, so the values just resolved for the current tab are not
            // applied to it.
            if (replaceWindow != null)
            {
                replaceWindow.Activate();
                SetSearchWindowRegime(sender);
                return;
            }

            // The focused-cell rectangle stays visible only while the search window is open. The
            // Closed handler turns it off again.
            grid.View.ShowFocusedRectangle = true;

            replaceWindow = new SearchReplaceWindow(grid, catalogsManager)
            {
                Owner = WindowHelper.GetWindow(this)
            };

            // Clearing replaceWindow on close lets the next click build a new window. The lambda
            // captures this call's grid, so it resets the rectangle on the grid the window was
            // bound to.
            replaceWindow.Closed += (s, a) =>
            {
                grid.View.ShowFocusedRectangle = false;
                replaceWindow = null;
            };

            // Mode is set before Show so the window opens on the requested tab. Show is modeless,
            // so the handler returns while the window stays open.
            SetSearchWindowRegime(sender);

            replaceWindow.Show();
        }


        /// <summary>
        /// Saves the selected tab's document to a file. The Vsklad tab writes an .xc3 file through
        /// VskladContext; every other supported tab writes a .spec file through the matching
        /// Context save method.
        /// </summary>
        private void biSaveFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog openFileDlg;

            // The Vsklad branch has its own dialog and returns early. It closes mainMenu itself,
            // and only after a successful save, before showing the confirmation.
            if (tabs.SelectedItem is VskladGTDTabItem)
            {
                VskladGTDTabItem t = tabs.SelectedItem as VskladGTDTabItem;

                openFileDlg = new SaveFileDialog();
                openFileDlg.Filter = "*.xc3|*.xc3";

                // Here the dialog is given the owner window. The .spec branches call ShowDialog
                // without an owner.
                if (openFileDlg.ShowDialog(WindowHelper.GetWindow(this)) == true)
                {
                    BeginWaitCursor();
                    try
                    {
                        // If saving throws, the finally still restores the cursor, but the
                        // menu-close and success message below are skipped and the exception
                        // propagates.
                        VskladContext.SaveToFile(t.VskladGTD, openFileDlg.FileName);
                    }
                    finally
                    {
                        EndWaitCursor();
                    }

                    mainMenu.IsOpen = false;
                    MessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                return;
            }
            else
            {
                // One dialog with the .spec filter is shared by all remaining branches. Each
                // branch pre-fills the file name from its header's NumberView, so a NumberView of
                // 123 suggests 123.spec.
                openFileDlg = new SaveFileDialog
                {
                    Filter = "*.spec|*.spec"
                };
            
                if (tabs.SelectedItem is VSpecificationTabItem)
                {
                    VSpecificationTabItem t = tabs.SelectedItem as VSpecificationTabItem;

                    openFileDlg.FileName = $"{t.Specification.DocHeader.NumberView}.spec";
                    
                    // This branch shows no confirmation message after saving, unlike the other
                    // .spec branches.
                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveSpecificationFile(t.Specification, openFileDlg.FileName);
                            // The metric is incremented inside try after the save call, so a save
                            // that throws is not counted. Every .spec branch uses the same metric
                            // name whatever the document type.
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }
                    }
                }
                else if (tabs.SelectedItem is VFormatDTTabItem)
                {
                    VFormatDTTabItem t = tabs.SelectedItem as VFormatDTTabItem;
                    
                    openFileDlg.FileName = $"{t.FormatDT.DocHeader.NumberView}.spec";
                    
                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveFormatDtFile(t.FormatDT, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else if (tabs.SelectedItem is VGoodsTSTabItem)
                {
                    VGoodsTSTabItem t = tabs.SelectedItem as VGoodsTSTabItem;
                    
                    openFileDlg.FileName = $"{t.GoodsTS.DocHeader.NumberView}.spec";
                    
                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveGoodsTSFile(t.GoodsTS, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else if (tabs.SelectedItem is VNomenclatureTabItem)
                {
                    VNomenclatureTabItem t = tabs.SelectedItem as VNomenclatureTabItem;

                    // A nomenclature needs a non-blank description before saving. Null, empty or
                    // whitespace-only text blocks the save and moves focus to the description
                    // editor.
                    if (t.Nomenclature.Description == null || t.Nomenclature.Description.Trim().Length == 0)
                    {
                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Введите описание.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        t.VNomenclatureDocument.eDescription.Focus();
                        // Returning here also skips the final mainMenu.IsOpen = false, so the menu
                        // stays open while the user fills in the description.
                        return;
                    }

                    openFileDlg.FileName = $"{t.Nomenclature.DocHeader.NumberView}.spec";
                    
                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveNomenclatureFile(t.Nomenclature, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else if (tabs.SelectedItem is VExpressDTTabItem)
                {
                    VExpressDTTabItem t = tabs.SelectedItem as VExpressDTTabItem;
                    
                    // The express tab again reads its number from Header1.
                    openFileDlg.FileName = $"{t.ExpressDT.Header1.NumberView}.spec";
                    
                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveExpressDTFile(t.ExpressDT, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
                {
                    VPurchaseInvoiceTabItem t = tabs.SelectedItem as VPurchaseInvoiceTabItem;
                    
                    openFileDlg.FileName = $"{t.PurchaseInvoice.DocHeader.NumberView}.spec";
                    
                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SavePurchaseInvoiceFile(t.PurchaseInvoice, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
                {
                    VPurchaseInvoicePTTabItem t = tabs.SelectedItem as VPurchaseInvoicePTTabItem;
                    
                    openFileDlg.FileName = $"{t.PurchaseInvoicePT.DocHeader.NumberView}.spec";
                    
                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SavePurchaseInvoicePTFile(t.PurchaseInvoicePT, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
                {
                    VExpenseInvoiceTabItem t = tabs.SelectedItem as VExpenseInvoiceTabItem;

                    openFileDlg.FileName = $"{t.ExpenseInvoice.DocHeader.NumberView}.spec";

                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveExpenseInvoiceFile(t.ExpenseInvoice, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else if (tabs.SelectedItem is VFSReceiptTabItem)
                {
                    VFSReceiptTabItem t = tabs.SelectedItem as VFSReceiptTabItem;

                    openFileDlg.FileName = $"{t.FSReceipt.DocHeader.NumberView}.spec";

                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveFSReceiptFile(t.FSReceipt, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else if (tabs.SelectedItem is VFSExpenseTabItem)
                {
                    VFSExpenseTabItem t = tabs.SelectedItem as VFSExpenseTabItem;

                    // Unlike the product documents handler, which uses
                    // FSExpense.FormatDt.DocHeader, this branch names the file from
                    // FSExpense.DocHeader.
                    openFileDlg.FileName = $"{t.FSExpense.DocHeader.NumberView}.spec";

                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveFSExpenseFile(t.FSExpense, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else if (tabs.SelectedItem is VCSReceiptTabItem)
                {
                    VCSReceiptTabItem t = tabs.SelectedItem as VCSReceiptTabItem;

                    openFileDlg.FileName = $"{t.CSReceipt.DocHeader.NumberView}.spec";

                    if (openFileDlg.ShowDialog() == true)
                    {
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveCSReceiptFile(t.CSReceipt, openFileDlg.FileName);
                            Metrics.Inc("dalretro_save_spec_file");
                        }
                        finally
                        {
                            EndWaitCursor();
                        }

                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    // Any tab type without a branch throws before the menu is closed.
                    throw new Exception("Неопределен тип вкладки.");
                }
            }

            // Runs for every .spec branch whether the user saved or cancelled the dialog. The
            // Vsklad and missing-description paths have already returned before this line.
            mainMenu.IsOpen = false;
        }

        #endregion
    }
}
