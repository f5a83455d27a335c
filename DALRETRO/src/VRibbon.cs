/*
 * Controls which ribbon and backstage commands are available for the document workspace.
 * RefreshButtonRights sets the baseline availability from installed components and licence flags.
 * When the backstage opens, every per-document save and delete entry is hidden, and only the pair
 * for the selected document tab is shown again, with save limited by the read-only state and
 * licence operations. The same handler loads the updates history in the background and picks the
 * backstage tab, with later checks overriding earlier ones. Closing the backstage while no
 * document tab is open reopens it.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.ExpressionEditor;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.Components;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.Domain.Enum;
using DALRETRO.Info;
using Sector.Account;
using MessageBox = DevExpress.Xpf.Core.DXMessageBox;
namespace DALRETRO;

public partial class VRibbon : UserControl
{
    /// <summary>
    ///     Установка прав доступа к кнопкам рибона
    /// </summary>
    public void RefreshButtonRights()
    {
        // Running the declaration module needs both the installed component and the DALRETRO licence
        // flag. Either one missing disables the button.
        bExecDT.IsEnabled = Context.DSectorTSInstalled() && LicContext.LicenseData.IsAllowDALRETRO;
        // Cost calculation needs its component installed (queried with false) and update rights on
        // FormatDT; either check failing disables it.
        bExecCostCalc.IsEnabled = Context.CostCalcInstalled(false) && Context.AllowLic(LicItem.FormatDT, LicOper.Update);
        // Opening a file needs read rights on Spec, while saving to a file needs update rights on
        // the same item.
        biOpenFile.IsEnabled = Context.AllowLic(LicItem.Spec, LicOper.Read);
        biSaveFile.IsEnabled = Context.AllowLic(LicItem.Spec, LicOper.Update);
        // These enabled states are the baseline the backstage handler starts from. That handler
        // sets save entries afresh but can only narrow delete entries, so a delete entry disabled
        // there stays disabled until this method runs again.
        biSaveSpec.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        biDeleteSpec.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        biSaveFormatDT.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        biDeleteFormatDT.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        biSaveGoodsTS.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        biDeleteGoodsTS.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        biSaveNomenclature.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        biDeleteNomenclature.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        biSaveExpressDT.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        biDeleteExpressDT.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        // Invoice and store documents depend on the SS licence flag rather than DALRETRO.
        biSavePurchaseInvoice.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biDeletePurchaseInvoice.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biSavePurchaseInvoicePT.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biDeletePurchaseInvoicePT.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biSaveExpenseInvoice.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biDeleteExpenseInvoice.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biSaveFSReceipt.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biDeleteFSReceipt.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biSaveFSExpense.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biDeleteFSExpense.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biSaveCSReceipt.IsEnabled = LicContext.LicenseData.IsAllowSS;
        biDeleteCSReceipt.IsEnabled = LicContext.LicenseData.IsAllowSS;
        // VskladGTD save and delete follow the CC flag, unlike the SS-gated store documents above.
        biSaveVskladGTD.IsEnabled = LicContext.LicenseData.IsAllowCC;
        biDeleteVskladGTD.IsEnabled = LicContext.LicenseData.IsAllowCC;
        bProductInfo.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        bNomenclature.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
        // Creating new items needs the All operation on the Program item, whereas configuration is
        // enabled whatever the licence.
        vCreate.IsEnabled = Context.AllowLic(LicItem.Program, LicOper.All);
        vConfiguration.IsEnabled = true;
    }

    /// <summary>
    ///     Обновление информации о пользователе
    /// </summary>
    public void UpdateUserInfo()
    {
        // The name is read from Context.CurrentUser on each call, so this must be called again
        // whenever the current user changes.
        statusUser.Content = Context.CurrentUser.Name;
    }

    /// <summary>
    /// Событие открытия бекстейджа
    /// </summary>
    private void ribbon_BackstageOpened(object sender, EventArgs e)
    {
        // Start from a blank state. Every per-document save and delete entry, Close, the
        // separator, save-to-file and the properties tab are hidden. The branch below that matches
        // the selected tab shows only what applies to it.
        biSaveSpec.Visibility = Visibility.Collapsed;
        biSaveFormatDT.Visibility = Visibility.Collapsed;
        biSaveGoodsTS.Visibility = Visibility.Collapsed;
        biSaveNomenclature.Visibility = Visibility.Collapsed;
        biSaveExpressDT.Visibility = Visibility.Collapsed;
        biSavePurchaseInvoice.Visibility = Visibility.Collapsed;
        biSavePurchaseInvoicePT.Visibility = Visibility.Collapsed;
        biSaveExpenseInvoice.Visibility = Visibility.Collapsed;
        biSaveFSReceipt.Visibility = Visibility.Collapsed;
        biSaveFSExpense.Visibility = Visibility.Collapsed;
        biSaveCSReceipt.Visibility = Visibility.Collapsed;
        biSaveVskladGTD.Visibility = Visibility.Collapsed;

        biDeleteSpec.Visibility = Visibility.Collapsed;
        biDeleteFormatDT.Visibility = Visibility.Collapsed;
        biDeleteGoodsTS.Visibility = Visibility.Collapsed;
        biDeleteNomenclature.Visibility = Visibility.Collapsed;
        biDeleteExpressDT.Visibility = Visibility.Collapsed;
        biDeletePurchaseInvoice.Visibility = Visibility.Collapsed;
        biDeletePurchaseInvoicePT.Visibility = Visibility.Collapsed;
        biDeleteExpenseInvoice.Visibility = Visibility.Collapsed;
        biDeleteFSReceipt.Visibility = Visibility.Collapsed;
        biDeleteFSExpense.Visibility = Visibility.Collapsed;
        biDeleteCSReceipt.Visibility = Visibility.Collapsed;
        biDeleteVskladGTD.Visibility = Visibility.Collapsed;
        biClose.Visibility = Visibility.Collapsed;
        biSaveFile.Visibility = Visibility.Collapsed;
        backstageSeparator.Visibility = Visibility.Collapsed;
        menuTabItemProperty.Visibility = Visibility.Collapsed;

        // The history is fetched on a pool thread and the handler does not wait for it, so the
        // updates page can fill in after the backstage is already shown.
        Task.Run(async () =>
        {
            try
            {
                var html = await Context.GetUpdatesHistoryHTML();
                // The web browser control must be driven from the UI thread, so navigation is
                // marshalled through the dispatcher. Invoke runs synchronously, so any error it
                // raises also ends in the empty catch.
                App.Current.Dispatcher.Invoke(() => 
                    vUpdates.webBrowser.NavigateToString(html)
                );
            }
            catch (Exception)
            {
            } //Без обработки исключений. В случае исключений ничего не делаем
        }
        );

        // The first tab choice is the updates history when Context says it should be shown,
        // otherwise Create. A selected document tab or an administrator user replaces this choice
        // further down.
        var isNeedShow = Context.IsNeedShowUpdatesHistory();
        if (LicContext.LicenseData.LicenseType == LicenseType.LimitLicense)
        {
            if(isNeedShow)
                mainMenu.SelectedTab = menuTabItemUpdates;
            else
                mainMenu.SelectedTab = menuTabItemCreate;
        }
        else
        {
            if(isNeedShow)
                mainMenu.SelectedTab = menuTabItemUpdates;
            else
                mainMenu.SelectedTab = menuTabItemCreate;
        }

        // The property panel defaults to the specification grid, and only the VskladGTD branch
        // swaps in its own grid. These two lines undo that swap from an earlier opening.
        vPropertyDocument.gridSpec.Visibility = Visibility.Visible;
        vPropertyDocument.grdiVsklad.Visibility = Visibility.Collapsed;
        // Type pattern matching on the selected tab picks at most one branch. With no tab, or a
        // tab of another type, every document entry stays hidden and the tab chosen above stands.
        if (tabs.SelectedItem is VSpecificationTabItem item_spec)
        {
            biSaveSpec.Visibility = Visibility.Visible;
            // Save is enabled only when the workspace is not read-only and the licence allows
            // updating SpecData. For example, isReadOnly false with the update denied gives
            // disabled. This overwrites whatever RefreshButtonRights set.
            biSaveSpec.IsEnabled = !isReadOnly;
            if (biSaveSpec.IsEnabled)
                biSaveSpec.IsEnabled = Context.AllowLic(LicItem.SpecData, LicOper.Update);
            biDeleteSpec.Visibility = Visibility.Visible;
            // Delete is only narrowed here. If it is already disabled it stays so; otherwise Spec
            // delete rights decide.
            if (biDeleteSpec.IsEnabled)
                biDeleteSpec.IsEnabled = Context.AllowLic(LicItem.Spec, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            // The properties view is given the selected tab's document and brought forward,
            // replacing the updates or Create tab chosen earlier.
            vPropertyDocument.SetDocument(item_spec.Specification);
            mainMenu.SelectedTab = menuTabItemProperty;
        }
        else if (tabs.SelectedItem is VFormatDTTabItem item_fmtDT)
        {
            // This branch and every later one check FormatDT rights for both save and delete,
            // whatever the document type. Only the specification branch uses Spec and SpecData.
            biSaveFormatDT.Visibility = Visibility.Visible;
            biSaveFormatDT.IsEnabled = !isReadOnly;
            if (biSaveFormatDT.IsEnabled)
                biSaveFormatDT.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeleteFormatDT.Visibility = Visibility.Visible;
            if (biDeleteFormatDT.IsEnabled)
                biDeleteFormatDT.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_fmtDT.FormatDT);
            mainMenu.SelectedTab = menuTabItemProperty;
        }
        else if (tabs.SelectedItem is VGoodsTSTabItem item_goodsTS)
        {
            // The same read-only and licence rule as the specification branch applies, with the
            // goods document passed to the properties view.
            biSaveGoodsTS.Visibility = Visibility.Visible;
            biSaveGoodsTS.IsEnabled = !isReadOnly;
            if (biSaveGoodsTS.IsEnabled)
                biSaveGoodsTS.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeleteGoodsTS.Visibility = Visibility.Visible;
            if (biDeleteGoodsTS.IsEnabled)
                biDeleteGoodsTS.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_goodsTS.GoodsTS);
            mainMenu.SelectedTab = menuTabItemProperty;
        }
        else if (tabs.SelectedItem is VNomenclatureTabItem item_nomenclature)
        {
            biSaveNomenclature.Visibility = Visibility.Visible;
            biSaveNomenclature.IsEnabled = !isReadOnly;
            if (biSaveNomenclature.IsEnabled)
                biSaveNomenclature.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeleteNomenclature.Visibility = Visibility.Visible;
            if (biDeleteNomenclature.IsEnabled)
                biDeleteNomenclature.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_nomenclature.Nomenclature);
            mainMenu.SelectedTab = menuTabItemProperty;
        }
        else if (tabs.SelectedItem is VExpressDTTabItem item_expressDT)
        {
            biSaveExpressDT.Visibility = Visibility.Visible;
            biSaveExpressDT.IsEnabled = !isReadOnly;
            if (biSaveExpressDT.IsEnabled)
                biSaveExpressDT.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeleteExpressDT.Visibility = Visibility.Visible;
            if (biDeleteExpressDT.IsEnabled)
                biDeleteExpressDT.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_expressDT.ExpressDT);
            mainMenu.SelectedTab = menuTabItemProperty;
        }
        else if (tabs.SelectedItem is VPurchaseInvoiceTabItem item_purchaseInvoice)
        {
            // Invoices are gated by IsAllowSS in RefreshButtonRights, and in addition by FormatDT
            // update and delete rights here.
            biSavePurchaseInvoice.Visibility = Visibility.Visible;
            biSavePurchaseInvoice.IsEnabled = !isReadOnly;
            if (biSavePurchaseInvoice.IsEnabled)
                biSavePurchaseInvoice.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeletePurchaseInvoice.Visibility = Visibility.Visible;
            if (biDeletePurchaseInvoice.IsEnabled)
                biDeletePurchaseInvoice.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_purchaseInvoice.PurchaseInvoice);
            mainMenu.SelectedTab = menuTabItemProperty;
        }
        else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem item_purchaseInvoicePT)
        {
            biSavePurchaseInvoicePT.Visibility = Visibility.Visible;
            biSavePurchaseInvoicePT.IsEnabled = !isReadOnly;
            if (biSavePurchaseInvoicePT.IsEnabled)
                biSavePurchaseInvoicePT.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeletePurchaseInvoicePT.Visibility = Visibility.Visible;
            if (biDeletePurchaseInvoicePT.IsEnabled)
                biDeletePurchaseInvoicePT.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_purchaseInvoicePT.PurchaseInvoicePT);
            mainMenu.SelectedTab = menuTabItemProperty;
        }
        else if (tabs.SelectedItem is VExpenseInvoiceTabItem item_ExpenseInvoice)
        {
            biSaveExpenseInvoice.Visibility = Visibility.Visible;
            biSaveExpenseInvoice.IsEnabled = !isReadOnly;
            if (biSaveExpenseInvoice.IsEnabled)
                biSaveExpenseInvoice.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeleteExpenseInvoice.Visibility = Visibility.Visible;
            if (biDeleteExpenseInvoice.IsEnabled)
                biDeleteExpenseInvoice.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_ExpenseInvoice.ExpenseInvoice);
            mainMenu.SelectedTab = menuTabItemProperty;
        }
        else if (tabs.SelectedItem is VFSReceiptTabItem item_FSReceipt)
        {
            // Store receipts follow the same save and delete rules as the invoices above.
            biSaveFSReceipt.Visibility = Visibility.Visible;
            biSaveFSReceipt.IsEnabled = !isReadOnly;
            if (biSaveFSReceipt.IsEnabled)
                biSaveFSReceipt.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeleteFSReceipt.Visibility = Visibility.Visible;
            if (biDeleteFSReceipt.IsEnabled)
                biDeleteFSReceipt.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_FSReceipt.FSReceipt);
            mainMenu.SelectedTab = menuTabItemProperty;
        }
        else if (tabs.SelectedItem is VFSExpenseTabItem item_FSExpense)
        {
            // Only delete is checked in this branch. Save is made visible with the enabled state
            // it already had.
            biSaveFSExpense.Visibility = Visibility.Visible;
            biDeleteFSExpense.Visibility = Visibility.Visible;
            if (biDeleteFSExpense.IsEnabled)
                biDeleteFSExpense.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_FSExpense.FSExpense);
            mainMenu.SelectedTab = menuTabItemProperty;
        }

        else if (tabs.SelectedItem is VCSReceiptTabItem item_CSReceipt)
        {
            biSaveCSReceipt.Visibility = Visibility.Visible;
            biSaveCSReceipt.IsEnabled = !isReadOnly;
            if (biSaveCSReceipt.IsEnabled)
                biSaveCSReceipt.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeleteCSReceipt.Visibility = Visibility.Visible;
            if (biDeleteCSReceipt.IsEnabled)
                biDeleteCSReceipt.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_CSReceipt.CSReceipt);
            mainMenu.SelectedTab = menuTabItemProperty;
        }

        else if (tabs.SelectedItem is VskladGTDTabItem item_VskladGTD)
        {
            // VskladGTD documents use the second property grid, so the specification grid made
            // visible above is hidden again.
            vPropertyDocument.gridSpec.Visibility = Visibility.Collapsed;
            vPropertyDocument.grdiVsklad.Visibility = Visibility.Visible;
            biSaveVskladGTD.Visibility = Visibility.Visible;
            biSaveVskladGTD.IsEnabled = !isReadOnly;
            if (biSaveVskladGTD.IsEnabled)
                biSaveVskladGTD.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Update);
            biDeleteVskladGTD.Visibility = Visibility.Visible;
            if (biDeleteVskladGTD.IsEnabled)
                biDeleteVskladGTD.IsEnabled = Context.AllowLic(LicItem.FormatDT, LicOper.Delete);
            biClose.Visibility = Visibility.Visible;
            backstageSeparator.Visibility = Visibility.Visible;
            biSaveFile.Visibility = Visibility.Visible;
            menuTabItemProperty.Visibility = Visibility.Visible;
            vPropertyDocument.SetDocument(item_VskladGTD.VskladGTD);
            mainMenu.SelectedTab = menuTabItemProperty;
        }

        // This check runs last, so an administrator always lands on Configuration, even when a
        // document tab brought the properties tab forward.
        if (Context.CurrentUser.IsAdmin())
                mainMenu.SelectedTab = menuTabItemConfiguration;
    }

    /// <summary>
    /// Событие закрытия бекстейджа
    /// </summary>
    private void ribbon_BackstageClosed(object sender, EventArgs e)
    {
        // When no document tabs are open, closing the backstage reopens the main menu at once, so
        // the backstage stays up until a document is opened.
        if (tabs.Items.Count == 0)
            mainMenu.IsOpen = true;
    }
}
