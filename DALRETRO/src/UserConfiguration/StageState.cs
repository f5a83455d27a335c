/*
 * Stage lifecycle states; Unprocessed is zero, so a default value starts there.
 */
namespace DALRETRO.UserConfiguration {
    public enum StageState {
        Unprocessed,
        InProgress,
        Success,
        Failure,
        Canceled
    }
}
