/*
 * Shows a report template's name and comment in two editors bound to those properties.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Domain.Models.Vsklad;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DALRETRO.Vsklad.Reports
{
    /// <summary>
    /// Логика взаимодействия для VReportInfo.xaml
    /// </summary>
    public partial class VReportInfo : UserControl
    {
        public VReportInfo()
        {
            InitializeComponent();
        }

        public void SetData(ReportTemplate reportTemplate)
        {
            // The template is set as the binding's Source, so these editors do not depend on the
            // control's DataContext.
            eName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("Name") { Source = reportTemplate });
            eComment.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("Comment") { Source = reportTemplate });
        }

    }
}
