/*
 * Shows the user's special-procedure settings in a WPF panel and writes each change back to the
 * shared SpecialProcedures settings object, saving it right away. Bind fills and wires the
 * document-code editor once. Reload copies every stored flag into its checkbox or radio button,
 * then picks the current store, order number and monthly day through
 * SwitchSelectedFreeStoreParametres and PopulateMonthlyRecurrenceComboBox. Most change handlers
 * follow one pattern: return early while isReloading is set, copy the control's state into
 * Context.SessionManager.UserSettingsManager.SpecialProcedures, then call Save(false). The
 * isReloading flag is what stops Reload's own control updates from being saved back as if the user
 * had made them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DALRETRO.AppServices;
using DALRETRO.AppServices.SessionManagers;
using DALRETRO.CommonControls;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Settings;
using DALRETRO.Spr;
using DevExpress.Xpf.Editors;

namespace DALRETRO.UserConfiguration
{
    /// <summary>
    /// Interaction logic for VSpecialProcedures.xaml
    /// </summary>
    public partial class VSpecialProcedures : UserControl
    {
        /// <summary>
        /// Holds the day options from the latest PopulateMonthlyRecurrenceComboBox call. Each
        /// Reload replaces the list, and the same list is the combo box's ItemsSource.
        /// </summary>
        private List<MonthlyRecurrenceOption> monthlyRecurrenceOptions;
        /// <summary>
        /// Set only for the length of Reload. Guarded handlers check it, so values that Reload
        /// assigns to controls are not saved straight back to the settings.
        /// </summary>
        private bool isReloading;

        public VSpecialProcedures()
        {
            // Creates the controls declared in the XAML. Bind and Reload use them, so both must
            // run after this constructor.
            InitializeComponent();

            
        }

        /// <summary>
        /// Fills the document-code editor from the ordered catalog and selects the stored code. It
        /// is kept apart from Reload, which never touches this editor.
        /// </summary>
        public void Bind()
        {
            vDocumentCodeForG44.ItemsSource = Context.SessionManager.Catalogs.DocumentCodeCatalog.GetAllOrdered();
            vDocumentCodeForG44.EditValue = Context.SessionManager.UserSettingsManager.SpecialProcedures.DocCodePTGoodiesInG44;
            // The handler is attached after EditValue is assigned, so loading the stored value
            // does not trigger a save. Because of this order, VDocumentCodeForG44_EditValueChanged
            // can leave out the isReloading check.
            vDocumentCodeForG44.EditValueChanged += VDocumentCodeForG44_EditValueChanged;
        }

        /// <summary>
        /// Opens the free stores window as a modal child of the ribbon window. ShowDialog blocks
        /// until that window closes.
        /// </summary>
        private void BFreeStores_Click(object sender, RoutedEventArgs e)
        {
            var freeStoresWindow = new FreeStoresWindow
            {
                Owner = App.RibbonWindow
            };
            freeStoresWindow.ShowDialog();

            // Stores may have been added or removed in the dialog, so the whole panel is read
            // again. That includes reloading the store catalog and checking that the saved store
            // still exists.
            Reload();
        }

        /// <summary>
        /// Copies the current settings into the controls. It sets isReloading so the Checked and
        /// SelectedIndexChanged handlers ignore the changes made here, and it does not call Save
        /// itself.
        /// </summary>
        public void Reload()
        {
            // The guard must be set before any IsChecked assignment, because each assignment can
            // raise a handler that would otherwise save.
            isReloading = true;

            try
            {
                // Despite its name, this local is the whole SpecialProcedures settings object, and
                // every line below reads from it.
                var freeStoreMenuAccess = Context.SessionManager.UserSettingsManager.SpecialProcedures;
                
                chkNotVisibleTasksSpecialProcedures.IsChecked = freeStoreMenuAccess.NotVisibleTasksSpecialProcedures;
                chkAllowCreateDocsOtherStores.IsChecked = freeStoreMenuAccess.AllowCreateDocsOtherStores;
                // This checkbox shows the inverse of IsFSRequiredNumDT. When a DT number is
                // required, the box is unchecked, and chkAllowPickNumDT_Checked inverts the value
                // again when saving.
                chkAllowPickNumDT.IsChecked = !freeStoreMenuAccess.IsFSRequiredNumDT;
                chkFSReceiptQtyFromG31.IsChecked = freeStoreMenuAccess.FSReceiptQtyFromG31;
                chkFSIMP60WithoutG31_11.IsChecked = freeStoreMenuAccess.FSIMP60WithoutG31_11;
                // Both radio buttons come from one boolean, so exactly one of them ends up
                // checked. For example, FSOperationTypeIsBuild false checks Recycling and unchecks
                // Building.
                rbFSOperationTypeBuilding.IsChecked = freeStoreMenuAccess.FSOperationTypeIsBuild;
                rbFSOperationTypeRecycling.IsChecked = !freeStoreMenuAccess.FSOperationTypeIsBuild;
                chkFSIdentifierAllowAssignArticle.IsChecked = freeStoreMenuAccess.FSIdentifierAllowAssignArticle;
                chkFSIdentifierAllowAssignEngineId.IsChecked = freeStoreMenuAccess.FSIdentifierAllowAssignEngineId;
                chkFSReceiptProcedureEXP77EXP78WithoutG31_11.IsChecked = freeStoreMenuAccess.FSReceiptProcedureEXP77EXP78WithoutG31_11;
                chkFSReceiptProcedureEXP77EXP78QtyWithoutG31_11.IsChecked = freeStoreMenuAccess.FSReceiptProcedureEXP77EXP78QtyWithoutG31_11;
                chkFSSelectReceiptsOnCurrentDate.IsChecked = freeStoreMenuAccess.FSSelectReceiptsOnCurrentDate;
                chkFSExpensePutPTGoodiesInG44.IsChecked = freeStoreMenuAccess.FSExpenseExportPTProductsAsDocsG44;
                chkFSReceiptCheckIdentifierByEnsTruCatalog.IsChecked = freeStoreMenuAccess.FSReceiptCheckIdentifierByEnsTruCatalog;
                chkFSExpenseMultiplyByFormatDtProductQty.IsChecked = freeStoreMenuAccess.FSExpenseMultiplyByFormatDtProductQty;
                chkFSIdentificationStatementOnlyIm77Im78Procedures.IsChecked = freeStoreMenuAccess.FSIdentificationStatementOnlyIm77Im78Procedures;
                chkFSReceiptEnableFillIdentificatorsSTZ.IsChecked = freeStoreMenuAccess.FSReceiptEnableFillIdentificatorsSTZ;
                chkEK10Graph40WriteOffDetailsEnabled.IsChecked = freeStoreMenuAccess.EK10Graph40WriteOffDetailsEnabled;
                chkIncludeCommercialToReport.IsChecked = freeStoreMenuAccess.IncludeCommercialNameToReport;
                chkIncludeCharacteristicsToReport.IsChecked = freeStoreMenuAccess.IncludeCharacteristicsToReport;
                chkIncludeEquipmentToReport.IsChecked = freeStoreMenuAccess.IncludeEquipmentToReport;
                chkIncludeIdentifierToImek78Report.IsChecked = freeStoreMenuAccess.IncludeIdentifierToImek78Report;
                chkFSIncludeZeroRemainsToImek78Report.IsChecked = freeStoreMenuAccess.FSIncludeZeroRemainsToImek78Report;
                chkAllowPoolStackSameInvoiceProductsAsSingleRegistryItem.IsChecked = freeStoreMenuAccess.AllowPoolStackSameInvoiceProductsAsSingleRegistryItem;
                chkIncludeCommercialToIdentificationReport.IsChecked = freeStoreMenuAccess.IncludeCommercialToIdentificationReport;
                chkIncludeCharacteristicsToIdentificationReport.IsChecked = freeStoreMenuAccess.IncludeCharacteristicsToIdentificationReport;
                chkIncludeIdentifierG31InCSReports.IsChecked = freeStoreMenuAccess.IncludeIdentifierG31InCSReports;
                chkUsePackCountInsteadOfQtyTranspInCustomsStore.IsChecked = freeStoreMenuAccess.UsePackCountInsteadOfQtyTranspInCustomsStore;
                chkEnableReserveInCSExpense.IsChecked = freeStoreMenuAccess.EnableReserveInCSExpense;
                chkEnablePickUpDtInCSExpense.IsChecked = freeStoreMenuAccess.EnablePickUpDtInCSExpense;
                chkIgnoreDtWithIm70ProcedureInCSExpense.IsChecked = freeStoreMenuAccess.IgnoreDtWithIm70ProcedureInCSExpense;
                chkSplitIdentificationReportByFormatDtProduct.IsChecked = freeStoreMenuAccess.SplitIdentificationReportByFormatDtProduct;
                chkEnableMonthlyNotificationOnExpiringProductsReport.IsChecked = freeStoreMenuAccess.EnableMonthlyNotificationOnExpiringProductsReport;
                chkEnableSplitByProductsCountCSExpense.IsChecked = freeStoreMenuAccess.EnableSplitByProductsCountCSExpense;
                chkEnableSplitByConsignorAndCurrencyCSExpense.IsChecked = freeStoreMenuAccess.EnableSplitByConsignorAndCurrencyCSExpense;
                chkEnableSyncMnrProductComplianceCSExpense.IsChecked = freeStoreMenuAccess.EnableSyncMnrProductComplianceCSExpense;
                chkRoundWeightsByTwoDigitsInRecalcCSExpense.IsChecked = freeStoreMenuAccess.RoundWeightsByTwoDigitsInRecalcCSExpense;
                chkFSAutoRepairRemainsGaps.IsChecked = freeStoreMenuAccess.FSAutoRepairRemainsGaps;
                chkMergeSameDimensionProductsInCSExpense.IsChecked = freeStoreMenuAccess.MergeSameDimensionProductsInCSExpense;
                chkCSFilterExpensesByEndDateOrderReport.IsChecked = freeStoreMenuAccess.CSFilterExpensesByEndDateOrderReport;
                chkWrittenOffGoodsReturnResolve.IsChecked = freeStoreMenuAccess.WrittenOffGoodsReturnResolve;
                chkFSAllowAnyProcedureIdentifiersDuplicationInImek78Report.IsChecked = freeStoreMenuAccess.FSAllowAnyProcedureIdentifiersDuplicationInImek78Report;
                chkIsFSIdentifierContainsCyrillic.IsChecked = freeStoreMenuAccess.IsFSIdentifierContainsCyrillic;

                // Runs after the checkboxes and while the guard is still set. It can change
                // CurrentStore and CurrentOrderNumber, and the combo-box handlers must not save
                // these as user picks.
                SwitchSelectedFreeStoreParametres(freeStoreMenuAccess);

                // Rebuilds the day list each time and selects the stored day. It runs inside the
                // guard, so a fallback selection is not saved.
                PopulateMonthlyRecurrenceComboBox();
            }
            finally
            {
                // Resetting in finally means an exception while loading cannot leave isReloading
                // stuck at true. If it did, every guarded handler would stop saving for good.
                isReloading = false;
            }
        }

        /// <summary>
        /// Reconciles the stored store and order number with the freshly loaded catalog, then fills
        /// both combo boxes. It fixes stale IDs in the settings object in memory but does not save
        /// them. Callers are expected to hold the isReloading guard.
        /// </summary>
        private void SwitchSelectedFreeStoreParametres(SpecialProcedures specialProcedures)
        {
            // The catalog is reloaded first so that stores changed in the free stores dialog are
            // seen before the stored ID is matched.
            Context.SessionManager.Catalogs.FreeStores.Reload();

            var freeStores = Context.SessionManager.Catalogs.FreeStores.GetFreeStores();

            // With no stores at all, both stored values and both combo boxes are cleared and the
            // method ends. This keeps First() further down from throwing on an empty sequence.
            if (!freeStores.Any())
            {
                specialProcedures.CurrentStore = null;
                specialProcedures.CurrentOrderNumber = null;
                cbCurrentStore.ItemsSource = null;
                cbCurrentStore.SelectedItem = null;
                cbCurrentOrderNnumber.ItemsSource = null;
                cbCurrentOrderNnumber.SelectedItem = null;
                return;
            }

            var freeStore = default(FreeStore);

            // CurrentStore is nullable, so Value is read only after the null check. A stored ID
            // not found in the catalog leaves freeStore null.
            if (specialProcedures.CurrentStore != null)
            {
                freeStore = freeStores.FirstOrDefault(fs => fs.ID == specialProcedures.CurrentStore.Value);
            }

            if (freeStore == null)
            {
                freeStore = freeStores.First();
            }

            // The order list belongs to the chosen store. After a fallback, it is the new store's
            // list that is searched for the old order number.
            var orderNumbers = freeStore.GetOrderNumbers();

            var orderNumber = default(string);

            // The stored order number survives only if the chosen store still lists it. Otherwise
            // orderNumber stays null. For example, "A" against the list ["B","C"] gives null.
            if (specialProcedures.CurrentOrderNumber != null)
            {
                orderNumber = orderNumbers.FirstOrDefault(n => n == specialProcedures.CurrentOrderNumber);
            }

            // These lines overwrite the settings with what was actually resolved, so the object in
            // memory matches the combo boxes even though nothing is saved here.
            specialProcedures.CurrentStore = freeStore.ID;
            specialProcedures.CurrentOrderNumber = orderNumber;

            cbCurrentStore.ItemsSource = freeStores;
            cbCurrentStore.SelectedItem = freeStore;
            cbCurrentOrderNnumber.ItemsSource = orderNumbers;
            cbCurrentOrderNnumber.SelectedItem = orderNumber;

            // Clearing SelectedItem alone may leave the editor's text showing. Setting EditValue
            // to null also clears the visible value when no order number matched.
            if (orderNumber == null)
            {
                cbCurrentOrderNnumber.EditValue = null;
            }
        }

        /// <summary>
        /// Builds a fixed set of five options with DayValue 1 to 5, binds it, and selects the
        /// option that matches the stored MonthlyRecurrenceOption.
        /// </summary>
        private void PopulateMonthlyRecurrenceComboBox()
        {
            // Each option pairs a display text with its DayValue. The DayValues are all different,
            // which is what lets SingleOrDefault below work without throwing.
            monthlyRecurrenceOptions = new List<MonthlyRecurrenceOption>
        {
            new MonthlyRecurrenceOption { DisplayText = "1-е число месяца", DayValue = 1 },
            new MonthlyRecurrenceOption { DisplayText = "2-е число месяца", DayValue = 2 },
            new MonthlyRecurrenceOption { DisplayText = "3-е число месяца", DayValue = 3 },
            new MonthlyRecurrenceOption { DisplayText = "4-е число месяца", DayValue = 4 },
            new MonthlyRecurrenceOption { DisplayText = "5-е число месяца", DayValue = 5 }
        };

            cbMonthlyRecurrenceOptions.ItemsSource = monthlyRecurrenceOptions;

            var recurringOption = Context.SessionManager.UserSettingsManager.SpecialProcedures.MonthlyRecurrenceOption;

            if (recurringOption != null)
            {
                // A stored day outside 1–5 falls back to the first option. For example, a stored 9
                // finds no match, so the day-1 option is shown, while the stored 9 stays unchanged
                // because this runs during Reload.
                cbMonthlyRecurrenceOptions.SelectedItem = monthlyRecurrenceOptions.SingleOrDefault(x => x.DayValue == recurringOption) ?? monthlyRecurrenceOptions[0];
            }
            else
            {
                // With no stored day, the first option is shown. The stored value stays null until
                // the user picks a day or turns on the monthly notification.
                cbMonthlyRecurrenceOptions.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Saves the user's store choice. Changing the store makes the old order number
        /// meaningless, so the order list is replaced with the new store's list and the stored
        /// order number is reset.
        /// </summary>
        private void CbCurrentStore_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            var freeStore = cbCurrentStore.SelectedItem as FreeStore;

            // A null or non-FreeStore selection clears only the store ID. The order number and its
            // combo box are left as they were.
            if (freeStore == null)
            {
                Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore = null;
            }
            else
            {
                // The order combo box is emptied before its ItemsSource is swapped, so the old
                // selection is not carried over into the new store's list.
                cbCurrentOrderNnumber.SelectedItem = null;
                cbCurrentOrderNnumber.ItemsSource = null;
                cbCurrentOrderNnumber.EditValue = null;
                
                Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore = freeStore.ID;
                cbCurrentOrderNnumber.ItemsSource = freeStore.GetOrderNumbers();
                cbCurrentOrderNnumber.SelectedItem = null;
                // The reset order number is written as an empty string, while
                // SwitchSelectedFreeStoreParametres writes null when nothing matches. Both forms
                // can therefore appear in the settings.
                Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentOrderNumber = "";
            }

            // Saves in both branches, so even clearing the store is kept.
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Delete clears the store. Unlike the selection handler, this one also clears the order
        /// list and order number, and it saves straight away without checking isReloading.
        /// </summary>
        private void CbCurrentStore_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                cbCurrentStore.SelectedItem = null;
                Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore = null;
                cbCurrentOrderNnumber.ItemsSource = null;
                cbCurrentOrderNnumber.SelectedItem = null;
                Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentOrderNumber = "";
                Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
            }
        }

        /// <summary>
        /// Template for the checkbox handlers that follow. IsChecked is a nullable bool, and
        /// comparing it with true turns both false and the indeterminate null into false before it
        /// is stored.
        /// </summary>
        private void ChkNotVisibleTasksSpecialProcedures_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.NotVisibleTasksSpecialProcedures = chkNotVisibleTasksSpecialProcedures.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Same pattern: ignore changes made by Reload, otherwise store the checkbox state and
        /// save.
        /// </summary>
        private void ChkAllowCreateDocsOtherStores_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.AllowCreateDocsOtherStores = chkAllowCreateDocsOtherStores.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Saves the picked order number. A cleared selection, or any item that is not a string, is
        /// stored as an empty string.
        /// </summary>
        private void cbCurrentOrderNnumber_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            var orderNumber = cbCurrentOrderNnumber.SelectedItem as string ?? "";

            Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentOrderNumber = orderNumber;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Delete clears the order number only. The store and the order list are left in place, so
        /// the user can pick another number from the same store.
        /// </summary>
        private void cbCurrentOrderNnumber_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                cbCurrentOrderNnumber.SelectedItem = null;
                Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentOrderNumber = "";
                Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
            }
        }


        /// <summary>
        /// Works in reverse of its checkbox. A checked box means a DT number is not required, which
        /// matches the inversion in Reload.
        /// </summary>
        private void chkAllowPickNumDT_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            // For example, box checked stores IsFSRequiredNumDT = false, and box unchecked or
            // indeterminate stores true.
            Context.SessionManager.UserSettingsManager.SpecialProcedures.IsFSRequiredNumDT = !(chkAllowPickNumDT.IsChecked == true);
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Same guarded save pattern, for the receipt-quantity flag.
        /// </summary>
        private void chkFSReceiptQtyFromG31_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptQtyFromG31 = chkFSReceiptQtyFromG31.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSIMP60WithoutG31_11_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSIMP60WithoutG31_11 = chkFSIMP60WithoutG31_11.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Reads only the Building radio button, so the same handler works whichever of the pair
        /// raised the event. Because the two are mutually exclusive, Building checked means a build
        /// operation and anything else means recycling.
        /// </summary>
        private void rbFSOperationTypeText_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSOperationTypeIsBuild = rbFSOperationTypeBuilding.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkchkFSIdentifierAllowAssignArticle_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSIdentifierAllowAssignArticle = chkFSIdentifierAllowAssignArticle.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSIdentifierAllowAssignEngineId_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSIdentifierAllowAssignEngineId = chkFSIdentifierAllowAssignEngineId.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSReceiptProcedureEXP77EXP78WithoutG31_11_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptProcedureEXP77EXP78WithoutG31_11 = chkFSReceiptProcedureEXP77EXP78WithoutG31_11.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSReceiptProcedureEXP77EXP78QtyWithoutG31_11_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptProcedureEXP77EXP78QtyWithoutG31_11 = chkFSReceiptProcedureEXP77EXP78QtyWithoutG31_11.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Same guarded save pattern, for the current-date receipt selection flag.
        /// </summary>
        private void chkFSSelectReceiptsOnCurrentDate_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSSelectReceiptsOnCurrentDate = chkFSSelectReceiptsOnCurrentDate.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSPutPTGoodiesInG44_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSSelectReceiptsOnCurrentDate = chkFSSelectReceiptsOnCurrentDate.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSExpensePutPTGoodiesInG44_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSExpenseExportPTProductsAsDocsG44 = chkFSExpensePutPTGoodiesInG44.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// There is no isReloading check here, because Bind attaches this handler only after the
        /// initial EditValue is set and Reload never changes this editor.
        /// </summary>
        private void VDocumentCodeForG44_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // The as-cast stores null when the editor is cleared or holds something other than a
            // DocumentCode.
            Context.SessionManager.UserSettingsManager.SpecialProcedures.DocCodePTGoodiesInG44 = vDocumentCodeForG44.EditValue as DocumentCode;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSReceiptCheckIdentifierByEnsTruCatalog_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptCheckIdentifierByEnsTruCatalog = chkFSReceiptCheckIdentifierByEnsTruCatalog.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSExpenseMultiplyByFormatDtProductQty_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSExpenseMultiplyByFormatDtProductQty = chkFSExpenseMultiplyByFormatDtProductQty.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSIdentificationStatementOnlyIm77Im78Procedures_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSIdentificationStatementOnlyIm77Im78Procedures = chkFSIdentificationStatementOnlyIm77Im78Procedures.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSReceiptEnableFillIdentificatorsSTZ_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptEnableFillIdentificatorsSTZ = chkFSReceiptEnableFillIdentificatorsSTZ.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkEK10Graph40WriteOffDetailsEnabled_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.EK10Graph40WriteOffDetailsEnabled = chkEK10Graph40WriteOffDetailsEnabled.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Together with chkIncludeCommercialToReport_Checked, this keeps at least one of the two
        /// report options on. When both would be off, the other box is checked again.
        /// </summary>
        private void chkIncludeCharacteristicsToReport_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            // For example, if commercial name is already off and the user unchecks
            // characteristics, commercial is switched back on, and characteristics is saved as
            // false.
            if (chkIncludeCharacteristicsToReport.IsChecked != true
                && chkIncludeCommercialToReport.IsChecked != true)
            {
                chkIncludeCommercialToReport.IsChecked = true;
            }

            Context.SessionManager.UserSettingsManager.SpecialProcedures.IncludeCharacteristicsToReport = chkIncludeCharacteristicsToReport.IsChecked == true;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Mirror of the handler above. If both boxes end up off, characteristics is checked again,
        /// so the report always keeps at least one of the two.
        /// </summary>
        private void chkIncludeCommercialToReport_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            if (chkIncludeCharacteristicsToReport.IsChecked != true
                && chkIncludeCommercialToReport.IsChecked != true)
            {
                chkIncludeCharacteristicsToReport.IsChecked = true;
            }

            Context.SessionManager.UserSettingsManager.SpecialProcedures.IncludeCommercialNameToReport = chkIncludeCommercialToReport.IsChecked == true;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkIncludeEquipmentToReport_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.IncludeEquipmentToReport = chkIncludeEquipmentToReport.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkIncludeIdentifierToImek78Report_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.IncludeIdentifierToImek78Report = chkIncludeIdentifierToImek78Report.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkAllowPoolStackSameInvoiceProductsAsSingleRegistryItem_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.AllowPoolStackSameInvoiceProductsAsSingleRegistryItem = chkAllowPoolStackSameInvoiceProductsAsSingleRegistryItem.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// The same at-least-one rule as the general report pair, applied to the identification
        /// report's commercial and characteristics options.
        /// </summary>
        private void chkIncludeCommercialToIdentificationReport_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            if (chkIncludeCharacteristicsToIdentificationReport.IsChecked != true
                && chkIncludeCommercialToIdentificationReport.IsChecked != true)
            {
                chkIncludeCharacteristicsToIdentificationReport.IsChecked = true;
            }

            Context.SessionManager.UserSettingsManager.SpecialProcedures.IncludeCommercialToIdentificationReport = chkIncludeCommercialToIdentificationReport.IsChecked == true;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Mirror of the handler above. Unchecking characteristics while commercial is already off
        /// checks commercial again.
        /// </summary>
        private void chkIncludeCharacteristicsToIdentificationReport_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            if (chkIncludeCommercialToIdentificationReport.IsChecked != true
                && chkIncludeCharacteristicsToIdentificationReport.IsChecked != true)
            {
                chkIncludeCommercialToIdentificationReport.IsChecked = true;
            }

            Context.SessionManager.UserSettingsManager.SpecialProcedures.IncludeCharacteristicsToIdentificationReport = chkIncludeCharacteristicsToIdentificationReport.IsChecked == true;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkIncludeIdentifierG31InCSReports_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.IncludeIdentifierG31InCSReports = chkIncludeIdentifierG31InCSReports.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkUsePackCountInsteadOfQtyTranspInCustomsStore_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore = chkUsePackCountInsteadOfQtyTranspInCustomsStore.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Same guarded save pattern, for the reserve option in customs store expenses.
        /// </summary>
        private void chkEnableReserveInCSExpense_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableReserveInCSExpense = chkEnableReserveInCSExpense.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkEnablePickUpDtInCSExpense_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.EnablePickUpDtInCSExpense = chkEnablePickUpDtInCSExpense.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkIgnoreDtWithIm70ProcedureInCSExpense_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.IgnoreDtWithIm70ProcedureInCSExpense = chkIgnoreDtWithIm70ProcedureInCSExpense.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkSplitIdentificationReportByFormatDtProduct_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.SplitIdentificationReportByFormatDtProduct = chkSplitIdentificationReportByFormatDtProduct.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Saves the notification flag. When the flag is turned on, it also copies the day
        /// currently selected in the combo box, so the stored day matches what is shown.
        /// </summary>
        private void chkEnableMonthlyNotificationOnExpiringProductsReport_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            var isEnableMonthlyNotificationOnExpiringProductsReport = chkEnableMonthlyNotificationOnExpiringProductsReport.IsChecked == true;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.
                EnableMonthlyNotificationOnExpiringProductsReport = isEnableMonthlyNotificationOnExpiringProductsReport;

            // Turning the notification off leaves the stored day as it is. Turning it back on
            // later takes whatever day the combo box shows at that moment.
            if (isEnableMonthlyNotificationOnExpiringProductsReport)
            {

                // The null-conditional stores null when nothing is selected. An explicit cast is
                // used here, so a selected item of another type would throw instead of becoming
                // null.
                Context.SessionManager.UserSettingsManager.SpecialProcedures
                    .MonthlyRecurrenceOption = ((MonthlyRecurrenceOption)this.cbMonthlyRecurrenceOptions.SelectedItem)?.DayValue;
            }
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Saves the picked day whatever the state of the notification checkbox, so the day is
        /// remembered even while notifications are off.
        /// </summary>
        private void cbMonthlyRecurrenceOptions_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            // Reads the selection from the sender cast to ComboBoxEdit, so this handler assumes it
            // is attached only to a DevExpress combo box holding MonthlyRecurrenceOption items.
            Context.SessionManager.UserSettingsManager.SpecialProcedures
                .MonthlyRecurrenceOption = ((MonthlyRecurrenceOption)((ComboBoxEdit)sender).SelectedItem)?.DayValue;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkEnableSplitByProductsCountCSExpense_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableSplitByProductsCountCSExpense = chkEnableSplitByProductsCountCSExpense.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkEnableSplitByConsignorAndCurrencyCSExpense_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableSplitByConsignorAndCurrencyCSExpense = chkEnableSplitByConsignorAndCurrencyCSExpense.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Stores the state of chkEnableSyncMnrProductComplianceCSExpense. The handler name differs
        /// from the control name, so the XAML wiring is what links them.
        /// </summary>
        private void chkEnableSyncMnrProductCompliance_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableSyncMnrProductComplianceCSExpense = chkEnableSyncMnrProductComplianceCSExpense.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkRoundWeightsByTwoDigitsInRecalcCSExpense_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.RoundWeightsByTwoDigitsInRecalcCSExpense = chkRoundWeightsByTwoDigitsInRecalcCSExpense.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Same guarded save pattern, for the automatic remains-gap repair flag.
        /// </summary>
        private void chkFSAutoRepairRemainsGaps_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSAutoRepairRemainsGaps = chkFSAutoRepairRemainsGaps.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkMergeSameDimensionProductsInCSExpense_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.MergeSameDimensionProductsInCSExpense = chkMergeSameDimensionProductsInCSExpense.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkCSFilterExpensesByEndDateOrderReport_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.CSFilterExpensesByEndDateOrderReport = chkCSFilterExpensesByEndDateOrderReport.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Same guarded save pattern, for resolving returns of written-off goods.
        /// </summary>
        private void ChkWrittenOffGoodsReturnResolve_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.WrittenOffGoodsReturnResolve = chkWrittenOffGoodsReturnResolve.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }
        private void chkFSAllowAnyProcedureIdentifiersDuplicationInImek78Report_Checked(object sender, RoutedEventArgs e)
        {
            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSAllowAnyProcedureIdentifiersDuplicationInImek78Report = chkFSAllowAnyProcedureIdentifiersDuplicationInImek78Report.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        private void chkFSIncludeZeroRemainsToImek78Report_Checked(object sender, RoutedEventArgs e)
        {
            Context.SessionManager.UserSettingsManager.SpecialProcedures.FSIncludeZeroRemainsToImek78Report = chkFSIncludeZeroRemainsToImek78Report.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }

        /// <summary>
        /// Stores the Cyrillic-identifier flag from chkIsFSIdentifierContainsCyrillic, which Reload
        /// fills from IsFSIdentifierContainsCyrillic, using the same guarded pattern.
        /// </summary>
        private void chkFSIdentifierContainsCyrillic_Checked(object sender, RoutedEventArgs e)
        {
            if (isReloading)
                return;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.IsFSIdentifierContainsCyrillic = chkIsFSIdentifierContainsCyrillic.IsChecked == true;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.Save(false);
        }
    }
}
