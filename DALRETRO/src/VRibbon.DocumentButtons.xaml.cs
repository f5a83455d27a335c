using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Ribbon.Customization;
using DevExpress.Xpf.Utils;

using DALRETRO.AppServices.Cloud;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models;

using DALRETRO.Helpers;
using DALRETRO.Import;

using Sector.Cloud;

using System;

using MessageBoxResult = System.Windows.MessageBoxResult;
using System.Windows.Threading;
using System.Windows;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.AppServices.ErrorsNavigator;
using Microsoft.Win32;

using System.Windows.Controls;
using DALRETRO.Components;
using DALRETRO.AppServices.Utils;
using System.Net.Mime;
using DALRETRO.Domain.Enum;

namespace DALRETRO
{
    /// <summary>
    /// Ribbon-панель с панелями-вкладками и элементами управления.
    /// Элементы управления делятся на группы: 
    /// - кнопки и выпадающие списки, привязанные к активной вкладке открытой спецификации.
    /// - кнопки и выпадающие списки, привязанные к спецификации.
    /// - кнопки и выпадающие списки, привязанные к ДТ.
    /// - кнопки и выпадающие списки, привязанные к вкладкам бесплатные склады.
    /// - кнопки управления лентой.
    /// </summary>
    public partial class VRibbon : UserControl
    {
        #region Ribbon Methods

        /// <summary>
        /// Обработчик нажатия кнопки "Добавить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо создать новую сущность, и какой метод для этого вызвать.
        /// </summary>
        void bAddFormatDTProduct_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // Saving the focused editor first commits any pending cell edit, so the new row is
            // added after the value typed by the user is kept.
            SaveFocusedElement();

            // Other tab types are silently ignored here, unlike the handlers below, which throw
            // when the active tab is of the wrong type.
            if (tabs.SelectedItem is DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)
                ((DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)tabs.SelectedItem).VFormatDTDocument.AddProduct();
            else
                if (tabs.SelectedItem is DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)
                    ((DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)tabs.SelectedItem).VFormatDT.AddProduct();
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Добавить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо создать новую сущность, и какой метод для этого вызвать.
        /// </summary>
        void bAddGoodsTSProduct_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VGoodsTSTabItem;
            // Throws rather than ignoring the click, as the button should only be reachable while
            // a Goods TS tab is active.
            if (tabItem == null) throw new Exception("Активная вкладка не является спецификацией \"Товары ТС\".");

            tabItem.VGoodsTSDocument.AddProduct();
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Добавить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо создать новую сущность, и какой метод для этого вызвать.
        /// </summary>
        void bAddNomenclatureProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VNomenclatureTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является документом \"Обработка номенклатуры\".");

            tabItem.VNomenclatureDocument.AddProduct();
        }

        void bAddExpressDTProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VExpressDTTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является спецификацией \"ДТЭГ\".");

            tabItem.VExpressDTDocument.AddProduct();
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Удалить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо удалить сущность, и какой метод для этого вызвать.
        /// </summary>
        void bDeleteFormatDTProduct_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            // Same dispatch as the add handler: a FormatDT tab or a free-store expense tab, and
            // nothing happens for any other tab.
            if (tabs.SelectedItem is DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)
                ((DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)tabs.SelectedItem).VFormatDTDocument.DeleteProduct();
            else
                if (tabs.SelectedItem is DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)
                ((DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)tabs.SelectedItem).VFormatDT.DeleteProduct();
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Удалить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо удалить сущность, и какой метод для этого вызвать.
        /// </summary>
        void bDeleteGoodsTSProduct_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VGoodsTSTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является спецификацией \"Товары ТС\".");

            tabItem.VGoodsTSDocument.DeleteProduct();
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Удалить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо удалить сущность, и какой метод для этого вызвать.
        /// </summary>
        void bDeleteNomenclatureProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VNomenclatureTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является документом \"Обработка номенклатуры\".");

            tabItem.VNomenclatureDocument.DeleteProduct();
        }

        void bDeleteExpressDTProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VExpressDTTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является спецификацией \"ДТЭГ\".");

            tabItem.VExpressDTDocument.DeleteProduct();
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Экспортировать в ДТ" между гекдером Ленты и основным контентом приложения.
        /// </summary>
        void bFormatDT_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            // Only a specification can be exported; the check runs before the wait cursor is
            // shown, so a wrong tab throws without leaving the cursor changed.
            var specTabItem = tabs.SelectedItem as VSpecificationTabItem;
            if (specTabItem == null) throw new Exception("Активная вкладка не является спецификацией.");

            BeginWaitCursor();
            try
            {
                var tab = AddFormatDTTabItem(false, false);
                // Filling the tab at ApplicationIdle lets the new empty tab render first; the wait
                // cursor ends as soon as the work is queued, so it does not cover the build of the
                // declaration itself.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    // The specification is captured when the button is clicked, so the declaration
                    // is built from that specification even if the user switches tabs before the
                    // dispatcher runs this.
                    var format = AppServices.Context.CreateNewFormatDTbyDoc(specTabItem.Specification);
                    tab.FormatDT = format;
                }));
            }
            finally { EndWaitCursor(); }
        }

        void bExpressDT_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            BeginWaitCursor();
            try
            {
            }
            finally { EndWaitCursor(); }
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Импорт" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо выполнить импорт, и какой метод для этого вызвать. Выводит окно выбора файла для импорта.
        /// </summary>
        void bImport_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            object document = null;
            // Other is kept for every tab except ExpressDT, where the value tells the import
            // window which inner tab, General or DTSelection, is active.
            var exDTTab = ExpressDTTab.Other;
            FormatDTCatalogsManager catalogsManager = null;
            ErrorsNavigator errorsNavigator = null;

            // Each branch picks the document, catalog manager and error navigator matching the tab
            // type; a tab of none of these types leaves all three null and still opens the import
            // window with them.
            if (tabs.SelectedItem is VSpecificationTabItem)
                document = ((VSpecificationTabItem)tabs.SelectedItem).Specification;
            else
                if (tabs.SelectedItem is DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)
            {
                // Import is refused while the grid shows a grouped TreeListView, because row
                // positions in a grouped view do not match the flat product list.
                if (IsGrouped())
                {
                    DXMessageBox.Show(WindowHelper.GetWindow(this), "Для выполнения импорта необходимо сначала разгруппировать список.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var tab = (DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)tabs.SelectedItem;
                document = tab.FormatDT;
                catalogsManager = tab.VFormatDTDocument.formatDTCatalogsManager;
                errorsNavigator = tab.ErrorsNavigator;
            }
            else
                if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                var tab = (VGoodsTSTabItem)tabs.SelectedItem;
                document = tab.GoodsTS;
                catalogsManager = tab.VGoodsTSDocument.formatDTCatalogsManager;
                errorsNavigator = tab.ErrorsNavigator;
            }
            else
                    if (tabs.SelectedItem is VNomenclatureTabItem)
            {
                var tab = (VNomenclatureTabItem)tabs.SelectedItem;
                document = tab.Nomenclature;
                catalogsManager = tab.VNomenclatureDocument.formatDTCatalogsManager;
                errorsNavigator = tab.ErrorsNavigator;
            }
            else
                        if (tabs.SelectedItem is VExpressDTTabItem)
            {
                var tab = (VExpressDTTabItem)tabs.SelectedItem;
                exDTTab = ((VExpressDTTabItem)tabs.SelectedItem).VExpressDTDocument.tabGeneral.IsSelected ? ExpressDTTab.Tab1 : ExpressDTTab.Tab2;
                document = tab.ExpressDT;
                catalogsManager = tab.VExpressDTDocument.formatDTCatalogsManager;
                errorsNavigator = tab.ErrorsNavigator;
            }
            else
                            if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
            {
                var tab = (VPurchaseInvoiceTabItem)tabs.SelectedItem;
                document = tab.PurchaseInvoice;
                catalogsManager = tab.VPurchaseInvoiceDocument.formatDTCatalogsManager;
                errorsNavigator = tab.ErrorsNavigator;
            }
            else
                                if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
            {
                var tab = (VPurchaseInvoicePTTabItem)tabs.SelectedItem;
                document = tab.PurchaseInvoicePT;
                catalogsManager = tab.VPurchaseInvoicePTDocument.formatDTCatalogsManager;
                errorsNavigator = tab.ErrorsNavigator;
            }
            else
                                    if (tabs.SelectedItem is VExpenseInvoiceTabItem)
            {
                var tab = (VExpenseInvoiceTabItem)tabs.SelectedItem;
                document = tab.ExpenseInvoice;
                catalogsManager = tab.VExpenseInvoiceDocument.formatDTCatalogsManager;
                errorsNavigator = tab.ErrorsNavigator;
            }
            else
                                        if (tabs.SelectedItem is DALRETRO.Components.FreeStoreComponents.VFSReceiptTabItem)
            {
                var tab = (DALRETRO.Components.FreeStoreComponents.VFSReceiptTabItem)tabs.SelectedItem;
                document = tab.FSReceipt;
                catalogsManager = tab.VFSReceipt.formatDTCatalogsManager;
                errorsNavigator = tab.ErrorsNavigator;
            }
            else
                                            if (tabs.SelectedItem is DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)
            {
                var tab = (DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)tabs.SelectedItem;
                // A free-store expense tab can show either its embedded FormatDt or the expense
                // itself; IsFormatDT decides which document and which catalog manager are imported
                // into, and both must agree.
                document = tab.IsFormatDT ? (object)tab.FSExpense.FormatDt : tab.FSExpense;
                catalogsManager = tab.IsFormatDT ? tab.VFSExpense.vFormatDT.formatDTCatalogsManager : tab.VFSExpense.formatDTCatalogsManager;
                errorsNavigator = tab.ErrorsNavigator;
            }

            var dialog = new ImportWindow(document, catalogsManager, errorsNavigator, exDTTab)
            {
                Owner = WindowHelper.GetWindow(this)
            };
            // The handlers are attached only for the life of the modal dialog and removed in
            // finally, so a repeated import never subscribes twice and no ImportWindow instance is
            // kept alive by the event.
            try
            {
                dialog.ImportCompleate += ImportWindow_ImportCompleate;
                dialog.NeedOpenDocument += ImportWindow_NeedOpenDocument;
                dialog.ShowDialog();
            }
            finally
            {
                dialog.ImportCompleate -= ImportWindow_ImportCompleate;
                dialog.NeedOpenDocument -= ImportWindow_NeedOpenDocument;
            }
        }

        /// <summary>
        /// The import made a new specification or DT ("Создать спецификацию", "Создать ДТ"): it
        /// opens in a tab of its own.
        /// </summary>
        void ImportWindow_NeedOpenDocument(object sender, EventArgs e)
        {
            var document = ((ImportWindow)sender).Document;
            if (document is Specification)
                AddSpecificationTabItem().Specification = (Specification)document;
            else if (document is FormatDt)
                AddFormatDTTabItem(false, false).FormatDT = (FormatDt)document;
        }

        void ImportWindow_ImportCompleate(object sender, EventArgs e)
        {
            // The follow-up pick-up of declarations runs only when the user setting is on and the
            // imported document is a FormatDt whose header type is ExpenseInvoice; any other
            // sender or document type does nothing.
            if (Context.SessionManager.UserSettingsManager.SpecialProcedures.EnablePickUpDtInCSExpense)
            {
                var importWindow = sender as ImportWindow;
                if (importWindow != null)
                {
                    var doc = importWindow.Document as FormatDt;
                    if (doc != null && doc.DocHeader?.DocType == DocType.ExpenseInvoice)
                    {
                        // Called with null sender and arguments, so bPickUpDT_ItemClick must not
                        // depend on either.
                        bPickUpDT_ItemClick(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Only FormatDT tabs and free-store expense tabs in FormatDT mode can be grouped; every
        /// other tab type counts as ungrouped.
        /// </summary>
        bool IsGrouped()
        {
            if (tabs.SelectedItem is DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)
                return ((DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)tabs.SelectedItem).VFormatDTDocument.vDTAutoEditor.grid.View is TreeListView;
            else
                if (tabs.SelectedItem is DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)
                {
                var tab = (DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)tabs.SelectedItem;
                return tab.IsFormatDT && tab.VFormatDT.vDTAutoEditor.grid.View is TreeListView;
            }
            else
                return false;
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Удалить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо удалить сущность, и какой метод для этого вызвать.
        /// </summary>
        void bDeleteSpecification_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VSpecificationTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является спецификацией.");

            // Deletion only marks the document and then closes its tab; nothing changes if the
            // user answers No or closes the box.
            if (DXMessageBox.Show(
                WindowHelper.GetWindow(this), 
                "Вы действительно хотите удалить спецификацию?",
                "Внимание!",
                MessageBoxButton.YesNo, 
                MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The mark is made before the tab closes, so closing does not act on a document
                // that is not yet marked.
                DALRETRO.AppServices.Context.MarkDocumentDelete(tabItem.Specification);
                CloseSpecification();
            }
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Удалить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо удалить сущность, и какой метод для этого вызвать.
        /// </summary>
        void bDeleteFormatDT_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as DALRETRO.Components.FormatDTComponents.VFormatDTTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является спецификацией \"Экспорт в ДТ\".");

            if (DXMessageBox.Show(
                WindowHelper.GetWindow(this),
                "Вы действительно хотите удалить спецификацию?",
                "Внимание!",
                MessageBoxButton.YesNo, 
                MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DALRETRO.AppServices.Context.MarkDocumentDelete(tabItem.FormatDT);
                CloseFormatDT();
            }
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Удалить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо удалить сущность, и какой метод для этого вызвать.
        /// </summary>
        void bDeleteGoodsTS_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VGoodsTSTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является спецификацией \"Товары ТС\".");

            if (DXMessageBox.Show(
                WindowHelper.GetWindow(this),
                "Вы действительно хотите удалить спецификацию?",
                "Внимание!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DALRETRO.AppServices.Context.MarkDocumentDelete(tabItem.GoodsTS);
                CloseGoodsTS();
            }
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Удалить" между гекдером Ленты и основным контентом приложения.
        /// Определяет, для какого типа документа необходимо удалить сущность, и какой метод для этого вызвать.
        /// </summary>
        void bDeleteNomenclature_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VNomenclatureTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является документом \"Обработка номенклатуры\".");

            if (DXMessageBox.Show(
                WindowHelper.GetWindow(this),
                "Вы действительно хотите удалить документ?",
                "Внимание!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DALRETRO.AppServices.Context.MarkDocumentDelete(tabItem.Nomenclature);
                CloseNomenclature();
            }
        }

        void bDeleteExpressDT_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            var tabItem = tabs.SelectedItem as VExpressDTTabItem;
            if (tabItem == null) throw new Exception("Активная вкладка не является спецификацией \"ДТЭГ\".");

            if (DXMessageBox.Show(
                WindowHelper.GetWindow(this),
                "Вы действительно хотите удалить документ?",
                "Внимание!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DALRETRO.AppServices.Context.MarkDocumentDelete(tabItem.ExpressDT);
                CloseExpressDT();
            }
        }
        #endregion

        #region Documents manager methods

        /// <summary>
        /// Обработчик нажатия кнопки "Создать копию" на панели Списка документов.
        /// </summary>
        void vDocumentsManager_ButtonCreateCopySpecificationClick_1(object sender, EventArgs e)
        {
            // The documents list is closed before the copy is made, so the copy opens over the
            // ribbon content and not under the list.
            CloseDocumentsManager();
            CreateSpecificationCopy((Specification)vDocumentsManager.SelectedDocument);
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Создать копию" на панели Списка документов.
        /// </summary>
        void vDocumentsManager_ButtonCreateCopyFormatDTClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();
            CreateFormatDTCopy((Domain.Models.Documents.FormatDt)vDocumentsManager.SelectedDocument);
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Создать копию" на панели Списка документов.
        /// </summary>
        void vDocumentsManager_ButtonCreateCopyGoodsTSClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();
            CreateGoodsTSCopy((GoodsTS)vDocumentsManager.SelectedDocument);
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Создать копию" на панели Списка документов.
        /// </summary>
        void vDocumentsManager_ButtonCreateCopyVskladGTDClick(object sender, EventArgs e)
        {            
            // Unlike the other copy handlers, this one leaves the documents list open.
            CreateVskladGTDCopy((AppServices.Vsklad.DocumentsManager.DocInfo)vDocumentsManager.SelectedDocument);
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Создать копию" на панели Списка документов.
        /// </summary>
        void vDocumentsManager_ButtonCreateCopyNomenclatureClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();
            CreateNomenclatureCopy((Nomenclature)vDocumentsManager.SelectedDocument);
        }

        void vDocumentsManager_ButtonCreateCopyExpressDTClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();
            CreateExpressDTCopy((ExpressDT)vDocumentsManager.SelectedDocument);
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Открыть" на панели Списка документов.
        /// </summary>
        void vDocumentsManager_ButtonOpenSpecificationClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            // An already open document is matched by ID and its tab is brought forward instead of
            // opening a second tab for the same document.
            foreach (var tab in tabs.Items)
                if (tab is VSpecificationTabItem)
                    if (((VSpecificationTabItem)tab).Specification.ID.Equals(((Specification)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tab;
                        mainMenu.IsOpen = false;//Клик по вкладке не закрывал меню
                        return;
                    }

            OpenSpecification((Specification)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;//Клик по вкладке не закрывал меню
        }


        /// <summary>
        /// Обработчик нажатия кнопки "Открыть" на панели Списка документов.
        /// </summary>
        void vDocumentsManager_ButtonOpenFormatDTClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (var tab in tabs.Items)
                if (tab is DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)
                    if (((DALRETRO.Components.FormatDTComponents.VFormatDTTabItem)tab).FormatDT.ID.Equals(((Domain.Models.Documents.FormatDt)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tab;
                        mainMenu.IsOpen = false;//Клик по вкладке не закрывал меню
                        return;
                    }

            OpenFormatDT((Domain.Models.Documents.FormatDt)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;//Клик по вкладке не закрывал меню
        }
        /// <summary>
        /// Обработчик нажатия кнопки "Открыть" на панели Списка документов.
        /// </summary>
        void vDocumentsManager_ButtonOpenGoodsTSClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (var tab in tabs.Items)
                if (tab is VGoodsTSTabItem)
                {
                    var tabId = ((VGoodsTSTabItem)tab).GoodsTS.ID;
                    // SelectedDocument is cast with as but not checked, so a selection that is not
                    // GoodsTS throws a NullReferenceException here rather than an
                    // InvalidCastException.
                    if (tabId.Equals((vDocumentsManager.SelectedDocument as GoodsTS).ID))
                    {
                        tabs.SelectedItem = tab;
                        mainMenu.IsOpen = false; //Клик по вкладке не закрывал меню
                        return;
                    }
                }

            // SyncDocStatus picks the open path: 1 replaces the local copy with the cloud one
            // before opening, 3 asks whether a newer cloud revision should win, and any other
            // value opens the local copy unchanged.
            var doc = vDocumentsManager.SelectedDocument as GoodsTS;
            if (doc.DocHeader.SyncDocStatus == 1)
            {
                BeginWaitCursor();
                try
                {
                    Context.SaveGoodsTSFromCloud(doc);
                }
                catch (Exception ex)
                {
                    // A failed cloud load for status 1 aborts the open, unlike the status 3 path,
                    // because no usable local version is assumed to exist yet.
                    CloudErrorWindow.Show(WindowHelper.GetWindow(this),
                        "Невозможно загрузить документ из облачного хранилища. Произошла ошибка.",
                        ex.ToString());
                    return;
                }
                finally { EndWaitCursor(); }
            }
            else if (doc.DocHeader.SyncDocStatus == 3)
            {
                // Stays null when the check fails or GetActualRevision returns nothing; a null
                // revision skips the conflict dialog and the local copy is opened.
                Sector.Cloud.Models.Revision actualRevision = null;
                BeginWaitCursor();
                try
                {
                    actualRevision = Context.GetActualRevision(doc);
                }
                catch (Exception ex)
                {
                    CloudErrorWindow.Show(WindowHelper.GetWindow(this),
                        "Невозможно проверить новую версию документа в облачном хранилище. Произошла ошибка. Будет открыта локальная версия документа.",
                        ex.ToString());
                }
                finally { EndWaitCursor(); }

                // A conflict dialog appears only when the cloud holds a revision that could be
                // taken, showing its date, version, workplace and comment so the user can choose.
                if (actualRevision != null)
                {
                    var conflictDlg = new DocumentConfilcWindow(
                        DocumentConflictType.OpenFromCloudAndNewVersionExist,
                        DateTimeHelper.DateTimeToLocalString(actualRevision.EventDate, actualRevision.Version),
                        actualRevision.WorkPlace,
                        actualRevision.Comment)
                    {
                        Owner = WindowHelper.GetWindow(this)
                    };

                    // ShowDialog returns a nullable bool; closing the window without confirming
                    // (false or null) cancels the open just as the explicit Cancel result does.
                    var dlgResult = conflictDlg.ShowDialog();
                    if (dlgResult == true)
                    {
                        
                        // Only the Cloud result reloads the document; any other result that is not
                        // Cancel falls through and opens the local version as it is.
                        if (conflictDlg.ConflictResultType == ConflictResultType.Cloud)
                        {
                            BeginWaitCursor();
                            try
                            {
                                // A failure here is reported but not fatal: execution continues to
                                // OpenGoodsTS with the local document, matching the message shown
                                // to the user.
                                Context.SaveGoodsTSFromCloud(doc);
                            }
                            catch (Exception ex)
                            {
                                CloudErrorWindow.Show(WindowHelper.GetWindow(this),
                                    "Невозможно загрузить документ из облачного хранилища. Произошла ошибка. Будет открыта локальная версия документа.",
                                    ex.ToString());
                                //Не фатально - открываем локальную версию 
                            }
                            finally { EndWaitCursor(); }
                        }
                        else if (conflictDlg.ConflictResultType == ConflictResultType.Cancel)
                            return;
                    }
                    else
                        return;
                }
            }

            // Reached with the same doc instance for every sync status, so any changes
            // SaveGoodsTSFromCloud makes to it must already be applied before the tab opens.
            OpenGoodsTS(doc);
            mainMenu.IsOpen = false;//Клик по вкладке не закрывал меню
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Открыть" на панели Списка документов.
        /// </summary>
        void vDocumentsManager_ButtonOpenNomenclatureClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (var tab in tabs.Items)
                if (tab is VNomenclatureTabItem)
                    if (((VNomenclatureTabItem)tab).Nomenclature.ID.Equals(((Nomenclature)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tab;
                        mainMenu.IsOpen = false;//Клик по вкладке не закрывал меню
                        return;
                    }

            OpenNomenclature((Nomenclature)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;//Клик по вкладке не закрывал меню
        }

        void vDocumentsManager_ButtonOpenExpressDTClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (var tab in tabs.Items)
                if (tab is VExpressDTTabItem)
                    if (((VExpressDTTabItem)tab).ExpressDT.ID.Equals(((ExpressDT)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tab;
                        mainMenu.IsOpen = false; //Клик по вкладке не закрывал меню
                        return;
                    }

            OpenExpressDT((ExpressDT)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;//Клик по вкладке не закрывал меню
        }
#endregion
    }
}
