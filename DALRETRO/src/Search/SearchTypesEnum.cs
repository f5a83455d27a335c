/*
 * Scope of a search: a table, a column or a range.
 */
namespace DALRETRO.Search {
    public enum SearchTypesEnum {
        SearchTable,
        SearchColumn,
        SearchRange
    }
}
