/*
 * Passes the posting and unposting of three SEZ document types (purchase invoices, PT purchase
 * invoices and expense invoices) straight to RegistryContext. There is one method per document
 * type and direction, and none holds state or checks anything of its own, so callers of Context
 * reach the registry through this facade.
 */
using DALRETRO.AppServices.Registry;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Posting and unposting of SEZ receipts and expenses (the registry work is in
    /// RegistryContext).
    /// </summary>
    public static partial class Context
    {
        /// <summary>
        /// The document is passed on unchanged, and any validation or exception comes from the
        /// matching RegistryContext method.
        /// </summary>
        public static void PoolStackPurchaseInvoice(PurchaseInvoice document)
        {
            RegistryContext.PoolStackPurchaseInvoice(document);
        }

        public static void UnPoolStackPurchaseInvoice(PurchaseInvoice document)
        {
            RegistryContext.UnPoolStackPurchaseInvoice(document);
        }

        public static void PoolStackPurchaseInvoicePT(PurchaseInvoicePT document)
        {
            RegistryContext.PoolStackPurchaseInvoicePT(document);
        }

        public static void UnPoolStackPurchaseInvoicePT(PurchaseInvoicePT document)
        {
            RegistryContext.UnPoolStackPurchaseInvoicePT(document);
        }

        public static void PoolStackExpenseInvoice(ExpenseInvoice document)
        {
            RegistryContext.PoolStackExpenseInvoice(document);
        }

        public static void UnPoolStackExpenseInvoice(ExpenseInvoice document)
        {
            RegistryContext.UnPoolStackExpenseInvoice(document);
        }
    }
}
