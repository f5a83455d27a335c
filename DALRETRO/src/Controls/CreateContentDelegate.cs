/*
 * Delegate type for a parameterless callback that builds and returns a WPF Visual.
 */
using System.Windows.Media;

namespace DALRETRO.Controls {
    public delegate Visual CreateContentDelegate();
}
