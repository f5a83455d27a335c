/*
 * Ribbon click handlers act on the document in the active tab: they save, export and import
 * calculated-field schemas, show TNVED instructions, run FLK checks and toggle grid filter rows.
 * Most handlers first map tabs.SelectedItem to a document through a chain of type tests and throw
 * when the tab type is not one they handle. FLK runs go through OpenFLK. It dispatches on the
 * document's runtime type to the FLK context and shows a wait cursor while the check runs. It then
 * shows FLKWindow2 with the results and returns whether the caller's operation should go on.
 * Importing a schema replaces ExpressionsMap, then rebuilds and evaluates the product calculator
 * before validating the loaded content.
 */
using AutoMapper;
using DALRETRO.AppServices;
using DALRETRO.AppServices.CalculateParametersServices;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.AppServices.FLK;
using DALRETRO.AppServices.TnvedInstructions;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure.Logger;
using DALRETRO.Domain.Expressions;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.Helpers;
using DALRETRO.TnvedInstructions;
using Sector.Cloud;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Ribbon;
using DALRETRO.Components.FreeStoreComponents;
using Microsoft.Win32;
using System.IO;
using DALRETRO.Components.FormatDTComponents;

#pragma warning disable CS0618// Тип или член устарел

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VRibbon.xaml
    /// </summary>
    public partial class VRibbon : UserControl
    {
        #region Calculate Parameters

        /// <summary>
        /// Saves the active document's calculated-field schema through SaveSchemaWindow. Four tab
        /// types are accepted; for a VFSExpenseTabItem the schema comes from its embedded FormatDt,
        /// not from the FSExpense itself. Any other tab, such as ExpressDT or a receipt, throws
        /// instead of showing a message.
        /// </summary>
        private void bCalculatedSaveSchema_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            IExpressionDocument expressionDocument;
            if (tabs.SelectedItem is VFormatDTTabItem)
                expressionDocument = (tabs.SelectedItem as VFormatDTTabItem).FormatDT;
            else if (tabs.SelectedItem is VGoodsTSTabItem)
                expressionDocument = (tabs.SelectedItem as VGoodsTSTabItem).GoodsTS;
            else if (tabs.SelectedItem is VNomenclatureTabItem)
                expressionDocument = (tabs.SelectedItem as VNomenclatureTabItem).Nomenclature;
            else if (tabs.SelectedItem is VFSExpenseTabItem)
                expressionDocument = (tabs.SelectedItem as VFSExpenseTabItem).FSExpense.FormatDt;
            else
                throw new Exception("Не определен тип вкладки.");

            // With an empty ExpressionList the handler warns and returns before any dialog opens,
            // so a schema with no calculated fields is never offered for saving.
            if (expressionDocument.ExpressionList.Count == 0)//нет ни одного вычисляемого поля
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Нет ни одного вычисляемого поля. Схему сохранить не возможно.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The window receives the serialized ExpressionsMap string rather than the expression
            // list. The success message appears only when ShowDialog returns true; false or null
            // (window closed) shows nothing.
            var frm = new SaveSchemaWindow(expressionDocument.ExpressionsMap);
            frm.Owner = WindowHelper.GetWindow(this);
            if (frm.ShowDialog() == true)
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Схема успешно сохранена.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Exports the schema to a .s3m file as the plain text of ExpressionsMap. It uses the same
        /// tab resolution and the same empty-list guard as bCalculatedSaveSchema_ItemClick, so
        /// files can only be written for documents with at least one calculated field.
        /// </summary>
        private void bCalculatedSaveSchemaFile_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            IExpressionDocument expressionDocument;
            if (tabs.SelectedItem is VFormatDTTabItem)
                expressionDocument = (tabs.SelectedItem as VFormatDTTabItem).FormatDT;
            else if (tabs.SelectedItem is VGoodsTSTabItem)
                expressionDocument = (tabs.SelectedItem as VGoodsTSTabItem).GoodsTS;
            else if (tabs.SelectedItem is VNomenclatureTabItem)
                expressionDocument = (tabs.SelectedItem as VNomenclatureTabItem).Nomenclature;
            else if (tabs.SelectedItem is VFSExpenseTabItem)
                expressionDocument = (tabs.SelectedItem as VFSExpenseTabItem).FSExpense.FormatDt;
            else
                throw new Exception("Не определен тип вкладки.");

            if (expressionDocument.ExpressionList.Count == 0)//нет ни одного вычисляемого поля
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Нет ни одного вычисляемого поля. Схему сохранить не возможно.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // DefaultExt and Filter name the same extension; the filter decides what the dialog
            // offers and shows.
            var saveDialog = new SaveFileDialog
            {
                DefaultExt = ".s3m",
                Filter = "Файл шаблона (*.s3m)|*.s3m",
                OverwritePrompt = true
            };
            string filePath;
            // The dialog is owned by the hosting window. Cancelling returns before anything
            // touches the disk. OverwritePrompt makes the user confirm an existing name, and that
            // file is then deleted before the write.
            if (saveDialog.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                filePath = saveDialog.FileName;
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            else
            {
                return;
            }

            // ExpressionsMap is written verbatim, and File.WriteAllText uses UTF-8 by default. I/O
            // exceptions are not caught here and propagate out of the click handler.
            File.WriteAllText(filePath, expressionDocument.ExpressionsMap);
        }

        /// <summary>
        /// Imports a .s3m file into the active document and applies it straight away. Tab
        /// resolution matches the two save handlers, but there is no empty-list check, because the
        /// document's current expressions are about to be replaced.
        /// </summary>
        private void bCalculatedOpenSchemaFile_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            IExpressionDocument expressionDocument;
            if (tabs.SelectedItem is VFormatDTTabItem)
                expressionDocument = (tabs.SelectedItem as VFormatDTTabItem).FormatDT;
            else if (tabs.SelectedItem is VGoodsTSTabItem)
                expressionDocument = (tabs.SelectedItem as VGoodsTSTabItem).GoodsTS;
            else if (tabs.SelectedItem is VNomenclatureTabItem)
                expressionDocument = (tabs.SelectedItem as VNomenclatureTabItem).Nomenclature;
            else if (tabs.SelectedItem is VFSExpenseTabItem)
                expressionDocument = (tabs.SelectedItem as VFSExpenseTabItem).FSExpense.FormatDt;
            else
                throw new Exception("Не определен тип вкладки.");

            // Only a filter is set; the user picks an existing file, so no default extension is
            // needed.
            var openDialog = new OpenFileDialog
            {
                Filter = "Файл шаблона (*.s3m)|*.s3m"
            };
            string content;
            if (openDialog.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                // The whole file is read as one string. Its content is not checked before it is
                // applied below.
                content = File.ReadAllText(openDialog.FileName);
            }
            else
            {
                return;
            }
            // This wrapper only carries the file content to Context.ValidateSchema at the end; the
            // schema is applied to the document through ExpressionsMap, not through this object.
            var expressionSchema = new ExpressionSchema
            {
                Expressions = content
            };
           
            // Errors recorded on every item's UserFieldsObject are cleared first, so the
            // evaluation below starts from items with no stored errors.
            UserFieldsHelper.ClearAllErrors(expressionDocument.Items.Select(p => p.UserFieldsObject).ToList());
            // The order of these steps matters. The map is assigned first, then a calculator is
            // obtained for this document, given ExpressionList, evaluated, and only then are
            // listeners told through OnExpressionListChanged.
            expressionDocument.ExpressionsMap = content;
            var productCalculator = Context.GetProductCalculator(expressionDocument);
            productCalculator.SetExpressions(expressionDocument.ExpressionList);
            productCalculator.Evalute();
            expressionDocument.OnExpressionListChanged();
            // Validation runs after the schema has already been assigned and evaluated. A failed
            // validation shows the returned message as a warning, but ExpressionsMap keeps the
            // loaded content.
            if (Context.ValidateSchema(expressionSchema, out string message))
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Выбранная схема успешно применена.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            else
                DevExpress.Xpf.Core.DXMessageBox.Show(this, message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        #endregion

        #region Tnved Instructions

        /// <summary>
        /// Shows TNVED instructions for the products of a FormatDt document. Only a FormatDT tab or
        /// an FSExpense tab (through its embedded FormatDt) is accepted; any other tab throws.
        /// </summary>
        private void bDopTrebov_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            FormatDt formatDt = null;

            if (tabs.SelectedItem is VFormatDTTabItem)
                formatDt = (tabs.SelectedItem as VFormatDTTabItem).FormatDT;
            else if (tabs.SelectedItem is VFSExpenseTabItem)
                formatDt = (tabs.SelectedItem as VFSExpenseTabItem).FSExpense.FormatDt;
            else
                throw new Exception("Активная вкладка не является спецификацией \"Экспорт в ДТ\".");

            // GtdRegime is required because its DirectCode, Code and ToString feed both the lookup
            // and the window. Without it the user is asked to choose a procedure and nothing else
            // happens.
            if (formatDt.GtdRegime == null)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(WindowHelper.GetWindow(this), "Выберите процедуру.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            List<Product> products;
            List<TnvedInstructionsProduct> tnvedInstructionsProducts;
            DateTime date;

            // The wait cursor covers only the lookup. The finally block restores the arrow even
            // when the lookup throws; the exception then propagates and no window is shown.
            this.Cursor=Cursors.Wait;
            try
            {
                // Only the date part of EventDate is used, so an event at 14:30 is looked up as
                // midnight of that same day.
                date = formatDt.DocHeader.EventDate.Date;
                var context = Context.GetTnvedInstructionsContext();
                products = formatDt.DocHeader.Products.ToList();
                // The regime code is passed as a string through ToString, while DirectCode is
                // passed as it is.
                tnvedInstructionsProducts = context.GetTnvedInstructionsByProducts(products, formatDt.GtdRegime.DirectCode, formatDt.GtdRegime.Code.ToString(), date);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }

            // The window gets both the instruction results and the full product list, plus the
            // document number and the regime text as captions.
            var frm = new TnvedInstructionsWindow(formatDt.DocHeader.NumberView, formatDt.GtdRegime.ToString(), tnvedInstructionsProducts, products);
            frm.Owner = WindowHelper.GetWindow(this);
            frm.ShowDialog();

            // The counter is incremented only after the window closes. A lookup that throws is
            // never counted.
            Metrics.Inc("dalretro_formatdt_tnved_instructions");
        }

        #endregion

        #region FLK

        /// <summary>
        /// Runs an FLK check on the active document in report-only mode: buttons are hidden,
        /// OnlyFlk is set, and a message appears when nothing is found. Eight tab types are
        /// handled; any other throws.
        /// </summary>
        private void bFLK_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // Сохраняем фокус, для того чтобы не терялись изменения,
            // из-за того что таблица может быть не в фокусе
            SaveFocusedElement();

            object documentForFLK;
            int countWarnings;
            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                var formatDT = (tabs.SelectedItem as VFormatDTTabItem).FormatDT;

                // Определяем применение ФЛК для ДС
                formatDT.UseFLKCSExpense = (formatDT.DocHeader.DocType == DocType.CSExpense && formatDT.IsHeld != true);
                // UseFLKCSExpense is true only for a CSExpense document whose IsHeld is not true,
                // so null counts as not held. OpenFLK reads this flag, and the same condition
                // triggers the CS expense recalculation that follows.
                documentForFLK = formatDT;

                // Пересчитываем данные ДС перед ФЛК
                if (formatDT.DocHeader.DocType == DocType.CSExpense && formatDT.IsHeld != true)
                    CSRegistryContext.RecalcCSExpense(formatDT, formatDT.Items.ToList(), true);

                // The warning count comes from the tab's ErrorsNavigator and is passed unchanged
                // to the FLK context.
                countWarnings = (tabs.SelectedItem as VFormatDTTabItem).ErrorsNavigator.WarningsCount;
            }
            else if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                documentForFLK = (tabs.SelectedItem as VGoodsTSTabItem).GoodsTS;
                countWarnings = (tabs.SelectedItem as VGoodsTSTabItem).ErrorsNavigator.WarningsCount;
            }
            else if (tabs.SelectedItem is VNomenclatureTabItem)
            {
                documentForFLK = (tabs.SelectedItem as VNomenclatureTabItem).Nomenclature;
                countWarnings = (tabs.SelectedItem as VNomenclatureTabItem).ErrorsNavigator.WarningsCount;
            }
            else if (tabs.SelectedItem is VExpressDTTabItem)
            {
                documentForFLK = (tabs.SelectedItem as VExpressDTTabItem).ExpressDT;
                countWarnings = (tabs.SelectedItem as VExpressDTTabItem).ErrorsNavigator.WarningsCount;
            }
            else if (tabs.SelectedItem is VFSReceiptTabItem)
            {
                documentForFLK = (tabs.SelectedItem as VFSReceiptTabItem).FSReceipt;
                countWarnings = (tabs.SelectedItem as VFSReceiptTabItem).ErrorsNavigator.WarningsCount;
            }
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                // An FSExpense tab can show either the expense or its embedded FormatDt.
                // IsFormatDT picks both the document to check and which navigator supplies the
                // warning count. In the FormatDt case UseFLKCSExpense is not set here, so it keeps
                // its earlier value.
                VFSExpenseTabItem fsExpenseTabItem = (tabs.SelectedItem as VFSExpenseTabItem);
                documentForFLK = 
                    !fsExpenseTabItem.IsFormatDT ? (object)fsExpenseTabItem.FSExpense :
                        (object)fsExpenseTabItem.FSExpense.FormatDt;
                countWarnings = (fsExpenseTabItem.IsFormatDT
                    ? fsExpenseTabItem.ErrorsNavigatorDT.WarningsCount
                    : fsExpenseTabItem.ErrorsNavigator.WarningsCount);
            }
            else if (tabs.SelectedItem is VCSReceiptTabItem)
            {
                documentForFLK = (tabs.SelectedItem as VCSReceiptTabItem).CSReceipt;
                countWarnings = (tabs.SelectedItem as VCSReceiptTabItem).ErrorsNavigator.WarningsCount;
            }
            else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
            {
                documentForFLK = (tabs.SelectedItem as VExpenseInvoiceTabItem).ExpenseInvoice;
                countWarnings = (tabs.SelectedItem as VExpenseInvoiceTabItem).ErrorsNavigator.WarningsCount;
            }
            else
                throw new Exception("Не определен тип вкладки");

            // OnlyFlk = true stops OpenFLK's FSExpense branch from switching the dialog buttons
            // back on.
            var config = new FLKConfig() { OnlyFlk = true };

            // With showOnlyErrorExists true, an empty result returns true and this message appears
            // without the FLK window. Otherwise the window shows the results with buttons hidden,
            // and the message appears only if the dialog returns true.
            if (OpenFLK(documentForFLK, countWarnings, true, false, config) == true)
                MessageBox.Show(WindowHelper.GetWindow(this), "Ошибок ФЛК не обнаружено.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Открыть окно ФЛК для спецификации ДТ формируемой ПВХ Ц ДС
        /// </summary>
        /// <param name="formatDT">Спецификация</param>
        /// <param name="fsExpense">Таможенная Декларация</param>
        /// <param name="countWarnings">Кол-во предупреждений</param>
        /// <param name="showOnlyErrorExists">True - не открывать окно ФЛК если Ошибок не обноружин; False - Открывать окно</param>
        /// <param name="allowButtons">True - показывать кнопки управления Save/Cancel; False - не показывать</param>
        /// <returns>True - ошибок не обнаружено,можно сохранять, False - обнаружены ошибки</returns>
        private bool OpenFormatDTForFSExpenseFLK(FormatDt formatDT,
            FSExpense fsExpense, int countWarnings, bool showOnlyErrorExists, bool allowButtons)
        {
            // Follows the same flow as OpenFLK but checks a FormatDt together with its FSExpense
            // through ExecuteFormatDTForFSExpense. Here only a blocking result can hide the
            // buttons.
            var sw = TimeLogger.Start();

            // The wait cursor is set and App.DoEvents is called before the synchronous check; both
            // are undone in finally, even if the check throws.
            this.Cursor = Cursors.Wait;
            App.DoEvents();
            List<FLKResult> results;
            try
            {
                results = Context.GetFLKContext().ExecuteFormatDTForFSExpense(formatDT,
                    fsExpense, countWarnings, Context.SessionManager.Connection);
                // Any result with IsBlocker hides the Save/Cancel buttons, whatever the caller
                // asked for. A false allowButtons is never switched back on.
                if (allowButtons == true && results.Any(a => a.IsBlocker))
                    allowButtons = false;
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
                App.DoEvents();
            }

            // Timing is logged under the same "OpenFLK" label as OpenFLK, and only when the check
            // returns normally.
            TimeLogger.Stop(sw, "dt", "OpenFLK");

            // When showOnlyErrorExists is false, the window opens even for an empty result list.
            if (results.Count == 0 && showOnlyErrorExists)//ошибок не обнаружено
                return true;

            var view = new FLKWindow2(allowButtons, ReserveMode.None);
            view.Owner = WindowHelper.GetWindow(this);
            view.DataContext = results;
            // A null result, such as the window being closed, counts as a cancel, just like false.
            bool? dialogResult = view.ShowDialog();

            if (dialogResult == true)//сохраняемся
                return true;
            return false;// отмена проверки
        }

        /// <summary>
        /// Открыть окно ФЛК
        /// </summary>
        /// <param name="document">Выгруженный документ, который проверяется на ФЛК. Принимает тип: FormatDt, GoodsTS или Nomenclature</param>
        /// <param name="countWarnings">Сколько предупреждений (warnings) разрешено</param>
        /// <param name="showOnlyErrorExists">если нет ошибок то отображать сообщение и не показывать окно ФЛК</param>
        /// <param name="allowButtons">отображать кнопки "да","выход" или просто "ок"</param>
        /// <returns>True - продолжить начатую операцию (сохранение/создание) False - отмена операции</returns>
        private bool OpenFLK(object document, int countWarnings, bool showOnlyErrorExists = true, bool allowButtons = true, FLKConfig flkConfig = null)
        {
            // Runs the FLK check that matches the document's runtime type, adjusts allowButtons
            // from the results, and shows the results window unless the list is empty and
            // showOnlyErrorExists is set. An unsupported type throws inside the try, so the cursor
            // is still restored before the exception leaves.
            var sw = TimeLogger.Start();

            this.Cursor = Cursors.Wait;
            App.DoEvents();
            List<FLKResult> results;
            FLKContext flkContext;
            try
            {
                flkContext = Context.GetFLKContext();

                // For FormatDt the button rules depend on UseFLKCSExpense. When it is set, any
                // result with AllowContinue false hides the buttons; after that, any blocker hides
                // them. For example, three results all allowing continuation with no blocker keep
                // the buttons, but one non-continuable result removes them. An empty list keeps
                // them, because All is true and Any is false.
                if (document is FormatDt)
                {
                    results = flkContext.ExecuteFormatDT((FormatDt)document, countWarnings, Context.SessionManager.Connection);
                    if (allowButtons == true && ((FormatDt)document).UseFLKCSExpense == true)
                    {
                        bool valueAllowButtons = results.All(a => a.AllowContinue);
                        if (valueAllowButtons != allowButtons)
                            allowButtons = false;
                    }
                    if (allowButtons == true && results.Any(a => a.IsBlocker))
                        allowButtons = false;
                }
                else if (document is GoodsTS)
                    results = flkContext.ExecuteGoodsTS((GoodsTS)document, countWarnings, Context.SessionManager.Connection);
                else if (document is Nomenclature)
                    results = flkContext.ExecuteNomenclature((Nomenclature)document, countWarnings, Context.SessionManager.Connection);
                else if (document is ExpressDT)
                    results = flkContext.ExecuteExpressDT((ExpressDT)document, countWarnings, Context.SessionManager.Connection);
                else if (document is FSReceipt)
                    results = flkContext.ExecuteFSReceipt((FSReceipt)document, countWarnings, Context.SessionManager.Connection);
                else if (document is FSExpense)
                {
                    // For FSExpense the config is forwarded to the check. Unless OnlyFlk is true,
                    // buttons are forced on when every result allows continuation, even if the
                    // caller passed false. An empty list also counts as every result allowing
                    // continuation.
                    results = flkContext.ExecuteFSExpense((FSExpense)document, countWarnings, Context.SessionManager.Connection, flkConfig);
                    if ((flkConfig == null || flkConfig.OnlyFlk != true) && results.All(a => a.AllowContinue))
                        allowButtons = true;
                }
                else if (document is CSReceipt)
                    results = flkContext.ExecuteCSReceipt((CSReceipt)document,
                        countWarnings, Context.SessionManager.Connection);
                    
                else if (document is ExpenseInvoice)
                    results = flkContext.ExecuteExpenseInvoice((ExpenseInvoice)document, countWarnings, Context.SessionManager.Connection);
                else
                    throw new Exception("Неопределен тип документа.");

            }
            finally
            {
                this.Cursor = Cursors.Arrow;
                App.DoEvents();
            }

            // This point is reached only when a check completes; other document types leave
            // allowButtons as the caller passed it.
            TimeLogger.Stop(sw, "dt", "OpenFLK");

            // Skipping the window for an empty list is what lets callers treat true as permission
            // to continue without user interaction.
            if (results.Count == 0 && showOnlyErrorExists)//ошибок не обнаружено
                return true;

            // The results list itself becomes the window's DataContext, and ReserveMode.None is
            // always passed from here.
            var view = new FLKWindow2(allowButtons, ReserveMode.None);
            view.Owner = WindowHelper.GetWindow(this);
            view.DataContext = results;
            bool? dialogResult = view.ShowDialog();

            if (dialogResult == true)//сохраняемся
                return true;
            else//отмена проверки
                return false;
        }

        #endregion

        /// <summary>
        /// Entering the configuration tab with the network settings page already selected reloads
        /// the proxy settings and returns. Selecting the instructions tab opens the video page with
        /// Process.Start and then switches back to the previous tab, so the tab itself never stays
        /// selected.
        /// </summary>
        private void mainMenu_SelectedTabChanged(object sender, RibbonPropertyChangedEventArgs e)
        {
            //настройки сети
            if (mainMenu.SelectedTab == menuTabItemConfiguration
                && vConfiguration.tabs.SelectedItem == vConfiguration.tabNetworkSettings)
            {
                vConfiguration.ucProxySettings.Reload();
                return;
            }

            //видео инструкции
            if (mainMenu.SelectedTab == menuTabItemInstructions)
            {
                Process.Start("https://videos.vendor.example/work-videos");
                // If the old value is not a BackstageTabItem, the as-cast gives null and that is
                // what gets assigned.
                mainMenu.SelectedTab = e.OldValue as BackstageTabItem;
            }
        }

        /// <summary>
        /// Applies the filter-row toggle to every open tab, not only the selected one. A null
        /// IsChecked counts as unchecked. Tab types not listed are skipped without an error, unlike
        /// the other handlers here.
        /// </summary>
        private void bShowFilterRow_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            foreach (object item in tabs.Items)
            {
                if (item is VFormatDTTabItem)
                {
                    var temp = item as VFormatDTTabItem;
                    // When the row is being hidden, its filter values are cleared first, and only
                    // then is visibility set. The FormatDT view has two grids, products and auto,
                    // and both are handled.
                    if (bShowFilterRow.IsChecked != true)
                    { 
                        temp.VFormatDTDocument.vDTProductsEditor.ClearAutoiFilterRow();
                        temp.VFormatDTDocument.vDTAutoEditor.ClearAutoiFilterRow();
                    }
                    temp.VFormatDTDocument.vDTProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                    temp.VFormatDTDocument.vDTAutoEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
                else if (item is VGoodsTSTabItem)
                {
                    var temp = item as VGoodsTSTabItem;
                    if (bShowFilterRow.IsChecked != true)
                        temp.VGoodsTSDocument.vProductsEditor.ClearAutoiFilterRow();
                    temp.VGoodsTSDocument.vProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
                else if (item is VNomenclatureTabItem)
                {
                    var temp = item as VNomenclatureTabItem;
                    if (bShowFilterRow.IsChecked != true)
                        temp.VNomenclatureDocument.vProductsEditor.ClearAutoiFilterRow();
                    temp.VNomenclatureDocument.vProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
                else if (item is VExpressDTTabItem)
                {
                    var temp = item as VExpressDTTabItem;
                    if (bShowFilterRow.IsChecked != true)
                    {
                        temp.VExpressDTDocument.vProductsEditor.ClearAutoiFilterRow();
                        temp.VExpressDTDocument.vProductsEditor2.ClearAutoiFilterRow();
                    }
                    temp.VExpressDTDocument.vProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                    temp.VExpressDTDocument.vProductsEditor2.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
                else if (item is VPurchaseInvoiceTabItem)
                {
                    var temp = item as VPurchaseInvoiceTabItem;
                    if (bShowFilterRow.IsChecked != true)
                        temp.VPurchaseInvoiceDocument.vProductsEditor.ClearAutoiFilterRow();
                    temp.VPurchaseInvoiceDocument.vProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
                else if (item is VPurchaseInvoicePTTabItem)
                {
                    var temp = item as VPurchaseInvoicePTTabItem;
                    if (bShowFilterRow.IsChecked != true)
                        temp.VPurchaseInvoicePTDocument.vProductsEditor.ClearAutoiFilterRow();
                    temp.VPurchaseInvoicePTDocument.vProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
                else if (item is VExpenseInvoiceTabItem)
                {
                    var temp = item as VExpenseInvoiceTabItem;
                    if (bShowFilterRow.IsChecked != true)
                        temp.VExpenseInvoiceDocument.vProductsEditor.ClearAutoiFilterRow();
                    temp.VExpenseInvoiceDocument.vProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
                else if (item is VFSReceiptTabItem)
                {
                    var temp = item as VFSReceiptTabItem;
                    if (bShowFilterRow.IsChecked != true)
                        temp.VFSReceipt.vProductsEditor.ClearAutoiFilterRow();
                    temp.VFSReceipt.vProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
                else if (item is VFSExpenseTabItem)
                {
                    // An FSExpense tab also updates the grids of its embedded FormatDT view,
                    // whichever view is shown. The not-processed grid can be null, so both of its
                    // calls are guarded.
                    var temp = item as VFSExpenseTabItem;
                    if (bShowFilterRow.IsChecked != true)
                    {
                        temp.VFSExpense.vProductsEditor.ClearAutoiFilterRow();
                        temp.VFSExpense.vFormatDT.vDTProductsEditor.ClearAutoiFilterRow();
                        temp.VFSExpense.vFormatDT.vDTAutoEditor.ClearAutoiFilterRow();
                        if (temp.VFSExpense.vProductsEditorNotProcessed != null)
                            temp.VFSExpense.vProductsEditorNotProcessed.ClearAutoiFilterRow();
                    }
                    temp.VFSExpense.vProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                    temp.VFSExpense.vFormatDT.vDTProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                    temp.VFSExpense.vFormatDT.vDTAutoEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                    if (temp.VFSExpense.vProductsEditorNotProcessed != null)
                        temp.VFSExpense.vProductsEditorNotProcessed.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
                else if (item is VCSReceiptTabItem)
                {
                    var temp = item as VCSReceiptTabItem;
                    if (bShowFilterRow.IsChecked != true)
                        temp.VCSReceipt.vProductsEditor.ClearAutoiFilterRow();
                    temp.VCSReceipt.vProductsEditor.ShowAutoFilterRow = bShowFilterRow.IsChecked == true;
                }
            }
        }
    }
}
