/*
 * Partial WPF UserControl class that turns button clicks for many document kinds into public
 * events and tells subscribers which document or rows those actions apply to. Each private
 * On…Click raiser fires one event with this control as sender and a new EventArgs, and does
 * nothing when no handler is attached; the VskladGTD and GoodsTS delete raisers also refresh a
 * view after their handlers return. SelectedDocument and SelectedDocuments look at which tab of
 * tabControl is active to choose the grid view they read. Two check-box handlers switch an author
 * filter on or off across the document grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VDocumentsManager.xaml
    /// </summary>
    public partial class VDocumentsManager : UserControl
    {
        /// <summary>
        /// The Click events below are raised by the matching On…Click methods further down. A
        /// subscriber learns only which action was chosen from which event fired, because EventArgs
        /// carries no data. It finds the target document through SelectedDocument, or through
        /// SelectedDocuments on the tabs that support multi-selection.
        /// </summary>
        public event EventHandler ButtonCreateCopySpecificationClick;
        public event EventHandler ButtonOpenSpecificationClick;
        public event EventHandler ButtonDeleteSpecificationClick;
        public event EventHandler ButtonCreateCopyFormatDTClick;
        public event EventHandler ButtonOpenFormatDTClick;
        public event EventHandler ButtonDeleteFormatDTClick;
        public event EventHandler ButtonFormatDTClick;
        public event EventHandler ButtonCreateCopyGoodsTSClick;
        public event EventHandler ButtonCreateCopyNomenclatureClick;
        public event EventHandler ButtonCreateCopyExpressDTClick;
        public event EventHandler ButtonOpenGoodsTSClick;
        public event EventHandler ButtonOpenNomenclatureClick;
        public event EventHandler ButtonOpenExpressDTClick;
        public event EventHandler ButtonDeleteGoodsTSClick;
        public event EventHandler ButtonDeleteNomenclatureClick;
        public event EventHandler ButtonDeleteExpressDTClick;
        public event EventHandler ButtonGoodsTSClick;
        public event EventHandler ButtonNomenclatureClick;
        public event EventHandler ButtonCreateCopyPurchaseInvoiceClick;
        public event EventHandler ButtonOpenPurchaseInvoiceClick;
        public event EventHandler ButtonDeletePurchaseInvoiceClick;
        public event EventHandler ButtonPurchaseInvoiceClick;
        public event EventHandler ButtonCreateCopyExpenseInvoiceClick;
        public event EventHandler ButtonOpenExpenseInvoiceClick;
        public event EventHandler ButtonDeleteExpenseInvoiceClick;
        public event EventHandler ButtonExpenseInvoiceClick;
        public event EventHandler ButtonCreateCopyPurchaseInvoicePTClick;
        public event EventHandler ButtonOpenPurchaseInvoicePTClick;
        public event EventHandler ButtonDeletePurchaseInvoicePTClick;
        public event EventHandler ButtonPurchaseInvoicePTClick;
        public event EventHandler ButtonCreateCopyFSReceiptClick;
        public event EventHandler ButtonOpenFSReceiptClick;
        public event EventHandler ButtonDeleteFSReceiptClick;
        public event EventHandler ButtonFSReceiptClick;
        public event EventHandler ButtonMergeFSReceiptWithDtClick;
        public event EventHandler ButtonCreateCopyFSReceipt77Click;
        public event EventHandler ButtonOpenFSReceipt77Click;
        public event EventHandler ButtonDeleteFSReceipt77Click;
        public event EventHandler ButtonFSReceipt77Click;
        public event EventHandler ButtonCreateCopyFSExpenseClick;
        public event EventHandler ButtonOpenFSExpenseClick;
        public event EventHandler ButtonDeleteFSExpenseClick;
        public event EventHandler ButtonFSExpenseClick;
        public event EventHandler ButtonMergeFSExpenseWithDtClick;
        public event EventHandler ButtonRefreshClick;
        public event EventHandler ButtonOpenCSReceiptClick;
        public event EventHandler ButtonCreateCopyCSReceiptClick;
        public event EventHandler ButtonDeleteCSReceiptClick;
        public event EventHandler ButtonUnpoolCSReceiptClick;
        public event EventHandler ButtonMergeCSReceiptWithDtClick;
        public event EventHandler ButtonOpenCSExpenseClick;
        public event EventHandler ButtonCreateCopyCSExpenseClick;
        public event EventHandler ButtonDeleteCSExpenseClick;
        public event EventHandler ButtonUnpoolCSExpenseClick;
        public event EventHandler ButtonCreateCopyVskladGTDClick;
        public event EventHandler ButtonOpenVskladGTDClick;
        public event EventHandler ButtonDeleteVskladGTDClick;
        public event EventHandler DateFilterFormatDT;

        /// <summary>
        /// Returns the document behind the focused row of the grid on the active tab, typed as
        /// object because each tab holds a different document kind. It is null when that grid has
        /// no focused row or when the active tab has no branch here. In every branch except
        /// VskladGTD, the row is cast with as to DocumentInfoView and .Document is read straight
        /// away, so those views must hold DocumentInfoView rows.
        /// </summary>
        public object SelectedDocument
        {
            get
            {
                // The tab branches test separate tab items, so their order does not change the
                // result. For example, with tabFormatDT active and a focused row wrapping document
                // X, the chain reaches the tabFormatDT branch and returns X.
                if (tabControl.SelectedItem == tabAllDocuments)
                {
                    // The null check is needed because .Document is dereferenced on the next line,
                    // and no focused row would otherwise throw.
                    if (viewAllDocuments.FocusedRow != null)
                        return (viewAllDocuments.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabSpecific)
                {
                    if (viewSpecification.FocusedRow != null)
                        return (viewSpecification.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabFormatDT)
                {
                    if (viewFormatDT.FocusedRow != null)
                        return (viewFormatDT.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabGoodsTS)
                {
                    if (viewGoodsTS.FocusedRow != null)
                        return (viewGoodsTS.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabNomenclatures)
                {
                    // The nomenclature tab follows the same unwrap-or-null rule as every other tab
                    // except VskladGTD.
                    if (viewNomenclature.FocusedRow != null)
                        return (viewNomenclature.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabExpressDT)
                {
                    if (viewExpressDT.FocusedRow != null)
                        return (viewExpressDT.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabPurchaseInvoice)
                {
                    if (viewPurchaseInvoice.FocusedRow != null)
                        return (viewPurchaseInvoice.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabPurchaseInvoicePT)
                {
                    if (viewPurchaseInvoicePT.FocusedRow != null)
                        return (viewPurchaseInvoicePT.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabExpenseInvoice)
                {
                    if (viewExpenseInvoice.FocusedRow != null)
                        return (viewExpenseInvoice.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabFSReceipt)
                {
                    // The FSReceipt and FSReceipt77 tabs are separate branches, each reading its
                    // own view, so focusing a row on one tab has no effect while the other tab is
                    // active.
                    if (viewFSReceipt.FocusedRow != null)
                        return (viewFSReceipt.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabFSReceipt77)
                {
                    if (viewFSReceipt77.FocusedRow != null)
                        return (viewFSReceipt77.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabFSExpense)
                {
                    if (viewFSExpense.FocusedRow != null)
                        return (viewFSExpense.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabCSReceipt)
                {
                    if (viewCSReceipt.FocusedRow != null)
                        return (viewCSReceipt.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabCSExpense)
                {
                    if (viewCSExpense.FocusedRow != null)
                        return (viewCSExpense.FocusedRow as DocumentInfoView).Document;
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabVskladGTD)
                {
                    // Unlike the other branches, this returns the focused row object itself rather
                    // than unwrapping a .Document from it. Code that handles the VskladGTD events
                    // therefore receives the row, or null when nothing is focused.
                    return viewVskladGTD.FocusedRow;
                }
                else return null;
            }
        }

        /// <summary>
        /// Multi-selection is supported only on the CSReceipt, CSExpense and FormatDT tabs. Every
        /// other tab returns null rather than an empty list, so callers must check for null before
        /// counting. Each row is cast with a hard cast, so a row that is not a DocumentInfoView
        /// throws InvalidCastException instead of being skipped. ToList builds a new list, so later
        /// changes to the grid selection do not alter a list already returned.
        /// </summary>
        public List<DocumentInfoView> SelectedDocuments
        {
            get
            {
                // Example: three rows selected on the CSReceipt tab give a list of three
                // DocumentInfoView wrappers in the order SelectedRows reports them.
                if (tabControl.SelectedItem == tabCSReceipt)
                {
                    if (viewCSReceipt.SelectedRows != null)
                        return viewCSReceipt.SelectedRows.Select(a => (DocumentInfoView)a).ToList();
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabCSExpense)
                {
                    if (viewCSExpense.SelectedRows != null)
                        return viewCSExpense.SelectedRows.Select(a => (DocumentInfoView)a).ToList();
                    else
                        return null;
                }
                else if (tabControl.SelectedItem == tabFormatDT)
                {
                    // FormatDT appears in both selection properties. Its handlers can use the
                    // focused document from SelectedDocument or the full selection from this
                    // property.
                    if (viewFormatDT.SelectedRows != null)
                        return viewFormatDT.SelectedRows.Select(a => (DocumentInfoView)a).ToList();
                    else
                        return null;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Every raiser follows this pattern. The null check skips raising when no handler is
        /// attached, because invoking a null delegate throws NullReferenceException.
        /// </summary>
        private void OnButtonCreateCopyVskladGTDClick()
        {
            if (ButtonCreateCopyVskladGTDClick != null)
                ButtonCreateCopyVskladGTDClick(this, new EventArgs());
        }
        private void OnButtonOpenVskladGTDClick()
        {
            if (ButtonOpenVskladGTDClick != null)
                ButtonOpenVskladGTDClick(this, new EventArgs());
        }
        /// <summary>
        /// Handlers run synchronously inside this call, so the refresh below happens only after all
        /// of them have returned.
        /// </summary>
        private void OnButtonDeleteVskladGTDClick()
        {
            if (ButtonDeleteVskladGTDClick != null)
                ButtonDeleteVskladGTDClick(this, new EventArgs());
            // The refresh runs whether or not any handler was attached, so the VskladGTD view is
            // reloaded after every delete click.
            RefreshVskladGTDBackground();
        }

        private void OnButtonCreateCopySpecificationClick()
        {
            if (ButtonCreateCopySpecificationClick != null)
                ButtonCreateCopySpecificationClick(this, new EventArgs());
        }
        private void OnButtonOpenSpecificationClick()
        {
            if (ButtonOpenSpecificationClick != null)
                ButtonOpenSpecificationClick(this, new EventArgs());
        }
        private void OnButtonDeleteSpecificationClick()
        {
            if (ButtonDeleteSpecificationClick != null)
                ButtonDeleteSpecificationClick(this, new EventArgs());
        }

        /// <summary>
        /// FormatDT has four actions: create-copy, open, delete, and a general button event raised
        /// by OnButtonFormatDTClick.
        /// </summary>
        private void OnButtonCreateCopyFormatDTClick()
        {
            if (ButtonCreateCopyFormatDTClick != null)
                ButtonCreateCopyFormatDTClick(this, new EventArgs());
        }
        private void OnButtonOpenFormatDTClick()
        {
            if (ButtonOpenFormatDTClick != null)
                ButtonOpenFormatDTClick(this, new EventArgs());
        }
        private void OnButtonDeleteFormatDTClick()
        {
            if (ButtonDeleteFormatDTClick != null)
                ButtonDeleteFormatDTClick(this, new EventArgs());
        }
        private void OnButtonFormatDTClick()
        {
            if (ButtonFormatDTClick != null)
                ButtonFormatDTClick(this, new EventArgs());
        }

        private void OnButtonCreateCopyGoodsTSClick()
        {
            if (ButtonCreateCopyGoodsTSClick != null)
                ButtonCreateCopyGoodsTSClick(this, new EventArgs());
        }
        private void OnButtonCreateCopyNomenclatureClick()
        {
            if (ButtonCreateCopyNomenclatureClick != null)
                ButtonCreateCopyNomenclatureClick(this, new EventArgs());
        }
        private void OnButtonCreateCopyExpressDTClick()
        {
            if (ButtonCreateCopyExpressDTClick != null)
                ButtonCreateCopyExpressDTClick(this, new EventArgs());
        }

        private void OnButtonOpenGoodsTSClick()
        {
            if (ButtonOpenGoodsTSClick != null)
                ButtonOpenGoodsTSClick(this, new EventArgs());
        }
        private void OnButtonOpenNomenclatureClick()
        {
            if (ButtonOpenNomenclatureClick != null)
                ButtonOpenNomenclatureClick(this, new EventArgs());
        }
        /// <summary>
        /// This raiser is public, unlike the others, so outside code can trigger the ExpressDT open
        /// action exactly as a click would, with this control as sender.
        /// </summary>
        public void OnButtonOpenExpressDTClick()
        {
            if (ButtonOpenExpressDTClick != null)
                ButtonOpenExpressDTClick(this, new EventArgs());
        }

        /// <summary>
        /// Of the delete raisers in this class, only this one and the VskladGTD one refresh
        /// afterwards. Deletes on other tabs leave reloading to their handlers.
        /// </summary>
        private void OnButtonDeleteGoodsTSClick()
        {
            if (ButtonDeleteGoodsTSClick != null)
                ButtonDeleteGoodsTSClick(this, new EventArgs());
            // RefreshGoodsTS runs after the handlers return, so it reflects whatever they removed.
            // It runs even when no handler is attached.
            RefreshGoodsTS();
        }
        private void OnButtonDeleteNomenclatureClick()
        {
            if (ButtonDeleteNomenclatureClick != null)
                ButtonDeleteNomenclatureClick(this, new EventArgs());
        }
        private void OnButtonDeleteExpressDTClick()
        {
            if (ButtonDeleteExpressDTClick != null)
                ButtonDeleteExpressDTClick(this, new EventArgs());
        }

        /// <summary>
        /// The general GoodsTS and Nomenclature button events take no row selection into account
        /// here. Handlers decide what to do with them.
        /// </summary>
        private void OnButtonGoodsTSClick()
        {
            if (ButtonGoodsTSClick != null)
                ButtonGoodsTSClick(this, new EventArgs());
        }
        private void OnButtonNomenclatureClick()
        {
            if (ButtonNomenclatureClick != null)
                ButtonNomenclatureClick(this, new EventArgs());
        }

        /// <summary>
        /// Despite the method name, this raises ButtonCreateCopyPurchaseInvoiceClick. Event
        /// subscribers see the CreateCopy event name.
        /// </summary>
        private void OnButtonCreatePurchaseInvoiceClick()
        {
            if (ButtonCreateCopyPurchaseInvoiceClick != null)
                ButtonCreateCopyPurchaseInvoiceClick(this, new EventArgs());
        }
        private void OnButtonOpenPurchaseInvoiceClick()
        {
            if (ButtonOpenPurchaseInvoiceClick != null)
                ButtonOpenPurchaseInvoiceClick(this, new EventArgs());
        }
        private void OnButtonDeletePurchaseInvoiceClick()
        {
            if (ButtonDeletePurchaseInvoiceClick != null)
                ButtonDeletePurchaseInvoiceClick(this, new EventArgs());
        }
        private void OnButtonPurchaseInvoiceClick()
        {
            if (ButtonPurchaseInvoiceClick != null)
                ButtonPurchaseInvoiceClick(this, new EventArgs());
        }

        private void OnButtonCreateCopyExpenseInvoiceClick()
        {
            if (ButtonCreateCopyExpenseInvoiceClick != null)
                ButtonCreateCopyExpenseInvoiceClick(this, new EventArgs());
        }
        private void OnButtonOpenExpenseInvoiceClick()
        {
            if (ButtonOpenExpenseInvoiceClick != null)
                ButtonOpenExpenseInvoiceClick(this, new EventArgs());
        }
        private void OnButtonDeleteExpenseInvoiceClick()
        {
            if (ButtonDeleteExpenseInvoiceClick != null)
                ButtonDeleteExpenseInvoiceClick(this, new EventArgs());
        }
        private void OnButtonExpenseInvoiceClick()
        {
            if (ButtonExpenseInvoiceClick != null)
                ButtonExpenseInvoiceClick(this, new EventArgs());
        }

        /// <summary>
        /// This raises the CreateCopy event for PurchaseInvoicePT, following the same name mapping
        /// as the PurchaseInvoice raiser above.
        /// </summary>
        private void OnButtonCreatePurchaseInvoicePTClick()
        {
            if (ButtonCreateCopyPurchaseInvoicePTClick != null)
                ButtonCreateCopyPurchaseInvoicePTClick(this, new EventArgs());
        }
        private void OnButtonOpenPurchaseInvoicePTClick()
        {
            if (ButtonOpenPurchaseInvoicePTClick != null)
                ButtonOpenPurchaseInvoicePTClick(this, new EventArgs());
        }
        private void OnButtonDeletePurchaseInvoicePTClick()
        {
            if (ButtonDeletePurchaseInvoicePTClick != null)
                ButtonDeletePurchaseInvoicePTClick(this, new EventArgs());
        }
        private void OnButtonPurchaseInvoicePTClick()
        {
            if (ButtonPurchaseInvoicePTClick != null)
                ButtonPurchaseInvoicePTClick(this, new EventArgs());
        }

        /// <summary>
        /// This raises ButtonCreateCopyFSReceiptClick. The method name omits the word Copy.
        /// </summary>
        private void OnButtonCreateFSReceiptClick()
        {
            if (ButtonCreateCopyFSReceiptClick != null)
                ButtonCreateCopyFSReceiptClick(this, new EventArgs());
        }
        private void OnButtonOpenFSReceiptClick()
        {
            if (ButtonOpenFSReceiptClick != null)
                ButtonOpenFSReceiptClick(this, new EventArgs());
        }
        private void OnButtonDeleteFSReceiptClick()
        {
            if (ButtonDeleteFSReceiptClick != null)
                ButtonDeleteFSReceiptClick(this, new EventArgs());
        }
        private void OnButtonFSReceiptClick()
        {
            if (ButtonFSReceiptClick != null)
                ButtonFSReceiptClick(this, new EventArgs());
        }
        /// <summary>
        /// This only raises the merge event. Which receipt and which declaration are merged is left
        /// to the handler, which can read SelectedDocument.
        /// </summary>
        private void OnButtonMergeFSReceiptWithDtClick()
        {
            if (ButtonMergeFSReceiptWithDtClick != null)
                ButtonMergeFSReceiptWithDtClick(this, new EventArgs());
        }

        /// <summary>
        /// This raises ButtonCreateCopyFSReceipt77Click. FSReceipt77 has no merge event, unlike
        /// FSReceipt.
        /// </summary>
        private void OnButtonCreateFSReceipt77Click()
        {
            if (ButtonCreateCopyFSReceipt77Click != null)
                ButtonCreateCopyFSReceipt77Click(this, new EventArgs());
        }
        private void OnButtonOpenFSReceipt77Click()
        {
            if (ButtonOpenFSReceipt77Click != null)
                ButtonOpenFSReceipt77Click(this, new EventArgs());
        }
        private void OnButtonDeleteFSReceipt77Click()
        {
            if (ButtonDeleteFSReceipt77Click != null)
                ButtonDeleteFSReceipt77Click(this, new EventArgs());
        }
        private void OnButtonFSReceipt77Click()
        {
            if (ButtonFSReceipt77Click != null)
                ButtonFSReceipt77Click(this, new EventArgs());
        }

        /// <summary>
        /// This raises ButtonCreateCopyFSExpenseClick, following the same name mapping as the other
        /// Create raisers.
        /// </summary>
        private void OnButtonCreateFSExpenseClick()
        {
            if (ButtonCreateCopyFSExpenseClick != null)
                ButtonCreateCopyFSExpenseClick(this, new EventArgs());
        }
        private void OnButtonOpenFSExpenseClick()
        {
            if (ButtonOpenFSExpenseClick != null)
                ButtonOpenFSExpenseClick(this, new EventArgs());
        }
        private void OnButtonDeleteFSExpenseClick()
        {
            if (ButtonDeleteFSExpenseClick != null)
                ButtonDeleteFSExpenseClick(this, new EventArgs());
        }
        private void OnButtonFSExpenseClick()
        {
            if (ButtonFSExpenseClick != null)
                ButtonFSExpenseClick(this, new EventArgs());
        }
        private void OnButtonMergeFSExpenseWithDtClick()
        {
            if (ButtonMergeFSExpenseWithDtClick != null)
                ButtonMergeFSExpenseWithDtClick(this, new EventArgs());
        }

        /// <summary>
        /// This raiser reloads nothing itself; any refresh of the grids is done by the subscribed
        /// handlers.
        /// </summary>
        private void OnButtonRefreshClick()
        {
            if (ButtonRefreshClick != null)
                ButtonRefreshClick(this, new EventArgs());
        }

        private void OnButtonOpenCSReceiptClick()
        {
            if (ButtonOpenCSReceiptClick != null)
                ButtonOpenCSReceiptClick(this, new EventArgs());
        }
        /// <summary>
        /// This raises ButtonCreateCopyCSReceiptClick. CSReceipt supports multi-selection, so
        /// handlers may read SelectedDocuments instead of SelectedDocument.
        /// </summary>
        private void OnButtonCreateCSReceiptClick()
        {
            if (ButtonCreateCopyCSReceiptClick != null)
                ButtonCreateCopyCSReceiptClick(this, new EventArgs());
        }
        private void OnButtonDeleteCSReceiptClick()
        {
            if (ButtonDeleteCSReceiptClick != null)
                ButtonDeleteCSReceiptClick(this, new EventArgs());
        }
        /// <summary>
        /// The unpool event carries no rows. A handler working on several receipts takes them from
        /// SelectedDocuments, which is filled on this tab.
        /// </summary>
        private void OnButtonUnpoolCSReceiptClick()
        {
            if (ButtonUnpoolCSReceiptClick != null)
                ButtonUnpoolCSReceiptClick(this, new EventArgs());
        }
        private void OnButtonMergeCSReceiptWithDtClick()
        {
            if (ButtonMergeCSReceiptWithDtClick != null)
                ButtonMergeCSReceiptWithDtClick(this, new EventArgs());
        }

        private void OnButtonOpenCSExpenseClick()
        {
            if (ButtonOpenCSExpenseClick != null)
                ButtonOpenCSExpenseClick(this, new EventArgs());
        }
        /// <summary>
        /// This raises ButtonCreateCopyCSExpenseClick. CSExpense has an unpool event but no merge
        /// event among the events declared here.
        /// </summary>
        private void OnButtonCreateCSExpenseClick()
        {
            if (ButtonCreateCopyCSExpenseClick != null)
                ButtonCreateCopyCSExpenseClick(this, new EventArgs());
        }
        private void OnButtonDeleteCSExpenseClick()
        {
            if (ButtonDeleteCSExpenseClick != null)
                ButtonDeleteCSExpenseClick(this, new EventArgs());
        }
        /// <summary>
        /// Like the CSReceipt unpool, the rows to act on come from SelectedDocuments, which
        /// supports multi-selection on this tab.
        /// </summary>
        private void OnButtonUnpoolCSExpenseClick()
        {
            if (ButtonUnpoolCSExpenseClick != null)
                ButtonUnpoolCSExpenseClick(this, new EventArgs());
        }

        /// <summary>
        /// Restricts the listed grids to rows whose Author.ID equals the current user's ID. Only
        /// the grids listed here are changed, and any other grid keeps its filter. When
        /// Context.CurrentUser is null, nothing is applied, so the check box stays checked while
        /// the grids remain unfiltered.
        /// </summary>
        private void CheckEdit_Checked_1(object sender, RoutedEventArgs e)
        {
            if (Context.CurrentUser != null)
            {
                // The ID is formatted inside single quotes, so the filter compares it as text. For
                // example, a user whose ID is 42 gets the filter Author.ID='42'. Each assignment
                // replaces any filter the grid already had rather than combining with it.
                gridSpecifications.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridFormatDT.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridNomenclature.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridExpressDT.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridPurchaseInvoice.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridPurchaseInvoicePT.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridExpenseInvoice.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridFSReceipt.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridFSReceipt77.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridFSExpense.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridCSReceipt.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                gridCSExpense.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);

                // The all-documents grid is filtered last, followed by the call that expands its
                // groups.
                gridAllDocuments.FilterString = string.Format("Author.ID='{0}'", Context.CurrentUser.ID);
                // Every group is expanded again after the filter change, so the rows that still
                // match are shown under their group headers.
                gridAllDocuments.ExpandAllGroups();
            }
        }

        /// <summary>
        /// Clears the filter on the same thirteen grids that the checked handler sets. This needs
        /// no current user, so it runs even when Context.CurrentUser is null. Setting an empty
        /// string also removes any other filter that was on these grids.
        /// </summary>
        private void CheckEdit_Unchecked_1(object sender, RoutedEventArgs e)
        {
            gridSpecifications.FilterString = string.Empty;
            gridFormatDT.FilterString = string.Empty;
            gridNomenclature.FilterString = string.Empty;
            gridExpressDT.FilterString = string.Empty;
            gridPurchaseInvoice.FilterString = string.Empty;
            gridPurchaseInvoicePT.FilterString = string.Empty;
            gridExpenseInvoice.FilterString = string.Empty;
            gridFSReceipt.FilterString = string.Empty;
            gridFSReceipt77.FilterString = string.Empty;
            gridFSExpense.FilterString = string.Empty;
            gridCSReceipt.FilterString = string.Empty;
            gridCSExpense.FilterString = string.Empty;

            // As in the checked handler, the all-documents grid is cleared last and then has its
            // groups expanded.
            gridAllDocuments.FilterString = string.Empty;
            // Groups are expanded again after the filter is removed, so the rows that return
            // appear under expanded groups.
            gridAllDocuments.ExpandAllGroups();
        }
    }
}
