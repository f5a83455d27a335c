/*
 * Status values with explicit numbers; Valid is 0, the default value.
 */
namespace DALRETRO.Domain.Enum
{
    public enum TnvedStatus
    {
        Valid        = 0,
        NotMatchCatalogs = 1,
        CodeNotWork  = 2,
        NotCompletedCode  = 3,
    }
}
