/*
 * Lets the user reorder the template's parameters in a grid bound directly to its Parameters list,
 * so every swap here changes the template itself. Reordering is by single-step moves, by the order
 * in which ReportBuilder lists all parameters, or by name. After each bulk reorder the up and down
 * buttons are reset from the focused row's new position through viewParameters_FocusedRowChanged.
 * SetData must run first.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices.Reports;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Reports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.Report
{
    /// <summary>
    /// Логика взаимодействия для VOrderParameters.xaml
    /// </summary>
    public partial class VOrderParameters
    {
        private ReportTemplate reportTemplate;
        private ReportBuilder reportBuilder;

        public VOrderParameters()
        {
            InitializeComponent();
        }

        public void SetData(ReportTemplate reportTemplate, ReportBuilder reportBuilder)
        {
            this.reportTemplate = reportTemplate;
            this.reportBuilder = reportBuilder;

            this.gridParameters.ItemsSource = reportTemplate.Parameters;
        }

        /// <summary>
        /// Walks all parameters in ReportBuilder order and swaps each match (same Parameter and
        /// UserField) into the next front slot, so matched parameters end up first in that order
        /// and unmatched ones trail behind. Example: [C, A, B] with default order [A, B, C] becomes
        /// [A, C, B], then [A, B, C].
        /// </summary>
        private void bDefaultOrder_Click(object sender, RoutedEventArgs e)
        {
            // BeginDataUpdate and EndDataUpdate hold grid updates until all swaps are done;
            // finally releases the grid even if a swap throws.
            this.gridParameters.BeginDataUpdate();
            try
            {
                var defaultOrder = this.reportBuilder.GetAllReportParameters();

                int selectedIndex = 0;
                foreach (ReportParameter orderParameter in defaultOrder)
                {
                    var orderedParameter = this.reportTemplate.Parameters.FirstOrDefault(a => a.Parameter == orderParameter.Parameter && a.UserField == orderParameter.UserField);
                    if (orderedParameter != null)
                    {
                        int listIndex = this.reportTemplate.Parameters.IndexOf(orderedParameter);
                        if (listIndex > -1)
                        {
                            var temp = this.reportTemplate.Parameters[listIndex];
                            this.reportTemplate.Parameters[listIndex] = this.reportTemplate.Parameters[selectedIndex];
                            this.reportTemplate.Parameters[selectedIndex] = temp;
                            selectedIndex++;
                        }
                    }
                }

            }
            finally
            {
                this.gridParameters.EndDataUpdate();
                this.viewParameters_FocusedRowChanged(null, null);
            }
        }

        private void bABCOrder_Click(object sender, RoutedEventArgs e)
        {
            this.gridParameters.BeginDataUpdate();
            try
            {
                // ToList materializes the sorted order first, since OrderBy is lazy and writing
                // back into the list it reads from would disturb it; equal names keep their
                // current relative order.
                var abc = this.reportTemplate.Parameters.OrderBy(p => p.Name).ToList();
                for (int i = 0; i < abc.Count; i++)
                {
                    this.reportTemplate.Parameters[i] = abc[i];
                }
            }
            finally
            {
                this.gridParameters.EndDataUpdate();
                this.viewParameters_FocusedRowChanged(null, null);
            }
        }

        private void bArrowTop_Click(object sender, RoutedEventArgs e)
        {
            // Maps the view's row handle to the index in Parameters, as the grid's row order may
            // differ from the list's. Index 0 is not checked here; the button is disabled for it
            // by viewParameters_FocusedRowChanged.
            int focusedHandle = this.viewParameters.FocusedRowHandle;
            if (this.gridParameters.IsValidRowHandle(focusedHandle))
            {
                var listIndex = this.gridParameters.GetListIndexByRowHandle(focusedHandle);
                var temp = this.reportTemplate.Parameters[listIndex];
                this.reportTemplate.Parameters[listIndex] = this.reportTemplate.Parameters[listIndex - 1];
                this.reportTemplate.Parameters[listIndex - 1] = temp;
                // Focus follows the moved item to its new position.
                this.viewParameters.FocusedRow = temp;
            }
        }

        private void bArrowDown_Click(object sender, RoutedEventArgs e)
        {
            int focusedHandle = this.viewParameters.FocusedRowHandle;
            if (this.gridParameters.IsValidRowHandle(focusedHandle))
            {
                var listIndex = this.gridParameters.GetListIndexByRowHandle(focusedHandle);
                var temp = this.reportTemplate.Parameters[listIndex];
                this.reportTemplate.Parameters[listIndex] = this.reportTemplate.Parameters[listIndex + 1];
                this.reportTemplate.Parameters[listIndex + 1] = temp;
                this.viewParameters.FocusedRow = temp;
            }
        }

        /// <summary>
        /// Both buttons start disabled and are enabled only for a valid focused row with a
        /// neighbour in that direction; with three rows, index 0 enables only down and index 2 only
        /// up.
        /// </summary>
        private void viewParameters_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            this.bArrowTop.IsEnabled = false;
            this.bArrowDown.IsEnabled = false;
            int focusedHandle = this.viewParameters.FocusedRowHandle;
            if (this.gridParameters.IsValidRowHandle(focusedHandle))
            {
                var listIndex = this.gridParameters.GetListIndexByRowHandle(focusedHandle);
                this.bArrowTop.IsEnabled = listIndex > 0;
                this.bArrowDown.IsEnabled = listIndex < (this.reportTemplate.Parameters.Count - 1);
            }
        }
    }
}
