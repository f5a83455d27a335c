using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.Helpers
{
    /// <summary>
    /// Z-order of an element inside its panel (Panel.ZIndex)
    /// </summary>
    public static class FrameworkElementExtensions
    {
        public static int GetZIndex(this UIElement element)
        {
            return Panel.GetZIndex(element);
        }

        public static void SetZIndex(this UIElement element, int value)
        {
            Panel.SetZIndex(element, value);
        }
    }
}
