/*
 * These ribbon handlers act on whatever document tab is selected in `tabs`. The compliance sync
 * needs a format DT tab. It suspends that tab's item collection and both grids for the duration of
 * the context call and shows a splash screen meanwhile. The marking and container handlers first
 * look up the editor shown in the inner tab of either a format DT tab or a free-store expense tab,
 * and do nothing when none is found. A separate helper builds a yes/no warning listing product
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Controls;

namespace DALRETRO
{
    public partial class VRibbon : UserControl
    {
        #region Private Methods
        private void bSyncMnrProductComplianceCatalog_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // This type check runs before the feature setting is read, so a wrong tab throws even
            // when the feature is switched off.
            var activeFormatDTTab = tabs.SelectedItem as Components.FormatDTComponents.VFormatDTTabItem;
            if (activeFormatDTTab == null)
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            // When the setting is off, the method returns quietly with no message.
            if (!Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableSyncMnrProductComplianceCSExpense)
                return;

            SaveFocusedElement();

            try
            {
                // The splash is shown only if none is already active, so an outer caller's splash
                // is reused rather than doubled.
                if (!DXSplashScreen.IsActive)
                    DXSplashScreen.Show<LoadingSplashScreen>();

                // Both grids and the items collection are suspended so the changes made by the
                // sync do not each trigger a grid refresh.
                activeFormatDTTab.VFormatDTDocument.vDTProductsEditor.grid.BeginDataUpdate();
                activeFormatDTTab.VFormatDTDocument.vDTAutoEditor.grid.BeginDataUpdate();
                activeFormatDTTab.FormatDT.Items.BeginUpdate();

                Context.SyncMnrProductCompliance(activeFormatDTTab.FormatDT);
            }
            finally
            {
                // The finally block always runs, even when the sync throws (the exception still
                // propagates). The items collection is resumed before the grids, and each grid is
                // refreshed right after its update ends.
                activeFormatDTTab.FormatDT.Items.EndUpdate();
                activeFormatDTTab.VFormatDTDocument.vDTProductsEditor.grid.EndDataUpdate();
                activeFormatDTTab.VFormatDTDocument.vDTProductsEditor.grid.RefreshData();
                activeFormatDTTab.VFormatDTDocument.vDTAutoEditor.grid.EndDataUpdate();
                activeFormatDTTab.VFormatDTDocument.vDTAutoEditor.grid.RefreshData();

                // Closing at ApplicationIdle priority keeps the splash up until the dispatcher has
                // worked through the refresh work queued above.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                    new Action(() =>
                    {
                        if (DXSplashScreen.IsActive)
                            DXSplashScreen.Close();
                    }));
            }
        }

        private MessageBoxResult ShowUnfilledTnvedUnitQtyFieldsWarning(List<string> serialNums)
        {
            // An empty list shows no dialog and counts as "Yes", so callers proceed.
            if (serialNums.Count == 0)
                return MessageBoxResult.Yes;
            
            // Each number gets a leading space and a trailing comma. For example, ["12", "15"]
            // becomes " 12, 15,", and the final comma is then trimmed off.
            var productNums = new System.Text.StringBuilder();
            foreach (var serialNum in serialNums)
                productNums.Append(" " + serialNum + ",");

            // The noun is singular for one number and plural otherwise.
            var productTitle = serialNums.Count == 1 ? "товара" : "товаров";
            var productNumsFormatted = productNums.ToString();
            productNumsFormatted = productNumsFormatted.Substring(0, productNumsFormatted.Length - 1);

            return DXMessageBox.Show($"Для {productTitle} №{productNumsFormatted} не заполнено кол-во в доп. ед. измерения. Продолжить?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }
        
        /// <summary>
        /// The two tab kinds expose their inner tab control differently: `SelectedTabItem` on the
        /// format DT document, and `SelectedItem` cast to `DXTabItem` on the free-store tab. The
        /// result is null when another tab kind or another inner page is selected.
        /// </summary>
        private Components.FormatDTComponents.VMarkingEditor GetActiveMarkingEditor()
        {
            if (tabs.SelectedItem is Components.FormatDTComponents.VFormatDTTabItem formatDTTab)
            {
                var tabItem = formatDTTab.VFormatDTDocument?.tabControl?.SelectedTabItem;
                if (tabItem != null && tabItem.Content is Components.FormatDTComponents.VMarkingEditor)
                    return tabItem.Content as Components.FormatDTComponents.VMarkingEditor;
            }
            else if (tabs.SelectedItem is Components.FreeStoreComponents.VFSExpenseTabItem fsTab)
            {
                var tabContainer = fsTab.VFormatDT?.tabControl?.SelectedItem as DXTabItem;
                if (tabContainer != null && tabContainer.Content is Components.FormatDTComponents.VMarkingEditor)
                    return tabContainer.Content as Components.FormatDTComponents.VMarkingEditor;
            }
            return null;
        }

        private void bSyncMarking_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var markingEditor = GetActiveMarkingEditor();
            // With no marking editor showing, the handler exits without any message.
            if (markingEditor == null)
                return;

            markingEditor.RefreshProductNumberItems();

            // The success message is shown only after the rebuild call returns without throwing.
            DXMessageBox.Show(Window.GetWindow(this), "Строки маркировки успешно пересобраны из спецификации.",
                "Синхронизация", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        
        /// <summary>
        /// Mirrors `GetActiveMarkingEditor`, but matches the containers editor.
        /// </summary>
        private Components.FormatDTComponents.VContainersEditor GetActiveContainersEditor()
        {
            if (tabs.SelectedItem is Components.FormatDTComponents.VFormatDTTabItem formatDTTab)
            {
                var tabItem = formatDTTab.VFormatDTDocument?.tabControl?.SelectedTabItem;
                if (tabItem != null && tabItem.Content is Components.FormatDTComponents.VContainersEditor)
                    return tabItem.Content as Components.FormatDTComponents.VContainersEditor;
            }
            else if (tabs.SelectedItem is Components.FreeStoreComponents.VFSExpenseTabItem fsTab)
            {
                var tabContainer = fsTab.VFormatDT?.tabControl?.SelectedItem as DXTabItem;
                if (tabContainer != null && tabContainer.Content is Components.FormatDTComponents.VContainersEditor)
                    return tabContainer.Content as Components.FormatDTComponents.VContainersEditor;
            }
            return null;
        }

        private void bRefreshContainers_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var containersEditor = GetActiveContainersEditor();
            // If no containers editor is showing, the null-conditional call makes this a silent
            // no-op.
            containersEditor?.RefreshRows();
        }
        #endregion
    }
}
