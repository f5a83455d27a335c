/*
 * Plain window used as a splash screen. Closing the splash closes the window, and progress value
 * and indeterminate-state updates are accepted but ignored.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Core;

namespace DALRETRO
{
    public partial class MigrateDocumentsManagerWindow : Window, ISplashScreen
    {
        public MigrateDocumentsManagerWindow()
        {
            InitializeComponent();
        }

        public void CloseSplashScreen()
        {
            Close();
        }

        public void Progress(double value)
        {
        }

        public void SetProgressState(bool isIndeterminate)
        {
        }
    }
}
