/*
 * Three store kinds; with no explicit values they are numbered 0 to 2.
 */
namespace DALRETRO.Domain.Models.Catalogs
{
    public enum FreeStoreType
    {
        SS,
        STZ,
        TS
    }
}
