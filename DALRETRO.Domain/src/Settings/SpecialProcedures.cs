/*
 * Holds flags and a few values of the special procedures as change-notifying properties, loaded
 * and saved by BaseSettings through reflection for each type that Converter accepts. Three flags
 * start true and the rest start false or null; these initializers are what Load keeps for elements
 * missing from the row and what Reset restores. Every setter compares before assigning, so
 * PropertyChanged fires only on a real change. DocCodePTGoodiesInG44 resolves its stored ID
 * against the loaded catalogs on each read.
 */
using System;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Settings
{
    /// <summary>
    /// Settings of the special customs procedures (free and customs warehouses). The graph 31.11 and 44 flags default to on.
    /// </summary>
    public class SpecialProcedures : BaseSettings
    {
        /// <summary>
        /// Reset needs exactly this constructor shape to build its default instance.
        /// </summary>
        public SpecialProcedures(SessionManager sessionManager) : base(sessionManager, SettingsSection.SpecialProcedures)
        { }

        /// <summary>
        /// True here, so a row without this element leaves the flag on, and Reset turns it back on.
        /// </summary>
        private bool fSIMP60WithoutG31_11 = true;
        public bool FSIMP60WithoutG31_11
        {
            get { return fSIMP60WithoutG31_11; }
            set
            {
                // Unchanged assignments stop here, so Load of the value already held raises no
                // event.
                if (fSIMP60WithoutG31_11 == value)
                    return;
                fSIMP60WithoutG31_11 = value;
                OnPropertyChanged("FSIMP60WithoutG31_11");
            }
        }

        /// <summary>
        /// Defaults to true, independent of FSReceiptProcedureEXP77EXP78QtyWithoutG31_11, which
        /// starts false.
        /// </summary>
        private bool fSReceiptProcedureEXP77EXP78WithoutG31_11 = true;
        public bool FSReceiptProcedureEXP77EXP78WithoutG31_11
        {
            get { return fSReceiptProcedureEXP77EXP78WithoutG31_11; }
            set
            {
                if (fSReceiptProcedureEXP77EXP78WithoutG31_11 == value)
                    return;
                // Assigned before the event, so handlers read the new value.
                fSReceiptProcedureEXP77EXP78WithoutG31_11 = value;
                OnPropertyChanged("FSReceiptProcedureEXP77EXP78WithoutG31_11");
            }
        }

        /// <summary>
        /// The third flag that defaults to true; a saved false overrides it on Load.
        /// </summary>
        private bool fSExpenseExportPTProductsAsDocsG44 = true;
        public bool FSExpenseExportPTProductsAsDocsG44
        {
            get { return fSExpenseExportPTProductsAsDocsG44; }
            set
            {
                // Equal value returns early, as in every setter here.
                if (fSExpenseExportPTProductsAsDocsG44 == value)
                    return;
                fSExpenseExportPTProductsAsDocsG44 = value;
                OnPropertyChanged("FSExpenseExportPTProductsAsDocsG44");
            }
        }

        /// <summary>
        /// Off by default. A bool is never null, so Save always writes it, and from then on the row
        /// decides its value rather than this initializer.
        /// </summary>
        private bool allowCreateDocsOtherStores;
        public bool AllowCreateDocsOtherStores
        {
            get { return allowCreateDocsOtherStores; }
            set
            {
                if (allowCreateDocsOtherStores == value)
                    return;
                // The field is set before notifying; a handler that reads the property sees true
                // or false, never the old value.
                allowCreateDocsOtherStores = value;
                OnPropertyChanged("AllowCreateDocsOtherStores");
            }
        }

        /// <summary>
        /// Off by default; Reset sets it back to false through the setter, which notifies only if
        /// it was on.
        /// </summary>
        private bool allowPoolStackSameInvoiceProductsAsSingleRegistryItem;
        public bool AllowPoolStackSameInvoiceProductsAsSingleRegistryItem
        {
            get { return allowPoolStackSameInvoiceProductsAsSingleRegistryItem; }
            set
            {
                if (allowPoolStackSameInvoiceProductsAsSingleRegistryItem == value)
                    return;
                // The event name matches the property name exactly, which bindings by name rely
                // on.
                allowPoolStackSameInvoiceProductsAsSingleRegistryItem = value;
                OnPropertyChanged("AllowPoolStackSameInvoiceProductsAsSingleRegistryItem");
            }
        }

        /// <summary>
        /// False until Load finds an element for it or code sets it.
        /// </summary>
        private bool cSFilterExpensesByEndDateOrderReport;
        public bool CSFilterExpensesByEndDateOrderReport
        {
            get { return cSFilterExpensesByEndDateOrderReport; }
            set
            {
                if (cSFilterExpensesByEndDateOrderReport == value)
                    return;
                // Assigned only after the guard, so the event fires once per actual change.
                cSFilterExpensesByEndDateOrderReport = value;
                OnPropertyChanged("CSFilterExpensesByEndDateOrderReport");
            }
        }

        /// <summary>
        /// Off by default. Load converts the stored text through Converter and then calls this
        /// setter.
        /// </summary>
        private bool eK10Graph40WriteOffDetailsEnabled;
        public bool EK10Graph40WriteOffDetailsEnabled
        {
            get { return eK10Graph40WriteOffDetailsEnabled; }
            set
            {
                // A stored value equal to the current one is applied without notifying.
                if (eK10Graph40WriteOffDetailsEnabled == value)
                    return;
                eK10Graph40WriteOffDetailsEnabled = value;
                OnPropertyChanged("EK10Graph40WriteOffDetailsEnabled");
            }
        }

        /// <summary>
        /// Off by default and kept off when the stored row has no element for it.
        /// </summary>
        private bool enablePickUpDtInCSExpense;
        public bool EnablePickUpDtInCSExpense
        {
            get { return enablePickUpDtInCSExpense; }
            set
            {
                if (enablePickUpDtInCSExpense == value)
                    return;
                // Handlers run synchronously inside the setter, after the field changes.
                enablePickUpDtInCSExpense = value;
                OnPropertyChanged("EnablePickUpDtInCSExpense");
            }
        }

        /// <summary>
        /// False unless a stored row or the caller sets it.
        /// </summary>
        private bool enableReserveInCSExpense;
        public bool EnableReserveInCSExpense
        {
            get { return enableReserveInCSExpense; }
            set
            {
                // Same early return: re-assigning false to false is silent.
                if (enableReserveInCSExpense == value)
                    return;
                enableReserveInCSExpense = value;
                OnPropertyChanged("EnableReserveInCSExpense");
            }
        }

        /// <summary>
        /// Off by default; reset to false by Reset.
        /// </summary>
        private bool enableSplitByConsignorAndCurrencyCSExpense;
        public bool EnableSplitByConsignorAndCurrencyCSExpense
        {
            get { return enableSplitByConsignorAndCurrencyCSExpense; }
            set
            {
                if (enableSplitByConsignorAndCurrencyCSExpense == value)
                    return;
                // Raised for this property alone; no other flag here changes with it.
                enableSplitByConsignorAndCurrencyCSExpense = value;
                OnPropertyChanged("EnableSplitByConsignorAndCurrencyCSExpense");
            }
        }

        /// <summary>
        /// Defaults to false; Save writes it as an element under its own property name.
        /// </summary>
        private bool enableSplitByProductsCountCSExpense;
        public bool EnableSplitByProductsCountCSExpense
        {
            get { return enableSplitByProductsCountCSExpense; }
            set
            {
                // Early return on equality, as in the neighbouring setters.
                if (enableSplitByProductsCountCSExpense == value)
                    return;
                enableSplitByProductsCountCSExpense = value;
                OnPropertyChanged("EnableSplitByProductsCountCSExpense");
            }
        }

        /// <summary>
        /// False until set; Load skips it when its element is absent.
        /// </summary>
        private bool enableSyncMnrProductComplianceCSExpense;
        public bool EnableSyncMnrProductComplianceCSExpense
        {
            get { return enableSyncMnrProductComplianceCSExpense; }
            set
            {
                if (enableSyncMnrProductComplianceCSExpense == value)
                    return;
                // Notifies under the exact property name used by GetSettingProperties for the
                // element.
                enableSyncMnrProductComplianceCSExpense = value;
                OnPropertyChanged("EnableSyncMnrProductComplianceCSExpense");
            }
        }

        /// <summary>
        /// Off by default. The element name in the XML is this property's name, so renaming the
        /// property leaves old rows unread for it.
        /// </summary>
        private bool fSAllowAnyProcedureIdentifiersDuplicationInImek78Report;
        public bool FSAllowAnyProcedureIdentifiersDuplicationInImek78Report
        {
            get { return fSAllowAnyProcedureIdentifiersDuplicationInImek78Report; }
            set
            {
                // Re-setting the same value from Load or from code raises nothing.
                if (fSAllowAnyProcedureIdentifiersDuplicationInImek78Report == value)
                    return;
                fSAllowAnyProcedureIdentifiersDuplicationInImek78Report = value;
                OnPropertyChanged("FSAllowAnyProcedureIdentifiersDuplicationInImek78Report");
            }
        }

        /// <summary>
        /// Off by default and restored to false by Reset.
        /// </summary>
        private bool fSAutoRepairRemainsGaps;
        public bool FSAutoRepairRemainsGaps
        {
            get { return fSAutoRepairRemainsGaps; }
            set
            {
                // Stops here when the value matches, so handlers never see a no-op change.
                if (fSAutoRepairRemainsGaps == value)
                    return;
                fSAutoRepairRemainsGaps = value;
                OnPropertyChanged("FSAutoRepairRemainsGaps");
            }
        }

        /// <summary>
        /// False unless stored or set.
        /// </summary>
        private bool fSExpenseMultiplyByFormatDtProductQty;
        public bool FSExpenseMultiplyByFormatDtProductQty
        {
            get { return fSExpenseMultiplyByFormatDtProductQty; }
            set
            {
                if (fSExpenseMultiplyByFormatDtProductQty == value)
                    return;
                // The field is updated before the event, as everywhere in this class.
                fSExpenseMultiplyByFormatDtProductQty = value;
                OnPropertyChanged("FSExpenseMultiplyByFormatDtProductQty");
            }
        }

        /// <summary>
        /// Defaults to false; a row without its element leaves it false on a fresh instance.
        /// </summary>
        private bool fSIdentificationStatementOnlyIm77Im78Procedures;
        public bool FSIdentificationStatementOnlyIm77Im78Procedures
        {
            get { return fSIdentificationStatementOnlyIm77Im78Procedures; }
            set
            {
                // Equal-value guard; only a flip reaches the event.
                if (fSIdentificationStatementOnlyIm77Im78Procedures == value)
                    return;
                fSIdentificationStatementOnlyIm77Im78Procedures = value;
                OnPropertyChanged("FSIdentificationStatementOnlyIm77Im78Procedures");
            }
        }

        /// <summary>
        /// False by default; its element is written on every Save, even while it is false.
        /// </summary>
        private bool fSIdentifierAllowAssignArticle;
        public bool FSIdentifierAllowAssignArticle
        {
            get { return fSIdentifierAllowAssignArticle; }
            set
            {
                // Assignments equal to the current value return here.
                if (fSIdentifierAllowAssignArticle == value)
                    return;
                fSIdentifierAllowAssignArticle = value;
                OnPropertyChanged("FSIdentifierAllowAssignArticle");
            }
        }

        /// <summary>
        /// Off until set; Reset puts it back to false.
        /// </summary>
        private bool fSIdentifierAllowAssignEngineId;
        public bool FSIdentifierAllowAssignEngineId
        {
            get { return fSIdentifierAllowAssignEngineId; }
            set
            {
                if (fSIdentifierAllowAssignEngineId == value)
                    return;
                // One event per real change, named after this property.
                fSIdentifierAllowAssignEngineId = value;
                OnPropertyChanged("FSIdentifierAllowAssignEngineId");
            }
        }

        /// <summary>
        /// Starts false; Load applies the stored value through this setter.
        /// </summary>
        private bool fSIncludeZeroRemainsToImek78Report;
        public bool FSIncludeZeroRemainsToImek78Report
        {
            get { return fSIncludeZeroRemainsToImek78Report; }
            set
            {
                // Returns early on equality, so Load of an equal value is silent.
                if (fSIncludeZeroRemainsToImek78Report == value)
                    return;
                fSIncludeZeroRemainsToImek78Report = value;
                OnPropertyChanged("FSIncludeZeroRemainsToImek78Report");
            }
        }

        /// <summary>
        /// False by default and written on every Save.
        /// </summary>
        private bool fSOperationTypeIsBuild;
        public bool FSOperationTypeIsBuild
        {
            get { return fSOperationTypeIsBuild; }
            set
            {
                // Only a change of value passes this guard.
                if (fSOperationTypeIsBuild == value)
                    return;
                fSOperationTypeIsBuild = value;
                OnPropertyChanged("FSOperationTypeIsBuild");
            }
        }

        /// <summary>
        /// Off by default; a stored true survives Reset only until Reset saves false over it.
        /// </summary>
        private bool fSReceiptCheckIdentifierByEnsTruCatalog;
        public bool FSReceiptCheckIdentifierByEnsTruCatalog
        {
            get { return fSReceiptCheckIdentifierByEnsTruCatalog; }
            set
            {
                // No event when the value already matches.
                if (fSReceiptCheckIdentifierByEnsTruCatalog == value)
                    return;
                fSReceiptCheckIdentifierByEnsTruCatalog = value;
                OnPropertyChanged("FSReceiptCheckIdentifierByEnsTruCatalog");
            }
        }

        /// <summary>
        /// False until loaded or set.
        /// </summary>
        private bool fSReceiptEnableFillIdentificatorsSTZ;
        public bool FSReceiptEnableFillIdentificatorsSTZ
        {
            get { return fSReceiptEnableFillIdentificatorsSTZ; }
            set
            {
                if (fSReceiptEnableFillIdentificatorsSTZ == value)
                    return;
                // Field first, then the event, matching the other setters.
                fSReceiptEnableFillIdentificatorsSTZ = value;
                OnPropertyChanged("FSReceiptEnableFillIdentificatorsSTZ");
            }
        }

        /// <summary>
        /// Starts false, unlike FSReceiptProcedureEXP77EXP78WithoutG31_11, which starts true; the
        /// two are stored as separate elements.
        /// </summary>
        private bool fSReceiptProcedureEXP77EXP78QtyWithoutG31_11;
        public bool FSReceiptProcedureEXP77EXP78QtyWithoutG31_11
        {
            get { return fSReceiptProcedureEXP77EXP78QtyWithoutG31_11; }
            set
            {
                // Guarded like the rest: assigning the held value raises nothing.
                if (fSReceiptProcedureEXP77EXP78QtyWithoutG31_11 == value)
                    return;
                fSReceiptProcedureEXP77EXP78QtyWithoutG31_11 = value;
                OnPropertyChanged("FSReceiptProcedureEXP77EXP78QtyWithoutG31_11");
            }
        }

        /// <summary>
        /// Off by default; Save writes it whether true or false.
        /// </summary>
        private bool fSReceiptQtyFromG31;
        public bool FSReceiptQtyFromG31
        {
            get { return fSReceiptQtyFromG31; }
            set
            {
                // Unchanged assignment returns immediately.
                if (fSReceiptQtyFromG31 == value)
                    return;
                fSReceiptQtyFromG31 = value;
                OnPropertyChanged("FSReceiptQtyFromG31");
            }
        }

        /// <summary>
        /// False unless stored or set; Reset returns it to false.
        /// </summary>
        private bool fSSelectReceiptsOnCurrentDate;
        public bool FSSelectReceiptsOnCurrentDate
        {
            get { return fSSelectReceiptsOnCurrentDate; }
            set
            {
                if (fSSelectReceiptsOnCurrentDate == value)
                    return;
                // Notifies after the field holds the new value.
                fSSelectReceiptsOnCurrentDate = value;
                OnPropertyChanged("FSSelectReceiptsOnCurrentDate");
            }
        }

        /// <summary>
        /// Defaults to false and stays false when the row lacks it.
        /// </summary>
        private bool ignoreDtWithIm70ProcedureInCSExpense;
        public bool IgnoreDtWithIm70ProcedureInCSExpense
        {
            get { return ignoreDtWithIm70ProcedureInCSExpense; }
            set
            {
                // Same equality guard as every flag here.
                if (ignoreDtWithIm70ProcedureInCSExpense == value)
                    return;
                ignoreDtWithIm70ProcedureInCSExpense = value;
                OnPropertyChanged("IgnoreDtWithIm70ProcedureInCSExpense");
            }
        }

        /// <summary>
        /// Off by default, stored under this exact property name.
        /// </summary>
        private bool includeCharacteristicsToIdentificationReport;
        public bool IncludeCharacteristicsToIdentificationReport
        {
            get { return includeCharacteristicsToIdentificationReport; }
            set
            {
                // Silent when the value is unchanged.
                if (includeCharacteristicsToIdentificationReport == value)
                    return;
                includeCharacteristicsToIdentificationReport = value;
                OnPropertyChanged("IncludeCharacteristicsToIdentificationReport");
            }
        }

        /// <summary>
        /// Starts false; distinct from IncludeCharacteristicsToIdentificationReport, each with its
        /// own element.
        /// </summary>
        private bool includeCharacteristicsToReport;
        public bool IncludeCharacteristicsToReport
        {
            get { return includeCharacteristicsToReport; }
            set
            {
                if (includeCharacteristicsToReport == value)
                    return;
                // Assigned before the event fires.
                includeCharacteristicsToReport = value;
                OnPropertyChanged("IncludeCharacteristicsToReport");
            }
        }

        /// <summary>
        /// Off until loaded or set.
        /// </summary>
        private bool includeCommercialNameToReport;
        public bool IncludeCommercialNameToReport
        {
            get { return includeCommercialNameToReport; }
            set
            {
                // Returns early on an equal value.
                if (includeCommercialNameToReport == value)
                    return;
                includeCommercialNameToReport = value;
                OnPropertyChanged("IncludeCommercialNameToReport");
            }
        }

        /// <summary>
        /// False by default; Reset restores false.
        /// </summary>
        private bool includeCommercialToIdentificationReport;
        public bool IncludeCommercialToIdentificationReport
        {
            get { return includeCommercialToIdentificationReport; }
            set
            {
                if (includeCommercialToIdentificationReport == value)
                    return;
                // One notification per real change.
                includeCommercialToIdentificationReport = value;
                OnPropertyChanged("IncludeCommercialToIdentificationReport");
            }
        }

        /// <summary>
        /// Off by default and written on each Save.
        /// </summary>
        private bool includeEquipmentToReport;
        public bool IncludeEquipmentToReport
        {
            get { return includeEquipmentToReport; }
            set
            {
                // Equal assignments stop here.
                if (includeEquipmentToReport == value)
                    return;
                includeEquipmentToReport = value;
                OnPropertyChanged("IncludeEquipmentToReport");
            }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool includeIdentifierG31InCSReports;
        public bool IncludeIdentifierG31InCSReports
        {
            get { return includeIdentifierG31InCSReports; }
            set
            {
                // The guard keeps Load from notifying when the stored value matches.
                if (includeIdentifierG31InCSReports == value)
                    return;
                includeIdentifierG31InCSReports = value;
                OnPropertyChanged("IncludeIdentifierG31InCSReports");
            }
        }

        /// <summary>
        /// False unless stored or set.
        /// </summary>
        private bool includeIdentifierToImek78Report;
        public bool IncludeIdentifierToImek78Report
        {
            get { return includeIdentifierToImek78Report; }
            set
            {
                // Unchanged values return without an event.
                if (includeIdentifierToImek78Report == value)
                    return;
                includeIdentifierToImek78Report = value;
                OnPropertyChanged("IncludeIdentifierToImek78Report");
            }
        }

        /// <summary>
        /// Off by default; Load keeps that when the element is missing.
        /// </summary>
        private bool isFSIdentifierContainsCyrillic;
        public bool IsFSIdentifierContainsCyrillic
        {
            get { return isFSIdentifierContainsCyrillic; }
            set
            {
                if (isFSIdentifierContainsCyrillic == value)
                    return;
                // Field updated, then listeners told.
                isFSIdentifierContainsCyrillic = value;
                OnPropertyChanged("IsFSIdentifierContainsCyrillic");
            }
        }

        /// <summary>
        /// Starts false and goes back to false on Reset.
        /// </summary>
        private bool isFSRequiredNumDT;
        public bool IsFSRequiredNumDT
        {
            get { return isFSRequiredNumDT; }
            set
            {
                // Equal-value guard, as in the other setters.
                if (isFSRequiredNumDT == value)
                    return;
                isFSRequiredNumDT = value;
                OnPropertyChanged("IsFSRequiredNumDT");
            }
        }

        /// <summary>
        /// False until set; written on every Save.
        /// </summary>
        private bool mergeSameDimensionProductsInCSExpense;
        public bool MergeSameDimensionProductsInCSExpense
        {
            get { return mergeSameDimensionProductsInCSExpense; }
            set
            {
                // Only a flip reaches the event.
                if (mergeSameDimensionProductsInCSExpense == value)
                    return;
                mergeSameDimensionProductsInCSExpense = value;
                OnPropertyChanged("MergeSameDimensionProductsInCSExpense");
            }
        }

        /// <summary>
        /// Off by default.
        /// </summary>
        private bool notVisibleTasksSpecialProcedures;
        public bool NotVisibleTasksSpecialProcedures
        {
            get { return notVisibleTasksSpecialProcedures; }
            set
            {
                // Assigning the held value is silent.
                if (notVisibleTasksSpecialProcedures == value)
                    return;
                notVisibleTasksSpecialProcedures = value;
                OnPropertyChanged("NotVisibleTasksSpecialProcedures");
            }
        }

        /// <summary>
        /// Defaults to false; a stored value from the row replaces it on Load.
        /// </summary>
        private bool roundWeightsByTwoDigitsInRecalcCSExpense;
        public bool RoundWeightsByTwoDigitsInRecalcCSExpense
        {
            get { return roundWeightsByTwoDigitsInRecalcCSExpense; }
            set
            {
                // Returns early when unchanged.
                if (roundWeightsByTwoDigitsInRecalcCSExpense == value)
                    return;
                roundWeightsByTwoDigitsInRecalcCSExpense = value;
                OnPropertyChanged("RoundWeightsByTwoDigitsInRecalcCSExpense");
            }
        }

        /// <summary>
        /// False unless stored or set.
        /// </summary>
        private bool splitIdentificationReportByFormatDtProduct;
        public bool SplitIdentificationReportByFormatDtProduct
        {
            get { return splitIdentificationReportByFormatDtProduct; }
            set
            {
                // No event for an equal value.
                if (splitIdentificationReportByFormatDtProduct == value)
                    return;
                splitIdentificationReportByFormatDtProduct = value;
                OnPropertyChanged("SplitIdentificationReportByFormatDtProduct");
            }
        }

        /// <summary>
        /// Off by default; Reset sets it back to false.
        /// </summary>
        private bool usePackCountInsteadOfQtyTranspInCustomsStore;
        public bool UsePackCountInsteadOfQtyTranspInCustomsStore
        {
            get { return usePackCountInsteadOfQtyTranspInCustomsStore; }
            set
            {
                // Guarded like every other setter.
                if (usePackCountInsteadOfQtyTranspInCustomsStore == value)
                    return;
                usePackCountInsteadOfQtyTranspInCustomsStore = value;
                OnPropertyChanged("UsePackCountInsteadOfQtyTranspInCustomsStore");
            }
        }

        /// <summary>
        /// Starts false; it is the last plain flag of the class.
        /// </summary>
        private bool writtenOffGoodsReturnResolve;
        public bool WrittenOffGoodsReturnResolve
        {
            get { return writtenOffGoodsReturnResolve; }
            set
            {
                // An unchanged value stops here.
                if (writtenOffGoodsReturnResolve == value)
                    return;
                writtenOffGoodsReturnResolve = value;
                OnPropertyChanged("WrittenOffGoodsReturnResolve");
            }
        }

        /// <summary>
        /// Null by default. Save writes nothing for null, so a null store round-trips as null.
        /// </summary>
        private Guid? currentStore;
        public Guid? CurrentStore
        {
            get { return currentStore; }
            set
            {
                // Guid? equality is by value; switching to or from null does notify.
                if (currentStore == value)
                    return;
                currentStore = value;
                OnPropertyChanged("CurrentStore");
            }
        }

        /// <summary>
        /// Starts as an empty string, which is not null, so Save writes an empty element. If code
        /// sets null instead, Save omits the element and Load on a fresh instance gives back
        /// string.Empty, not null.
        /// </summary>
        private string currentOrderNumber = string.Empty;
        public string CurrentOrderNumber
        {
            get { return currentOrderNumber; }
            set
            {
                // String == compares the text, so the same text assigned again raises nothing,
                // while null replacing an empty string does raise.
                if (currentOrderNumber == value)
                    return;
                currentOrderNumber = value;
                OnPropertyChanged("CurrentOrderNumber");
            }
        }

        /// <summary>
        /// Null by default and left out of the XML while null.
        /// </summary>
        private int? monthlyRecurrenceOption;
        public int? MonthlyRecurrenceOption
        {
            get { return monthlyRecurrenceOption; }
            set
            {
                // Lifted comparison: null and 0 differ, so moving between them raises the event.
                if (monthlyRecurrenceOption == value)
                    return;
                monthlyRecurrenceOption = value;
                OnPropertyChanged("MonthlyRecurrenceOption");
            }
        }

        /// <summary>
        /// Off by default, stored as its own element apart from MonthlyRecurrenceOption; either can
        /// hold a value without the other.
        /// </summary>
        private bool enableMonthlyNotificationOnExpiringProductsReport;
        /// <summary>
        /// Whether the user is reminded each month (on the day of MonthlyRecurrenceOption) of the
        /// report on products whose storage term expires.
        /// </summary>
        public bool EnableMonthlyNotificationOnExpiringProductsReport
        {
            get { return enableMonthlyNotificationOnExpiringProductsReport; }
            set
            {
                // Unchanged assignments return early.
                if (enableMonthlyNotificationOnExpiringProductsReport == value)
                    return;
                enableMonthlyNotificationOnExpiringProductsReport = value;
                OnPropertyChanged("EnableMonthlyNotificationOnExpiringProductsReport");
            }
        }

        /// <summary>
        /// Null by default; only this ID, not the catalog object, is written as an element.
        /// </summary>
        private Guid? docCodePTGoodiesInG44ID;
        public Guid? DocCodePTGoodiesInG44ID
        {
            get { return docCodePTGoodiesInG44ID; }
            set
            {
                // Compared by Guid value; null onto null is silent.
                if (docCodePTGoodiesInG44ID == value)
                    return;
                docCodePTGoodiesInG44ID = value;
                OnPropertyChanged("DocCodePTGoodiesInG44ID");
            }
        }

        /// <summary>
        /// Stored as DocCodePTGoodiesInG44ID; the object comes from the loaded catalogs.
        /// </summary>
        public DocumentCode DocCodePTGoodiesInG44
        {
            // Resolved on every read. Null when the ID is null or catalogs aren't loaded, and
            // otherwise whatever DocumentCodeCatalog.GetById returns.
            get { return DocCodePTGoodiesInG44ID.HasValue && SessionManager.Catalogs != null ? SessionManager.Catalogs.DocumentCodeCatalog.GetById(DocCodePTGoodiesInG44ID.Value) : null; }
            // Null clears the ID. The event raised is DocCodePTGoodiesInG44ID, not
            // DocCodePTGoodiesInG44, and an object with the current ID raises nothing.
            set { DocCodePTGoodiesInG44ID = value == null ? (Guid?)null : value.ID; }
        }

    }
}
