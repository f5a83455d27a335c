/*
 * Progress window that can be made unclosable. While AllowClosing is false, the Closing event is
 * cancelled. It starts as true.
 */
using DALRETRO.Helpers;
using System.ComponentModel;

namespace DALRETRO
{
    public partial class RegistryProgressWindow : DevExpress.Xpf.Core.DXWindow
    {
        public RegistryProgressWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            AllowClosing = true;
        }

        public bool AllowClosing { get; set; }

        private void DXWindow_Closig(object sender, CancelEventArgs e)
        {
            e.Cancel = !AllowClosing;
        }
    }
}
