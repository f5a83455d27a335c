/*
 * Handles the ribbon and main-menu commands that act on the selected document tab
 * (VskladGTDTabItem) and on the documents manager list. Most tab handlers first call
 * SaveFocusedElement and then take tabs.SelectedItem as a VskladGTDTabItem, throwing when another
 * tab type is active. Bulk edits are wrapped in BeginDataUpdate/EndDataUpdate on the products tree
 * or grid, with the wait cursor restored in a finally block. Cloud calls report failures through a
 * CloudErrorInfo, and IsResponseError selects which message is shown. Opening and copying follow
 * one order: optional cloud download, add a tab, close the documents manager, load the document
 * locally, then assign it to the tab.
 */
using System;

using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Data.Filtering;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;


using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Data.OleDb;



using DALRETRO.Domain;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.AppServices.Vsklad.DocumentsManager;
using DALRETROReports = DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Helpers;
using DALRETRO.Vsklad;
using DALRETRO.Vsklad.Reports;
using DALRETRO.Renneria.Reports;
using DALRETRO.Infrastructure.Logger;

namespace DALRETRO
{
	/// <summary>
	/// Interaction logic for VRibbon.xaml
	/// </summary>
	public partial class VRibbon : System.Windows.Controls.UserControl
	{
        #region Событие BarCheckItem.CheckedChanged - Фильтр по строкам

        /// <summary>
        /// Toggles the auto-filter row of the products tree to match the check state of
        /// bVskladFilter. The tree's filter row is shown only while IsChecked is exactly true; null
        /// and false both hide it.
        /// </summary>
        private void bVskladFilter_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            // Unlike most handlers here, a non-document tab is ignored silently instead of
            // throwing, since a check-state change can arrive whatever tab is active.
            if (gtdTabItem == null)
            {
                return;
            }

            // On uncheck, ClearAutoFilterRow runs before the row is hidden. On check, only
            // visibility changes, so nothing is cleared.
            if (bVskladFilter.IsChecked != true)
            {
                gtdTabItem.VskladGTDDocument.vProductsTree.ClearAutoFilterRow();
            }

            gtdTabItem.VskladGTDDocument.vProductsTree.view.ShowAutoFilterRow = bVskladFilter.IsChecked == true;
        }
        #endregion

        #region Событие BarCheckItem.ItemClick - Загрузка Invoice

        /// <summary>
        /// Opens the invoice import window for the active document and its products tree, then
        /// reallocates payments if the import requested a recalculation.
        /// </summary>
        private void bVskladMergeInvoice_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Same first step as the other tab handlers, run before any document data is read or
            // changed.
            SaveFocusedElement();

            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (gtdTabItem == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            Vsklad.MergeInvoice.ImportWindow importWindow = new Vsklad.MergeInvoice.ImportWindow(gtdTabItem.VskladGTD, gtdTabItem.VskladGTDDocument.vProductsTree.tree);
            importWindow.Owner = WindowHelper.GetWindow(this);
            // ShowDialog blocks, so the recalculation check below sees the window's final state
            // after it closes.
            importWindow.ShowDialog();

            //Проверим параметры перерасчета.
            if (importWindow.IsExistsCalcReplaceParameter())
            {
                // Runs only when the import window reports recalculation parameters. Otherwise
                // payments are left as they were.
                gtdTabItem.VskladGTDDocument.AllocatePayments(true, false);
            }
        }
        #endregion

        #region Событие BarCheckItem.ItemClick - Применить кол-во в килограммах

        /// <summary>
        /// Works on two tab types. A document tab goes through VskladContext.ApplyCostKG on its
        /// products tree, and a free-store receipt tab goes through Context.ApplyQuantityKG on its
        /// grid. Any other tab throws. Each branch asks for confirmation first, and choosing No
        /// does nothing.
        /// </summary>
        private void bApplyQuantityKG_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (gtdTabItem != null)
            {
                if (MessageBox.Show(WindowHelper.GetWindow(this), "Вы действительно хотите применить кол-во в килограммах?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) ==
                   MessageBoxResult.Yes)
                {
                    BeginWaitCursor();

                    // The tree is put into data-update mode so the bulk change does not refresh it
                    // row by row. The finally block always ends that mode and restores the cursor,
                    // even if ApplyCostKG throws.
                    gtdTabItem.VskladGTDDocument.vProductsTree.tree.BeginDataUpdate();
                    try
                    {
                        VskladContext.ApplyCostKG(gtdTabItem.VskladGTD);
                    }
                    finally
                    {
                        gtdTabItem.VskladGTDDocument.vProductsTree.tree.EndDataUpdate();

                        EndWaitCursor();
                    }
                }
            }
            else
            {
                Components.FreeStoreComponents.VFSReceiptTabItem fsReceiptGTDTabItem = tabs.SelectedItem as Components.FreeStoreComponents.VFSReceiptTabItem;
                if (fsReceiptGTDTabItem != null)
                {
                    if (MessageBox.Show(WindowHelper.GetWindow(this), "Вы действительно хотите применить кол-во в килограммах?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) ==
                        MessageBoxResult.Yes)
                    {
                        BeginWaitCursor();

                        // Same pattern as the document branch. After EndDataUpdate the grid also
                        // gets an explicit RefreshData so it shows the recalculated quantities.
                        fsReceiptGTDTabItem.VFSReceipt.vProductsEditor.grid.BeginDataUpdate();
                        try
                        {
                            Context.ApplyQuantityKG(fsReceiptGTDTabItem.FSReceipt);
                        }
                        finally
                        {
                            fsReceiptGTDTabItem.VFSReceipt.vProductsEditor.grid.EndDataUpdate();
                            fsReceiptGTDTabItem.VFSReceipt.vProductsEditor.grid.RefreshData();

                            EndWaitCursor();
                        }
                    }
                }
                else
                {
                    // Reached only when the selected tab is neither a document tab nor a receipt
                    // tab.
                    throw new Exception("Не определен тип вкладки");
                }
            }
        }
        #endregion

        #region Событие BarCheckItem.ItemClick - Применить методические указания

        /// <summary>
        /// Applies the unit rules to the active document through VskladContext.ApplyUnitsDT. It
        /// uses the same data-update and wait-cursor wrapping as the other bulk edits, with no
        /// confirmation prompt.
        /// </summary>
        private void bVskladUnitDT_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (gtdTabItem == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            BeginWaitCursor();

            gtdTabItem.VskladGTDDocument.vProductsTree.tree.BeginDataUpdate();
            try
            {
                VskladContext.ApplyUnitsDT(gtdTabItem.VskladGTD);
            }
            finally
            {
                gtdTabItem.VskladGTDDocument.vProductsTree.tree.EndDataUpdate();

                EndWaitCursor();
            }
        }

        #endregion

        #region Событие BarCheckItem.ItemClick - Добавить дополнительные расходы

        /// <summary>
        /// Adds another block of additional expenses to the active document. It stops early when
        /// VskladContext disallows it, or when no free expenses parameter remains.
        /// </summary>
        private void bVskladAddAdditionalExpenses_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (gtdTabItem == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            if (!VskladContext.AllowAddAdditionalExpenses(gtdTabItem.VskladGTD))
            {
                return;
            }

            string defaultName = VskladContext.GetDefaultNameForAddExpenses(gtdTabItem.VskladGTD);
            // A null result means no free parameter is available, and then nothing is shown. With
            // a value, the allocation window opens for that parameter, and the document's expenses
            // button is refreshed afterwards.
            var addExpensesType = VskladContext.GetFreeAdditionalExpensesParameter(gtdTabItem.VskladGTD);
            if (addExpensesType.HasValue)
            {
                gtdTabItem.VskladGTDDocument.vProductsTree.ShowAllocateAdditionalExpensesWindow(addExpensesType.Value, true);
                gtdTabItem.VskladGTDDocument.RefreshAddExpensesButton();
            }
        }
        #endregion

        #region Событие BarCheckItem.ItemClick - Объединить с КДТ

        /// <summary>
        /// Merges a declaration file chosen by the user into the active document. The flow is: pick
        /// the XML file, build an ImportKDTConfig from the user's settings, load and validate the
        /// file, ask for the graph options, import, then recalculate payments and totals.
        /// </summary>
        private void bVskladKDT_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (gtdTabItem == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Выберите файл ДТ, КДТ из Астана-1",
                Filter = "Файл ДТ, КДТ из Астана-1 (*.xml)|*.xml"
            };
            // A cancelled or closed dialog (false or null) ends the command with no changes.
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }

            string fileName = openFileDialog.FileName;


            // The config starts from the target document, the file path and the user's naming and
            // tax settings. The G and quantity flags are filled in later from the settings dialog.
            var cfg = new AppServices.Vsklad.ImportKDTConfig();
            cfg.Document = gtdTabItem.VskladGTD;
            cfg.KDTFileName = fileName;
            cfg.AddVinToName = Context.SessionManager.UserSettingsManager.VskladSettings.AddVinToName;
            cfg.AddCommercialName = Context.SessionManager.UserSettingsManager.VskladSettings.AddCommercialName;
            cfg.NotAddModelToName = Context.SessionManager.UserSettingsManager.VskladSettings.NotAddModelToName;
            cfg.SeparatorCommercialName = Context.SessionManager.UserSettingsManager.VskladSettings.SeparatorCommercialName;
            cfg.RateNDS = Context.SessionManager.UserSettingsManager.VskladSettings.RateNDS;
            
            AppServices.Vsklad.KDTLoader newKDTLoader = new AppServices.Vsklad.KDTLoader();
            // Only the file name, without its folder, is recorded as the source in the import
            // result.
            var fileImportResult = new AppServices.Vsklad.FileImportResult() {
                SourceFileName = Path.GetFileName(fileName)
            };
            AppServices.Vsklad.KDTValidateResult kdtValidateResult;
            // Loading and validation share one try. Any exception here shows the load error, is
            // logged with the application version, and ends the command before the document is
            // touched.
            try
            {
                // A false result means the file was not recognised as a declaration file, and only
                // a warning is shown.
                if (!newKDTLoader.LoadKDT(cfg, fileImportResult))
                {
                    DXMessageBox.Show(
                        this, 
                        "Выбранный файл, не является файлом ДТ, КДТ из Астана-1", 
                        "Внимание.",
                        MessageBoxButton.OK, 
                        MessageBoxImage.Warning);
                    return;
                }
                // Errors collected during loading are shown first. Then, if any exist, the user
                // must answer Yes to go on to validation.
                ShowVskladImportErrors(fileImportResult);

                if (fileImportResult.HasErrors && DXMessageBox.Show(this, "В файле обнаружены ошибки. Продолжить объединение с ДТ, КДТ?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }

                kdtValidateResult = newKDTLoader.Validate();
            }
            catch(Exception ex)
            {
                ShowVskladFileLoadError(fileImportResult, ex);
                FileLogger.GetLogger().LogException(ex, Context.GetVersion());
                return;
            }

            // Each validation failure shows its own warning and returns without importing. Success
            // is the only path that changes the document.
            switch (kdtValidateResult)
            {
                case AppServices.Vsklad.KDTValidateResult.ErrorRegNumber:
                    {
                        DXMessageBox.Show(this, "Регистрационный номер не соответствует ДТ.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    } // case...
                case AppServices.Vsklad.KDTValidateResult.ErrorGroupCount:
                    {
                        DXMessageBox.Show(this, "Количество товаров не соответствует ДТ.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    } // case...
                case AppServices.Vsklad.KDTValidateResult.ErrorGroupNum:
                    {
                        DXMessageBox.Show(this, "Порядок товаров не соответствует ДТ.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    } // case...
                case AppServices.Vsklad.KDTValidateResult.Success:
                    {
                        DALRETRO.Vsklad.ImportKDTSettings importKDTSettings = new DALRETRO.Vsklad.ImportKDTSettings();
                        importKDTSettings.Owner = WindowHelper.GetWindow(this);
                        // Cancelling the settings window skips the whole import, so the document
                        // stays as loaded.
                        if (importKDTSettings.ShowDialog() == true)
                        {
                            // The flags are set on the same cfg object that was passed to LoadKDT,
                            // and Import takes no arguments. Each flag is true only when its
                            // checkbox is checked, so an indeterminate box counts as false.
                            cfg.G33 = importKDTSettings.chkG33.IsChecked == true;
                            cfg.G35 = importKDTSettings.chkG35.IsChecked == true;
                            cfg.G42 = importKDTSettings.chkG42.IsChecked == true;
                            cfg.G45 = importKDTSettings.chkG45.IsChecked == true;
                            cfg.G47 = importKDTSettings.chkG47.IsChecked == true;
                            cfg.G311 = importKDTSettings.chkG311.IsChecked == true;
                            cfg.QtyAndUnit = importKDTSettings.chkQtyAndUnit.IsChecked == true;

                            this.Cursor = Cursors.Wait;
                            ThreadUtils.ProcessMessage();
                            try
                            {
                                // Import runs inside data-update mode on the tree. The finally
                                // block ends it and resets the cursor even when Import throws,
                                // though the exception still propagates.
                                gtdTabItem.VskladGTDDocument.vProductsTree.tree.BeginDataUpdate();

                                newKDTLoader.Import();
                                // The metric key depends on whether the loaded file turned out to
                                // be a KDT or a plain DT.
                                if (newKDTLoader.isKDT)
                                {
                                    Metrics.Inc("cost_merge_kdt_astana1");
                                }
                                else
                                {
                                    Metrics.Inc("cost_merge_dt_astana1");
                                }

                            }
                            finally
                            {
                                gtdTabItem.VskladGTDDocument.vProductsTree.tree.EndDataUpdate();

                                this.Cursor = Cursors.Arrow;
                            }

                            
                            // These steps run only after Import returns normally. Payments are
                            // reallocated, automatic calculation is started, and the total customs
                            // cost box is refreshed from the merged document.
                            gtdTabItem.VskladGTDDocument.AllocatePayments(true, false);


                            gtdTabItem.VskladGTDDocument.gbCalc.StartAvtoCalc();
                            // A null TotalCustCost shows an empty box instead of a number.
                            gtdTabItem.VskladGTDDocument.tbTotalCustCost.Text = (gtdTabItem.VskladGTD.TotalCustCost != null) ? gtdTabItem.VskladGTD.TotalCustCost.Value.ToString() : "";
                        }
                        break;
                    } // case...
                default:
                    // Guards against a validation result this switch does not handle.
                    throw new Exception("Неизвестный результат проверки.");

            } // switch...

        }
        #endregion

        #region Событие BarCheckItem.ItemClick - Расчет

        /// <summary>
        /// Opens the report templates window for the active document, but only after payments and
        /// the error messages pass their checks.
        /// </summary>
        private void bCreateReport1_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (gtdTabItem == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            // Either validation can stop the command, and each check is run in this order.
            if (!gtdTabItem.VskladGTDDocument.ValidatePayments())
            {
                return;
            }

            if (!gtdTabItem.VskladGTDDocument.ValidateMessageErrors())
            {
                return;
            }


            // The second argument is true only when an errors counter exists and holds at least
            // one error. For example, an ErrorsCount of 3 passes true, and a missing counter
            // passes false.
            Window window = new ReportTemplatesWindow(gtdTabItem.VskladGTD, gtdTabItem.VskladGTDDocument.errorsCounter != null && gtdTabItem.VskladGTDDocument.errorsCounter.ErrorsCount > 0);
            window.Owner = WindowHelper.GetWindow(this);
            window.ShowDialog();
        }
        #endregion

        #region Событие BarCheckItem.ItemClick - Выгрузить структуру

        /// <summary>
        /// Exports the active document to an XML file chosen by the user through
        /// ReportsContext.Export1C.
        /// </summary>
        private void bStructureReport_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (gtdTabItem == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "*.xml|*.xml";
            // The dialog is owned by the ribbon's window, and anything other than true cancels the
            // export.
            if (saveFileDialog.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                this.Cursor = Cursors.Wait;
                ThreadUtils.ProcessMessage();
                try
                {
                    DALRETROReports.ReportsContext.Export1C(gtdTabItem.VskladGTD, saveFileDialog.FileName);
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }
                // The success message appears only when Export1C returned normally. An exception
                // skips it after the finally block restores the cursor.
                MessageBox.Show(WindowHelper.GetWindow(this), "Файл успешно сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        #endregion

        #region Событие BarCheckItem.ItemClick - Выгрузить продукты

        /// <summary>
        /// Opens the products database report for the active document.
        /// </summary>
        private void bCustomsDeclarationReport_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (gtdTabItem == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            DoProductsDBReport(gtdTabItem.VskladGTD);
        }
        #endregion

        /// <summary>
        /// Builds and shows the report settings window for the given document. The document must
        /// first be saved if it has changes, and the user can decline.
        /// </summary>
        private void DoProductsDBReport(Document document)
        {
            // A false result stops the report, so the builder never works from unsaved data.
            if (!SaveVskladGTDIfChanged(document))
            {
                return;
            }

            this.Cursor = Cursors.Wait;
            ThreadUtils.ProcessMessage();
            DALRETROReports.ProductsDBReportBuilder productsDBReportBuilder;
            try
            {
                // Only the builder construction runs under the wait cursor, and the cursor is
                // reset even if the constructor throws.
                productsDBReportBuilder = new DALRETROReports.ProductsDBReportBuilder(document.DocumentType);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }

            ReportSettingsWindow reportSettingsWindow = new ReportSettingsWindow(productsDBReportBuilder, document);
            reportSettingsWindow.Owner = WindowHelper.GetWindow(this);

            // The window's customs post, consignor and consignee lists are filled from the builder
            // before it is shown modally.
            reportSettingsWindow.ShowCustomsPost(productsDBReportBuilder.GetCustomsPost());
            reportSettingsWindow.ShowConsignor(productsDBReportBuilder.GetConsignors());
            reportSettingsWindow.ShowConsignee(productsDBReportBuilder.GetConsignees());
            reportSettingsWindow.ShowDialog();
        }

        #region Событие BarCheckItem.ItemClick - Сохранить спецификацию

        private void bSaveVskladGTD_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveVskladGTD();
        }

        #endregion

        #region Событие BarCheckItem.ItemClick - Сохранить файл ДТ, КДТ из Астана-1

        /// <summary>
        /// Reuses the file-save click handler, passing null for both sender and event args.
        /// </summary>
        private void bSaveVskladGTDFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            biSaveFile_Click(null, null);
        }
        #endregion

        /// <summary>
        /// Closes the main menu before saving, so the menu is not left open over any dialogs the
        /// save may show.
        /// </summary>
        private void biSaveVskladGTD_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            SaveVskladGTD();
        }

        /// <summary>
        /// Moves the active document to the trash after the user confirms, then closes its tab. A
        /// cloud error keeps the tab open.
        /// </summary>
        private void biDeleteVskladGTD_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;

            SaveFocusedElement();

            VskladGTDTabItem gtdTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (gtdTabItem == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            Window window = WindowHelper.GetWindow(this);


            if (DXMessageBox.Show(window, "Вы действительно хотите удалить документ?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // A fresh CloudErrorInfo collects any failure from DocumentToTrash, which reports
                // through it and is checked after the cursor is restored.
                AppServices.Vsklad.DocumentsManager.CloudErrorInfo cloudErrorInfo = new AppServices.Vsklad.DocumentsManager.CloudErrorInfo();

                BeginWaitCursor();
                try
                {
                    AppServices.Vsklad.DocumentsManager.DocumentsManagerContext.DocumentToTrash(gtdTabItem.VskladGTD.ID, cloudErrorInfo);
                }
                finally
                {
                    EndWaitCursor();
                }

                if (cloudErrorInfo.IsError)
                {
                    string message;
                    // A response error and other failures (such as no connection) get different
                    // messages. Both are passed to CloudErrorWindow with the raw error text.
                    if (cloudErrorInfo.IsResponseError)
                    {
                        message = "Невозможно удалить документ в облачном хранилище. Произошла ошибка.";
                    }
                    else
                    {
                        message = "Во время удаления документа в облачном хранилище произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Попробуйте позже.";
                    }

                    CloudErrorWindow.Show(window, message, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError);
                    return;
                }

                // The changed flag is cleared before closing, so CloseVskladGTD treats the trashed
                // document as having no unsaved edits.
                gtdTabItem.VskladGTD.IsChanged = false;
                CloseVskladGTD();
            }
        }

        /// <summary>
        /// Trashes the document selected in the documents manager after confirmation. It then
        /// refreshes the list and closes any open tab showing that document.
        /// </summary>
        private void vDocumentsManager_ButtonDeleteVskladGTD(object sender, System.EventArgs e)
        {
            DocInfo docInfo = (DocInfo)vDocumentsManager.SelectedDocument;

            Window window = WindowHelper.GetWindow(this);

            if (DXMessageBox.Show(window, "Вы действительно хотите удалить выбранный документ?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                AppServices.Vsklad.DocumentsManager.CloudErrorInfo cloudErrorInfo = new AppServices.Vsklad.DocumentsManager.CloudErrorInfo();

                BeginWaitCursor();
                try
                {
                    AppServices.Vsklad.DocumentsManager.DocumentsManagerContext.DocumentToTrash(docInfo.ID, cloudErrorInfo);
                }
                finally
                {
                    EndWaitCursor();
                }

                if (cloudErrorInfo.IsError)
                {
                    string message;
                    if (cloudErrorInfo.IsResponseError)
                    {
                        message = "Невозможно удалить документ в облачном хранилище. Произошла ошибка.";
                    }
                    else
                    {
                        message = "Во время удаления документа в облачном хранилище произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Попробуйте позже.";
                    }

                    CloudErrorWindow.Show(window, message, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError);
                    return;
                }

                // The manager list is refreshed only after a successful trash. On a cloud error
                // the method returns above with the list unchanged.
                vDocumentsManager.RefreshVskladGTDBackground();

                // Only the first tab whose document ID matches is closed. Its changed flag is
                // cleared first so the close does not treat it as unsaved.
                foreach (DXTabItem tabItem in tabs.Items)
                {
                    if (tabItem is VskladGTDTabItem)
                    {
                        if (((VskladGTDTabItem)tabItem).VskladGTD.ID.Equals(docInfo.ID))
                        {
                            ((VskladGTDTabItem)tabItem).VskladGTD.IsChanged = false;
                            ((VskladGTDTabItem)tabItem).CloseTab();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a copy of a listed document under registry numbers the user enters. The source
        /// is loaded, given the new numbers and fresh identifiers, and saved, then shown in a new
        /// tab.
        /// </summary>
        private void CreateVskladGTDCopy(DocInfo docInfo)
        {
            // Указываем заготовку для ДТ.
            DTInfo dtInfo = new DTInfo();
            dtInfo.DocumentType = docInfo.DocumentType;
            dtInfo.GtdRegistryNumber1 = docInfo.GtdRegistryNumber1;
            // The source's second registry part is nullable. A null value becomes the default of
            // its type in the template.
            dtInfo.GtdRegistryNumber2 = docInfo.GtdRegistryNumber2.GetValueOrDefault();
            dtInfo.GtdRegistryNumber3 = docInfo.GtdRegistryNumber3;
            dtInfo.CorrectionNumber = docInfo.CorrectionNumber;
            // Joins the procedure and mode codes with a dash. For example, procedure "IM" and mode
            // "40" give "IM-40".
            dtInfo.Proc = string.Format("{0}-{1}", docInfo.CustomsProcedure, docInfo.CustomsModeCode);
            dtInfo.TotalCustomsCost = docInfo.TotalCustCost;
            dtInfo.Currency = docInfo.ContractCurrencyCode;
            dtInfo.Comment = docInfo.DTComment;
            dtInfo.Consignor = docInfo.Consignor;
            dtInfo.Consignee = docInfo.Consignee;

            bool isRewrite = false;
            InputGtdRegistryNumberWindow inputGtdRegistryNumberWindow = new InputGtdRegistryNumberWindow(dtInfo);
            inputGtdRegistryNumberWindow.Owner = WindowHelper.GetWindow(this);
            // Cancelling the registry number window ends the copy before anything is downloaded or
            // saved.
            if (inputGtdRegistryNumberWindow.ShowDialog() != true)
            {
                return;
            }

            // IsRewrite is read only after the window was confirmed. When set, an existing
            // document with the new registry numbers is deleted before the copy is saved.
            isRewrite = inputGtdRegistryNumberWindow.IsRewrite;
            

            // With cloud sync on and the source held in the cloud, the source is first downloaded
            // through SaveDocumentFromCloud, so the local load below follows that download.
            if (Context.SessionManager.UserSettingsManager.VskladSettings.SyncCloudEnabled && docInfo.SyncDocStatus == (int)Domain.Enum.SyncStatus.Cloud)
            {
                AppServices.Vsklad.DocumentsManager.CloudErrorInfo cloudErrorInfo = new AppServices.Vsklad.DocumentsManager.CloudErrorInfo();

                BeginWaitCursor();
                try
                {
                    AppServices.Vsklad.DocumentsManager.DocumentsManagerContext.SaveDocumentFromCloud(docInfo.ID, cloudErrorInfo);
                }
                finally
                {
                    EndWaitCursor();
                }

                if (cloudErrorInfo.IsError)
                {
                    string message;
                    if (cloudErrorInfo.IsResponseError)
                    {
                        message = "Невозможно загрузить документ из облачного хранилища. Произошла ошибка.";
                    }
                    else
                    {
                        message = "Во время загрузки документа из облачного хранилища произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Попробуйте позже.";
                    }

                    CloudErrorWindow.Show(WindowHelper.GetWindow(this), message, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError);
                    return;
                }
            }

            // The tab is added and the manager closed before loading, and the loaded document is
            // assigned to the tab only after the wait cursor ends.
            VskladGTDTabItem gtdTabItem = AddVskladGTDTabItem();
            CloseDocumentsManager();
            mainMenu.IsOpen = false;

            BeginWaitCursor();
            Document document;
            try
            {
                document = VskladDataContext.LoadDocument(docInfo.ID);
                if (isRewrite)
                {
                    // The existing document is looked up by the license BIN, all three registry
                    // parts and the correction number of the new numbers, not the source's, and
                    // deleted. This happens after the source is loaded.
                    VskladDataContext.DeleteDocumentByID(VskladDataContext.GetIdByGtdRegistryNumber(Info.LicContext.LicenseData.BIN, dtInfo.GtdRegistryNumber1, dtInfo.GtdRegistryNumber2, dtInfo.GtdRegistryNumber3, dtInfo.CorrectionNumber));
                }

                document.GtdRegistryNumber1 = dtInfo.GtdRegistryNumber1;
                document.GtdRegistryNumber2 = dtInfo.GtdRegistryNumber2;
                document.GtdRegistryNumber3 = dtInfo.GtdRegistryNumber3;
                document.CorrectionNumber = dtInfo.CorrectionNumber;

                // The document ID is cleared and each product gets a new Guid, so the saved copy
                // does not reuse the source's identifiers.
                document.ID = Guid.Empty;
                foreach (Product product in document.Products)
                {
                    product.ID = Guid.NewGuid();
                }
                VskladDataContext.SaveDocument(document);

                this.Cursor = Cursors.Arrow;

                Metrics.Inc("cost_copy_doc");
            }
            finally
            {
                EndWaitCursor();
            }
            gtdTabItem.VskladGTD = document;
        }

        /// <summary>
        /// Opens the document selected in the documents manager. If a tab already shows it, that
        /// tab is selected instead. Otherwise the cloud state is checked as sync settings require,
        /// and the document is loaded into a new tab.
        /// </summary>
        private void vDocumentsManager_ButtonOpenVskladGTDClick(object sender, EventArgs e)
        {
            // Tabs are matched by document ID. A match only switches tabs and closes the manager
            // and menu, with no reload.
            foreach (DXTabItem tabItem in tabs.Items)
            {
                if (tabItem is VskladGTDTabItem)
                {
                    if (((VskladGTDTabItem)tabItem).VskladGTD.ID.Equals(((DocInfo)vDocumentsManager.SelectedDocument).ID))
                    {
                        CloseDocumentsManager();
                        tabs.SelectedItem = tabItem;
                        mainMenu.IsOpen = false;
                        return;
                    }
                }
            }

            DocInfo docInfo = (DocInfo)vDocumentsManager.SelectedDocument;

            AppServices.Vsklad.DocumentsManager.CloudErrorInfo cloudErrorInfo = new AppServices.Vsklad.DocumentsManager.CloudErrorInfo();
            // With cloud sync off, both status checks are skipped and the local copy is loaded
            // directly.
            if (Context.SessionManager.UserSettingsManager.VskladSettings.SyncCloudEnabled)
            {
                // A document held only in the cloud must be downloaded first. Any download error
                // aborts the open, because no usable local copy is assumed here.
                if (docInfo.SyncDocStatus == (int)Domain.Enum.SyncStatus.Cloud)
                {
                    BeginWaitCursor();
                    try
                    {
                        AppServices.Vsklad.DocumentsManager.DocumentsManagerContext.SaveDocumentFromCloud(docInfo.ID, cloudErrorInfo);
                    }
                    finally
                    {
                        EndWaitCursor();
                    }

                    if (cloudErrorInfo.IsError)
                    {
                        string message;
                        if (cloudErrorInfo.IsResponseError)
                        {
                            message = "Невозможно загрузить документ из облачного хранилища. Произошла ошибка.";
                        }
                        else
                        {
                            message = "Во время загрузки документа из облачного хранилища произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Попробуйте позже.";
                        }

                        CloudErrorWindow.Show(WindowHelper.GetWindow(this), message, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError);
                        return;
                    }
                }

                // For a document that is not synced, the cloud is asked for the current document
                // ID by registry numbers and for its latest revision. Both calls share one
                // CloudErrorInfo, so a failure in either is caught by the single check below.
                if (docInfo.SyncDocStatus == (int)Domain.Enum.SyncStatus.NotSync)
                {
                    AppServices.Vsklad.CloudModels.RevisionDescription revisionDescription;

                    BeginWaitCursor();
                    Guid documentActualId;
                    try
                    {
                        documentActualId = AppServices.Vsklad.DocumentsManager.DocumentsManagerContext.GetDocumentIdByRegistryNumber(docInfo.GtdRegistryNumber1, docInfo.GtdRegistryNumber2, docInfo.GtdRegistryNumber3, docInfo.CorrectionNumber, cloudErrorInfo);
                        revisionDescription = AppServices.Vsklad.DocumentsManager.DocumentsManagerContext.GetActualRevision(documentActualId, cloudErrorInfo);
                    }
                    finally
                    {
                        EndWaitCursor();
                    }

                    if (cloudErrorInfo.IsError)
                    {
                        string message;
                        if (cloudErrorInfo.IsResponseError)
                        {
                            message = "Невозможно проверить новую версию документа в облачном хранилище. Произошла ошибка. Будет открыта локальная версия документа.";
                        }
                        else
                        {
                            message = "Во время проверки новой версии документа в облачном хранилище произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Будет открыта локальная версия документа.";
                        }

                        // Unlike the other cloud errors in this file, this one does not return, so
                        // the local copy is opened below without the conflict dialog.
                        CloudErrorWindow.Show(WindowHelper.GetWindow(this), message, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError);
                    }
                    else
                    {
                        DocumentConfilcWindow confilcWindow = new DocumentConfilcWindow(DALRETRO.AppServices.Cloud.DocumentConflictType.NewVersionExist, AppServices.Utils.DateTimeHelper.DateTimeToLocalString(revisionDescription.RevisionDate, revisionDescription.Num), revisionDescription.WorkPlace, revisionDescription.RevisionComment);
                        // This dialog is shown only when the revision check succeeded, so
                        // revisionDescription and documentActualId are both valid here.
                        confilcWindow.Owner = WindowHelper.GetWindow(this);
                        // Closing the conflict window without confirming it returns without
                        // opening anything.
                        if (confilcWindow.ShowDialog() == true)
                        {
                            // Event1 downloads the cloud revision. When the cloud ID differs from
                            // the local one, the download is told the local ID, and docInfo.ID is
                            // switched so the load below uses the cloud ID.
                            if (confilcWindow.ConflictResultType == DALRETRO.AppServices.Cloud.ConflictResultType.Event1)
                            {
                                BeginWaitCursor();
                                try
                                {
                                    if (documentActualId != docInfo.ID)
                                    {
                                        AppServices.Vsklad.DocumentsManager.DocumentsManagerContext.SaveDocumentFromCloud(documentActualId, cloudErrorInfo, docInfo.ID);
                                        docInfo.ID = documentActualId;
                                    }
                                    else
                                    {
                                            AppServices.Vsklad.DocumentsManager.DocumentsManagerContext.SaveDocumentFromCloud(docInfo.ID, cloudErrorInfo);
                                    }
                                }
                                finally
                                {
                                    EndWaitCursor();
                                }

                                // A failed download shows a message but does not return, so the
                                // load below still runs with whatever ID docInfo holds at this
                                // point.
                                if (cloudErrorInfo.IsError)
                                {
                                    string message;
                                    if (cloudErrorInfo.IsResponseError)
                                    {
                                        message = "Невозможно загрузить документ из облачного хранилища. Произошла ошибка. Будет открыта локальная версия документа.";
                                    }
                                    else
                                    {
                                        message = "Во время загрузки документа из облачного хранилища произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Будет открыта локальная версия документа.";
                                    }

                                    CloudErrorWindow.Show(WindowHelper.GetWindow(this), message, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError);
                                }
                            }
                            else if (confilcWindow.ConflictResultType == DALRETRO.AppServices.Cloud.ConflictResultType.Event2)
                            {
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }

            // All surviving paths reach here, where a new tab is added, the manager and menu are
            // closed, and the document is loaded under docInfo.ID.
            VskladGTDTabItem gtdTabItem = AddVskladGTDTabItem();
            CloseDocumentsManager();
            mainMenu.IsOpen = false;

            BeginWaitCursor();
            Document document;
            try
            {
                document = VskladDataContext.LoadDocument(docInfo.ID);
            }
            finally
            {
                EndWaitCursor();
            }
            // The document is assigned only after loading finishes and the wait cursor ends. If
            // LoadDocument throws, the assignment is skipped.
            gtdTabItem.VskladGTD = document;
        }

	}
}
