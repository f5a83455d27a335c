using System.Windows;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// The movement of every party of the store in the period of the debug report. Non-modal: it
    /// stays open beside the ribbon that built it (the ribbon is not needed to show the rows).
    /// </summary>
    public partial class DebugReportWindow : DevExpress.Xpf.Core.DXWindow
    {
        public DebugReportWindow(DebugReport report, VRibbon ribbon)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            txtTitle.Text = $"Склад {report.StoreCode}, период {report.BeginDate:dd.MM.yyyy} - {report.EndDate:dd.MM.yyyy}";
            gridRows.ItemsSource = report.Rows;
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
