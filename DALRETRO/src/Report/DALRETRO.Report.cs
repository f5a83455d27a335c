/*
 * Runs a four-step wizard dialog for a report template. Back and Next move through a fixed order:
 * ChoiceParameters, OrderParameters, SortParameters, ReportInfo. SetPage builds a new user control
 * for each step, hands it the shared template (and, for the first two steps, the report builder)
 * and puts it into borderContent. Next first checks the current step with ValidatePage and only
 * moves on if the check passes. On the last step a passing check sets DialogResult to true. The
 * name the template had when the dialog opened is kept, so the duplicate-name check can tell
 * whether an existing template kept its own name.
 */
namespace DALRETRO.Report
{
    using DevExpress.Xpf.Core;
    using DALRETRO.AppServices.Reports;
    using DALRETRO.Domain.Models;
    using DALRETRO.Domain.Models.Reports;
    using DALRETRO.Helpers;
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public partial class ReportMasterWindow : DXWindow
    {
        /// <summary>
        /// Trimmed template name at construction, or empty if it was null; ValidatePage compares
        /// the final name against it case-insensitively.
        /// </summary>
        private string originalName;
        private readonly ReportTemplate reportTemplate;
        private readonly ReportBuilder reportBuilder;
        /// <summary>
        /// Written only by SetPage and read by the Back/Next handlers to decide which step comes
        /// before or after.
        /// </summary>
        private Page currentPage;

        public ReportMasterWindow(ReportTemplate reportTemplate, ReportBuilder reportBuilder)
        {
            this.InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            this.reportTemplate = reportTemplate;
            this.reportBuilder = reportBuilder;
            this.originalName = (reportTemplate.Name == null) ? "" : reportTemplate.Name.Trim();
            // Opening on the first step also disables Back, because SetPage turns it off for
            // ChoiceParameters.
            this.SetPage(DALRETRO.Report.Page.ChoiceParameters);
        }

        private void bBack_Click(object sender, RoutedEventArgs e)
        {
            switch (this.currentPage)
            {
                // The first step has no previous step, so Back does nothing here; the button is
                // already disabled.
                case DALRETRO.Report.Page.ChoiceParameters:
                    break;

                case DALRETRO.Report.Page.OrderParameters:
                    this.SetPage(DALRETRO.Report.Page.ChoiceParameters);
                    break;

                case DALRETRO.Report.Page.SortParameters:
                    this.SetPage(DALRETRO.Report.Page.OrderParameters);
                    break;

                case DALRETRO.Report.Page.ReportInfo:
                    this.SetPage(DALRETRO.Report.Page.SortParameters);
                    break;
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
        }

        /// <summary>
        /// Only ChoiceParameters and ReportInfo have checks in ValidatePage, so the order and sort
        /// steps always advance.
        /// </summary>
        private void bNext_Click(object sender, RoutedEventArgs e)
        {
            switch (this.currentPage)
            {
                case DALRETRO.Report.Page.ChoiceParameters:
                    if (this.ValidatePage(DALRETRO.Report.Page.ChoiceParameters))
                    {
                        this.SetPage(DALRETRO.Report.Page.OrderParameters);
                    }
                    break;

                case DALRETRO.Report.Page.OrderParameters:
                    if (this.ValidatePage(DALRETRO.Report.Page.OrderParameters))
                    {
                        this.SetPage(DALRETRO.Report.Page.SortParameters);
                    }
                    break;

                case DALRETRO.Report.Page.SortParameters:
                    if (this.ValidatePage(DALRETRO.Report.Page.SortParameters))
                    {
                        this.SetPage(DALRETRO.Report.Page.ReportInfo);
                    }
                    break;

                case DALRETRO.Report.Page.ReportInfo:
                    if (this.ValidatePage(DALRETRO.Report.Page.ReportInfo))
                    {
                        // Setting DialogResult closes a window shown with ShowDialog and returns
                        // true to the caller.
                        base.DialogResult = true;
                    }
                    break;
            }
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeButton(this);
        }

        /// <summary>
        /// Both buttons and the Next caption are reset first, and the chosen case then changes
        /// them. A new control is created on every visit, so going Back and Next again rebuilds the
        /// step from the template.
        /// </summary>
        private void SetPage(Page page)
        {
            this.bNext.IsEnabled = true;
            this.bBack.IsEnabled = true;
            this.bNext.Content = "Далее >";
            UserControl control = null;
            switch (page)
            {
                case DALRETRO.Report.Page.ChoiceParameters:
                    control = new VChoiceParameters();
                    (control as VChoiceParameters).SetData(this.reportTemplate, this.reportBuilder);
                    this.bBack.IsEnabled = false;
                    break;

                case DALRETRO.Report.Page.OrderParameters:
                    control = new VOrderParameters();
                    (control as VOrderParameters).SetData(this.reportTemplate, this.reportBuilder);
                    break;

                case DALRETRO.Report.Page.SortParameters:
                    control = new VSortParameters();
                    (control as VSortParameters).SetData(this.reportTemplate);
                    break;

                case DALRETRO.Report.Page.ReportInfo:
                    control = new VReportInfo();
                    (control as VReportInfo).SetData(this.reportTemplate);
                    (control as VReportInfo).eName.Focus();
                    // The last step relabels Next as the finishing action, which bNext_Click turns
                    // into DialogResult = true.
                    this.bNext.Content = "Готово";
                    break;
            }
            // Replacing the border's child drops the previous step's control.
            this.borderContent.Child = control;
            this.currentPage = page;
        }

        private bool ValidatePage(Page page)
        {
            switch (page)
            {
                case DALRETRO.Report.Page.ChoiceParameters:
                    if (this.reportTemplate.Parameters.Count == 0)
                    {
                        DXMessageBox.Show(this, "Выберите поля.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    break;

                case DALRETRO.Report.Page.ReportInfo:
                {
                    // A null, empty or whitespace-only name is rejected before the uniqueness
                    // check.
                    if ((this.reportTemplate.Name == null) || (this.reportTemplate.Name.Trim().Length == 0))
                    {
                        DXMessageBox.Show(this, "Введите название шаблона отчета.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    // Uniqueness is checked only among templates of the same report type,
                    // comparing trimmed names case-insensitively.
                    ObservableCollection<ReportTemplate> reportTemplates = DALRETRO.AppServices.Context.GetReportTemplates(this.reportTemplate.ReportType);
                    int sameNameCount = 0;
                    foreach (ReportTemplate template in reportTemplates)
                    {
                        if (string.Compare(template.Name.Trim(), this.reportTemplate.Name.Trim(), true) == 0)
                        {
                            sameNameCount++;
                        }
                    }
                    // A new (Added) template needs zero matches. An existing template whose name
                    // still equals originalName, ignoring case, may have exactly one match. A
                    // renamed template needs zero. Example: a template opened as "Sales" and still
                    // called "sales" gives sameNameCount 1 and passes, but if it is renamed to
                    // "Costs" while "Costs" exists, the count is 1 with no match to originalName,
                    // so it fails.
                    bool isNameFree = (this.reportTemplate.State == PersistentState.Added) ? (sameNameCount == 0) : ((string.Compare(this.originalName, this.reportTemplate.Name, true) == 0) ? (sameNameCount == 1) : (sameNameCount == 0));
                    if (!isNameFree)
                    {
                        DXMessageBox.Show(this, "Шаблон отчета с таким названием уже существует.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    break;
                }
            }
            return true;
        }
    }
}
