using DALRETRO.Domain.Enum;

namespace DALRETRO.Domain.Settings
{
    /// <summary>
    /// Settings of the special customs procedures (free and customs warehouses). The graph 31.11 and 44 flags default to on.
    /// </summary>
    public class SpecialProcedures : BaseSettings
    {
        public SpecialProcedures(SessionManager sessionManager) : base(sessionManager, SettingsSection.SpecialProcedures)
        { }

        private bool fSIMP60WithoutG31_11 = true;
        public bool FSIMP60WithoutG31_11
        {
            get { return fSIMP60WithoutG31_11; }
            set
            {
                if (fSIMP60WithoutG31_11 == value)
                    return;
                fSIMP60WithoutG31_11 = value;
                OnPropertyChanged("FSIMP60WithoutG31_11");
            }
        }

        private bool fSReceiptProcedureEXP77EXP78WithoutG31_11 = true;
        public bool FSReceiptProcedureEXP77EXP78WithoutG31_11
        {
            get { return fSReceiptProcedureEXP77EXP78WithoutG31_11; }
            set
            {
                if (fSReceiptProcedureEXP77EXP78WithoutG31_11 == value)
                    return;
                fSReceiptProcedureEXP77EXP78WithoutG31_11 = value;
                OnPropertyChanged("FSReceiptProcedureEXP77EXP78WithoutG31_11");
            }
        }

        private bool fSReceiptProcedureEXP77EXP78QtyWithoutG31_11;
        public bool FSReceiptProcedureEXP77EXP78QtyWithoutG31_11
        {
            get { return fSReceiptProcedureEXP77EXP78QtyWithoutG31_11; }
            set
            {
                if (fSReceiptProcedureEXP77EXP78QtyWithoutG31_11 == value)
                    return;
                fSReceiptProcedureEXP77EXP78QtyWithoutG31_11 = value;
                OnPropertyChanged("FSReceiptProcedureEXP77EXP78QtyWithoutG31_11");
            }
        }

        private bool fSExpenseExportPTProductsAsDocsG44 = true;
        public bool FSExpenseExportPTProductsAsDocsG44
        {
            get { return fSExpenseExportPTProductsAsDocsG44; }
            set
            {
                if (fSExpenseExportPTProductsAsDocsG44 == value)
                    return;
                fSExpenseExportPTProductsAsDocsG44 = value;
                OnPropertyChanged("FSExpenseExportPTProductsAsDocsG44");
            }
        }

        private bool usePackCountInsteadOfQtyTranspInCustomsStore;
        public bool UsePackCountInsteadOfQtyTranspInCustomsStore
        {
            get { return usePackCountInsteadOfQtyTranspInCustomsStore; }
            set
            {
                if (usePackCountInsteadOfQtyTranspInCustomsStore == value)
                    return;
                usePackCountInsteadOfQtyTranspInCustomsStore = value;
                OnPropertyChanged("UsePackCountInsteadOfQtyTranspInCustomsStore");
            }
        }

        private bool allowPoolStackSameInvoiceProductsAsSingleRegistryItem;
        public bool AllowPoolStackSameInvoiceProductsAsSingleRegistryItem
        {
            get { return allowPoolStackSameInvoiceProductsAsSingleRegistryItem; }
            set
            {
                if (allowPoolStackSameInvoiceProductsAsSingleRegistryItem == value)
                    return;
                allowPoolStackSameInvoiceProductsAsSingleRegistryItem = value;
                OnPropertyChanged("AllowPoolStackSameInvoiceProductsAsSingleRegistryItem");
            }
        }
    }
}
