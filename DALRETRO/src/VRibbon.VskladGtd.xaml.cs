/*
 * Imports customs-declaration and specification files into a new document tab, and runs the ribbon
 * commands that act on the document in the selected tab. An import takes the file path from the
 * sender or a dialog and picks a branch by extension; the branch parses the file into an XDocument
 * and a DTInfo. The user then confirms the registry number, and the document is saved by one of
 * two paths, opened in a new tab and counted in metrics. Errors and warnings gather in one
 * FileImportResult, which is logged and shown in an error window. The other handlers work on the
 * selected VskladGTDTabItem: some throw if another tab is active, others just return.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Microsoft.Win32;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

using DALRETRO.Info;

using DALRETRO.Infrastructure.Logger;

using DALRETRO.AppServices;
using DALRETRO.AppServices.Vsklad;
using DocumentsManager = DALRETRO.AppServices.Vsklad.DocumentsManager;

using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Domain.Enum.Vsklad;
using DALRETRO.Domain.Enum;

using DALRETRO.Helpers;

using DALRETRO.Vsklad;


namespace DALRETRO
{
    public partial class VRibbon : UserControl
    {
        // загрузка спецификации из файла
        private void vCreate_ButtonCreateVskladGTDFromFileClick(
            object sender, EventArgs e)
        {
            // The path comes from the sender when the handler is called with a string, so the
            // dialog is skipped; otherwise the user picks the file in the dialog.
            string file;
            if (sender is string)
            {
                file = sender as string;
            }
            else
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Title = "Выберите файл для загрузки";
                // The first filter entry covers all four extensions, and the filter the user picks
                // does not matter afterwards, because the branch is chosen only by
                // GetBrokerFileExtension on the file name.
                ofd.Filter = "Все файлы по импорту (*.sbuh;*.xc3;*.xml;*.xd3)|*.sbuh;*.xc3;*.xml;*.xd3"
                           + "|Отчет бухгалтера (*.sbuh;*.xc3)|*.sbuh;*.xc3"
                           + "|Электронная копия ДТ, КДТ (*.xml)|*.xml"
                           + "|Файл ДТ (*.xd3)|*.xd3";

                if (ofd.ShowDialog() != true)
                {
                    return;
                }
                file = ofd.FileName;
            }
            // Each case below fills the locals that follow; any value not handled by a case leaves
            // dt null and ends as "template not found".
            BrokerFileExtension extension = VskladContext.GetBrokerFileExtension(file);
            XDocument xdoc = null;
            DTInfo dt = null;
            // isSbuh chooses the save path later: true goes through SaveSbuh, false builds the
            // document from the XDocument and saves it directly.
            bool isSbuh = false;
            string metricName = "";
            // Set to true only for a .sbuh file whose root is ESADout_CU; every other branch
            // leaves it false, which can trigger the full-name warning further down.
            bool hasFullDescription = false;
            // Collects the conversion notes, load errors and save warnings for this file; it is
            // shown once at the end, or earlier by the error helpers when the import stops.
            var importResult = new FileImportResult { SourceFileName = Path.GetFileName(file) };
            
            string title;
            string msg;
            switch (extension)
            {
                case BrokerFileExtension.Xd3:
                    BeginWaitCursor();
                    try
                    {
                        // An .xd3 file is first transformed into an electronic-copy XDocument, and
                        // DTInfo is read from that result.
                        xdoc = TransformXD3ToElCopy.Transform(file);
                        dt = VskladContext.GetDTInfo(xdoc);
                    }
                    catch (Exception exception)
                    {
                        // The error helper adds a LoadError entry and shows the errors window; the
                        // exception is then written to the file log, and the method returns with
                        // nothing saved.
                        ShowVskladFileLoadError(importResult, exception);

                        FileLogger.GetLogger().LogException(exception, Context.GetVersion());
                        return;
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the return inside the catch,
                        // so the wait cursor never stays on after a failure.
                        EndWaitCursor();
                    }
                    isSbuh = true;
                    metricName = "cost_load_xd3";
                    break;
                case BrokerFileExtension.Xml:
                    BeginWaitCursor();
                    try
                    {
                        xdoc = VskladContext.LoadXDocumentFromFile(file);
                        // Only a declaration that the converter recognises is rewritten; any other
                        // XML continues unchanged to the root-name check below.
                        if (TemplateXform.Converter.IsKedenGoodsDeclaration(xdoc))
                        {
                            var report = new TemplateXform.ConversionReport();
                            try
                            {
                                // The converter replaces xdoc with its output and records notes in
                                // the report as it works.
                                xdoc = TemplateXform.Converter.Convert(xdoc, report);
                            }
                            finally
                            {
                                // Mapping sits in a finally, so notes gathered before a conversion
                                // failure still reach importResult, and then the error window,
                                // through the outer catch.
                                ConversionReportMapper.Map(report, importResult);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        ShowVskladFileLoadError(importResult, exception);

                        FileLogger.GetLogger().LogException(exception, Context.GetVersion());
                        return;
                    }
                    finally
                    {
                        EndWaitCursor();
                    }
                    // Root names are compared without case: KDTout_CU marks a KDT copy, ESADout_CU
                    // a DT copy. For example, a root of "esadout_cu" passes as a DT copy, while
                    // "Root" or a null document is reported as unknown.
                    bool isKDT = xdoc != null && xdoc.Root != null
                        && string.Compare(xdoc.Root.Name.LocalName, "KDTout_CU", StringComparison.OrdinalIgnoreCase) == 0;
                    bool isUnknown = xdoc == null || xdoc.Root == null || (
                        string.Compare(xdoc.Root.Name.LocalName, "ESADout_CU", StringComparison.OrdinalIgnoreCase) != 0
                        && !isKDT
                    );
                    if (isUnknown)
                    {
                        // Reports the root's name and namespace as a TemplateNotFound error and
                        // shows the errors window.
                        ShowVskladTemplateNotFound(file, xdoc, importResult);
                        return;
                    }

                    if (isKDT)
                    {
                        metricName = "cost_load_kdt_xml";
                        title = "Продолжить загрузку электронной копии вместо Отчета бухгалтера?";
                        msg = "Вы собираетесь загрузить электронную копию КДТ, вместо отчета бухгалтера."
                            + "\n"
                            + "В данном файле могут не содержаться все необходимые сведения для"
                            + "\n"
                            + "распределения платежей. Рекомендуем использовать \"Отчет бухгалтера\".";
                    }
                    else
                    {
                        metricName = "cost_load_dt_xml";
                        title = "Продолжить загрузку электронной копии вместо Отчета бухгалтера?";
                        msg = "Вы собираетесь загрузить электронную копию ДТ, вместо отчета бухгалтера."
                            + "\n"
                            + "В данном файле могут не содержаться все необходимые сведения для"
                            + "\n"
                            + "распределения платежей. Рекомендуем использовать \"Отчет бухгалтера\".";
                    }
                    // Only an explicit Yes continues; No or closing the box ends the import before
                    // anything is read from the file or saved.
                    if (MessageBox.Show(WindowHelper.GetWindow(this), msg, title, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // DTInfo is read here, after the confirmation and outside the wait-cursor
                    // block; both XML kinds then take the SaveSbuh path.
                    try
                    {
                        dt = VskladContext.GetDTInfo(xdoc);
                    }
                    catch (Exception exception)
                    {
                        ShowVskladFileLoadError(importResult, exception);

                        FileLogger.GetLogger().LogException(exception, Context.GetVersion());
                        return;
                    }
                    isSbuh = true;
                    break;
                case BrokerFileExtension.Sbuh:
                    BeginWaitCursor();
                    try
                    {
                        xdoc = VskladContext.LoadXDocumentFromFile(file);
                        // A .sbuh file whose root is not ESADout_CU leaves dt null, so it ends at
                        // the template-not-found check below instead of failing here.
                        if (xdoc.Root != null
                            && string.Compare(xdoc.Root.Name.LocalName, "ESADout_CU", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            isSbuh = true;
                            metricName = "cost_load_sbuh";
                            dt = VskladContext.GetDTInfo(xdoc);
                            hasFullDescription = true;
                        }
                    }
                    catch (Exception exception)
                    {
                        ShowVskladFileLoadError(importResult, exception);

                        FileLogger.GetLogger().LogException(exception, Context.GetVersion());
                        return;
                    }
                    finally
                    {
                        EndWaitCursor();
                    }
                    break;
                case BrokerFileExtension.Xc3:
                    BeginWaitCursor();
                    try
                    {
                        xdoc = VskladContext.LoadXDocumentFromFile(file);
                        // An .xc3 file must have a root named "Root"; it is the only branch that
                        // sets isSbuh to false.
                        if (xdoc.Root != null
                            && string.Compare(xdoc.Root.Name.LocalName, "Root", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            isSbuh = false;
                            metricName = "cost_load_xc3";
                            dt = VskladContext.GetDTInfo(xdoc);
                        }
                    }
                    catch (Exception exception)
                    {
                        ShowVskladFileLoadError(importResult, exception);

                        FileLogger.GetLogger().LogException(exception, Context.GetVersion());
                        return;
                    }
                    finally
                    {
                        EndWaitCursor();
                    }
                    break;
                case BrokerFileExtension.Unsupported:
                    MessageBox.Show(WindowHelper.GetWindow(this), "Выбранный файл не поддерживается.",
                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
            }

            // dt is null when an .sbuh or .xc3 root did not match, or when the extension fell
            // through every case.
            if (dt==null)
            {
                ShowVskladTemplateNotFound(file, xdoc, importResult);
                return;
            }
            else if (dt.DocumentType == VskladDocumentType.Export)
            {
                // Export declarations are refused here, since this import creates only import
                // documents.
                MessageBox.Show(WindowHelper.GetWindow(this), "Выбранный файл не является документом «Поступление по импорту (ДТ/ГТД)».",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The registry and correction numbers read from dt after this dialog are used as the
            // document's identity in both save paths; Cancel ends the import.
            Window window = new DALRETRO.Vsklad.InputGtdRegistryNumberWindow(dt);
            window.Owner = WindowHelper.GetWindow(this);
            if (window.ShowDialog() != true)
            {
                return;
            }

            // Only a file without full descriptions triggers the prompt, and only when the setting
            // is on; answering No stops the import.
            if (Context.SessionManager.UserSettingsManager.VskladSettings.AddFullDescriptionToNameAuto && !hasFullDescription)
            {
                if (DXMessageBox.Show("В файле, который вы загружаете отсутствуют данные по полному наименованию автомобиля." +
                                      "\r\n" +
                                      "Полное наименование присутствует в только отчете бухгалтеру." +
                                      "\r\n" +
                                      "Наименование будет формироваться без учета настройки \"Добавить полное наименование для автомобиля\"." +
                                      "\r\n" +
                                      "Продолжить?",
                                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // loading
            try
            {
                // Called for its effect on xdoc before either save path reads it; a failure here
                // is reported as a load error.
                SbuhLoader.TransformFSMultipleRatesToSingleRate(xdoc);
            }
            catch (Exception exception)
            {
                ShowVskladFileLoadError(importResult, exception);

                FileLogger.GetLogger().LogException(exception, Context.GetVersion());
                return;
            }
            // The wait cursor covers saving, tab creation, metrics and the name-length dialogs,
            // and the finally turns it off on every exit.
            BeginWaitCursor();
            try
            {
                Document document = null;
                int dtProductsCount;
                if (isSbuh)
                {
                    try
                    {
                        // importResult is passed in so the save can add its own warnings, which
                        // are shown at the end of a successful import.
                        document = VskladContext.SaveSbuh(dt.GtdRegistryNumber1, dt.GtdRegistryNumber2,
                            dt.GtdRegistryNumber3, dt.CorrectionNumber, xdoc, null, importResult);
                    }
                    catch (Exception exception)
                    {
                        ShowVskladFileLoadError(importResult, exception);

                        FileLogger.GetLogger().LogException(exception, Context.GetVersion());
                        return;
                    }

                    // Only products of type DTProduct are counted; the count picks the size bucket
                    // for the metrics below.
                    dtProductsCount = document.Products.Count(
                        product => product.ProductType == VskladProductType.DTProduct
                    );
                }
                else
                {
                    try
                    { 
                        // On the .xc3 path, the registry and correction numbers in the document
                        // are overwritten with those from dt. A document of Unknown type becomes a
                        // Purchase.
                        document = VskladContext.LoadFromXDocument(xdoc);
                        document.GtdRegistryNumber1 = dt.GtdRegistryNumber1;
                        document.GtdRegistryNumber2 = dt.GtdRegistryNumber2;
                        document.GtdRegistryNumber3 = dt.GtdRegistryNumber3;
                        document.CorrectionNumber = dt.CorrectionNumber;
                        if (document.DocumentType == VskladDocumentType.Unknown)
                        {
                            document.DocumentType = VskladDocumentType.Purchase;
                        }
                        // Existing documents with the same license BIN, registry numbers and
                        // correction number are deleted before the new document is saved under
                        // those numbers.
                        VskladDataContext.DeleteDocumentsByRegNum(
                            LicContext.LicenseData.BIN, 
                            document.GtdRegistryNumber1, document.GtdRegistryNumber2,
                            document.GtdRegistryNumber3, document.CorrectionNumber
                        );
                        VskladDataContext.SaveDocument(document, null);
                    }
                    catch (Exception exception)
                    {
                        // A truncation error is broken down into per-field entries only when the
                        // document was built; the generic load error is added after them.
                        if (document != null && VskladDataContext.IsTruncationError(exception))
                        {
                            VskladDataContext.AppendTruncationErrors(document, importResult);
                        }
                        ShowVskladFileLoadError(importResult, exception);

                        FileLogger.GetLogger().LogException(exception, Context.GetVersion());
                        return;
                    }

                    dtProductsCount = document.Products.Count(
                        product => product.ProductType == VskladProductType.DTProduct
                    );
                }

                // The tab is created only after a successful save; its document is assigned at the
                // end of this block, after any name truncation.
                var item = AddVskladGTDTabItem();
                mainMenu.IsOpen = false;

                // The metric named by the branch and the "created" counter are raised once per
                // imported document.
                Metrics.Inc(metricName);
                Metrics.Inc("cost_created_dt");
                // The buckets are closed ranges: 15 products raise cost_dt_products_10_19, 500 or
                // more raise the _max bucket, and a count of 0 raises none.
                if (dtProductsCount >= 1 && dtProductsCount <= 9)
                {
                    Metrics.Inc("cost_dt_products_1_9");
                }
                else if (dtProductsCount >= 10 && dtProductsCount <= 19)
                {
                    Metrics.Inc("cost_dt_products_10_19");
                }
                else if (dtProductsCount >= 20 && dtProductsCount <= 49)
                {
                    Metrics.Inc("cost_dt_products_20_49");
                }
                else if (dtProductsCount >= 50 && dtProductsCount <= 99)
                {
                    Metrics.Inc("cost_dt_products_50_99");
                }
                else if (dtProductsCount >= 100 && dtProductsCount <= 199)
                {
                    Metrics.Inc("cost_dt_products_100_199");
                }
                else if (dtProductsCount >= 200 && dtProductsCount <= 499)
                {
                    Metrics.Inc("cost_dt_products_200_499");
                }
                else if (dtProductsCount >= 500)
                {
                    Metrics.Inc("cost_dt_products_500_max");
                }

                // Names longer than 1000 characters are detected on the document's products, which
                // are the same objects that are later bound to the tab.
                bool isAnyProductNameLong = document.Products.Any(x => (x.Name != null && x.Name.Length > 1000));
                if (isAnyProductNameLong)
                {
                    Window window1 = new ProductNameLimitWindow();
                    window1.Owner = WindowHelper.GetWindow(this);
                    // Only if the user accepts the first window is each long name cut to its first
                    // 1000 characters; a second window, switched by SetOk, then confirms the
                    // change. A name of 1200 characters keeps characters 0 to 999.
                    if (window1.ShowDialog() == true)
                    {
                        foreach (var product in document.Products.Where(x => (x.Name != null && x.Name.Length > 1000)))
                        {
                            product.Name = product.Name.Substring(0, 1000);
                        }
                        var window2 = new ProductNameLimitWindow { Owner = WindowHelper.GetWindow(this) };
                        window2.SetOk();
                        window2.ShowDialog();
                    }
                }
                // Assigning the document here, and not when the tab is created, means the tab
                // shows any truncated names.
                item.VskladGTD = document;
            }
            finally
            {
                EndWaitCursor();
            }
            // Shows warnings gathered during a successful import; the call does nothing when there
            // are none.
            ShowVskladImportErrors(importResult);
        }

        private void ShowVskladImportErrors(FileImportResult importResult)
        {
            // No window appears for a null result or one without errors, so the helper can be
            // called unconditionally.
            if (importResult == null || !importResult.HasErrors)
            {
                return;
            }

            // The summary, one header line plus one line per entry, is written to the file log
            // before the window opens.
            var sb = new StringBuilder();
            sb.AppendLine($"Загрузка файла \"{importResult.SourceFileName}\": ошибок и предупреждений: {importResult.Errors.Count}.");
            foreach (var err in importResult.Errors)
            {
                sb.AppendLine("  [" + err.TypeDisplayName + "] " + err.Title + " " + err.Details);
            }
            FileLogger.GetLogger().LogText(sb.ToString());
            Metrics.Inc("cost_load_errors_window");

            // Clears any wait cursor set by the caller, because this can run inside a
            // BeginWaitCursor block and the window would otherwise appear under a busy cursor.
            Mouse.OverrideCursor = null; 

            Window window = new VskladImportErrorsWindow(importResult);
            window.Owner = WindowHelper.GetWindow(this);
            window.ShowDialog();
        }

        private void ShowVskladFileLoadError(FileImportResult importResult, Exception exception)
        {
            // Each failure adds one LoadError entry with a fixed text and the exception, so errors
            // gathered earlier for the same file are shown together with it.
            importResult.Errors.Add(new FileImportError(
                FileImportErrorType.LoadError,
                "Документ не создан. Возможно, файл поврежден или содержит недопустимые данные.",
                exception
            ));
            ShowVskladImportErrors(importResult);
        }

        private void ShowVskladTemplateNotFound(string fileName, XDocument xdoc, FileImportResult importResult)
        {
            // With no document or no root, the name falls back to a placeholder and the namespace
            // to an empty string, so the message can always be built.
            string rootName = xdoc?.Root?.Name.LocalName ?? "<не определен>";
            string rootNamespace = xdoc?.Root?.Name.NamespaceName ?? "";

            importResult.Errors.Add(new FileImportError(
                FileImportErrorType.TemplateNotFound,
                "Не найден шаблон для загрузки файла \"" + Path.GetFileName(fileName) + "\"",
                "Корневой элемент \"" + rootName + "\" (пространство имён \"" + rootNamespace + "\"). Поддерживаются: ESADout_CU (отчет бухгалтера, эл. копия ДТ), KDTout_CU (эл. копия КДТ), GoodsDeclaration, KedenGoodsDeclaration (Кеден), файлы ДТ (*.xd3), спецификации (*.xc3)."
            ));
            // Counted separately from the generic errors-window metric, which the call below also
            // raises.
            Metrics.Inc("cost_load_template_not_found");
            ShowVskladImportErrors(importResult);
        }

        // создание новой вкладки
        private VskladGTDTabItem AddVskladGTDTabItem()
        {
            // The new tab is added and selected; because every handler below reads
            // tabs.SelectedItem, later commands act on this document.
            VskladGTDTabItem item = new VskladGTDTabItem(this.tabs, this);

            this.tabs.Items.Add(item);
            this.tabs.SelectedItem = item;

            ribbon.ToolbarShowMode = RibbonQuickAccessToolbarShowMode.Default;

            return item;
        }

        // сохранение гтд
        public void SaveVskladGTD()
        {
            // Saving works on the selected tab only, and throws if that tab is not a document tab.
            VskladGTDTabItem item = this.tabs.SelectedItem as VskladGTDTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является \"VskladGTDTabItem\".");
            }

            // Called before validation and saving, as in most handlers here that read the
            // document.
            SaveFocusedElement();

            // A failure of either validation returns without saving and without a message from
            // this method.
            if (!item.VskladGTDDocument.ValidatePayments())
            {
                return;
            }

            if (!item.VskladGTDDocument.ValidateMessageErrors())
            {
                return;
            }

            // The result is checked in this order: cancel returns silently, a cloud error shows a
            // warning window, a saved copy refreshes the registry-number box, and anything else
            // reports success.
            DocumentsManager.SaveDocumentResult result = SaveVskladGTD(item.VskladGTD);
            if (result.IsCancel)
            {
                return;
            }
            if (result.CloudError.IsError)
            {
                Window window = new SaveWarningWindow(result.CloudError.Message);
                window.Owner = WindowHelper.GetWindow(this);
                window.ShowDialog();
                return;
            }
            if (result.ConflictResultType == AppServices.Cloud.ConflictResultType.CopySaveVariant)
            {
                // With the copy variant the document gets a new registry number, so the text box
                // is synced to it before the number is shown to the user.
                item.VskladGTDDocument.tbGtdRegistryNumber.Text = item.VskladGTD.GtdRegistryNumberStringValue;
                MessageBox.Show(WindowHelper.GetWindow(this), string.Format("Документ успешно сохранен как копия под номером {0}", item.VskladGTD.GtdRegistryNumberStringValue),
                    "Внимание.", MessageBoxButton.OK, MessageBoxImage.Information);
                Metrics.Inc("cost_copy_doc");
                return;
            }

            MessageBox.Show(WindowHelper.GetWindow(this), "Документ успешно сохранен.",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }

        //Сохранение указанного документа с подтверждением, если выполнены оба условия:
        //1)документ был изменен
        //2)БИН документа совпадает с БИНом текущей лицензии
        public bool SaveVskladGTDIfChanged(Document document)
        {
            // A null document counts as nothing to save and lets the caller go on.
            if (document == null)
            {
                return true;
            }            
            SaveFocusedElement();
            // The prompt appears only when the document changed and its BIN matches the current
            // license; any other document returns true without asking.
            if (document.IsChanged && document.BIN == LicContext.LicenseData.BIN)
            {
                MessageBoxResult result = MessageBox.Show(WindowHelper.GetWindow(this), "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // Yes calls the parameterless overload, which saves the document of the
                    // selected tab and runs its validations; true is returned whatever that save
                    // does.
                    SaveVskladGTD();
                    return true;
                }
                else if (result == MessageBoxResult.No)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }            
            // Reached only when the user picked Cancel, so false tells the caller to stop.
            return false;
        }

        public DocumentsManager.SaveDocumentResult SaveVskladGTD(Document document)
        {         
            // The busy cursor is set through this control's Cursor property and restored to Arrow
            // in the finally, even when the save throws.
            Cursor = Cursors.Wait;
            ThreadUtils.ProcessMessage();

            try
            {
                var resolver = new DALRETRO.Vsklad.ConflictResolver(WindowHelper.GetWindow(this));
                // The resolver is given the owner window so that conflict dialogs open over the
                // main window.
                var result = DocumentsManager.DocumentsManagerContext.SaveDocument(document, resolver, null);
                if (result.CloudError.IsError)
                {
                    Metrics.Inc("cost_cloud_save_error");
                }

                // A completed save, not cancelled and without a cloud error, must report IsEqual;
                // otherwise an exception carrying IsEqualMsg reaches the caller after the cursor
                // is restored.
                if (!result.IsCancel && !result.CloudError.IsError)                                    
                {
                    if (!result.IsEqual)
                    {
                        throw new Exception(result.IsEqualMsg);
                    }
                }
                return result;
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        private void bVskladInvoiceCostDT_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem item = this.tabs.SelectedItem as VskladGTDTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            BeginWaitCursor();
            // The data update on the tree batches the grid refresh; EndDataUpdate is in the
            // finally so the tree is never left locked if applying the cost throws.
            item.VskladGTDDocument.vProductsTree.tree.BeginDataUpdate();
            try
            {
                VskladContext.ApplyInvoiceCostDT(item.VskladGTD);
            }
            finally
            {
                item.VskladGTDDocument.vProductsTree.tree.EndDataUpdate();
                EndWaitCursor();
            }
            // Payments are reallocated after the new costs are applied and the cursor is restored;
            // if ApplyInvoiceCostDT throws, this step is skipped.
            item.VskladGTDDocument.AllocatePayments(true, false);
        }

        private void bVskladInvoiceCostSpec_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem item = this.tabs.SelectedItem as VskladGTDTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            BeginWaitCursor();
            item.VskladGTDDocument.vProductsTree.tree.BeginDataUpdate();
            try
            {
                VskladContext.ApplyInvoiceCostSpec(item.VskladGTD);
            }
            finally
            {
                item.VskladGTDDocument.vProductsTree.tree.EndDataUpdate();
                EndWaitCursor();
            }
            // Same order as the DT variant: specification costs first, then payments reallocated
            // outside the try.
            item.VskladGTDDocument.AllocatePayments(true, false);
        }

        // пересчитать
        private void bVskladCalc_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem item = this.tabs.SelectedItem as VskladGTDTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            BeginWaitCursor();
            item.VskladGTDDocument.vProductsTree.tree.BeginDataUpdate();
            try
            {
                // Recalculation reallocates payments only, with different flags from the
                // invoice-cost handlers, inside the same data-update bracket.
                item.VskladGTDDocument.AllocatePayments(false, false);
            }
            finally
            {
                item.VskladGTDDocument.vProductsTree.tree.EndDataUpdate();
                EndWaitCursor();
            }
        }

        // статус документа
        private void bVskladStatusDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem item = this.tabs.SelectedItem as VskladGTDTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            // The dialog opens with the current status; on OK the new status is stored and the
            // document saved at once, which runs the usual validations.
            var window = new CostStatusWindow(item.VskladGTD.DocumentStatusInt);
            window.Owner = WindowHelper.GetWindow(this);
            if (window.ShowDialog() == true)
            {
                item.VskladGTD.DocumentStatusInt = window.GetDocumentStatus();
                SaveVskladGTD();
            }
        }

        private void bVskladExpand_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VskladGTDTabItem item = this.tabs.SelectedItem as VskladGTDTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }

            item.VskladGTDDocument.ExpandClick();
        }

        private void bVskladFind_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Opens the search window on its find tab.
            ShowVskladSearchReplaceWindow(false);
        }

        private void bVskladReplace_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Opens the same window and then selects its replace tab.
            ShowVskladSearchReplaceWindow(true);
        }

        private void ShowVskladSearchReplaceWindow(bool isReplace)
        {
            // Returns silently when no document tab is selected, unlike the handlers above, which
            // throw.
            VskladGTDTabItem item = this.tabs.SelectedItem as VskladGTDTabItem;
            if (item == null)
            {
                return;
            }

            // Only one search window exists at a time; while one is open, a second request just
            // activates it and does not switch to the replace tab.
            if (searchVskladReplaceWindow != null)
            {
                searchVskladReplaceWindow.Activate();
                return;
            }

            var tree = item.VskladGTDDocument.vProductsTree.tree;
            var view = item.VskladGTDDocument.vProductsTree.view;
            var sortedProducts = item.VskladGTDDocument.vProductsTree.SortedProducts;
            // The window is bound to the tree, view and sorted products of the tab that was
            // selected when it opened.
            searchVskladReplaceWindow = new SearchReplaceWindow(tree, view, sortedProducts);
            searchVskladReplaceWindow.Owner = WindowHelper.GetWindow(this);
            // Clearing the field on Closed is what allows a new window to be created on the next
            // request.
            searchVskladReplaceWindow.Closed += (s, args) => { searchVskladReplaceWindow = null; };
            searchVskladReplaceWindow.Show();

            if (isReplace)
            {
                searchVskladReplaceWindow.ReplaceTab.IsSelected = true;
            }
        }

        private void bVskladReplaceLat_ItemClick(object sender, ItemClickEventArgs e)
        {
            VskladGTDTabItem item = this.tabs.SelectedItem as VskladGTDTabItem;
            if (item == null)
            {
                return;
            }

            var tree = item.VskladGTDDocument.vProductsTree.tree;
            var view = item.VskladGTDDocument.vProductsTree.view;
            var sortedProducts = item.VskladGTDDocument.vProductsTree.SortedProducts;
            // The replacement works on the focused column, which must exist and be editable; each
            // failed check shows a warning and stops.
            var focusedColumn = view.FocusedColumn;

            if (focusedColumn == null)
            {
                DXMessageBox.Show(this, "Выберите столбец.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (focusedColumn.ReadOnly || focusedColumn.AllowEditing == DevExpress.Utils.DefaultBoolean.False)
            {
                DXMessageBox.Show(this, "Выбранный столбец нельзя редактировать.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (DXMessageBox.Show(this, string.Format("Вы действительно хотите заменить русские символы на латинские символы в столбце \"{0}\"?", (string)focusedColumn.Header), "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                int count = 0;
                // Only DTProduct rows that have a node in the view are touched; count is passed by
                // ref, so it totals replaced characters across all rows.
                foreach (var product in sortedProducts)
                {
                    if (product.ProductType == VskladProductType.DTProduct)
                    {
                        var node = view.GetNodeByContent(product);
                        if (node != null)
                        {
                            // The column is cast to TreeListColumn so that the tree can read the
                            // cell.
                            object value = tree.GetCellValue(node.RowHandle, (TreeListColumn)focusedColumn);
                            string stringValue = GetStringValue(value);
                            stringValue = VskladContext.ReplaceRusToLat(stringValue, ref count);
                            // The value is written back through the view for each matching row,
                            // even when nothing in it was replaced.
                            view.SetNodeValue(node, focusedColumn, stringValue);
                        }
                    }
                }
                // The final message reports the total, or says that nothing was found when the
                // total is 0.
                if (count > 0)
                {
                    DXMessageBox.Show(this, String.Format("Заменено символов: {0}", count), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    DXMessageBox.Show(this, "Символы для замены не найдены.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Turns any cell value into text: null becomes an empty string, a string is returned as it
        /// is, and anything else goes through ToString.
        /// </summary>
        private string GetStringValue(object value)
        {
            if (value == null)
            {
                return "";
            }
            if (value is string)
            {
                return (string)value;
            }
            return value.ToString();
        }

        private void bVskladMerge_ItemClick(object sender, ItemClickEventArgs e)
        {
            VskladGTDTabItem item = this.tabs.SelectedItem as VskladGTDTabItem;
            if (item == null)
            {
                return;
            }

            var tree = item.VskladGTDDocument.vProductsTree.tree;
            var view = item.VskladGTDDocument.vProductsTree.view;
            var sortedProducts = item.VskladGTDDocument.vProductsTree.SortedProducts;

            // The merge window works on the selected tab's tree and sorted products and is shown
            // modally.
            var window = new MergeWindow(tree, view, sortedProducts);
            window.Owner = WindowHelper.GetWindow(this);
            window.ShowDialog();
        }
    }
}
