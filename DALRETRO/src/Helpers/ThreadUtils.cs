/*
 * Blocks until the UI dispatcher has run queued work above Background priority, letting the window
 * redraw during long work.
 */
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DALRETRO.Helpers
{
    public static class ThreadUtils
    {
        public static void ProcessMessage()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }
    }
}
