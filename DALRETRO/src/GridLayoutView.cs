/*
 * Identifies grid layouts by fixed integer values 1 to 21, so each name keeps its number when
 * stored or compared as an integer. Zero is not a named value, so default(GridLayoutView) matches
 * no member.
 */
namespace DALRETRO {
    public enum GridLayoutView {
        BaseSpecification = 1,
        SpecificationDTProduct = 2,
        SpecificationDTAuto = 3,
        ProductsCatalog = 4,
        NomenclatureSpr = 5,
        GoodsTS = 6,
        NomenclatureDocument = 7,
        PurchaseInvoice = 8,
        ExpenseInvoice = 9,
        PurchaseInvoicePT = 10,
        FSReceipt = 11,
        FSExpense = 12,
        FSReceipt77 = 13,
        CSReceipt = 14,
        CSExpense = 15,
        ExpressDT = 16,
        ExpressDT2 = 17,
        VskladGTD = 18,
        FSExpensePT = 19,
        FSReceiptPT = 20,
        MnrProductComplianceCatalog = 21
    }
}
