/*
 * Two enums numbered from 1, so the default value zero names no member of either.
 */
namespace DALRETRO.ProductCatalog {
    public enum ProductCatalogMode {
        FormatDT = 1,
        GoodsTS = 2,
        Nomenclature = 3
    }

    public enum ProductCatalogState {
        Different = 1,
        Add = 2,
        Invalid = 3,
        Equal = 4
    }
}
