/*
 * Shows whether a report template produces Excel or XML output and writes a new choice back to the
 * template.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DALRETRO.AppServices.Vsklad.Reports;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.Vsklad.Reports
{
    /// <summary>
    /// Логика взаимодействия для VReportType.xaml
    /// </summary>
    public partial class VReportType : UserControl
    {
        ReportTemplate reportTemplate;

        public VReportType()
        {
            InitializeComponent();

        }


        public void SetData(ReportTemplate reportTemplate)
        {
            this.reportTemplate = reportTemplate;
            // If the type is neither Excel nor Xml, neither radio button is checked.
            if (reportTemplate.ReportType == ReportType.Excel)
            {
                rbExcel.IsChecked = true;
            }
            else if (reportTemplate.ReportType == ReportType.Xml)
            {
                rbXML.IsChecked = true;
            }
            // The handlers are attached only after the initial state is set, so setting IsChecked
            // above does not trigger a write back to the template.
            rbExcel.Checked += rbExcel_Checked;
            rbXML.Checked += rbXML_Checked;
        }

        private void rbXML_Checked(object sender, RoutedEventArgs e)
        {
            // Only the newly checked button raises Checked, so the template follows the user's
            // latest choice.
            reportTemplate.ReportType = ReportType.Xml;
        }

        private void rbExcel_Checked(object sender, RoutedEventArgs e)
        {
            reportTemplate.ReportType = ReportType.Excel;
        }

    }
}
