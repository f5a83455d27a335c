/*
 * Reserve setting with None as zero, the default, followed by allow and disallow.
 */
namespace DALRETRO {
    public enum ReserveMode {
        None,
        AllowReserve,
        NotAllowReserve
    }
}
