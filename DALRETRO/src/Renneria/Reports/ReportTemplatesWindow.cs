/*
 * Lists the report templates for one document and lets the user create, edit, delete or run them.
 * The templates are loaded once through ReportsContext into an ObservableCollection bound to the
 * grid, so adding and removing items updates the grid. Creating and editing go through
 * ReportMasterWindow. Nothing is saved through Context unless the wizard returns true. Base
 * templates cannot be edited or deleted. Running a template picks an output file name from the
 * document and writes the report through ReportsContext, then opens the file.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

namespace DALRETRO.Renneria.Reports;

/// <summary>
/// Interaction logic for ReportTemplatesWindow.xaml
/// </summary>
public partial class ReportTemplatesWindow : DevExpress.Xpf.Core.DXWindow
{
	private readonly ObservableCollection<ReportTemplate> templates;

	private readonly Document document;

	/// <summary>
	/// Passed unchanged to ReportsContext.CreateReport with every report built from this window.
	/// </summary>
	private readonly bool errorsExists;

	public ReportTemplatesWindow(Document document, bool errorsExists)
	{
		InitializeComponent();
		WindowHelper.SetSmallIcon(this);
		this.document = document;
		this.templates = ReportsContext.GetAllReportTemplates(document);
		this.errorsExists = errorsExists;
		this.grid.ItemsSource = this.templates;
	}

	private void bNewTemplate_Click(object sender, RoutedEventArgs e)
	{
		ReportTemplate reportTemplate = new ReportTemplate();
		// A new template takes the document's type.
		reportTemplate.DocumentType = this.document.DocumentType;
		DoEdit(reportTemplate);
	}

	private void bEditTemplate_Click(object sender, RoutedEventArgs e)
	{
		// The focused grid row is the template acted on.
		ReportTemplate reportTemplate = view.FocusedRow as ReportTemplate;
		if (reportTemplate.IsBaseReport)
		{
			MessageBox.Show(this, "Выбранный шаблон изменить невозможно, т.к. он является стандартным.", "Внимание!",
							MessageBoxButton.OK, MessageBoxImage.Warning);
			return;
		}
		DoEdit(reportTemplate);
	}

	private void DoEdit(ReportTemplate reportTemplate)
	{
		ReportTemplate _template = null;
		// A new template is edited directly because it is not in the list yet. An existing one is
		// edited as a copy made with Assign, so cancelling the wizard leaves the grid row
		// untouched.
		if (reportTemplate.IsNew)
		{
			_template = reportTemplate;
		}
		else
		{
			_template = new ReportTemplate();
			_template.Assign(reportTemplate);
		}

		Window _window = new ReportMasterWindow(_template, document);
		_window.Owner = this;
		_window.Title = (reportTemplate.IsNew) ? "Создание нового шаблона" : "Правка шаблона";
		if (_window.ShowDialog() == true)
		{
			if (reportTemplate.IsNew)
			{
				reportTemplate.CreateDate = DateTime.Now;
				reportTemplate.ModifyDate = DateTime.Now;
				// After saving, the ID is read from the converted object and copied onto the list
				// item, so later edits and deletes refer to the saved record.
				DALRETRO.Domain.Models.Reports.ReportTemplate _reportTemplate = _template.NativeFormatToDalretroFormat();
				Context.SaveReportTemplate(_reportTemplate);
				reportTemplate.ID = _reportTemplate.ID;
				templates.Add(reportTemplate);
			} else
			{
				// The wizard's results are copied onto the listed object only after the wizard
				// returns true.
				reportTemplate.Assign(_template);
				reportTemplate.ModifyDate = DateTime.Now;
				Context.SaveReportTemplate(reportTemplate.NativeFormatToDalretroFormat());
			}
		}
	}

	private void bDeleteTemplate_Click(object sender, RoutedEventArgs e)
	{
		ReportTemplate reportTemplate = view.FocusedRow as ReportTemplate;
		if (reportTemplate.IsBaseReport)
		{
			MessageBox.Show(this, "Выбранный шаблон удалить невозможно, т.к. он является стандартным.", "Внимание!",
							MessageBoxButton.OK, MessageBoxImage.Warning);
			return;
		}

		if (MessageBox.Show(this, "Вы действительно хотите удалить выбранный шаблон?", "Внимание!", MessageBoxButton.YesNo,
							MessageBoxImage.Question) == MessageBoxResult.Yes)
		{
			// The record is deleted from the store before the item is removed from the grid's
			// collection.
			Context.DeleteReportTemplate(reportTemplate.NativeFormatToDalretroFormat());
			templates.Remove(reportTemplate);
		}
	}

	private void bCreateReport_Click(object sender, RoutedEventArgs e)
	{
		ReportTemplate reportTemplate = view.FocusedRow as ReportTemplate;

		// The file name uses the first non-blank of the registry number, the specification number
		// or a timestamp. In the registry number '/' becomes '_' because Windows file names cannot
		// contain '/'; for example "A/B" becomes "A_B".
		string regNumber = "";
		if (!string.IsNullOrWhiteSpace(document.GtdRegistryNumberStringValue))
		{
			regNumber = document.GtdRegistryNumberStringValue.Replace('/', '_');
		}
		else if (!string.IsNullOrWhiteSpace(document.SpecificationNumber))
		{
			regNumber = document.SpecificationNumber;
		}
		else
		{
			regNumber = DateTime.Now.ToString("yyyyMMdd_HHmmss");
		}

		SaveFileDialog dlg = new SaveFileDialog();
		dlg.FileName = string.Format("Отчет_{0}", regNumber);
		// For any other report type no filter is set.
		if (reportTemplate.ReportType == ReportType.Excel)
		{
			dlg.Filter = "*.xlsx|*.xlsx";
		}
		else if (reportTemplate.ReportType == ReportType.Xml)
		{
			dlg.Filter = "*.xml|*.xml";
		}
		if (dlg.ShowDialog(this.GetWindow()) == true)
		{
			this.Cursor = Cursors.Wait;
			// Called after the wait cursor is set and before the blocking CreateReport call.
			Helpers.ThreadUtils.ProcessMessage();
			try
			{
				ReportsContext.CreateReport(document, reportTemplate, dlg.FileName, errorsExists);
				// Opens the finished file, and runs only if CreateReport did not throw.
				Process.Start(dlg.FileName);
			}
			finally
			{
				// The cursor is restored even when report creation or opening the file throws.
				this.Cursor = Cursors.Arrow;
			}
		}
	}

	private void DXWindow_Loaded(object sender, RoutedEventArgs e)
	{
		WindowHelper.HideMinimizeButton(this);
	}
}
