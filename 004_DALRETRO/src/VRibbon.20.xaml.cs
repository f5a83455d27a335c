using System;
using System.Windows;
using System.Windows.Controls;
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

            bDeleteSpecification = CreateButton(bDeleteSpecification_ItemClick_1);
            bDeleteFormatDT = CreateButton(bDeleteFormatDT_ItemClick_1);
            bDeleteGoodsTS = CreateButton(bDeleteGoodsTS_ItemClick_1);
            bDeleteNomenclature = CreateButton(bDeleteNomenclature_ItemClick);
            bDeleteExpressDT = CreateButton(bDeleteExpressDT_ItemClick);
            bDeletePurchaseInvoice = CreateButton(bDeletePurchaseInvoice_ItemClick);
            bDeletePurchaseInvoicePT = CreateButton(bDeletePurchaseInvoicePT_ItemClick);
            bDeleteExpenseInvoice = CreateButton(bDeleteExpenseInvoice_ItemClick);
            bDeleteFSReceipt = CreateButton(bDeleteFSReceipt_ItemClick);
            bDeleteFSExpense = CreateButton(bDeleteFSExpense_ItemClick);
            bDeleteCSReceipt = CreateButton(bDeleteCSReceipt_ItemClick);

            bSaveSpecification = CreateButton(bSaveSpecification_ItemClick_1);
            bSaveSpecificationFile = CreateButton(bSaveFile_ItemClick_1);
            bFormatDT = CreateButton(bFormatDT_ItemClick_1);
            bSaveFormatDT = CreateButton(bSaveFormatDT_ItemClick_1);
            bSaveFormatDTFile = CreateButton(bSaveFormatDTFile_ItemClick_1);
            bSaveGoodsTS = CreateButton(bSaveGoodsTS_ItemClick_1);
            bSaveGoodsTSFile = CreateButton(bSaveGoodsTSFile_ItemClick_1);
            bSaveNomenclature = CreateButton(bSaveNomenclature_ItemClick);
            bSaveNomenclatureFile = CreateButton(bSaveNomenclatureFile_ItemClick);
            bSaveExpressDT = CreateButton(bSaveExpressDT_ItemClick);
            bSaveExpressDTFile = CreateButton(bSaveExpressDTFile_ItemClick);
            bSavePurchaseInvoice = CreateButton(bSavePurchaseInvoice_ItemClick);
            bSavePurchaseInvoiceFile = CreateButton(bSavePurchaseInvoiceFile_ItemClick);
            bSavePurchaseInvoicePT = CreateButton(bSavePurchaseInvoicePT_ItemClick);
            bSavePurchaseInvoicePTFile = CreateButton(bSavePurchaseInvoicePTFile_ItemClick);
            bSaveExpenseInvoice = CreateButton(bSaveExpenseInvoice_ItemClick);
            bSaveExpenseInvoiceFile = CreateButton(bSaveExpenseInvoiceFile_ItemClick);
            bSaveFSReceipt = CreateButton(bSaveFSReceipt_ItemClick);
            bSavePFSReceipt = CreateButton(bSavePFSReceipt_ItemClick);
            bSaveFSExpense = CreateButton(bSaveFSExpense_ItemClick);
            bSaveFSExpenseFile = CreateButton(bSaveFSExpenseFile_ItemClick);
            bSaveCSReceipt = CreateButton(bSaveCSReceipt_ItemClick);
            bSaveCSReceiptFile = CreateButton(bSaveCSReceiptFile_ItemClick);
            bSaveVskladGTD = CreateButton(bSaveVskladGTD_ItemClick);
            bSaveVskladGTDFile = CreateButton(bSaveVskladGTDFile_ItemClick);
            bAbout = CreateButton(null);

            bAddSpecificationProduct = CreateButton(bAddSpecificationProduct_ItemClick_1);
            bDeleteSpecificationProduct = CreateButton(bDeleteSpecificationProduct_ItemClick_1);
            bCopyProducts = CreateButton(bCopyProducts_ItemClick);
            bCutProducts = CreateButton(bCutProducts_ItemClick);
            bPasteProducts = CreateButton(bPasteProducts_ItemClick);
            bFind = CreateButton(bFindAndReplace_ItemClick_1);
            bFindAndReplace = CreateButton(bFindAndReplace_ItemClick_1);
            bShowFilterRow = CreateCheck(bShowFilterRow_CheckedChanged);
            bAddFormatDTProduct = CreateButton(bAddFormatDTProduct_ItemClick_1);
            bDeleteFormatDTProduct = CreateButton(bDeleteFormatDTProduct_ItemClick_1);
            bAddGoodsTSProduct = CreateButton(bAddGoodsTSProduct_ItemClick_1);
            bDeleteGoodsTSProduct = CreateButton(bDeleteGoodsTSProduct_ItemClick_1);
            bAddNomenclatureProduct = CreateButton(bAddNomenclatureProduct_ItemClick);
            bDeleteNomenclatureProduct = CreateButton(bDeleteNomenclatureProduct_ItemClick);
            bAddExpressDTProduct = CreateButton(bAddExpressDTProduct_ItemClick);
            bDeleteExpressDTProduct = CreateButton(bDeleteExpressDTProduct_ItemClick);
            bAddPurchaseInvoiceProduct = CreateButton(bAddPurchaseInvoiceProduct_ItemClick);
            bDeletePurchaseInvoiceProduct = CreateButton(bDeletePurchaseInvoiceProduct_ItemClick);
            bAddPurchaseInvoicePTProduct = CreateButton(bAddPurchaseInvoicePTProduct_ItemClick);
            bDeletePurchaseInvoicePTProduct = CreateButton(bDeletePurchaseInvoicePTProduct_ItemClick);
            bAddExpenseInvoiceProduct = CreateButton(bAddExpenseInvoiceProduct_ItemClick);
            bDeleteExpenseInvoiceProduct = CreateButton(bDeleteExpenseInvoiceProduct_ItemClick);
            bAddFSReceiptProduct = CreateButton(bAddFSReceiptProduct_ItemClick);
            bDeleteFSReceiptProduct = CreateButton(bDeleteFSReceiptProduct_ItemClick);
            bAddFSExpenseProduct = CreateButton(bAddFSExpenseProduct_ItemClick);
            bDeleteFSExpenseProduct = CreateButton(bDeleteFSExpenseProduct_ItemClick);

            bCalculatedFields = CreateButton(bCalculatedFields_ItemClick);
            bCalculatedSchemas = CreateButton(bCalculatedSchemas_ItemClick);
            bCalculatedSaveSchema = CreateButton(bCalculatedSaveSchema_ItemClick);
            bCalculatedSaveSchemaFile = CreateButton(bCalculatedSaveSchemaFile_ItemClick);
            bCalculatedOpenSchemaFile = CreateButton(bCalculatedOpenSchemaFile_ItemClick);
            bMergeColumns = CreateButton(bMergeColumns_ItemClick);
            bNDSService = CreateButton(null);
            bImport = CreateButton(bImport_ItemClick_1);
            bExportExcel = CreateButton(bExportExcel_ItemClick);
            bFLK = CreateButton(bFLK_ItemClick);
            bExportSe1 = CreateButton(bExportSe1_ItemClick_1);
            bExecDT = CreateButton(bExecDT_ItemClick);
            bExecExpressDT = CreateButton(bExecDT_ItemClick);
            bExecStatementDT = CreateButton(bExecStatementDT_ItemClick);
            bKedenExcelReportTransit = CreateButton(bKedenExcelReportTransit_ItemClick);
            bExportSbuh = CreateButton(bExportSbuh_ItemClick_1);
            bExecCostCalc = CreateButton(bExecCostCalc_ItemClick);
            bSyncProductCatalog = CreateButton(bSyncProductCatalog_ItemClick);
            bSyncMarking = CreateButton(bSyncMarking_ItemClick);
            bRefreshContainers = CreateButton(bRefreshContainers_ItemClick);
            bProductInfo = CreateButton(bProductInfo_ItemClick);
            bMNR = CreateButton(bMNR_ItemClick);
            bPDR = CreateButton(bPDR_ItemClick);
            bPayments = CreateButton(bPayments_ItemClick);
            bDopTrebov = CreateButton(bDopTrebov_ItemClick);
            bProductDocuments = CreateButton(bProductDocuments_ItemClick);
            bReports = CreateButton(bReports_ItemClick);
            bProductRatesReport = CreateButton(bProductRatesReport_ItemClick);
            bIdentificationStatement = CreateButton(bIdentificationStatement_ItemClick);
            bIdentificationStatementFS = CreateButton(bIdentificationStatementFS_ItemClick);
            bIdentificationStatementNorlavanGroup = CreateButton(bIdentificationStatementNorlavanGroup_ItemClick);
            bInvestmentContractReport = CreateButton(bInvestmentContractReport_ItemClick);
            bNomenclature = CreateButton(bNomenclature_ItemClick);
            bCalcTariffRateAttribute = CreateButton(bCalcTariffRateAttribute_ItemClick);
            bAddAddExpenses = CreateButton(bAddAddExpenses_ItemClick);
            bExpand = CreateButton(bExpand_ItemClick);
            bCalc = CreateButton(bCalc_ItemClick);
            bPoolStackPurchaseInvoice = CreateButton(bPoolStackPurchaseInvoice_ItemClick);
            bUnPoolStackPurchaseInvoice = CreateButton(bUnPoolStackPurchaseInvoice_ItemClick);
            bPoolStackPurchaseInvoicePT = CreateButton(bPoolStackPurchaseInvoicePT_ItemClick);
            bUnPoolStackPurchaseInvoicePT = CreateButton(bUnPoolStackPurchaseInvoicePT_ItemClick);
            bPoolStackExpenseInvoice = CreateButton(bPoolStackExpenseInvoice_ItemClick);
            bUnPoolStackExpenseInvoice = CreateButton(bUnPoolStackExpenseInvoice_ItemClick);
            bReportQUALANOR = CreateButton(BReportQUALANOR_ItemClick);
            bFSExpand = CreateButton(bFSExpand_ItemClick);
            bFSAllocate = CreateButton(bFSAllocate_ItemClick);
            bCSAllocate = CreateButton(bCSAllocate_ItemClick);
            bFillIdentifiersFSReceipt = CreateButton(bFillIdentifiersFSReceipt_ItemClick);
            bFromPtEnableFSReceipt = CreateButton(bFromPtEnableFSReceipt_ItemClick);
            bFromPtDisableFSReceipt = CreateButton(bFromPtDisableFSReceipt_ItemClick);
            bPoolStackFSReceipt = CreateButton(bPoolStackFSReceipt_ItemClick);
            bUnPoolStackFSReceipt = CreateButton(bUnPoolStackFSReceipt_ItemClick);
            bLookupIdentifiersFSExpense = CreateButton(bLookupIdentifiersFSExpense_ItemClick);
            bPoolStackFSExpense = CreateButton(bPoolStackFSExpense_ItemClick);
            bUnPoolStackFSExpense = CreateButton(bUnPoolStackFSExpense_ItemClick);
            bReserveExpense = CreateButton(bReserveExpense_ItemClick);
            bUnreserveExpense = CreateButton(bUnreserveExpense_ItemClick);
            bWriteOffFromStore = CreateButton(bWriteOffFromStore_ItemClick);
            bPoolStackCSReceipt = CreateButton(bPoolStackCSReceipt_ItemClick);
            bUnPoolStackCSReceipt = CreateButton(bUnPoolStackCSReceipt_ItemClick);
            bPickUpDT = CreateButton(bPickUpDT_ItemClick);
            bDetailProduct = CreateButton(bDetailProduct_ItemClick);
            bCalcRemainQty = CreateButton(bCalcRemainQty_ItemClick);
            bRecalc = CreateButton(bRecalc_ItemClick);
            bFSReceiptRecalc = CreateButton(bFSReceiptRecalc_ItemClick);
            bFSMinusProductsDetails = CreateButton(bFSMinusProductsDetails_ItemClick);
            bFillIdentifiers = CreateButton(bFillIdentifiers_ItemClick);
            bCopyName = CreateButton(bCopyName_ItemClick);
            bCSExpenseLoadData = CreateButton(bCSExpenseLoadData_ItemClick);
            bCSExpenseRecalc = CreateButton(bCSExpenseRecalc_ItemClick);
            bCSExpensePoolStack = CreateButton(bCSExpensePoolStack_ItemClick);
            bCSExpenseUnPoolStack = CreateButton(bCSExpenseUnPoolStack_ItemClick);
            bCSExpenseAttachDt = CreateButton(bCSExpenseAttachDt_ItemClick);
            bSplitDocument = CreateButton(bSplitDocument_ItemClick);
            bSyncMnrProductComplianceCatalog = CreateButton(bSyncMnrProductComplianceCatalog_ItemClick);
            bCopyRef1C82 = CreateButton(BCopyRef1C82_ItemClick);
            bCopyRef1C83 = CreateButton(BCopyRef1C83_ItemClick);
            b1CInstr = CreateButton(B1CInstr_ItemClick);
            b1C = CreateSubItem();
            bCalcInvoiceCostFromCustomsCost = CreateButton(bCalcInvoiceCostFromCustomsCost_ItemClick);
            bVersions = CreateButton(bVersions_ItemClick);

            bVskladVersions = CreateButton(bVskladVersions_ItemClick);
            bVskladInvoiceCostDT = CreateButton(bVskladInvoiceCostDT_ItemClick);
            bVskladInvoiceCostSpec = CreateButton(bVskladInvoiceCostSpec_ItemClick);
            bVskladCalc = CreateButton(bVskladCalc_ItemClick);
            bVskladStatusDocument = CreateButton(bVskladStatusDocument_ItemClick);
            bVskladExpand = CreateButton(bVskladExpand_ItemClick);
            bVskladFind = CreateButton(bVskladFind_ItemClick);
            bVskladReplace = CreateButton(bVskladReplace_ItemClick);
            bVskladReplaceLat = CreateButton(bVskladReplaceLat_ItemClick);
            bVskladMerge = CreateButton(bVskladMerge_ItemClick);
            bVskladFilter = CreateCheck(bVskladFilter_CheckedChanged);
            bVskladMergeInvoice = CreateButton(bVskladMergeInvoice_ItemClick);
            bApplyQuantityKG = CreateButton(bApplyQuantityKG_ItemClick);
            bVskladUnitDT = CreateButton(bVskladUnitDT_ItemClick);
            bVskladAddAdditionalExpenses = CreateButton(bVskladAddAdditionalExpenses_ItemClick);
            bVskladKDT = CreateButton(bVskladKDT_ItemClick);
            bCreateReport1 = CreateButton(bCreateReport1_ItemClick);
            bStructureReport = CreateButton(bStructureReport_ItemClick);
            bCustomsDeclarationReport = CreateButton(bCustomsDeclarationReport_ItemClick);
            subItemReportForDocument = CreateSubItem();
            subItemReportForDB = CreateSubItem();
            bVskladReport = CreateSubItem();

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

            dockPanel = new System.Windows.Controls.DockPanel();
            ribbon = new RibbonControl();
            ribbon.Loaded += ribbon_Loaded;
            System.Windows.Controls.DockPanel.SetDock(ribbon, System.Windows.Controls.Dock.Top);
            dockPanel.Children.Add(ribbon);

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

            biSaveSpec = CreateBackstageButton(bSaveSpec_Click);
            biSaveFormatDT = CreateBackstageButton(biSaveFormatDT_Click);
            biSaveGoodsTS = CreateBackstageButton(biSaveGoodsTS_Click);
            biSaveNomenclature = CreateBackstageButton(biSaveNomenclature_Click);
            biSaveExpressDT = CreateBackstageButton(biSaveExpressDT_Click);
            biSavePurchaseInvoice = CreateBackstageButton(biSavePurchaseInvoice_Click);
            biSavePurchaseInvoicePT = CreateBackstageButton(biSavePurchaseInvoicePT_Click);
            biSaveExpenseInvoice = CreateBackstageButton(biSaveExpenseInvoice_Click);
            biSaveFSReceipt = CreateBackstageButton(biSaveFSReceipt_Click);
            biSaveFSExpense = CreateBackstageButton(biSaveFSExpense_Click);
            biSaveCSReceipt = CreateBackstageButton(biSaveCSReceipt_Click);
            biSaveVskladGTD = CreateBackstageButton(biSaveVskladGTD_Click);
            biSaveFile = CreateBackstageButton(biSaveFile_Click);
            biDeleteSpec = CreateBackstageButton(biDeleteSpec_Click);
            biDeleteFormatDT = CreateBackstageButton(biDeleteFormatDT_Click);
            biDeleteGoodsTS = CreateBackstageButton(biDeleteGoodsTS_Click);
            biDeleteNomenclature = CreateBackstageButton(biDeleteNomenclature_Click);
            biDeleteExpressDT = CreateBackstageButton(biDeleteExpressDT_Click);
            biDeletePurchaseInvoice = CreateBackstageButton(biDeletePurchaseInvoice_Click);
            biDeletePurchaseInvoicePT = CreateBackstageButton(biDeletePurchaseInvoicePT_Click);
            biDeleteExpenseInvoice = CreateBackstageButton(biDeleteExpenseInvoice_Click);
            biDeleteFSReceipt = CreateBackstageButton(biDeleteFSReceipt_Click);
            biDeleteFSExpense = CreateBackstageButton(biDeleteFSExpense_Click);
            biDeleteCSReceipt = CreateBackstageButton(biDeleteCSReceipt_Click);
            biDeleteVskladGTD = CreateBackstageButton(biDeleteVskladGTD_Click);
            biClose = CreateBackstageButton(biClose_Click);

            vPropertyDocument = new VPropertyDocument();
            menuTabItemProperty = CreateBackstageTab(vPropertyDocument);

            backstageSeparator = new BackstageSeparatorItem();
            mainMenu.Items.Add(backstageSeparator);

            bDocumentsManager = CreateBackstageButton(bDocumentsManager_Click);
            biOpenFile = CreateBackstageButton(biOpenFile_Click);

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
            menuTabItemCreate = CreateBackstageTab(vCreate);
            vDictionaries = new VDictionaries();
            menuTabItemDictionaries = CreateBackstageTab(vDictionaries);
            vConfiguration = new VConfiguration();
            menuTabItemConfiguration = CreateBackstageTab(vConfiguration);
            vUpdates = new VUpdates();
            menuTabItemUpdates = CreateBackstageTab(vUpdates);
            menuTabItemInstructions = CreateBackstageTab(null);

            var category = new RibbonDefaultPageCategory();
            ribbon.Categories.Add(category);

            pageSpecificationDocument = CreatePage(category);
            pageFormatDTDocument = CreatePage(category);
            pgFormatDTProducts = CreatePageGroup(pageFormatDTDocument);
            pgFormatDTFind = CreatePageGroup(pageFormatDTDocument);
            pgFormatDTCommon = CreatePageGroup(pageFormatDTDocument);
            pgFormatDTReferences = CreatePageGroup(pageFormatDTDocument);
            pageMarkingDocument = CreatePage(category);
            pgFormatDTMarking = CreatePageGroup(pageMarkingDocument);
            pageContainersDocument = CreatePage(category);
            pgFormatDTContainers = CreatePageGroup(pageContainersDocument);
            pageGoodsTSDocument = CreatePage(category);
            pageNomenclatureDocument = CreatePage(category);
            pageExpressDTDocument = CreatePage(category);
            pagePurchaseInvoiceDocument = CreatePage(category);
            pagePurchaseInvoicePTDocument = CreatePage(category);
            pageExpenseInvoiceDocument = CreatePage(category);
            pageFSReceiptDocument = CreatePage(category);
            pageGroupProductsFSReceipt = CreatePageGroup(pageFSReceiptDocument);
            pageFSExpenseDocument = CreatePage(category);
            pageCSReceiptDocument = CreatePage(category);
            pageNomenclatureService = CreatePage(category);
            pageNomenclatureReports = CreatePage(category);
            pageExpressDTReports = CreatePage(category);
            pageGoodsTSService = CreatePage(category);
            pageFormatDTService = CreatePage(category);
            pageSpecificationService = CreatePage(category);
            pageSpecificationReports = CreatePage(category);
            pageFormatDTReports = CreatePage(category);
            pageGoodsTSReports = CreatePage(category);
            pagePurchaseInvoiceReports = CreatePage(category);
            pagePurchaseInvoicePTReports = CreatePage(category);
            pageExpenseInvoiceReports = CreatePage(category);
            pageFSReceiptReports = CreatePage(category);
            pageCSReceiptReports = CreatePage(category);
            pageFSExpenseReports = CreatePage(category);
            pageVskladMain = CreatePage(category);
            pageVskladService = CreatePage(category);
            pageVskladReports = CreatePage(category);

            dalretroStatusBar = new RibbonStatusBarControl();
            System.Windows.Controls.DockPanel.SetDock(dalretroStatusBar, System.Windows.Controls.Dock.Bottom);
            dockPanel.Children.Add(dalretroStatusBar);

            vskladStatusBar = new RibbonStatusBarControl();
            System.Windows.Controls.DockPanel.SetDock(vskladStatusBar, System.Windows.Controls.Dock.Bottom);
            dockPanel.Children.Add(vskladStatusBar);

            bVskladLinkCountDTProducts = new BarItemLink();
            bVskladLinkCountErrors = new BarItemLink();
            bVskladLinkCountWarnings = new BarItemLink();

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
        /// Registers the button with barManager. A null handler leaves the button with no click
        /// action, as for bAbout and bNDSService.
        /// </summary>
        private BarButtonItem CreateButton(ItemClickEventHandler itemClick)
        {
            var item = new BarButtonItem();
            if (itemClick != null)
                item.ItemClick += itemClick;
            barManager.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Registers the check item with barManager. The handler runs on every CheckedChanged,
        /// whether the user or code changed the state.
        /// </summary>
        private BarCheckItem CreateCheck(ItemClickEventHandler checkedChanged)
        {
            var item = new BarCheckItem();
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
        /// A sub item for drop-down menus such as b1C and the report menus. It starts empty and
        /// gets no click handler here.
        /// </summary>
        private BarSubItem CreateSubItem()
        {
            var item = new BarSubItem();
            barManager.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Adds the button to the end of mainMenu.Items. The order of calls is the on-screen order
        /// of the backstage menu.
        /// </summary>
        private BackstageButtonItem CreateBackstageButton(EventHandler click)
        {
            var item = new BackstageButtonItem();
            item.Click += click;
            mainMenu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// A null pane leaves ControlPane unset, as for menuTabItemInstructions. The tab is still
        /// added in call order, so it still counts toward tab indexes.
        /// </summary>
        private BackstageTabItem CreateBackstageTab(object pane)
        {
            var item = new BackstageTabItem();
            if (pane != null)
                item.ControlPane = pane;
            mainMenu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Every page goes into the single RibbonDefaultPageCategory created in
        /// InitializeComponent.
        /// </summary>
        private static RibbonPage CreatePage(RibbonPageCategoryBase category)
        {
            var page = new RibbonPage();
            category.Pages.Add(page);
            return page;
        }

        /// <summary>
        /// Groups appear on the page in the order this is called for that page.
        /// </summary>
        private static RibbonPageGroup CreatePageGroup(RibbonPage page)
        {
            var group = new RibbonPageGroup();
            page.Groups.Add(group);
            return group;
        }
        #endregion

#if false // repeat: mainMenu_SelectedTabChanged stands in VRibbon.11.xaml.cs (the fuller copy)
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
