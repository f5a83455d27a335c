/*
 * Delegate for a command action that takes one untyped parameter and returns nothing.
 */
namespace DALRETRO.Helpers {
    public delegate void CommandExecuteDelegate(object parameter);
}
