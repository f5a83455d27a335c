/*
 * Lets the user reorder the parameters of a report template, working in place on the template's
 * Parameters collection that the grid shows. SetData stores the template and document and binds
 * the grid; the buttons then reorder by default order, alphabetically, or one step up or down.
 * Moving up or down depends on viewParameters_FocusedRowChanged having disabled the arrow that
 * would step past either end of the list. The bulk reorders wrap their changes in BeginDataUpdate
 * and EndDataUpdate and then refresh the arrow states by hand.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Domain.Models.Vsklad;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DALRETRO.Vsklad.Reports
{
    /// <summary>
    /// Логика взаимодействия для VOrderParameters.xaml
    /// </summary>
    public partial class VOrderParameters : UserControl
    {
        ReportTemplate reportTemplate;
        Document document;

        public VOrderParameters()
        {
            InitializeComponent();
        }

        public void SetData(ReportTemplate reportTemplate, Document document)
        {
            this.reportTemplate = reportTemplate;
            this.document = document;
            gridParameters.ItemsSource = reportTemplate.Parameters;
        }

        private void bDefaultOrder_Click(object sender, RoutedEventArgs e)
        {
            // Batches the grid's updates during the many swaps; the finally block ends the batch
            // even if a swap throws.
            gridParameters.BeginDataUpdate();
            try
            {
                List<ParameterInfo> allParams = ReportsContext.GetAllReportParameters(document, true);
                // i is the next slot to fill: every position before i already holds a parameter in
                // default order.
                int i = 0;
                // Example: default order A, B, C and template [C, A]. A is found at index 1 and
                // swapped into slot 0, giving [A, C]; B is not in the template and is skipped; C
                // is already at slot 1. Result [A, C].
                foreach (ParameterInfo item in allParams)
                {
                    ParameterInfo pi = reportTemplate.Parameters.FirstOrDefault(a => a.Parameter == item.Parameter);
                    if (pi != null)
                    {
                        int idx = reportTemplate.Parameters.IndexOf(pi);
                        if (idx > -1)
                        {
                            ParameterInfo tmp = reportTemplate.Parameters[idx];
                            reportTemplate.Parameters[idx] = reportTemplate.Parameters[i];
                            reportTemplate.Parameters[i] = tmp;
                            i++;
                        }
                    }
                }
            }
            finally
            {
                gridParameters.EndDataUpdate();
                // Called with nulls because the handler only reads the grid's focus, and the
                // focused row's index may have changed.
                viewParameters_FocusedRowChanged(null, null);
            }
        }

        private void bABCOrder_Click(object sender, RoutedEventArgs e)
        {
            gridParameters.BeginDataUpdate();
            try
            {
                // Takes a sorted copy first so overwriting the collection by index does not
                // disturb the order being copied from.
                List<ParameterInfo> sortedParameters = reportTemplate.Parameters.OrderBy(p => p.Name).ToList();
                for (int i = 0; i < sortedParameters.Count; i++)
                {
                    // Writes back slot by slot so the grid and the template keep the same
                    // collection instance.
                    reportTemplate.Parameters[i] = sortedParameters[i];
                }
            }
            finally
            {
                gridParameters.EndDataUpdate();
                viewParameters_FocusedRowChanged(null, null);
            }
        }

        private void bArrowTop_Click(object sender, RoutedEventArgs e)
        {
            int rh = viewParameters.FocusedRowHandle;
            if (gridParameters.IsValidRowHandle(rh))
            {
                // Converts the grid's row handle to a position in the underlying list, which is
                // the index the swap needs.
                int idx = gridParameters.GetListIndexByRowHandle(rh);
                ParameterInfo pi = reportTemplate.Parameters[idx];
                // Needs idx > 0; the up arrow is enabled only in that case.
                reportTemplate.Parameters[idx] = reportTemplate.Parameters[idx - 1];
                reportTemplate.Parameters[idx - 1] = pi;
                // Moves the focus along with the parameter so repeated clicks keep moving the same
                // one.
                viewParameters.FocusedRow = pi;
            }
        }

        private void bArrowDown_Click(object sender, RoutedEventArgs e)
        {
            int rh = viewParameters.FocusedRowHandle;
            if (gridParameters.IsValidRowHandle(rh))
            {
                int idx = gridParameters.GetListIndexByRowHandle(rh);
                ParameterInfo pi = reportTemplate.Parameters[idx];
                // Needs idx to be below the last index; the down arrow is enabled only in that
                // case.
                reportTemplate.Parameters[idx] = reportTemplate.Parameters[idx + 1];
                reportTemplate.Parameters[idx + 1] = pi;
                viewParameters.FocusedRow = pi;
            }
        }

        private void viewParameters_FocusedRowChanged(object sender, DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e)
        {
            // Both arrows start disabled so that when no valid row is focused neither can be
            // clicked.
            bArrowTop.IsEnabled = false;
            bArrowDown.IsEnabled = false;
            int rh = viewParameters.FocusedRowHandle;
            if (gridParameters.IsValidRowHandle(rh))
            {
                int idx = gridParameters.GetListIndexByRowHandle(rh);
                bArrowTop.IsEnabled = idx > 0;
                bArrowDown.IsEnabled = idx < reportTemplate.Parameters.Count - 1;
            }
        }
    }
}
