/*
 * Key handler that turns Enter into focus movement like Tab: Enter goes to the next element,
 * Shift+Enter to the previous one.
 */
using System.Windows;
using System.Windows.Input;

namespace DALRETRO.Helpers
{
    public static class FocusHelper
    {
        public static void KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Modifiers must equal Shift exactly, so Ctrl+Shift+Enter still moves forward.
                var type = e.KeyboardDevice.Modifiers == ModifierKeys.Shift ?
                    FocusNavigationDirection.Previous : FocusNavigationDirection.Next;

                ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(type));

                e.Handled = true;
            }
        }
    }
}
