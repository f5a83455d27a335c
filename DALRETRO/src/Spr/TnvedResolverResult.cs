/*
 * Outcomes of resolving a Tnved choice; Cancel is zero, the default.
 */
namespace DALRETRO.Spr {
    public enum TnvedResolverResult {
        Cancel,
        ApplyEmptyTnved,
        ApplyRewrite,
        ApplyCurrent
    }
}
