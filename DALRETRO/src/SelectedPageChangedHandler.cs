/*
 * Event handler delegate for page changes, carrying SelectedPageChangedEventArgs.
 */
namespace DALRETRO {
    public delegate void SelectedPageChangedHandler(object sender, SelectedPageChangedEventArgs e);
}
