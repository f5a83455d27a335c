/*
 * Implements the DevExpress ISplashScreen calls on a plain window: closing closes the window, and
 * the progress value and the indeterminate mode go straight to its progressBar.
 */
using System.Windows;
using DevExpress.Xpf.Core;

namespace DALRETRO.Controls
{
    /// <summary>
    /// Заставка "Загрузка..." на время долгих операций (DXSplashScreen.Show&lt;LoadingSplashScreen&gt;())
    /// </summary>
    public partial class LoadingSplashScreen : Window, ISplashScreen
    {
        public LoadingSplashScreen()
        {
            InitializeComponent();
        }

        public void CloseSplashScreen()
        {
            Close();
        }

        /// <summary>
        /// The value is passed unchanged, and the WPF progress bar clamps it to its Minimum–Maximum
        /// range.
        /// </summary>
        public void Progress(double value)
        {
            progressBar.Value = value;
        }

        public void SetProgressState(bool isIndeterminate)
        {
            progressBar.IsIndeterminate = isIndeterminate;
        }
    }
}
