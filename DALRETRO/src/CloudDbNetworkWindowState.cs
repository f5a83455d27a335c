/*
 * Three states for a cloud database network window: loading, success and error.
 */
namespace DALRETRO {
    public enum CloudDbNetworkWindowState {
        Loading,
        Success,
        Error
    }
}
