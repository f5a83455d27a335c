/*
 * Kinds of items in a pager; Unset is zero and so the default.
 */
namespace DALRETRO {
    public enum PagingItemType {
        Unset,
        PreviousPage,
        NextPage,
        NumberPage,
        FillerPage
    }
}
