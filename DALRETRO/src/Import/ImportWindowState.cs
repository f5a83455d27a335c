/*
 * States of the import window; None is zero and so the default.
 */
namespace DALRETRO.Import {
    public enum ImportWindowState {
        None,
        ImportFile,
        DocumentGeneration
    }
}
