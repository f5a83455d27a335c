/*
 * Lets the user move report parameters between an available list and the template's chosen list,
 * each shown in its own grid. The chosen grid is bound straight to the template's Parameters,
 * while the available list is rebuilt from ReportBuilder for the template after every move, so
 * which parameters count as available is decided by ReportBuilder. SetData must run before any
 * button is used, because every handler reads the template and builder it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices.Reports;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Reports;

namespace DALRETRO.Report
{
    /// <summary>
    /// Логика взаимодействия для VChoiceParameters.xaml
    /// </summary>
    public partial class VChoiceParameters
    {
        private ReportTemplate reportTemplate;
        private ReportBuilder reportBuilder;
        /// <summary>
        /// Replaced by a new collection on each refresh, so indexes into it are not valid across a
        /// move.
        /// </summary>
        private ObservableCollection<ReportParameter> availableParameters;

        public VChoiceParameters()
        {
            InitializeComponent();
        }

        public void SetData(ReportTemplate reportTemplate, ReportBuilder reportBuilder)
        {
            this.reportTemplate = reportTemplate;
            this.reportBuilder = reportBuilder;

            this.RefreshAvailableParameters();
            this.gridChoicedParameters.ItemsSource = reportTemplate.Parameters;
        }

        private void RefreshAvailableParameters()
        {
            this.availableParameters = new ObservableCollection<ReportParameter>(this.reportBuilder.GetAvailableParameters(reportTemplate));
            this.gridAvailableParameters.ItemsSource = this.availableParameters;
        }

        /// <summary>
        /// Before moving, focus is remembered as the row just above the focused one, or the first
        /// row when the focused one is first, so that after the refresh focus can land near the
        /// moved rows; for example, focus on index 3 remembers index 2.
        /// </summary>
        private void bArrowRight_Click(object sender, RoutedEventArgs e)
        {
            var focusedParameter = this.viewAvailableParameters.FocusedRow as ReportParameter;
            if (focusedParameter != null)
            {
                int index = this.availableParameters.IndexOf(focusedParameter);
                if (index > 0)
                {
                    index--;
                }
                focusedParameter = this.availableParameters[index];
            }
            
            foreach (ReportParameter selectedParameter in this.viewAvailableParameters.SelectedRows)
            {
                this.reportTemplate.Parameters.Add(selectedParameter);
            }
            this.RefreshAvailableParameters();
            if (focusedParameter != null)
            {
                this.viewAvailableParameters.ClearSelection();
                // The remembered row is looked up again by its Parameter value in the rebuilt
                // list; if none matches, focus is set to null.
                focusedParameter = this.availableParameters.FirstOrDefault(p => p.Parameter == focusedParameter.Parameter);
                this.viewAvailableParameters.FocusedRow = focusedParameter;
            }
        }

        private void bDoublearrowRight_Click(object sender, RoutedEventArgs e)
        {
            // The loop adds to the template list only; the available collection it enumerates is
            // rebuilt after the loop, not during it.
            foreach (ReportParameter availableParameter in this.availableParameters)
            {
                this.reportTemplate.Parameters.Add(availableParameter);
            }
            this.RefreshAvailableParameters();
        }

        private void bArrowLeft_Click(object sender, RoutedEventArgs e)
        {
            // ToList snapshots the selection, because removing items from the bound collection
            // changes the selected rows while they are being enumerated.
            foreach (ReportParameter selectedParameter in this.viewChoicedParameters.SelectedRows.ToList())
            {
                this.reportTemplate.Parameters.Remove(selectedParameter);
            }
            this.RefreshAvailableParameters();
        }

        private void bDoubleArrowLeft_Click(object sender, RoutedEventArgs e)
        {
            this.reportTemplate.Parameters.Clear();
            this.RefreshAvailableParameters();
        }

        /// <summary>
        /// Double-clicking a data row moves the selection to the chosen list; header panel, filter
        /// button and empty-area clicks are ignored. The chosen grid's handler below does the same
        /// in the other direction.
        /// </summary>
        private void gridAvailableParameters_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var info = this.viewAvailableParameters.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (info != null && info.HitTest != TableViewHitTest.ColumnPanel &&
                info.HitTest != TableViewHitTest.ColumnFilterButton && this.gridAvailableParameters.GetRow(info.RowHandle) != null)
            {
                this.bArrowRight_Click(null, null);
            }
        }

        private void gridChoicedParameters_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var info = this.viewChoicedParameters.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (info != null && info.HitTest != TableViewHitTest.ColumnPanel &&
                info.HitTest != TableViewHitTest.ColumnFilterButton && this.gridChoicedParameters.GetRow(info.RowHandle) != null)
            {
                this.bArrowLeft_Click(null, null);
            }
        }
    }
}
