/*
 * Product editor views with fixed values 1 to 18. These numbers differ from GridLayoutView for the
 * same names: GoodsTS is 4 here and 6 there. A cast between the two types therefore does not keep
 * the meaning.
 */
namespace DALRETRO {
    public enum ProductsEditorView {
        Specific = 1,
        DTProducts = 2,
        DTProductsAuto = 3,
        GoodsTS = 4,
        Nomenclature = 5,
        PurchaseInvoicve = 6,
        ExpenseInvoice = 7,
        PurchaseInvoicvePT = 8,
        FSReceipt = 9,
        FSExpense = 10,
        FSReceipt77 = 11,
        CSReceipt = 12,
        CSExpense = 13,
        ExpressDT = 14,
        ExpressDT2 = 15,
        FSExpensePT = 16,
        FSReceiptPT = 17,
        MnrProductComplianceCatalog = 18
    }
}
