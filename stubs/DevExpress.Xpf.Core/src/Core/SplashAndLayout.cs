// Stand-in for DevExpress.Xpf.Core.ISplashScreen and DevExpress.Xpf.Core.Native.LayoutHelper (DevExpress 12.2) as DALRETRO uses them.
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    /// <summary>A window that DXSplashScreen can show and drive.</summary>
    public interface ISplashScreen
    {
        void CloseSplashScreen();
        void Progress(double value);
        void SetProgressState(bool isIndeterminate);
    }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class LayoutHelper
    {
        /// <summary>The nearest visual ancestor of the type, the element itself included, or null.</summary>
        public static T FindParentObject<T>(DependencyObject child) where T : class
        {
            for (DependencyObject current = child; current != null;
                 current = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
            {
                if (current is T found)
                    return found;
            }
            return null;
        }
    }
}
