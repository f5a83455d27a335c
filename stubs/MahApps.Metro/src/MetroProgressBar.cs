// Stand-in for MahApps.Metro's MetroProgressBar (written from DALRETRO's XAML and code): a plain WPF ProgressBar.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class MetroProgressBar : ProgressBar
    {
    }
}
