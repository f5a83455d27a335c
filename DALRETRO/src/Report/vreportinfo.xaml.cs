/*
 * Edits a template's name and comment through two editors bound by SetData to its Name and Comment
 * properties; key presses in either editor are passed to FocusHelper.
 */
using DevExpress.Xpf.Editors;
using DALRETRO.Domain.Models.Reports;
using DALRETRO.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DALRETRO.Report
{
    /// <summary>
    /// Логика взаимодействия для VReportInfo.xaml
    /// </summary>
    public partial class VReportInfo
    {
        public VReportInfo()
        {
            InitializeComponent();
        }

        public void SetData(ReportTemplate reportTemplate)
        {
            // The bindings take the template itself as source, so calling SetData again rebinds
            // both editors to the new template.
            this.eName.SetBinding(BaseEdit.EditValueProperty, new Binding("Name") { Source = reportTemplate });
            this.eComment.SetBinding(BaseEdit.EditValueProperty, new Binding("Comment") { Source = reportTemplate });
        }

        private void eName_KeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        private void eComment_KeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }
    }
}
