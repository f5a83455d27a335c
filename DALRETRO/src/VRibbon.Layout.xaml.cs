using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Timers;
using DALRETRO.Core;
using AutoMapper;
using DALRETRO.Domain;
using Microsoft.Win32;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DALRETRO.Infrastructure;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VRibbon.xaml
    /// </summary>
    public partial class VRibbon : UserControl
    {
        #region CONSTRUCTOR
#if false // repeat: the constructor stands in VRibbon.xaml.cs (the fuller copy, which also calls InitializeComponent)
        public VRibbon()
        {
            InitializeComponent();
        }
#endif
        #endregion

        #region LAYOUT
        internal BarManager barManager;

        internal BarStaticItem bLicense,
            statusKey, statusUser, statusServer, statusDB, statusCountProducts, statusCatSync,
            statusWarinings, statusAction, statusProgress, statusCloud,
            vskladStatusCountDTProducts, vskladStatusCountSpecificationProducts, vskladStatusCountErrors,
            vskladStatusCountWarnings, vskladStatusProgress, vskladStatusConnectionState;

        internal BarButtonItem bDeleteSpecification, bDeleteFormatDT, bDeleteGoodsTS, bDeleteNomenclature,
            bDeleteExpressDT, bDeletePurchaseInvoice, bDeletePurchaseInvoicePT, bDeleteExpenseInvoice,
            bDeleteFSReceipt, bDeleteFSExpense, bDeleteCSReceipt,
            bSaveSpecification, bSaveSpecificationFile, bFormatDT, bSaveFormatDT, bSaveFormatDTFile,
            bSaveGoodsTS, bSaveGoodsTSFile, bSaveNomenclature, bSaveNomenclatureFile,
            bSaveExpressDT, bSaveExpressDTFile, bSavePurchaseInvoice, bSavePurchaseInvoiceFile,
            bSavePurchaseInvoicePT, bSavePurchaseInvoicePTFile, bSaveExpenseInvoice, bSaveExpenseInvoiceFile,
            bSaveFSReceipt, bSavePFSReceipt, bSaveFSExpense, bSaveFSExpenseFile,
            bSaveCSReceipt, bSaveCSReceiptFile, bSaveVskladGTD, bSaveVskladGTDFile,
            bAbout, bAddSpecificationProduct, bDeleteSpecificationProduct,
            bCopyProducts, bCutProducts, bPasteProducts, bFind, bFindAndReplace,
            bAddFormatDTProduct, bDeleteFormatDTProduct, bAddGoodsTSProduct, bDeleteGoodsTSProduct,
            bAddNomenclatureProduct, bDeleteNomenclatureProduct, bAddExpressDTProduct, bDeleteExpressDTProduct,
            bAddPurchaseInvoiceProduct, bDeletePurchaseInvoiceProduct,
            bAddPurchaseInvoicePTProduct, bDeletePurchaseInvoicePTProduct,
            bAddExpenseInvoiceProduct, bDeleteExpenseInvoiceProduct,
            bAddFSReceiptProduct, bDeleteFSReceiptProduct, bAddFSExpenseProduct, bDeleteFSExpenseProduct,
            bAddCSReceiptProduct, bDeleteCSReceiptProduct,
            bCalculatedFields, bCalculatedSchemas, bCalculatedSaveSchema, bCalculatedSaveSchemaFile,
            bCalculatedOpenSchemaFile, bMergeColumns, bNDSService, bImport, bExportExcel, bFLK, bExportSe1,
            bExecDT, bExecExpressDT, bExecStatementDT, bKedenExcelReportTransit, bExportSbuh, bExecCostCalc,
            bSyncProductCatalog, bSyncMarking, bRefreshContainers, bProductInfo, bMNR, bPDR, bPayments,
            bDopTrebov, bProductDocuments, bReports, bProductRatesReport,
            bIdentificationStatement, bIdentificationStatementFS, bIdentificationStatementNorlavanGroup,
            bInvestmentContractReport, bNomenclature, bCalcTariffRateAttribute, bAddAddExpenses, bExpand, bCalc,
            bPoolStackPurchaseInvoice, bUnPoolStackPurchaseInvoice,
            bPoolStackPurchaseInvoicePT, bUnPoolStackPurchaseInvoicePT,
            bPoolStackExpenseInvoice, bUnPoolStackExpenseInvoice,
            bReportQUALANOR, bFSExpand, bFSAllocate, bCSAllocate, bFillIdentifiersFSReceipt,
            bFromPtEnableFSReceipt, bFromPtDisableFSReceipt, bPoolStackFSReceipt, bUnPoolStackFSReceipt,
            bLookupIdentifiersFSExpense, bPoolStackFSExpense, bUnPoolStackFSExpense,
            bReserveExpense, bUnreserveExpense, bWriteOffFromStore, bPoolStackCSReceipt, bUnPoolStackCSReceipt,
            bPickUpDT, bDetailProduct, bCalcRemainQty, bRecalc, bFSReceiptRecalc, bFSMinusProductsDetails,
            bFillIdentifiers, bCopyName, bCSExpenseLoadData, bCSExpenseRecalc, bCSExpensePoolStack,
            bCSExpenseUnPoolStack, bCSExpenseAttachDt, bSplitDocument, bSyncMnrProductComplianceCatalog,
            bCopyRef1C82, bCopyRef1C83, b1CInstr, bCalcInvoiceCostFromCustomsCost, bVersions,
            bVskladVersions, bVskladInvoiceCostDT, bVskladInvoiceCostSpec, bVskladCalc, bVskladStatusDocument,
            bVskladExpand, bVskladFind, bVskladReplace, bVskladReplaceLat, bVskladMerge, bVskladMergeInvoice,
            bApplyQuantityKG, bVskladUnitDT, bVskladAddAdditionalExpenses, bVskladKDT,
            bCreateReport1, bStructureReport, bCustomsDeclarationReport;

        internal BarCheckItem bShowFilterRow, bVskladFilter;

        internal BarSubItem b1C, subItemReportForDocument, subItemReportForDB, bVskladReport;

        internal BarItemLink bToolbarSaveSpecification, bToolbarSaveFormatDT, bToolbarSaveGoodsTS,
            bToolbarSaveNomenclature, bToolbarSaveExpressDT, bToolbarSavePurchaseInvoice,
            bToolbarSavePurchaseInvoicePT, bToolbarSaveExpenseInvoice, bToolbarSaveFSReceipt,
            bToolbarSaveFSExpense, bToolbarSaveCSReceipt, bToolbarSaveVskladGTD,
            bVskladLinkCountDTProducts, bVskladLinkCountErrors, bVskladLinkCountWarnings;

        internal System.Windows.Controls.DockPanel dockPanel;
        internal RibbonControl ribbon;
        internal BackstageViewControl mainMenu;

        internal BackstageButtonItem biSaveSpec, biSaveFormatDT, biSaveGoodsTS, biSaveNomenclature,
            biSaveExpressDT, biSavePurchaseInvoice, biSavePurchaseInvoicePT, biSaveExpenseInvoice,
            biSaveFSReceipt, biSaveFSExpense, biSaveCSReceipt, biSaveVskladGTD, biSaveFile,
            biDeleteSpec, biDeleteFormatDT, biDeleteGoodsTS, biDeleteNomenclature, biDeleteExpressDT,
            biDeletePurchaseInvoice, biDeletePurchaseInvoicePT, biDeleteExpenseInvoice,
            biDeleteFSReceipt, biDeleteFSExpense, biDeleteCSReceipt, biDeleteVskladGTD, biClose,
            bDocumentsManager, biOpenFile;

        internal BackstageSeparatorItem backstageSeparator;

        internal BackstageTabItem menuTabItemProperty, menuTabItemCreate, menuTabItemDictionaries,
            menuTabItemConfiguration, menuTabItemUpdates, menuTabItemInstructions;

        internal VPropertyDocument vPropertyDocument;
        internal VCreate vCreate;
        internal VDictionaries vDictionaries;
        internal VConfiguration vConfiguration;
        internal VUpdates vUpdates;

        internal RibbonPage pageSpecificationDocument, pageFormatDTDocument, pageMarkingDocument,
            pageContainersDocument, pageGoodsTSDocument, pageNomenclatureDocument, pageExpressDTDocument,
            pagePurchaseInvoiceDocument, pagePurchaseInvoicePTDocument, pageExpenseInvoiceDocument,
            pageFSReceiptDocument, pageFSExpenseDocument, pageCSReceiptDocument,
            pageNomenclatureService, pageNomenclatureReports, pageExpressDTReports, pageGoodsTSService,
            pageFormatDTService, pageSpecificationService, pageSpecificationReports, pageFormatDTReports,
            pageGoodsTSReports, pagePurchaseInvoiceReports, pagePurchaseInvoicePTReports,
            pageExpenseInvoiceReports, pageFSReceiptReports, pageCSReceiptReports, pageFSExpenseReports,
            pageVskladMain, pageVskladService, pageVskladReports;

        internal RibbonPageGroup pgFormatDTProducts, pgFormatDTFind, pgFormatDTCommon, pgFormatDTReferences,
            pgFormatDTMarking, pgFormatDTContainers, pageGroupProductsFSReceipt;

        internal RibbonStatusBarControl dalretroStatusBar, vskladStatusBar;
        internal DXTabControl tabs;

        /// <summary>
        /// Builds the whole visual tree in code. barManager must exist before any CreateButton,
        /// CreateCheck, CreateStatic or CreateSubItem call, and mainMenu before any
        /// CreateBackstageButton or CreateBackstageTab call, because those helpers add to their
        /// item collections. The order of the mainMenu adds is also the order of the backstage
        /// menu. tabs is
        /// added to dockPanel last, after the ribbon (top) and both status bars (bottom). DockPanel
        /// lets only its last child fill the leftover space, so the tabs must remain the final
        /// child. Some buttons share a handler: bExecExpressDT uses bExecDT's and bFind uses
        /// bFindAndReplace's.
        /// </summary>
        private void InitializeComponent()
        {
            PreviewMouseDown += UserControl_PreviewMouseDown;

            barManager = new BarManager();
            bLicense = CreateStatic();

            bDeleteSpecification = CreateButton(bDeleteSpecification_ItemClick_1, "Удалить документ");
            bDeleteFormatDT = CreateButton(bDeleteFormatDT_ItemClick_1, "Удалить документ");
            bDeleteGoodsTS = CreateButton(bDeleteGoodsTS_ItemClick_1, "Удалить документ");
            bDeleteNomenclature = CreateButton(bDeleteNomenclature_ItemClick, "Удалить документ");
            bDeleteExpressDT = CreateButton(bDeleteExpressDT_ItemClick, "Удалить документ");
            bDeletePurchaseInvoice = CreateButton(bDeletePurchaseInvoice_ItemClick, "Удалить документ");
            bDeletePurchaseInvoicePT = CreateButton(bDeletePurchaseInvoicePT_ItemClick, "Удалить документ");
            bDeleteExpenseInvoice = CreateButton(bDeleteExpenseInvoice_ItemClick, "Удалить документ");
            bDeleteFSReceipt = CreateButton(bDeleteFSReceipt_ItemClick, "Удалить документ");
            bDeleteFSExpense = CreateButton(bDeleteFSExpense_ItemClick, "Удалить документ");
            bDeleteCSReceipt = CreateButton(bDeleteCSReceipt_ItemClick, "Удалить документ");

            bSaveSpecification = CreateButton(bSaveSpecification_ItemClick_1, "Сохранить");
            bSaveSpecificationFile = CreateButton(bSaveFile_ItemClick_1, "Сохранить в файл");
            bFormatDT = CreateButton(bFormatDT_ItemClick_1, "Экспорт в ДТ");
            bSaveFormatDT = CreateButton(bSaveFormatDT_ItemClick_1, "Сохранить");
            bSaveFormatDTFile = CreateButton(bSaveFormatDTFile_ItemClick_1, "Сохранить в файл");
            bSaveGoodsTS = CreateButton(bSaveGoodsTS_ItemClick_1, "Сохранить");
            bSaveGoodsTSFile = CreateButton(bSaveGoodsTSFile_ItemClick_1, "Сохранить в файл");
            bSaveNomenclature = CreateButton(bSaveNomenclature_ItemClick, "Сохранить");
            bSaveNomenclatureFile = CreateButton(bSaveNomenclatureFile_ItemClick, "Сохранить в файл");
            bSaveExpressDT = CreateButton(bSaveExpressDT_ItemClick, "Сохранить");
            bSaveExpressDTFile = CreateButton(bSaveExpressDTFile_ItemClick, "Сохранить в файл");
            bSavePurchaseInvoice = CreateButton(bSavePurchaseInvoice_ItemClick, "Сохранить");
            bSavePurchaseInvoiceFile = CreateButton(bSavePurchaseInvoiceFile_ItemClick, "Сохранить в файл");
            bSavePurchaseInvoicePT = CreateButton(bSavePurchaseInvoicePT_ItemClick, "Сохранить");
            bSavePurchaseInvoicePTFile = CreateButton(bSavePurchaseInvoicePTFile_ItemClick, "Сохранить в файл");
            bSaveExpenseInvoice = CreateButton(bSaveExpenseInvoice_ItemClick, "Сохранить");
            bSaveExpenseInvoiceFile = CreateButton(bSaveExpenseInvoiceFile_ItemClick, "Сохранить в файл");
            bSaveFSReceipt = CreateButton(bSaveFSReceipt_ItemClick, "Сохранить");
            bSavePFSReceipt = CreateButton(bSavePFSReceipt_ItemClick, "Сохранить в файл");
            bSaveFSExpense = CreateButton(bSaveFSExpense_ItemClick, "Сохранить");
            bSaveFSExpenseFile = CreateButton(bSaveFSExpenseFile_ItemClick, "Сохранить в файл");
            bSaveCSReceipt = CreateButton(bSaveCSReceipt_ItemClick, "Сохранить");
            bSaveCSReceiptFile = CreateButton(bSaveCSReceiptFile_ItemClick, "Сохранить в файл");
            bSaveVskladGTD = CreateButton(bSaveVskladGTD_ItemClick, "Сохранить");
            bSaveVskladGTDFile = CreateButton(bSaveVskladGTDFile_ItemClick, "Сохранить в файл");
            bAbout = CreateButton(null, "О программе");

            bAddSpecificationProduct = CreateButton(bAddSpecificationProduct_ItemClick_1, "Добавить товар");
            bDeleteSpecificationProduct = CreateButton(bDeleteSpecificationProduct_ItemClick_1, "Удалить товар");
            bCopyProducts = CreateButton(bCopyProducts_ItemClick, "Копировать");
            bCutProducts = CreateButton(bCutProducts_ItemClick, "Вырезать");
            bPasteProducts = CreateButton(bPasteProducts_ItemClick, "Вставить");
            bFind = CreateButton(bFindAndReplace_ItemClick_1, "Найти");
            // SetSearchWindowRegime tells Find from Replace by this name.
            bFind.Name = "bFind";
            bFindAndReplace = CreateButton(bFindAndReplace_ItemClick_1, "Заменить");
            bShowFilterRow = CreateCheck(bShowFilterRow_CheckedChanged, "Строка фильтра");
            bAddFormatDTProduct = CreateButton(bAddFormatDTProduct_ItemClick_1, "Добавить товар");
            bDeleteFormatDTProduct = CreateButton(bDeleteFormatDTProduct_ItemClick_1, "Удалить товар");
            bAddGoodsTSProduct = CreateButton(bAddGoodsTSProduct_ItemClick_1, "Добавить товар");
            bDeleteGoodsTSProduct = CreateButton(bDeleteGoodsTSProduct_ItemClick_1, "Удалить товар");
            bAddNomenclatureProduct = CreateButton(bAddNomenclatureProduct_ItemClick, "Добавить товар");
            bDeleteNomenclatureProduct = CreateButton(bDeleteNomenclatureProduct_ItemClick, "Удалить товар");
            bAddExpressDTProduct = CreateButton(bAddExpressDTProduct_ItemClick, "Добавить товар");
            bDeleteExpressDTProduct = CreateButton(bDeleteExpressDTProduct_ItemClick, "Удалить товар");
            bAddPurchaseInvoiceProduct = CreateButton(bAddPurchaseInvoiceProduct_ItemClick, "Добавить товар");
            bDeletePurchaseInvoiceProduct = CreateButton(bDeletePurchaseInvoiceProduct_ItemClick, "Удалить товар");
            bAddPurchaseInvoicePTProduct = CreateButton(bAddPurchaseInvoicePTProduct_ItemClick, "Добавить товар");
            bDeletePurchaseInvoicePTProduct = CreateButton(bDeletePurchaseInvoicePTProduct_ItemClick, "Удалить товар");
            bAddExpenseInvoiceProduct = CreateButton(bAddExpenseInvoiceProduct_ItemClick, "Добавить товар");
            bDeleteExpenseInvoiceProduct = CreateButton(bDeleteExpenseInvoiceProduct_ItemClick, "Удалить товар");
            bAddFSReceiptProduct = CreateButton(bAddFSReceiptProduct_ItemClick, "Добавить товар");
            bDeleteFSReceiptProduct = CreateButton(bDeleteFSReceiptProduct_ItemClick, "Удалить товар");
            bAddFSExpenseProduct = CreateButton(bAddFSExpenseProduct_ItemClick, "Добавить товар");
            bDeleteFSExpenseProduct = CreateButton(bDeleteFSExpenseProduct_ItemClick, "Удалить товар");
            bAddCSReceiptProduct = CreateButton(bAddCSReceiptProduct_ItemClick, "Добавить товар");
            bDeleteCSReceiptProduct = CreateButton(bDeleteCSReceiptProduct_ItemClick, "Удалить товар");

            bCalculatedFields = CreateButton(bCalculatedFields_ItemClick, "Вычисляемые поля");
            bCalculatedSchemas = CreateButton(bCalculatedSchemas_ItemClick, "Схемы вычислений");
            bCalculatedSaveSchema = CreateButton(bCalculatedSaveSchema_ItemClick, "Сохранить схему");
            bCalculatedSaveSchemaFile = CreateButton(bCalculatedSaveSchemaFile_ItemClick, "Сохранить схему в файл");
            bCalculatedOpenSchemaFile = CreateButton(bCalculatedOpenSchemaFile_ItemClick, "Открыть схему из файла");
            bMergeColumns = CreateButton(bMergeColumns_ItemClick, "Объединить столбцы");
            bNDSService = CreateButton(bNDSService_ItemClick, "Ставки НДС");
            bImport = CreateButton(bImport_ItemClick_1, "Импорт");
            bExportExcel = CreateButton(bExportExcel_ItemClick, "Выгрузить в Excel");
            bFLK = CreateButton(bFLK_ItemClick, "Проверка (ФЛК)");
            bExportSe1 = CreateButton(bExportSe1_ItemClick_1, "Файл для ДТ");
            bExecDT = CreateButton(bExecDT_ItemClick, "Сформировать ДТ");
            bExecExpressDT = CreateButton(bExecDT_ItemClick, "Сформировать ДТЭГ");
            bExecStatementDT = CreateButton(bExecStatementDT_ItemClick, "Заявление ДТ");
            bKedenExcelReportTransit = CreateButton(bKedenExcelReportTransit_ItemClick, "Отчет КЕДЕН (транзит)");
            bExportSbuh = CreateButton(bExportSbuh_ItemClick_1, "Выгрузка в Sbuh");
            bExecCostCalc = CreateButton(bExecCostCalc_ItemClick, "Расчет себестоимости");
            bSyncProductCatalog = CreateButton(bSyncProductCatalog_ItemClick, "Каталог товаров");
            bSyncMarking = CreateButton(bSyncMarking_ItemClick, "Пересобрать маркировку");
            bRefreshContainers = CreateButton(bRefreshContainers_ItemClick, "Обновить контейнеры");
            bProductInfo = CreateButton(bProductInfo_ItemClick, "Сведения ТН ВЭД");
            bMNR = CreateButton(bMNR_ItemClick, "МНР");
            bPDR = CreateButton(bPDR_ItemClick, "ПДР");
            bPayments = CreateButton(bPayments_ItemClick, "Платежи");
            bDopTrebov = CreateButton(bDopTrebov_ItemClick, "Доп. требования ТН ВЭД");
            bProductDocuments = CreateButton(bProductDocuments_ItemClick, "Документы товаров");
            bReports = CreateButton(bReports_ItemClick, "Отчеты");
            bProductRatesReport = CreateButton(bProductRatesReport_ItemClick, "Ставки пошлин");
            bIdentificationStatement = CreateButton(bIdentificationStatement_ItemClick, "Заявление об идентификации");
            bIdentificationStatementFS = CreateButton(bIdentificationStatementFS_ItemClick, "Заявление об идентификации (СС)");
            bIdentificationStatementNorlavanGroup = CreateButton(bIdentificationStatementNorlavanGroup_ItemClick, "Заявление об идентификации (Norlavan)");
            bInvestmentContractReport = CreateButton(bInvestmentContractReport_ItemClick, "Целевое использование средств");
            bNomenclature = CreateButton(bNomenclature_ItemClick, "Номенклатурный справочник");
            bCalcTariffRateAttribute = CreateButton(bCalcTariffRateAttribute_ItemClick, "Акциз, утильсбор, НДС");
            bAddAddExpenses = CreateButton(bAddAddExpenses_ItemClick, "Распределить доп. расходы");
            bExpand = CreateButton(bExpand_ItemClick, "Развернуть дерево");
            bCalc = CreateButton(bCalc_ItemClick, "Распределить");
            bPoolStackPurchaseInvoice = CreateButton(bPoolStackPurchaseInvoice_ItemClick, "Провести");
            bUnPoolStackPurchaseInvoice = CreateButton(bUnPoolStackPurchaseInvoice_ItemClick, "Отменить проведение");
            bPoolStackPurchaseInvoicePT = CreateButton(bPoolStackPurchaseInvoicePT_ItemClick, "Провести");
            bUnPoolStackPurchaseInvoicePT = CreateButton(bUnPoolStackPurchaseInvoicePT_ItemClick, "Отменить проведение");
            bPoolStackExpenseInvoice = CreateButton(bPoolStackExpenseInvoice_ItemClick, "Провести");
            bUnPoolStackExpenseInvoice = CreateButton(bUnPoolStackExpenseInvoice_ItemClick, "Отменить проведение");
            bReportQUALANOR = CreateButton(BReportKTG_ItemClick, "Отчет для КТЖ");
            bFSExpand = CreateButton(bFSExpand_ItemClick, "Развернуть дерево");
            bFSAllocate = CreateButton(bFSAllocate_ItemClick, "Распределить вес и стоимость");
            bCSAllocate = CreateButton(bCSAllocate_ItemClick, "Распределить вес и стоимость");
            bFillIdentifiersFSReceipt = CreateButton(bFillIdentifiersFSReceipt_ItemClick, "Запросить идентификаторы");
            bFromPtEnableFSReceipt = CreateButton(bFromPtEnableFSReceipt_ItemClick, "Приход по ПТ");
            bFromPtDisableFSReceipt = CreateButton(bFromPtDisableFSReceipt_ItemClick, "Снять приход по ПТ");
            bPoolStackFSReceipt = CreateButton(bPoolStackFSReceipt_ItemClick, "Провести");
            bUnPoolStackFSReceipt = CreateButton(bUnPoolStackFSReceipt_ItemClick, "Отменить проведение");
            bLookupIdentifiersFSExpense = CreateButton(bLookupIdentifiersFSExpense_ItemClick, "Подобрать идентификаторы");
            bPoolStackFSExpense = CreateButton(bPoolStackFSExpense_ItemClick, "Провести");
            bUnPoolStackFSExpense = CreateButton(bUnPoolStackFSExpense_ItemClick, "Отменить проведение");
            bReserveExpense = CreateButton(bReserveExpense_ItemClick, "Зарезервировать");
            bUnreserveExpense = CreateButton(bUnreserveExpense_ItemClick, "Снять резерв");
            bWriteOffFromStore = CreateButton(bWriteOffFromStore_ItemClick, "Списать со склада");
            bPoolStackCSReceipt = CreateButton(bPoolStackCSReceipt_ItemClick, "Провести");
            bUnPoolStackCSReceipt = CreateButton(bUnPoolStackCSReceipt_ItemClick, "Отменить проведение");
            bPickUpDT = CreateButton(bPickUpDT_ItemClick, "Подобрать по ДТ");
            bDetailProduct = CreateButton(bDetailProduct_ItemClick, "Детализация по минусовым остаткам");
            bCalcRemainQty = CreateButton(bCalcRemainQty_ItemClick, "Пересчитать остатки");
            bRecalc = CreateButton(bRecalc_ItemClick, "Пересчитать");
            bFSReceiptRecalc = CreateButton(bFSReceiptRecalc_ItemClick, "Распределить для списания");
            bFSMinusProductsDetails = CreateButton(bFSMinusProductsDetails_ItemClick, "Детализация минусовых остатков");
            bFillIdentifiers = CreateButton(bFillIdentifiers_ItemClick, "Заполнить идентификаторы");
            bCopyName = CreateButton(bCopyName_ItemClick, "Копировать наименование");
            bCSExpenseLoadData = CreateButton(bCSExpenseLoadData_ItemClick, "Загрузить данные");
            bCSExpenseRecalc = CreateButton(bCSExpenseRecalc_ItemClick, "Пересчитать");
            bCSExpensePoolStack = CreateButton(bCSExpensePoolStack_ItemClick, "Провести");
            bCSExpenseUnPoolStack = CreateButton(bCSExpenseUnPoolStack_ItemClick, "Отменить проведение");
            bCSExpenseAttachDt = CreateButton(bCSExpenseAttachDt_ItemClick, "Прикрепить ДТ");
            bSplitDocument = CreateButton(bSplitDocument_ItemClick, "Разделить документ");
            bSyncMnrProductComplianceCatalog = CreateButton(bSyncMnrProductComplianceCatalog_ItemClick, "Соответствие МНР");
            bCopyRef1C82 = CreateButton(BCopyRef1C82_ItemClick, "Ссылка для 1С 8.2");
            bCopyRef1C83 = CreateButton(BCopyRef1C83_ItemClick, "Ссылка для 1С 8.3");
            b1CInstr = CreateButton(B1CInstr_ItemClick, "Инструкция для 1С");
            b1C = CreateSubItem("1С", bCopyRef1C82, bCopyRef1C83, b1CInstr);
            bCalcInvoiceCostFromCustomsCost = CreateButton(bCalcInvoiceCostFromCustomsCost_ItemClick, "Фактурная из таможенной");
            bVersions = CreateButton(bVersions_ItemClick, "Версии");

            bVskladVersions = CreateButton(bVskladVersions_ItemClick, "Версии");
            bVskladInvoiceCostDT = CreateButton(bVskladInvoiceCostDT_ItemClick, "Фактурная стоимость по ДТ");
            bVskladInvoiceCostSpec = CreateButton(bVskladInvoiceCostSpec_ItemClick, "Фактурная стоимость по спецификации");
            bVskladCalc = CreateButton(bVskladCalc_ItemClick, "Пересчитать");
            bVskladStatusDocument = CreateButton(bVskladStatusDocument_ItemClick, "Статус документа");
            bVskladExpand = CreateButton(bVskladExpand_ItemClick, "Развернуть дерево");
            bVskladFind = CreateButton(bVskladFind_ItemClick, "Найти");
            bVskladReplace = CreateButton(bVskladReplace_ItemClick, "Заменить");
            bVskladReplaceLat = CreateButton(bVskladReplaceLat_ItemClick, "Заменить латиницу");
            bVskladMerge = CreateButton(bVskladMerge_ItemClick, "Объединить строки");
            bVskladFilter = CreateCheck(bVskladFilter_CheckedChanged, "Фильтр по строкам");
            bVskladMergeInvoice = CreateButton(bVskladMergeInvoice_ItemClick, "Загрузка Invoice");
            bApplyQuantityKG = CreateButton(bApplyQuantityKG_ItemClick, "Применить кол-во в кг");
            bVskladUnitDT = CreateButton(bVskladUnitDT_ItemClick, "Применить методические указания");
            bVskladAddAdditionalExpenses = CreateButton(bVskladAddAdditionalExpenses_ItemClick, "Добавить доп. расходы");
            bVskladKDT = CreateButton(bVskladKDT_ItemClick, "Объединить с КДТ");
            bCreateReport1 = CreateButton(bCreateReport1_ItemClick, "Расчет");
            bStructureReport = CreateButton(bStructureReport_ItemClick, "Выгрузить структуру");
            bCustomsDeclarationReport = CreateButton(bCustomsDeclarationReport_ItemClick, "Выгрузить товары");
            subItemReportForDocument = CreateSubItem("По документу", bCreateReport1, bStructureReport);
            subItemReportForDB = CreateSubItem("По базе", bCustomsDeclarationReport);
            bVskladReport = CreateSubItem("Отчеты", subItemReportForDocument, subItemReportForDB);

            statusKey = CreateStatic();
            statusUser = CreateStatic();
            statusServer = CreateStatic();
            statusDB = CreateStatic();
            statusCountProducts = CreateStatic();
            statusCatSync = CreateStatic();
            statusWarinings = CreateStatic();
            statusAction = CreateStatic();
            statusProgress = CreateStatic();
            statusCloud = CreateStatic();
            vskladStatusCountDTProducts = CreateStatic();
            vskladStatusCountSpecificationProducts = CreateStatic();
            vskladStatusCountErrors = CreateStatic();
            vskladStatusCountWarnings = CreateStatic();
            vskladStatusProgress = CreateStatic();
            vskladStatusConnectionState = CreateStatic();

            // VRibbon.21's IStyleConnector.Connect wires these from markup the ribbon does not
            // have, so they are built here and their handlers subscribed in the same way.
            var licenseText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            licenseText.Loaded += textLicenseInfo_Loaded;
            var hasp = new Image { Width = 16, Height = 16, Source = new BitmapImage(new Uri("pack://application:,,,/DALRETRO;component/Images/key_16x16.png")) };
            hasp.Loaded += imgHasp_Loaded;
            var computer = new Image { Width = 16, Height = 16 };
            computer.Loaded += imgComputer_Loaded;
            var license = new ToggleButton { Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { hasp, computer, licenseText } } };
            license.Loaded += buttonLicense_Loaded;
            var licenseInfo = new VLicenseInfo();
            licenseInfo.Loaded += VLicenseInfo_Loaded;
            var licensePopup = new Popup
            {
                Child = new Grid { Name = "gridLicenseInfo", Background = SystemColors.WindowBrush, Children = { licenseInfo } },
                PlacementTarget = license,
                StaysOpen = true
            };
            licensePopup.SetBinding(Popup.IsOpenProperty, new System.Windows.Data.Binding(nameof(ToggleButton.IsChecked)) { Source = license });
            licensePopup.Loaded += Popup_Loaded;
            licensePopup.Opened += Popup_Opened;
            bLicense.Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { license, licensePopup } };

            // The placeholder's handler finds the alert dot by name to stop its blink; nothing
            // starts that blink yet, so the dot stays collapsed. ShowCatSyncStatus shows the item.
            var catSyncAlert = new Ellipse { Width = 8, Height = 8, Fill = Brushes.OrangeRed, Visibility = Visibility.Collapsed };
            var catSyncPlaceholder = new TextBlock { Text = "Синхронизация каталога", Cursor = System.Windows.Input.Cursors.Hand };
            catSyncPlaceholder.PreviewMouseLeftButtonDown += tbCatSyncStatusPlaceholder_PreviewMouseLeftButtonDown;
            var catSyncPanel = new StackPanel { Orientation = Orientation.Horizontal, Children = { catSyncAlert, catSyncPlaceholder } };
            NameScope.SetNameScope(catSyncPanel, new NameScope());
            catSyncPanel.RegisterName("catSyncAlertEllipse", catSyncAlert);
            statusCatSync.Content = catSyncPanel;
            statusCatSync.IsVisible = false;

            var warnings = CreateNavigator("Предупреждения: ", tbWarningsCount_Loaded, bMovePrevWarning_Click, bMoveNextWarning_Click);
            var filterWarnings = new CheckBox { Content = "Фильтр", Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            filterWarnings.Loaded += chkFilterWarnings_Loaded;
            warnings.Children.Add(filterWarnings);
            statusWarinings.Content = warnings;
            vskladStatusCountErrors.Content = CreateNavigator("Ошибки: ", tbVskladErrors_Loaded, bVskladMovePrevError_Click, bVskladMoveNextError_Click);
            vskladStatusCountWarnings.Content = CreateNavigator("Предупреждения: ", tbVskladWarnings_Loaded, bVskladMovePrevWarning_Click, bVskladMoveNextWarning_Click);
            var vskladProgress = new DevExpress.Xpf.Editors.ProgressBarEdit { Width = 150, Height = 14, Visibility = Visibility.Hidden };
            vskladProgress.Loaded += VksklaProgressBarEdit_Loaded;
            vskladStatusProgress.Content = vskladProgress;

            dockPanel = new System.Windows.Controls.DockPanel();
            ribbon = new RibbonControl();
            ribbon.Loaded += ribbon_Loaded;
            System.Windows.Controls.DockPanel.SetDock(ribbon, System.Windows.Controls.Dock.Top);
            dockPanel.Children.Add(ribbon);
            AddLinks(ribbon.PageHeaderItemLinks, bLicense);

            bToolbarSaveSpecification = new BarItemLink();
            bToolbarSaveFormatDT = new BarItemLink();
            bToolbarSaveGoodsTS = new BarItemLink();
            bToolbarSaveNomenclature = new BarItemLink();
            bToolbarSaveExpressDT = new BarItemLink();
            bToolbarSavePurchaseInvoice = new BarItemLink();
            bToolbarSavePurchaseInvoicePT = new BarItemLink();
            bToolbarSaveExpenseInvoice = new BarItemLink();
            bToolbarSaveFSReceipt = new BarItemLink();
            bToolbarSaveFSExpense = new BarItemLink();
            bToolbarSaveCSReceipt = new BarItemLink();
            bToolbarSaveVskladGTD = new BarItemLink();

            mainMenu = new BackstageViewControl();
            mainMenu.SelectedTabChanged += mainMenu_SelectedTabChanged;
            ribbon.ApplicationMenu = mainMenu;

            biSaveSpec = CreateBackstageButton(bSaveSpec_Click, "Сохранить");
            biSaveFormatDT = CreateBackstageButton(biSaveFormatDT_Click, "Сохранить");
            biSaveGoodsTS = CreateBackstageButton(biSaveGoodsTS_Click, "Сохранить");
            biSaveNomenclature = CreateBackstageButton(biSaveNomenclature_Click, "Сохранить");
            biSaveExpressDT = CreateBackstageButton(biSaveExpressDT_Click, "Сохранить");
            biSavePurchaseInvoice = CreateBackstageButton(biSavePurchaseInvoice_Click, "Сохранить");
            biSavePurchaseInvoicePT = CreateBackstageButton(biSavePurchaseInvoicePT_Click, "Сохранить");
            biSaveExpenseInvoice = CreateBackstageButton(biSaveExpenseInvoice_Click, "Сохранить");
            biSaveFSReceipt = CreateBackstageButton(biSaveFSReceipt_Click, "Сохранить");
            biSaveFSExpense = CreateBackstageButton(biSaveFSExpense_Click, "Сохранить");
            biSaveCSReceipt = CreateBackstageButton(biSaveCSReceipt_Click, "Сохранить");
            biSaveVskladGTD = CreateBackstageButton(biSaveVskladGTD_Click, "Сохранить");
            biSaveFile = CreateBackstageButton(biSaveFile_Click, "Сохранить в файл");
            biDeleteSpec = CreateBackstageButton(biDeleteSpec_Click, "Удалить");
            biDeleteFormatDT = CreateBackstageButton(biDeleteFormatDT_Click, "Удалить");
            biDeleteGoodsTS = CreateBackstageButton(biDeleteGoodsTS_Click, "Удалить");
            biDeleteNomenclature = CreateBackstageButton(biDeleteNomenclature_Click, "Удалить");
            biDeleteExpressDT = CreateBackstageButton(biDeleteExpressDT_Click, "Удалить");
            biDeletePurchaseInvoice = CreateBackstageButton(biDeletePurchaseInvoice_Click, "Удалить");
            biDeletePurchaseInvoicePT = CreateBackstageButton(biDeletePurchaseInvoicePT_Click, "Удалить");
            biDeleteExpenseInvoice = CreateBackstageButton(biDeleteExpenseInvoice_Click, "Удалить");
            biDeleteFSReceipt = CreateBackstageButton(biDeleteFSReceipt_Click, "Удалить");
            biDeleteFSExpense = CreateBackstageButton(biDeleteFSExpense_Click, "Удалить");
            biDeleteCSReceipt = CreateBackstageButton(biDeleteCSReceipt_Click, "Удалить");
            biDeleteVskladGTD = CreateBackstageButton(biDeleteVskladGTD_Click, "Удалить");
            biClose = CreateBackstageButton(biClose_Click, "Закрыть");

            vPropertyDocument = new VPropertyDocument();
            menuTabItemProperty = CreateBackstageTab(vPropertyDocument, "Свойства");

            backstageSeparator = new BackstageSeparatorItem();
            mainMenu.Items.Add(backstageSeparator);

            bDocumentsManager = CreateBackstageButton(bDocumentsManager_Click, "Менеджер документов");
            biOpenFile = CreateBackstageButton(biOpenFile_Click, "Открыть файл");

            vCreate = new VCreate();
            vCreate.ButtonCreateDTClick += vCreate_ButtonCreateDTClick_1;
            vCreate.ButtonCreateGoodsTS += vCreate_ButtonCreateGoodsTSClick_1;
            vCreate.ButtonCreateNomenclatureClick += vCreate_ButtonCreateNomenclatureClick;
            vCreate.ButtonCreateExpressDTClick += vCreate_ButtonCreateExpressDTClick;
            vCreate.ButtonCreateVskladGTDFromFileClick += vCreate_ButtonCreateVskladGTDFromFileClick;
            vCreate.ButtonProductInformationClick += vCreate_ButtonProductInformationClick;
            vCreate.ButtonPurchaseInvoiceNewClick += vCreate_ButtonPurchaseInvoiceNewClick;
            vCreate.ButtonPurchaseInvoiceFromDTClick += vCreate_ButtonPurchaseInvoiceFromDTClick;
            vCreate.ButtonExpenseInvoiceNewClick += vCreate_ButtonExpenseInvoiceNewClick;
            vCreate.ButtonExpenseInvoiceFromDTClick += vCreate_ButtonExpenseInvoiceFromDTClick;
            vCreate.ButtonReportSTZClick += vCreate_ButtonReportSTZClick;
            vCreate.ButtonPurchaseInvoicePTNewClick += vCreate_ButtonPurchaseInvoicePTNewClick;
            vCreate.ButtonFindByIdentifierClick += vCreate_ButtonFindByIdentifierClick;
            vCreate.ButtonReceiptBalanceNewClick += VCreate_ButtonReceiptBalanceNewClick;
            vCreate.ButtonReceiptBalanceFromPTClick += vCreate_ButtonReceiptBalanceFromPTClick;
            vCreate.ButtonReceipt77NewClick += vCreate_ButtonReceipt77NewClick;
            vCreate.ButtonFSExpenseNewClick += vCreate_ButtonFSExpenseNewClick;
            vCreate.ButtonFSExpenseFromDTClick += vCreate_ButtonFSExpenseFromDTClick;
            vCreate.ButtonFSExpenseFromPTClick += vCreate_ButtonFSExpenseFromPTClick;
            vCreate.ButtonReportFSClick += vCreate_ButtonReportFSClick;
            vCreate.ButtonFSFindByIdentifierClick += vCreate_ButtonFSFindByIdentifierClick;
            vCreate.ButtonCSReceiptNewClick += vCreate_ButtonCSReceiptNewClick;
            vCreate.ButtonCSExpenseNewClick += vCreate_ButtonCSExpenseNewClick;
            vCreate.ButtonCSExpenseFromDTClick += vCreate_ButtonCSExpenseFromDTClick;
            vCreate.ButtonCSReportsClick += vCreate_ButtonCSReportsClick;
            vCreate.ButtonNomenclatureBookClick += vCreate_ButtonNomenclatureBookClick;
            menuTabItemCreate = CreateBackstageTab(vCreate, "Создать");
            vDictionaries = new VDictionaries();
            menuTabItemDictionaries = CreateBackstageTab(vDictionaries, "Справочники");
            vConfiguration = new VConfiguration();
            menuTabItemConfiguration = CreateBackstageTab(vConfiguration, "Настройки");
            vUpdates = new VUpdates();
            menuTabItemUpdates = CreateBackstageTab(vUpdates, "Обновления");
            menuTabItemInstructions = CreateBackstageTab(null, "Инструкции");

            var category = new RibbonDefaultPageCategory();
            ribbon.Categories.Add(category);

            pageSpecificationDocument = CreatePage(category, "Документ");
            CreatePageGroup(pageSpecificationDocument, "Товары", bAddSpecificationProduct, bDeleteSpecificationProduct,
                bCopyProducts, bCutProducts, bPasteProducts);
            CreatePageGroup(pageSpecificationDocument, "Документ", bSaveSpecification, bSaveSpecificationFile,
                bDeleteSpecification, bImport, bFormatDT);
            pageFormatDTDocument = CreatePage(category, "Документ");
            pgFormatDTProducts = CreatePageGroup(pageFormatDTDocument, "Товары", bAddFormatDTProduct, bDeleteFormatDTProduct,
                bCopyProducts, bCutProducts, bPasteProducts);
            pgFormatDTFind = CreatePageGroup(pageFormatDTDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            pgFormatDTCommon = CreatePageGroup(pageFormatDTDocument, "Документ", bSaveFormatDT, bSaveFormatDTFile,
                bDeleteFormatDT, bImport);
            pgFormatDTReferences = CreatePageGroup(pageFormatDTDocument, "Справочники", bSyncProductCatalog, bProductInfo,
                bNomenclature, bProductDocuments, bDopTrebov);
            CreatePageGroup(pageFormatDTDocument, "Декларация", bFLK, bExecDT, bExportSe1, bExecStatementDT,
                bAddAddExpenses, bPayments);
            CreatePageGroup(pageFormatDTDocument, "Расход", bCSExpenseLoadData, bCSExpenseRecalc, bCSExpensePoolStack,
                bCSExpenseUnPoolStack, bCSExpenseAttachDt, bReserveExpense, bUnreserveExpense, bPickUpDT,
                bSplitDocument, bSyncMnrProductComplianceCatalog);
            pageMarkingDocument = CreatePage(category, "Маркировка");
            pgFormatDTMarking = CreatePageGroup(pageMarkingDocument, "Маркировка", bSyncMarking);
            pageContainersDocument = CreatePage(category, "Контейнеры");
            pgFormatDTContainers = CreatePageGroup(pageContainersDocument, "Контейнеры", bRefreshContainers);
            pageGoodsTSDocument = CreatePage(category, "Документ");
            CreatePageGroup(pageGoodsTSDocument, "Товары", bAddGoodsTSProduct, bDeleteGoodsTSProduct,
                bCopyProducts, bCutProducts, bPasteProducts);
            CreatePageGroup(pageGoodsTSDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            CreatePageGroup(pageGoodsTSDocument, "Документ", bSaveGoodsTS, bSaveGoodsTSFile, bDeleteGoodsTS, bImport, bVersions);
            CreatePageGroup(pageGoodsTSDocument, "Расчет", bFLK, bExecCostCalc, bExportSbuh, b1C);
            pageNomenclatureDocument = CreatePage(category, "Документ");
            CreatePageGroup(pageNomenclatureDocument, "Товары", bAddNomenclatureProduct, bDeleteNomenclatureProduct,
                bCopyProducts, bCutProducts, bPasteProducts);
            CreatePageGroup(pageNomenclatureDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            CreatePageGroup(pageNomenclatureDocument, "Документ", bSaveNomenclature, bSaveNomenclatureFile,
                bDeleteNomenclature, bImport, bFLK);
            pageExpressDTDocument = CreatePage(category, "Документ");
            CreatePageGroup(pageExpressDTDocument, "Товары", bAddExpressDTProduct, bDeleteExpressDTProduct,
                bCopyProducts, bCutProducts, bPasteProducts);
            CreatePageGroup(pageExpressDTDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            CreatePageGroup(pageExpressDTDocument, "Документ", bSaveExpressDT, bSaveExpressDTFile, bDeleteExpressDT, bImport);
            CreatePageGroup(pageExpressDTDocument, "Декларация", bFLK, bExecExpressDT, bExportSe1, bSyncProductCatalog,
                bProductDocuments, bCalcTariffRateAttribute, bPDR);
            pagePurchaseInvoiceDocument = CreatePage(category, "Документ");
            CreatePageGroup(pagePurchaseInvoiceDocument, "Товары", bAddPurchaseInvoiceProduct, bDeletePurchaseInvoiceProduct,
                bCopyProducts, bCutProducts, bPasteProducts, bCopyName, bExpand);
            CreatePageGroup(pagePurchaseInvoiceDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            CreatePageGroup(pagePurchaseInvoiceDocument, "Документ", bSavePurchaseInvoice, bSavePurchaseInvoiceFile,
                bDeletePurchaseInvoice, bImport);
            CreatePageGroup(pagePurchaseInvoiceDocument, "Приход", bCalc, bFillIdentifiers,
                bPoolStackPurchaseInvoice, bUnPoolStackPurchaseInvoice);
            pagePurchaseInvoicePTDocument = CreatePage(category, "Документ");
            CreatePageGroup(pagePurchaseInvoicePTDocument, "Товары", bAddPurchaseInvoicePTProduct, bDeletePurchaseInvoicePTProduct,
                bCopyProducts, bCutProducts, bPasteProducts);
            CreatePageGroup(pagePurchaseInvoicePTDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            CreatePageGroup(pagePurchaseInvoicePTDocument, "Документ", bSavePurchaseInvoicePT, bSavePurchaseInvoicePTFile,
                bDeletePurchaseInvoicePT, bImport);
            CreatePageGroup(pagePurchaseInvoicePTDocument, "Приход", bFillIdentifiers,
                bPoolStackPurchaseInvoicePT, bUnPoolStackPurchaseInvoicePT);
            pageExpenseInvoiceDocument = CreatePage(category, "Документ");
            CreatePageGroup(pageExpenseInvoiceDocument, "Товары", bAddExpenseInvoiceProduct, bDeleteExpenseInvoiceProduct,
                bCopyProducts, bCutProducts, bPasteProducts);
            CreatePageGroup(pageExpenseInvoiceDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            CreatePageGroup(pageExpenseInvoiceDocument, "Документ", bSaveExpenseInvoice, bSaveExpenseInvoiceFile,
                bDeleteExpenseInvoice, bImport);
            CreatePageGroup(pageExpenseInvoiceDocument, "Расход", bFLK, bPickUpDT, bDetailProduct, bCalcRemainQty,
                bFillIdentifiers, bPoolStackExpenseInvoice, bUnPoolStackExpenseInvoice);
            pageFSReceiptDocument = CreatePage(category, "Документ");
            pageGroupProductsFSReceipt = CreatePageGroup(pageFSReceiptDocument, "Товары", bAddFSReceiptProduct,
                bDeleteFSReceiptProduct, bCopyProducts, bCutProducts, bPasteProducts);
            CreatePageGroup(pageFSReceiptDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            CreatePageGroup(pageFSReceiptDocument, "Документ", bSaveFSReceipt, bSavePFSReceipt, bDeleteFSReceipt, bImport);
            CreatePageGroup(pageFSReceiptDocument, "Приход", bFLK, bFSExpand, bFSAllocate, bFSReceiptRecalc, bApplyQuantityKG,
                bFillIdentifiers, bFillIdentifiersFSReceipt, bFromPtEnableFSReceipt, bFromPtDisableFSReceipt,
                bPoolStackFSReceipt, bUnPoolStackFSReceipt);
            pageFSExpenseDocument = CreatePage(category, "Документ");
            CreatePageGroup(pageFSExpenseDocument, "Товары", bAddFSExpenseProduct, bDeleteFSExpenseProduct,
                bCopyProducts, bCutProducts, bPasteProducts);
            CreatePageGroup(pageFSExpenseDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            CreatePageGroup(pageFSExpenseDocument, "Документ", bSaveFSExpense, bSaveFSExpenseFile, bDeleteFSExpense, bImport);
            CreatePageGroup(pageFSExpenseDocument, "Расход", bFLK, bRecalc, bLookupIdentifiersFSExpense, bFSMinusProductsDetails,
                bReserveExpense, bUnreserveExpense, bWriteOffFromStore, bPoolStackFSExpense, bUnPoolStackFSExpense);
            pageCSReceiptDocument = CreatePage(category, "Документ");
            CreatePageGroup(pageCSReceiptDocument, "Товары", bAddCSReceiptProduct, bDeleteCSReceiptProduct, bCopyProducts, bCutProducts, bPasteProducts);
            CreatePageGroup(pageCSReceiptDocument, "Поиск", bFind, bFindAndReplace, bShowFilterRow);
            CreatePageGroup(pageCSReceiptDocument, "Документ", bSaveCSReceipt, bSaveCSReceiptFile, bDeleteCSReceipt);
            CreatePageGroup(pageCSReceiptDocument, "Приход", bFLK, bCSAllocate, bPoolStackCSReceipt, bUnPoolStackCSReceipt);
            pageNomenclatureService = CreatePage(category, "Сервис");
            CreatePageGroup(pageNomenclatureService, "Вычисления", bCalculatedFields, bCalculatedSchemas, bCalculatedSaveSchema,
                bCalculatedSaveSchemaFile, bCalculatedOpenSchemaFile);
            CreatePageGroup(pageNomenclatureService, "Справочники", bSyncProductCatalog, bProductDocuments,
                bCalcTariffRateAttribute, bNDSService, bPDR);
            pageNomenclatureReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageNomenclatureReports, "Отчеты", bReports, bExportExcel);
            pageExpressDTReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageExpressDTReports, "Отчеты", bReports, bExportExcel);
            pageGoodsTSService = CreatePage(category, "Сервис");
            CreatePageGroup(pageGoodsTSService, "Вычисления", bCalculatedFields, bCalculatedSchemas, bCalculatedSaveSchema,
                bCalculatedSaveSchemaFile, bCalculatedOpenSchemaFile, bMergeColumns);
            CreatePageGroup(pageGoodsTSService, "Справочники", bSyncProductCatalog, bNomenclature, bProductDocuments,
                bCalcTariffRateAttribute, bNDSService, bPDR);
            pageFormatDTService = CreatePage(category, "Сервис");
            CreatePageGroup(pageFormatDTService, "Вычисления", bCalculatedFields, bCalculatedSchemas, bCalculatedSaveSchema,
                bCalculatedSaveSchemaFile, bCalculatedOpenSchemaFile);
            CreatePageGroup(pageFormatDTService, "Сервис", bMNR, bPDR, bNDSService);
            pageSpecificationService = CreatePage(category, "Сервис");
            CreatePageGroup(pageSpecificationService, "Сервис", bMNR, bPDR, bProductDocuments, bPayments);
            pageSpecificationReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageSpecificationReports, "Отчеты", bExportExcel);
            pageFormatDTReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageFormatDTReports, "Отчеты", bReports, bExportExcel, bProductRatesReport, bKedenExcelReportTransit);
            pageGoodsTSReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageGoodsTSReports, "Отчеты", bReports, bExportExcel);
            pagePurchaseInvoiceReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pagePurchaseInvoiceReports, "Отчеты", bReports, bExportExcel);
            pagePurchaseInvoicePTReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pagePurchaseInvoicePTReports, "Отчеты", bReports, bExportExcel);
            pageExpenseInvoiceReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageExpenseInvoiceReports, "Отчеты", bReports, bExportExcel, bReportQUALANOR);
            pageFSReceiptReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageFSReceiptReports, "Отчеты", bReports, bExportExcel);
            pageCSReceiptReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageCSReceiptReports, "Отчеты", bReports);
            pageFSExpenseReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageFSExpenseReports, "Отчеты", bReports, bExportExcel, bIdentificationStatement,
                bIdentificationStatementFS, bIdentificationStatementNorlavanGroup, bInvestmentContractReport);
            pageVskladMain = CreatePage(category, "Документ");
            CreatePageGroup(pageVskladMain, "Поиск", bVskladFind, bVskladReplace, bVskladReplaceLat, bVskladFilter, bVskladExpand);
            CreatePageGroup(pageVskladMain, "Документ", bSaveVskladGTD, bSaveVskladGTDFile, bVskladVersions);
            CreatePageGroup(pageVskladMain, "Расчет", bVskladCalc, bVskladInvoiceCostDT, bVskladInvoiceCostSpec,
                bCalcInvoiceCostFromCustomsCost, bVskladStatusDocument, bVskladUnitDT, bApplyQuantityKG,
                bVskladAddAdditionalExpenses);
            pageVskladService = CreatePage(category, "Сервис");
            CreatePageGroup(pageVskladService, "Объединение", bVskladMerge, bVskladMergeInvoice, bVskladKDT);
            pageVskladReports = CreatePage(category, "Отчеты");
            CreatePageGroup(pageVskladReports, "Отчеты", bVskladReport);

            dalretroStatusBar = new RibbonStatusBarControl();
            AddLinks(dalretroStatusBar.LeftItemLinks, statusKey, statusUser, statusServer, statusDB, statusCountProducts,
                statusWarinings, statusCatSync, statusCloud, statusAction, statusProgress);
            System.Windows.Controls.DockPanel.SetDock(dalretroStatusBar, System.Windows.Controls.Dock.Bottom);
            dockPanel.Children.Add(dalretroStatusBar);

            vskladStatusBar = new RibbonStatusBarControl();
            System.Windows.Controls.DockPanel.SetDock(vskladStatusBar, System.Windows.Controls.Dock.Bottom);
            dockPanel.Children.Add(vskladStatusBar);

            // Tabs_OnSelectionChanged shows it in place of dalretroStatusBar for warehouse declarations.
            vskladStatusBar.Visibility = Visibility.Collapsed;
            bVskladLinkCountDTProducts = vskladStatusBar.LeftItemLinks.Add(vskladStatusCountDTProducts);
            vskladStatusBar.LeftItemLinks.Add(vskladStatusCountSpecificationProducts);
            bVskladLinkCountErrors = vskladStatusBar.LeftItemLinks.Add(vskladStatusCountErrors);
            bVskladLinkCountWarnings = vskladStatusBar.LeftItemLinks.Add(vskladStatusCountWarnings);
            AddLinks(vskladStatusBar.LeftItemLinks, vskladStatusProgress, vskladStatusConnectionState);

            tabs = new DXTabControl();
            tabs.SelectionChanged += Tabs_OnSelectionChanged;
            dockPanel.Children.Add(tabs);

            Content = dockPanel;
        }

        /// <summary>
        /// The layout is built in code, so there is no BAML to connect: these meet the
        /// IComponentConnector that the other VRibbon pieces declare.
        /// </summary>
        void System.Windows.Markup.IComponentConnector.InitializeComponent() => InitializeComponent();

        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) { }

        /// <summary>
        /// Registers the button with barManager under its caption. A null handler leaves the
        /// button with no click action, as for bAbout.
        /// </summary>
        private BarButtonItem CreateButton(ItemClickEventHandler itemClick, string content)
        {
            var item = new BarButtonItem { Content = content };
            if (itemClick != null)
                item.ItemClick += itemClick;
            barManager.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Registers the check item with barManager. The handler runs on every CheckedChanged,
        /// whether the user or code changed the state.
        /// </summary>
        private BarCheckItem CreateCheck(ItemClickEventHandler checkedChanged, string content)
        {
            var item = new BarCheckItem { Content = content };
            item.CheckedChanged += checkedChanged;
            barManager.Items.Add(item);
            return item;
        }

        /// <summary>
        /// A status bar item with no handler. It only shows text that other code sets.
        /// </summary>
        private BarStaticItem CreateStatic()
        {
            var item = new BarStaticItem();
            barManager.Items.Add(item);
            return item;
        }

        /// <summary>
        /// A sub item for drop-down menus such as b1C and the report menus. Its menu links the
        /// given items in order; it gets no click handler here.
        /// </summary>
        private BarSubItem CreateSubItem(string content, params BarItem[] items)
        {
            var item = new BarSubItem { Content = content };
            AddLinks(item.ItemLinks, items);
            barManager.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Links the items in call order, which is their on-screen order: into a page group, a
        /// sub item's menu, a status bar or the page header.
        /// </summary>
        private static void AddLinks(BarItemLinkCollection links, params BarItem[] items)
        {
            foreach (var item in items)
                links.Add(item);
        }

        /// <summary>
        /// A status bar counter: its caption, the count text block and the previous / next
        /// buttons that move to the counted rows.
        /// </summary>
        private static StackPanel CreateNavigator(string caption, RoutedEventHandler countLoaded,
            RoutedEventHandler prevClick, RoutedEventHandler nextClick)
        {
            var count = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            count.Loaded += countLoaded;
            var prev = new Button { Content = "<", Margin = new Thickness(5, 0, 0, 0) };
            prev.Click += prevClick;
            var next = new Button { Content = ">", Margin = new Thickness(2, 0, 0, 0) };
            next.Click += nextClick;
            return new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children = { new TextBlock { Text = caption, VerticalAlignment = VerticalAlignment.Center }, count, prev, next }
            };
        }

        /// <summary>
        /// Adds the button to the end of mainMenu.Items. The order of calls is the on-screen order
        /// of the backstage menu.
        /// </summary>
        private BackstageButtonItem CreateBackstageButton(EventHandler click, string content)
        {
            var item = new BackstageButtonItem { Content = content };
            item.Click += click;
            mainMenu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// A null pane leaves ControlPane unset, as for menuTabItemInstructions. The tab is still
        /// added in call order, so it still counts toward tab indexes.
        /// </summary>
        private BackstageTabItem CreateBackstageTab(object pane, string content)
        {
            var item = new BackstageTabItem { Content = content };
            if (pane != null)
                item.ControlPane = pane;
            mainMenu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Every page goes into the single RibbonDefaultPageCategory created in
        /// InitializeComponent, hidden until a document tab's Show*Pages shows it.
        /// </summary>
        private static RibbonPage CreatePage(RibbonPageCategoryBase category, string caption)
        {
            var page = new RibbonPage { Caption = caption, IsVisible = false };
            category.Pages.Add(page);
            return page;
        }

        /// <summary>
        /// Groups appear on the page in the order this is called for that page, each with links
        /// to the given items.
        /// </summary>
        private static RibbonPageGroup CreatePageGroup(RibbonPage page, string caption, params BarItem[] items)
        {
            var group = new RibbonPageGroup { Caption = caption };
            AddLinks(group.ItemLinks, items);
            page.Groups.Add(group);
            return group;
        }
        #endregion

        /// <summary>
        /// Opens the VAT rates dictionary, as the other dictionary buttons open theirs.
        /// </summary>
        private void bNDSService_ItemClick(object sender, ItemClickEventArgs e)
        {
            var w = new Spr.NDSRatesWindow { Owner = Helpers.WindowHelper.GetWindow(this) };
            w.ShowDialog();
        }

#if false // repeat: mainMenu_SelectedTabChanged stands in VRibbon.SchemasAndFlk.xaml.cs (the fuller copy)
        /// <summary>
        /// Runs each time a backstage tab is selected.
        /// </summary>
        private void mainMenu_SelectedTabChanged(object sender, RibbonPropertyChangedEventArgs e)
        {
            {
                var backstage = (sender as BackstageViewControl);
                // The value 2 depends on the order in which InitializeComponent adds tabs to
                // mainMenu. Reordering or adding tabs before that point makes a different tab
                // trigger Transfer(false).
                if (backstage.SelectedTabIndex == 2)
                    Transfer(false);
            }
        }
#endif
    }
}
