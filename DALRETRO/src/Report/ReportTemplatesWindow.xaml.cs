/*
 * Lists the report templates of one report type in a grid and lets the user create, edit, delete
 * and run them. The constructor loads the templates through Context and binds the grid to that
 * same collection, so each add or delete is done both through Context and on the collection to
 * keep the grid in step with storage. New and edited templates go through DoEdit, which opens
 * ReportMasterWindow and saves only when that dialog returns true. Running a template writes an
 * .xlsx file with ReportBuilder, starts that file and bumps a usage counter chosen by the report
 * type.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Reports;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Reports;
using DALRETRO.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace DALRETRO.Report
{
    /// <summary>
    /// Логика взаимодействия для ReportTemplatesWindow.xaml
    /// </summary>
    public partial class ReportTemplatesWindow
    {
        /// <summary>
        /// Fixed for the window's lifetime: stamped onto new templates in DoEdit and used to pick
        /// the metric counter after a report is built.
        /// </summary>
        private readonly ReportType reportType;
        /// <summary>
        /// Grid item source; items added or removed here show up in the grid without rebinding.
        /// </summary>
        private readonly ObservableCollection<ReportTemplate> templates;
        private readonly ReportBuilder reportBuilder;

        public ReportTemplatesWindow(ReportType reportType, ReportBuilder reportBuilder)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            this.reportType = reportType;
            this.reportBuilder = reportBuilder;

            this.templates = Context.GetReportTemplates(reportType);
            this.grid.ItemsSource = this.templates;
        }

        private void bNewTemplate_Click(object sender, RoutedEventArgs e)
        {
            ReportTemplate reportTemplate = new ReportTemplate();
            DoEdit(reportTemplate);
        }


        private void bEditTemplate_Click(object sender, RoutedEventArgs e)
        {
            var reportTemplate = this.view.FocusedRow as ReportTemplate;
            if (reportTemplate == null)
                return;
            if (reportTemplate.IsStandard)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show((System.Windows.FrameworkElement)this, "Выбранный шаблон изменить невозможно, т.к. он является стандартным.",
                    "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }
            DoEdit(reportTemplate);
        }

        /// <summary>
        /// A template in state Added is edited in place, since nothing of it is stored yet; a
        /// stored one is edited on a copy marked Modified, so cancelling the master window leaves
        /// the grid row unchanged, and the edits are copied back only when the dialog returns true.
        /// </summary>
        private void DoEdit(ReportTemplate reportTemplate)
        {
            ReportTemplate reportTemplateEdit;
            if (reportTemplate.State == PersistentState.Added)
            {
                reportTemplate.ReportType = this.reportType;
                reportTemplateEdit = reportTemplate;
            }
            else
            {
                reportTemplateEdit = new ReportTemplate();
                reportTemplateEdit.Assign(reportTemplate);
                reportTemplateEdit.State = PersistentState.Modified;
            }

            var wnd = new ReportMasterWindow(reportTemplateEdit, this.reportBuilder)
            {
                Owner = this,
                Title = reportTemplate.State == PersistentState.Added ? "Создание нового шаблона" : "Правка шаблона",
            };

            // On OK a new template gets its creation time, is saved, appended to the grid and
            // focused; an existing one takes the copy's values back, gets its modification time
            // and is saved.
            if (wnd.ShowDialog() == true)
            {
                if (reportTemplate.State == PersistentState.Added)
                {
                    reportTemplate.CreateDate = DateTime.Now;
                    Context.SaveReportTemplate(reportTemplate);
                    this.templates.Add(reportTemplate);
                    this.view.FocusedRow = reportTemplate;
                }
                else
                {
                    reportTemplate.Assign(reportTemplateEdit);
                    reportTemplate.ModifyDate = DateTime.Now;
                    Context.SaveReportTemplate(reportTemplate);
                }
            }
        }

        private void bDeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            var reportTemplate = this.view.FocusedRow as ReportTemplate;
            if (reportTemplate == null)
                return;
            if (reportTemplate.IsStandard)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show((System.Windows.FrameworkElement)this, "Выбранный шаблон удалить невозможно, т.к. он является стандартным.",
                    "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            // Context is updated before the collection, so if the delete throws, the row stays in
            // the grid.
            if (DevExpress.Xpf.Core.DXMessageBox.Show((System.Windows.FrameworkElement)this, "Вы действительно хотите удалить выбранный шаблон?",
                "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                Context.DeleteReportTemplate(reportTemplate);
                this.templates.Remove(reportTemplate);
            }
        }

        private void bCreateReport_Click(object sender, RoutedEventArgs e)
        {
            var reportTemplate = this.view.FocusedRow as ReportTemplate;
            if (reportTemplate == null)
                return;
            var d = new Microsoft.Win32.SaveFileDialog();
            // The suggested name carries the current time in yyyyMMdd_HHmmss form, so runs at
            // different seconds suggest different names.
            d.FileName = $"Отчет_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}";
            d.Filter = "*.xlsx|*.xlsx";
            if (d.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                // The wait cursor is set before the build and put back in finally, which also runs
                // on the early returns after a metric is counted and on an exception from Build,
                // which is not caught here.
                this.Cursor = System.Windows.Input.Cursors.Wait;
                ThreadUtils.ProcessMessage();
                try
                {

                    this.reportBuilder.Build(reportTemplate, d.FileName);
                    System.Diagnostics.Process.Start(d.FileName);

                    // Only these three report types are counted; any other type builds and starts
                    // the file without a metric.
                    if (reportType == ReportType.FormatDT)
                    {
                        Metrics.Inc("dalretro_formatdt_create_report");
                        return;
                    }

                    if (reportType == ReportType.GoodsTS)
                    {
                        Metrics.Inc("dalretro_goodsts_create_report");
                        return;
                    }

                    if (reportType == ReportType.Nomenclature)
                    {
                        Metrics.Inc("dalretro_spr_nomenclature_excel");
                    }
                }
                finally
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeButton(this);
        }

        /// <summary>
        /// Double-clicking a data row runs the focused template; clicks on the column header panel,
        /// on the filter button or outside any row are ignored.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var info = this.view.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (info != null && info.HitTest != TableViewHitTest.ColumnPanel &&
                info.HitTest != TableViewHitTest.ColumnFilterButton && this.grid.GetRow(info.RowHandle) != null)
            {
                this.bCreateReport_Click(null, null);
            }
        }
    }
}
