/*
 * Lists the four import modes by name, with default values 0 to 3.
 */
namespace DALRETRO.Import {
    public enum ImportMode {
        Products,
        PresentedDocuments,
        EnsTruIdentifiers,
        FromIdentifiersForUpdate
    }
}
