/*
 * Sets the enabled state, and for the format items the visibility, of each document grid's toolbar
 * buttons and context-menu items from two inputs: whether that grid has a focused row, and what
 * the licence allows. Rights come either from AppServices.Context.AllowLic, given a licence item
 * and an operation, or from a flag on Info.LicContext.LicenseData. Open, copy and delete need a
 * focused row, while refresh and Excel do not. Several refresh items are combined with their own
 * current state instead of being recomputed. Each Refresh method writes only its own grid's
 * controls, so the methods do not depend on one another's call order.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO
{
    public partial class VDocumentsManager : UserControl
    {
        #region [ AllDocumentsButtons ]

        /// <summary>
        /// Applies the DocumentEditing rights to the all-documents toolbar and menu. Open uses the
        /// Select right, copy uses Saveas, delete uses Delete and refresh uses Refresh. The format
        /// items are the exception: they also depend on the focused row's document type and on the
        /// NomenclatureForDt Create right.
        /// </summary>
        private void RefreshAllDocumentsButtons()
        {
            // The && short-circuits, so when no row is focused AllowLic is not called and the
            // button is disabled whatever the rights are.
            bAllDocumentsOpen.IsEnabled = viewAllDocuments.FocusedRow != null &&
                                          AppServices.Context.AllowLic(LicItem.DocumentEditing, LicOper.Select);
            // Refresh does not need a focused row, so it stays usable on an empty grid whenever
            // the Refresh right is granted.
            bAllDocumentsRefresh.IsEnabled = AppServices.Context.AllowLic(LicItem.DocumentEditing, LicOper.Refresh) &&
                                             AppServices.Context.AllowLic(LicItem.DocumentEditing, LicOper.Refresh);
            bAllDocumentsCreateCopy.IsEnabled = viewAllDocuments.FocusedRow != null &&
                                                AppServices.Context.AllowLic(LicItem.DocumentEditing,
                                                    LicOper.Saveas);
            bAllDocumentsDelete.IsEnabled = viewAllDocuments.FocusedRow != null &&
                                            AppServices.Context.AllowLic(LicItem.DocumentEditing, LicOper.Delete);

            // Shows the button only for a focused row whose Document is a Specification. The null
            // test runs first, so the cast is reached only when a row is focused; a focused row
            // that is not a DocumentInfoView would make the cast throw. Example: focusing a row
            // that holds another document type gives Collapsed.
            bAllDocumentsFormatDT.Visibility = viewAllDocuments.FocusedRow != null && ((DocumentInfoView)viewAllDocuments.FocusedRow).Document is Specification
                ? Visibility.Visible : Visibility.Collapsed;

            // IsEnabled is written only while the button is visible, so a collapsed button keeps
            // whatever value it had. Whenever this method makes it visible again, the next line
            // recomputes the value, so the kept value is replaced before the button is shown.
            if (bAllDocumentsFormatDT.Visibility == Visibility.Visible)
                bAllDocumentsFormatDT.IsEnabled = AppServices.Context.AllowLic(LicItem.NomenclatureForDt, LicOper.Create);

            // The context-menu items repeat the toolbar tests one for one, so the same actions are
            // available from both places.
            menuItemAllDoOpen.IsEnabled = viewAllDocuments.FocusedRow != null &&
                                          AppServices.Context.AllowLic(LicItem.DocumentEditing, LicOper.Select);
            menuItemAllDocCopySpecification.IsEnabled = viewAllDocuments.FocusedRow != null &&
                                                        AppServices.Context.AllowLic(LicItem.DocumentEditing,
                                                            LicOper.Saveas);
            menuAllDoItemDelete.IsEnabled = viewAllDocuments.FocusedRow != null &&
                                            AppServices.Context.AllowLic(LicItem.DocumentEditing,
                                                LicOper.Delete);
            // ANDs the item's current state with the right, so this method can keep the item
            // enabled or disable it but never enable it. Example: if the item is false before the
            // call, it stays false even when Refresh is allowed, whereas the toolbar button above
            // is recomputed from the right alone.
            menuItemAllDocRefresh.IsEnabled = menuItemAllDocRefresh.IsEnabled && AppServices.Context.AllowLic(LicItem.DocumentEditing,
                LicOper.Refresh);

            // Uses the same Specification test as the toolbar button, so the menu item and the
            // button appear and disappear together.
            menuItemAllDocFormatDT.Visibility = viewAllDocuments.FocusedRow != null && ((DocumentInfoView)viewAllDocuments.FocusedRow).Document is Specification
                ? Visibility.Visible : Visibility.Collapsed;

            if (menuItemAllDocFormatDT.Visibility == Visibility.Visible)
                menuItemAllDocFormatDT.IsEnabled = AppServices.Context.AllowLic(LicItem.NomenclatureForDt, LicOper.Create);
        }

        #endregion [ AllDocumentsButtons ]

        #region [ SpecificationButtons ]
        
        /// <summary>
        /// Follows the all-documents pattern for the Specification grid, but checks open, copy,
        /// delete and refresh against the DocSpecification licence item instead of DocumentEditing.
        /// The format items still use the NomenclatureForDt Create right.
        /// </summary>
        private void RefreshSpecificationButtons()
        {
            bSpecificOpen.IsEnabled = viewSpecification.FocusedRow != null &&
                                      AppServices.Context.AllowLic(LicItem.DocSpecification,
                                          LicOper.Select);
            bSpecificCreateCopy.IsEnabled = viewSpecification.FocusedRow != null &&
                                            AppServices.Context.AllowLic(LicItem.DocSpecification,
                                                LicOper.Saveas);
            bSpecificDelete.IsEnabled = viewSpecification.FocusedRow != null &&
                                        AppServices.Context.AllowLic(LicItem.DocSpecification,
                                            LicOper.Delete);
            // Unlike the all-documents toolbar refresh, this button is ANDed with its current
            // state. A button that is already disabled therefore stays disabled here regardless of
            // the Refresh right.
            bSpecificRefresh.IsEnabled = bSpecificRefresh.IsEnabled && AppServices.Context.AllowLic(LicItem.DocSpecification,
                LicOper.Refresh);

            // The focused row's Document is still tested for Specification, so the format items on
            // this grid are hidden for any row whose document is of another type.
            bSpecificFormatDT.Visibility = viewSpecification.FocusedRow != null && 
                ((DocumentInfoView)viewSpecification.FocusedRow).Document is Specification
                ? Visibility.Visible : Visibility.Collapsed;

            // As on the all-documents grid, the enabled state is recomputed only while the button
            // is visible.
            if (bSpecificFormatDT.Visibility == Visibility.Visible)
                bSpecificFormatDT.IsEnabled = AppServices.Context.AllowLic(LicItem.NomenclatureForDt, LicOper.Create);
            
            // The menu mirrors the toolbar tests against DocSpecification.
            menuItemSpecOpen.IsEnabled = viewSpecification.FocusedRow != null &&
                                         AppServices.Context.AllowLic(LicItem.DocSpecification,
                                             LicOper.Select);
            menuItemSpecCopySpecification.IsEnabled = viewSpecification.FocusedRow != null &&
                                                      AppServices.Context.AllowLic(LicItem.DocSpecification,
                                                          LicOper.Saveas);
            menuSpecItemDelete.IsEnabled = viewSpecification.FocusedRow != null &&
                                           AppServices.Context.AllowLic(LicItem.DocSpecification,
                                               LicOper.Delete);
            menuItemSpecRefresh.IsEnabled = menuItemSpecRefresh.IsEnabled && AppServices.Context.AllowLic(LicItem.DocSpecification,
                LicOper.Refresh);

            menuItemSpecFormatDT.Visibility = viewSpecification.FocusedRow != null && ((DocumentInfoView)viewSpecification.FocusedRow).Document is Specification
                ? Visibility.Visible : Visibility.Collapsed;

            if (menuItemSpecFormatDT.Visibility == Visibility.Visible)
                menuItemSpecFormatDT.IsEnabled = AppServices.Context.AllowLic(LicItem.NomenclatureForDt, LicOper.Create);
        }

        #endregion [ SpecificationButtons ]

        #region [ FormatDtButtons ]
        
        /// <summary>
        /// Open is gated by the NomenclatureForDt select right. Copy and delete are gated only by
        /// the licence flag IsAllowDALRETRO, not by a per-operation right.
        /// </summary>
        private void RefreshFormatDTButtons()
        {
            // Open needs both a focused row and the Select right, evaluated left to right with
            // short-circuit.
            bFormatDTOpen.IsEnabled = viewFormatDT.FocusedRow != null &&
                                      AppServices.Context.AllowLic(LicItem.NomenclatureForDt, LicOper.Select);
            bFormatDTCreateCopy.IsEnabled = viewFormatDT.FocusedRow != null &&
                                            (Info.LicContext.LicenseData.IsAllowDALRETRO);
            bFormatDTDelete.IsEnabled = viewFormatDT.FocusedRow != null &&
                                        (Info.LicContext.LicenseData.IsAllowDALRETRO);
            // Refresh is ANDed with its current state, so this method can only keep it enabled or
            // clear it.
            bFormatDTRefresh.IsEnabled = bFormatDTRefresh.IsEnabled && AppServices.Context.AllowLic(LicItem.NomenclatureForDt,
                LicOper.Refresh);

            // The menu items use exactly the same tests as the toolbar buttons above, keeping the
            // two in step.
            menuItemFormatDTOpen.IsEnabled = viewFormatDT.FocusedRow != null &&
                                             AppServices.Context.AllowLic(LicItem.NomenclatureForDt,
                                                 LicOper.Select);
            menuItemFormatDTCopy.IsEnabled = viewFormatDT.FocusedRow != null &&
                                             (Info.LicContext.LicenseData.IsAllowDALRETRO);
            menuItemFormatDTDelete.IsEnabled = viewFormatDT.FocusedRow != null &&
                                               (Info.LicContext.LicenseData.IsAllowDALRETRO);
            menuItemFormatDTRefresh.IsEnabled = menuItemFormatDTRefresh.IsEnabled && AppServices.Context.AllowLic(LicItem.NomenclatureForDt,
                LicOper.Refresh);
        }
        #endregion [ FormatDtButtons ]

        #region [ GoodsTousButtons ]
        
        /// <summary>
        /// Open needs only a focused row and no licence check at all, while copy, delete, refresh
        /// and Excel also need IsAllowCC. Example: with a focused row and IsAllowCC false, only
        /// open is enabled and the others are disabled.
        /// </summary>
        private void RefreshGoodsTSButtons()
        {
            bGoodsTSOpen.IsEnabled = viewGoodsTS.FocusedRow != null;
            bGoodsTSCreateCopy.IsEnabled = viewGoodsTS.FocusedRow != null && Info.LicContext.LicenseData.IsAllowCC;
            bGoodsTSDelete.IsEnabled = viewGoodsTS.FocusedRow != null && Info.LicContext.LicenseData.IsAllowCC;
            // Combined with its current state, so an already disabled refresh button stays
            // disabled even when IsAllowCC is true.
            bGoodsTSRefresh.IsEnabled = bGoodsTSRefresh.IsEnabled && Info.LicContext.LicenseData.IsAllowCC;

            menuItemGoodsTSOpen.IsEnabled = viewGoodsTS.FocusedRow != null;
            menuItemGoodsTSCopy.IsEnabled = viewGoodsTS.FocusedRow != null && Info.LicContext.LicenseData.IsAllowCC;
            menuItemGoodsTSDelete.IsEnabled = viewGoodsTS.FocusedRow != null && Info.LicContext.LicenseData.IsAllowCC;
            menuItemGoodsTSRefresh.IsEnabled = menuItemGoodsTSRefresh.IsEnabled && Info.LicContext.LicenseData.IsAllowCC;

            // Excel depends on the licence flag alone, not on a focused row, so it is enabled on
            // an empty grid when IsAllowCC is true.
            bGoodsTSExcel.IsEnabled = Info.LicContext.LicenseData.IsAllowCC;
        }
        #endregion [ GoodsTousButtons ]

        #region [ VskladGTDButtons ]
        
        /// <summary>
        /// Uses the same gating as the GoodsTS grid: open follows the focused row alone, and the
        /// other actions also require IsAllowCC.
        /// </summary>
        private void RefreshVskladGTDButtons()
        {
            bVskladGTDOpen.IsEnabled = viewVskladGTD.FocusedRow != null;
            bVskladGTDCreateCopy.IsEnabled = viewVskladGTD.FocusedRow != null &&
                                                Info.LicContext.LicenseData.IsAllowCC;
            bVskladGTDDelete.IsEnabled = viewVskladGTD.FocusedRow != null &&
                                            Info.LicContext.LicenseData.IsAllowCC;
            // As elsewhere, refresh keeps or clears its current state and is never set to true
            // here.
            bVskladGTDRefresh.IsEnabled = bVskladGTDRefresh.IsEnabled && Info.LicContext.LicenseData.IsAllowCC;

            menuItemVskladGTDOpen.IsEnabled = viewVskladGTD.FocusedRow != null;
            menuItemVskladGTDCopy.IsEnabled = viewVskladGTD.FocusedRow != null && Info.LicContext.LicenseData.IsAllowCC;
            menuItemVskladGTDDelete.IsEnabled = viewVskladGTD.FocusedRow != null && Info.LicContext.LicenseData.IsAllowCC;
            menuItemVskladGTDRefresh.IsEnabled = menuItemVskladGTDRefresh.IsEnabled && Info.LicContext.LicenseData.IsAllowCC;

            // Excel needs only IsAllowCC, not a focused row.
            bVskladGTDExcel.IsEnabled = Info.LicContext.LicenseData.IsAllowCC;
        }

        #endregion [ VskladGTDButtons ]

        #region [ NomenclatureButtons ]

        /// <summary>
        /// Open is checked against the NomenclatureForDt select right. Copy and delete need only
        /// IsAllowDALRETRO.
        /// </summary>
        private void RefreshNomenclatureButtons()
        {
            // Open needs a focused row and the NomenclatureForDt Select right, while copy and
            // delete use only the licence flag.
            bNomenclatureOpen.IsEnabled = viewNomenclature.FocusedRow != null &&
                                          AppServices.Context.AllowLic(LicItem.NomenclatureForDt,
                                              LicOper.Select);
            bNomenclatureCreateCopy.IsEnabled = viewNomenclature.FocusedRow != null &&
                                                (Info.LicContext.LicenseData.IsAllowDALRETRO);
            bNomenclatureDelete.IsEnabled = viewNomenclature.FocusedRow != null &&
                                            (Info.LicContext.LicenseData.IsAllowDALRETRO);
            // Refresh is ANDed with its current state and the NomenclatureForDt Refresh right.
            bNomenclatureRefresh.IsEnabled = bNomenclatureRefresh.IsEnabled && AppServices.Context.AllowLic(LicItem.NomenclatureForDt,
                LicOper.Refresh);

            menuItemNomenclatureOpen.IsEnabled = viewNomenclature.FocusedRow != null &&
                                                 AppServices.Context.AllowLic(LicItem.NomenclatureForDt,
                                                     LicOper.Select);
            menuItemNomenclatureCopy.IsEnabled = viewNomenclature.FocusedRow != null &&
                                                 (Info.LicContext.LicenseData.IsAllowDALRETRO);
            menuItemNomenclatureDelete.IsEnabled = viewNomenclature.FocusedRow != null &&
                                                   (Info.LicContext.LicenseData.IsAllowDALRETRO);
            menuItemNomenclatureRefresh.IsEnabled = menuItemNomenclatureRefresh.IsEnabled && AppServices.Context.AllowLic(LicItem.NomenclatureForDt,
                LicOper.Refresh);
        }

        #endregion [ NomenclatureButtons ]

        #region [ ExpressDtButtons ]
        
        /// <summary>
        /// Gates copy, delete, refresh and Excel on IsAllowExpressDT, while open needs only a
        /// focused row. Example: with no focused row and the flag true, only refresh (if already
        /// enabled) and Excel stay enabled.
        /// </summary>
        private void RefreshExpressDTButtons()
        {
            bExpressDTOpen.IsEnabled = viewExpressDT.FocusedRow != null;
            bExpressDTCreateCopy.IsEnabled = viewExpressDT.FocusedRow != null &&
                                                Info.LicContext.LicenseData.IsAllowExpressDT;
            bExpressDTDelete.IsEnabled = viewExpressDT.FocusedRow != null &&
                                            Info.LicContext.LicenseData.IsAllowExpressDT;
            // Refresh can only keep or lose its current enabled state in this method.
            bExpressDTRefresh.IsEnabled = bExpressDTRefresh.IsEnabled && Info.LicContext.LicenseData.IsAllowExpressDT;

            menuItemExpressDTOpen.IsEnabled = viewExpressDT.FocusedRow != null;
            menuItemExpressDTCopy.IsEnabled = viewExpressDT.FocusedRow != null &&
                                                 Info.LicContext.LicenseData.IsAllowExpressDT;
            menuItemExpressDTDelete.IsEnabled = viewExpressDT.FocusedRow != null &&
                                                   Info.LicContext.LicenseData.IsAllowExpressDT;
            menuItemExpressDTRefresh.IsEnabled = menuItemExpressDTRefresh.IsEnabled && Info.LicContext.LicenseData.IsAllowExpressDT;

            // Excel follows the flag alone, independent of the focused row.
            bExpressDTExcel.IsEnabled = Info.LicContext.LicenseData.IsAllowExpressDT;
        }

        #endregion [ ExpressDtButtons ]

        #region [ PurchaseInvoice ]
        #region [ Purchase Invoice Buttons ]

        /// <summary>
        /// Sets only open, copy and delete for this grid; no refresh or Excel state is touched
        /// here. Copy and delete require IsAllowSS, while open requires only a focused row.
        /// </summary>
        private void RefreshPurchaseInvoiceButtons()
        {
            bPurchaseInvoiceOpen.IsEnabled = viewPurchaseInvoice.FocusedRow != null;
            bPurchaseInvoiceCreateCopy.IsEnabled = viewPurchaseInvoice.FocusedRow != null &&
                                                    Info.LicContext.LicenseData.IsAllowSS;
            bPurchaseInvoiceDelete.IsEnabled = viewPurchaseInvoice.FocusedRow != null &&
                                                Info.LicContext.LicenseData.IsAllowSS;
            // The menu items take the same tests as the matching toolbar buttons.
            menuItemPurchaseInvoiceOpen.IsEnabled = viewPurchaseInvoice.FocusedRow != null; 
            menuItemPurchaseInvoiceCopy.IsEnabled = viewPurchaseInvoice.FocusedRow != null && Info.LicContext.LicenseData.IsAllowSS;
            menuItemPurchaseInvoiceDelete.IsEnabled = viewPurchaseInvoice.FocusedRow != null && Info.LicContext.LicenseData.IsAllowSS;
        }

        #endregion [ Purchase Invoice Buttons ]

        #region [ Purchase Invoice PT Buttons ]

        /// <summary>
        /// Applies the purchase-invoice rules to the PT grid: open follows the focused row, and
        /// copy and delete also need IsAllowSS.
        /// </summary>
        private void RefreshPurchaseInvoicePTButtons()
        {
            bPurchaseInvoicePTOpen.IsEnabled = viewPurchaseInvoicePT.FocusedRow != null;
            bPurchaseInvoicePTCreateCopy.IsEnabled = viewPurchaseInvoicePT.FocusedRow != null &&
                                                    Info.LicContext.LicenseData.IsAllowSS;
            bPurchaseInvoicePTDelete.IsEnabled = viewPurchaseInvoicePT.FocusedRow != null &&
                                                Info.LicContext.LicenseData.IsAllowSS;
            menuItemPurchaseInvoicePTOpen.IsEnabled = viewPurchaseInvoicePT.FocusedRow != null;
            menuItemPurchaseInvoicePTCopy.IsEnabled = viewPurchaseInvoicePT.FocusedRow != null &&
                                                 Info.LicContext.LicenseData.IsAllowSS;
            menuItemPurchaseInvoicePTDelete.IsEnabled = viewPurchaseInvoicePT.FocusedRow != null &&
                                                   Info.LicContext.LicenseData.IsAllowSS;
        }

        #endregion [ Purchase Invoice PT Buttons ]

        #endregion [ PurchaseInvoice ]

        #region [ ExpenseInvoice ]
        #region [ Expense Invoice Buttons ]

        /// <summary>
        /// Same IsAllowSS gating for copy and delete as the purchase invoices; open needs only a
        /// focused row.
        /// </summary>
        private void RefreshExpenseInvoiceButtons()
        {
            bExpenseInvoiceOpen.IsEnabled = viewExpenseInvoice.FocusedRow != null;
            bExpenseInvoiceCreateCopy.IsEnabled = viewExpenseInvoice.FocusedRow != null &&
                                                    Info.LicContext.LicenseData.IsAllowSS;
            bExpenseInvoiceDelete.IsEnabled = viewExpenseInvoice.FocusedRow != null &&
                                                Info.LicContext.LicenseData.IsAllowSS;
            menuItemExpenseInvoiceOpen.IsEnabled = viewExpenseInvoice.FocusedRow != null;
            menuItemExpenseInvoiceCopy.IsEnabled = viewExpenseInvoice.FocusedRow != null && Info.LicContext.LicenseData.IsAllowSS;
            menuItemExpenseInvoiceDelete.IsEnabled = viewExpenseInvoice.FocusedRow != null && Info.LicContext.LicenseData.IsAllowSS;
        }

        #endregion [ Expense Invoice Buttons ]

        #endregion [ ExpenseInvoice ]

        #region [ FSReceipt ]
        #region [ FSReceipt Buttons ]

        /// <summary>
        /// For FSReceipt, copy and delete need a focused row plus IsAllowSS, and open needs the
        /// focused row alone.
        /// </summary>
        private void RefreshFSReceiptButtons()
        {
            bFSReceiptOpen.IsEnabled = viewFSReceipt.FocusedRow != null;
            bFSReceiptCreateCopy.IsEnabled = viewFSReceipt.FocusedRow != null &&
                                                    Info.LicContext.LicenseData.IsAllowSS;
            bFSReceiptDelete.IsEnabled = viewFSReceipt.FocusedRow != null &&
                                                Info.LicContext.LicenseData.IsAllowSS;
            menuItemFSReceiptOpen.IsEnabled = viewFSReceipt.FocusedRow != null;
            menuItemFSReceiptCopy.IsEnabled = viewFSReceipt.FocusedRow != null && Info.LicContext.LicenseData.IsAllowSS;
            menuItemFSReceiptDelete.IsEnabled = viewFSReceipt.FocusedRow != null && Info.LicContext.LicenseData.IsAllowSS;
        }

        #endregion [ FSReceipt Buttons ]
        #endregion [ FSReceipt ]

        #region [ FSReceipt77 ]
        #region [ FSReceipt77 Buttons ]

        /// <summary>
        /// FSReceipt77 uses the same rules as FSReceipt, applied to its own grid and controls.
        /// </summary>
        private void RefreshFSReceipt77Buttons()
        {
            bFSReceipt77Open.IsEnabled = viewFSReceipt77.FocusedRow != null;
            bFSReceipt77CreateCopy.IsEnabled = viewFSReceipt77.FocusedRow != null &&
                                                    Info.LicContext.LicenseData.IsAllowSS;
            bFSReceipt77Delete.IsEnabled = viewFSReceipt77.FocusedRow != null &&
                                                Info.LicContext.LicenseData.IsAllowSS;
            menuItemFSReceipt77Open.IsEnabled = viewFSReceipt77.FocusedRow != null;
            menuItemFSReceipt77Copy.IsEnabled = viewFSReceipt77.FocusedRow != null && Info.LicContext.LicenseData.IsAllowSS;
            menuItemFSReceipt77Delete.IsEnabled = viewFSReceipt77.FocusedRow != null && Info.LicContext.LicenseData.IsAllowSS;
        }

        #endregion [ FSReceipt77 Buttons ]
        #endregion [ FSReceipt77 ]
    }
}
