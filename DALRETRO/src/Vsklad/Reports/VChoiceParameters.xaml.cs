/*
 * Lets the user move report parameters between two grids: an available list that is re-queried
 * from ReportsContext for the current template and document, and a chosen list bound directly to
 * the template's own Parameters collection. SetData must run before any button is used, because
 * every handler works on the stored template and document. Each arrow button edits the template's
 * Parameters in place and then rebuilds the available list, so the left grid is always recomputed
 * rather than edited item by item.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Domain.Models.Vsklad;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.Vsklad.Reports
{
    /// <summary>
    /// Логика взаимодействия для VChoiceParameters.xaml
    /// </summary>
    public partial class VChoiceParameters : UserControl
    {
        ReportTemplate reportTemplate;
        Document document;
        /// <summary>
        /// Replaced by a fresh collection on every refresh, so it holds what was available after
        /// the most recent change.
        /// </summary>
        ObservableCollection<ParameterInfo> availableParameters;

        public VChoiceParameters()
        {
            InitializeComponent();
        }

        public void SetData(ReportTemplate reportTemplate, Document document)
        {
            this.reportTemplate = reportTemplate;
            this.document = document;
            RefreshAvailableParameters();
            // The chosen grid shows the template's collection itself, so the button handlers
            // change the template's parameters directly.
            gridChoicedParameters.ItemsSource = reportTemplate.Parameters;          
        }

   

        private void RefreshAvailableParameters()
        {
            // The result depends on both the template and the document, so it is asked for again
            // after every add or remove.
            availableParameters = ReportsContext.GetAvailableParameters(reportTemplate, document);
            gridAvailableParameters.ItemsSource = availableParameters;
        }


        private void bArrowRight_Click(object sender, RoutedEventArgs e)
        {
            foreach (ParameterInfo param in viewAvailableParameters.SelectedRows)
            {
                reportTemplate.Parameters.Add(param);
            }
            RefreshAvailableParameters();
        }

        private void bDoublearrowRight_Click(object sender, RoutedEventArgs e)
        {
            // Moves every row currently listed as available, whatever is selected.
            foreach (ParameterInfo param in availableParameters)
            {              
                reportTemplate.Parameters.Add(param);
            }
            RefreshAvailableParameters();          
        }

        private void bArrowLeft_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first so the loop does not enumerate a selection that
            // changes as rows are removed from the bound collection.
            foreach (ParameterInfo param in viewChoicedParameters.SelectedRows.ToList())
            {
                reportTemplate.Parameters.Remove(param);
            }
            RefreshAvailableParameters();
        }

        private void bDoubleArrowLeft_Click(object sender, RoutedEventArgs e)
        {
            // Empties the chosen list in place; the refresh then repopulates the available list.
            reportTemplate.Parameters.Clear();
            RefreshAvailableParameters();
        }
    }
}
