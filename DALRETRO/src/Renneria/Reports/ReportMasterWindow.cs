/*
 * Runs a five-step wizard that edits one ReportTemplate for a given Document. SetPage builds a new
 * page control for the chosen step, puts it in borderContent and records it in currentPage. The
 * Back and Next handlers read currentPage to pick the neighbouring step. Next first calls
 * ValidatePage, and on the last step it ends the dialog with DialogResult true. The same template
 * object is passed to every page control through SetData, so the caller reads the outcome from the
 * object it passed in.
 */
namespace DALRETRO.Renneria.Reports;

using DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Vsklad.Reports;
using DALRETRO.Domain.Models.Vsklad;
using System.Windows;

/// <summary>
/// Interaction logic for ReportMasterWindow.xaml
/// </summary>
public partial class ReportMasterWindow : DevExpress.Xpf.Core.DXWindow
{
	/// <summary>
	/// The template shared by all page controls; ValidatePage checks its Parameters count and Name.
	/// </summary>
	private readonly ReportTemplate reportTemplate;

	private readonly Document document;

	/// <summary>
	/// The step now on screen; bBack_Click and bNext_Click branch on it, and only SetPage changes
	/// it.
	/// </summary>
	private Page currentPage;

	public ReportMasterWindow(ReportTemplate reportTemplate, Document document)
	{
		InitializeComponent();
		DALRETRO.Helpers.WindowHelper.SetSmallIcon(this);
		this.reportTemplate = reportTemplate;
		this.document = document;
		// The wizard opens on the first step, where SetPage also disables Back.
		SetPage(Page.ChoiceParameters);
	}

	private void SetPage(Page page)
	{
		// Buttons are reset on every call, so a disabled Back or the "Готово" caption from an
		// earlier step does not carry over.
		bNext.IsEnabled = true;
		bBack.IsEnabled = true;
		bNext.Content = "Далее >";
		System.Windows.Controls.UserControl content = null;
		switch (page)
		{
			case Page.ChoiceParameters:
				// A fresh control is built each time a step is shown, so any state held only by
				// the previous control is dropped.
				content = new VChoiceParameters();
				((VChoiceParameters)content).SetData(reportTemplate, document);
				bBack.IsEnabled = false;
				break;
			case Page.OrderParameters:
				content = new VOrderParameters();
				((VOrderParameters)content).SetData(reportTemplate, document);
				break;
			case Page.SortParameters:
				content = new VSortParameters();
				((VSortParameters)content).SetData(reportTemplate);
				break;
			case Page.ReportType:
				content = new VReportType();
				((VReportType)content).SetData(reportTemplate);
				break;
			case Page.ReportInfo:
				content = new VReportInfo();
				((VReportInfo)content).SetData(reportTemplate);
				bNext.Content = "Готово";
				break;
		}
		borderContent.Child = content;
		currentPage = page;
	}

	private void bBack_Click(object sender, RoutedEventArgs e)
	{
		// ChoiceParameters has no case because Back is disabled there; any unlisted step makes the
		// click do nothing.
		switch (currentPage)
		{
			case Page.ReportInfo:
				SetPage(Page.SortParameters);
				break;
			case Page.SortParameters:
				SetPage(Page.OrderParameters);
				break;
			case Page.OrderParameters:
				SetPage(Page.ChoiceParameters);
				break;
		}
	}

	private void bNext_Click(object sender, RoutedEventArgs e)
	{
		switch (currentPage)
		{
			case Page.ChoiceParameters:
				if (ValidatePage(Page.ChoiceParameters))
					SetPage(Page.OrderParameters);
				break;
			case Page.OrderParameters:
				if (ValidatePage(Page.OrderParameters))
					SetPage(Page.SortParameters);
				break;
			case Page.SortParameters:
				if (ValidatePage(Page.SortParameters))
					SetPage(Page.ReportInfo);
				break;
			case Page.ReportInfo:
				// Setting DialogResult closes the modal window, and the caller's ShowDialog
				// returns true.
				if (ValidatePage(Page.ReportInfo))
					DialogResult = true;
				break;
		}
	}

	/// <summary>
	/// Only the first and last steps have checks; every other step always passes.
	/// </summary>
	private bool ValidatePage(Page page)
	{
		switch (page)
		{
			case Page.ChoiceParameters:
				if (reportTemplate.Parameters.Count == 0)
				{
					MessageBox.Show(this, "Выберите поля.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
					return false;
				}
				break;
			case Page.ReportInfo:
				// A name of only spaces, such as "   ", trims to length 0 and is rejected the same
				// way as null.
				if (reportTemplate.Name == null || reportTemplate.Name.Trim().Length == 0)
				{
					MessageBox.Show(this, "Введите название шаблона отчета.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
					return false;
				}
				break;
		}
		return true;
	}

	private void bCancel_Click(object sender, RoutedEventArgs e)
	{
		// Closes the dialog so ShowDialog returns false, and the caller does not save the
		// template.
		DialogResult = false;
	}

	private void DXWindow_Loaded(object sender, RoutedEventArgs e)
	{
		DALRETRO.Helpers.WindowHelper.HideMinimizeButton(this);
	}
}
