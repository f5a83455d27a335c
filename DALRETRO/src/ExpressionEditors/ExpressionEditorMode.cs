/*
 * Lists the four modes an expression editor can be opened in.
 */
namespace DALRETRO.ExpressionEditors {
    public enum ExpressionEditorMode {
        Import,
        FormatDT,
        GoodsTS,
        Nomenclature
    }
}
