using System.Windows;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// The documents of the store that still need posting and the registry errors found by the
    /// debug report.
    /// </summary>
    public partial class DebugReportErrorsWindow : DevExpress.Xpf.Core.DXWindow
    {
        public DebugReportErrorsWindow(DebugReport report)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            gridDocuments.ItemsSource = report.NeedPoolStack;
            gridErrors.ItemsSource = report.Errors;
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
