/*
 * Lets a window be dragged with the mouse. DragMove runs only while the left button is pressed and
 * sender is non-null.
 */
using System.Windows.Input;
using System.Windows;

namespace CurrencyLibrary.Core
{
    public class WindowMove
    {
        public void WindowMoving(Window win, object sender, MouseEventArgs e, bool isMain)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (sender != null)
                {
                    // DragMove requires the left button to be down, which the check above ensures.
                    win.DragMove();
                }
            }
        }
    }
}
