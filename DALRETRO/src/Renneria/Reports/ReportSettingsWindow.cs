/*
 * Collects filters and exports a ProductsDBReportBuilder report to an .xlsx file. The filters are
 * a date range, a status and three optional lists: customs post, consignor and consignee. The
 * optional filter grids stay hidden until the caller passes their lists to the Show methods.
 * Saving pushes the filters into the builder with Refresh, asks for a file name, swaps the form
 * for a progress view and starts the build. The builder's progress and completion events update
 * the progress bar and close the window through the dispatcher. Cancel and window closing both
 * call CancelBuildReport.
 */
namespace DALRETRO.Renneria.Reports;

using DevExpress.Xpf.Editors;
using DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Domain.Enum.Vsklad;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using CoreDXMessageBox = DevExpress.Xpf.Core.DXMessageBox;

/// <summary>
/// Interaction logic for ReportSettingsWindow.xaml
/// </summary>
public partial class ReportSettingsWindow : Window
{
	private readonly ProductsDBReportBuilder reportBuilder;
	private readonly Document openedDocument;

	public ReportSettingsWindow(ProductsDBReportBuilder reportBuilder, Document openedDocument)
	{
		this.reportBuilder = reportBuilder;
		this.openedDocument = openedDocument;
		InitializeComponent();
		// Any other document type keeps the title set in XAML.
		if (reportBuilder.DocumentType == VskladDocumentType.Import)
			Title = "Отчет по таможенным декларациям";
		else if (reportBuilder.DocumentType == VskladDocumentType.Export)
			Title = "Отчет по товарам таможенного союза";

		// These grids become visible only when ShowCustomsPost, ShowConsignor or ShowConsignee is
		// called.
		gridCustomsPost.Visibility = Visibility.Collapsed;
		gridConsignor.Visibility = Visibility.Collapsed;
		gridConsignee.Visibility = Visibility.Collapsed;

		// Status codes 0 to 2 are paired with display names; bSaveExcel_Click passes the Status of
		// each selected item to Refresh.
		List<StatusItem> items = new List<StatusItem>
		{
			new StatusItem { Status = 0, Name = "Не обработан" },
			new StatusItem { Status = 1, Name = "Обработан" },
			new StatusItem { Status = 2, Name = "Оприходован" }
		};
		cbStatus.ItemsSource = items;

		// The handlers do their work through the application dispatcher before touching controls,
		// so the builder may raise these events from any thread.
		reportBuilder.ProgressChanged += reportBuilder_ProgressChanged;
		reportBuilder.BuildReportComplited += reportBuilder_BuildReportComplited;
	}

	private void reportBuilder_BuildReportComplited(object sender, EventArgs e)
	{
		// Close is queued at ApplicationIdle priority, so it runs after higher-priority dispatcher
		// work already pending.
		Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
												   new Action(() =>
												   {
													   this.Close();
												   }));
	}

	private void reportBuilder_ProgressChanged(object sender, EventArgs e)
	{
		Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
												   new Action(() =>
												   {
													   // The action reads reportBuilder.Progress when it
													   // runs, not when the event fired, so the bar shows
													   // the latest value.
													   progress.Value = reportBuilder.Progress;
												   }));
	}

	/// <summary>
	/// Must be called before the user clicks Save, because the selections are only read in
	/// bSaveExcel_Click.
	/// </summary>
	public void ShowCustomsPost(List<string> list)
	{
		cbCustomsPost.ItemsSource = list;

		gridCustomsPost.Visibility = Visibility.Visible;
	}

	public void ShowConsignor(List<string> list)
	{
		cbConsignor.ItemsSource = list;

		gridConsignor.Visibility = Visibility.Visible;
	}

	public void ShowConsignee(List<string> list)
	{
		cbConsignee.ItemsSource = list;

		gridConsignee.Visibility = Visibility.Visible;
	}

	private void bSaveExcel_Click(object Sender, RoutedEventArgs e)
	{
		// An empty date editor means no bound. For example, with only a stop date set, the range
		// runs from DateTime.MinValue up to that date.
		DateTime _startDate = (eStartDate.EditValue == null) ? DateTime.MinValue : eStartDate.DateTime;
		DateTime _stopDate = (eStopDate.EditValue == null) ? DateTime.MaxValue : eStopDate.DateTime;
		// A combo with nothing selected yields an empty list here.
		List<int> _statusFilter = cbStatus.SelectedItems.Cast<StatusItem>().Select(a => a.Status).ToList();
		List<string> postItems = cbCustomsPost.SelectedItems.Cast<string>().ToList();
		List<string> consignorItems = cbConsignor.SelectedItems.Cast<string>().ToList();
		List<string> consigneeItems = cbConsignee.SelectedItems.Cast<string>().ToList();
		// Refresh runs before the save dialog opens, so the filters are already applied even if
		// the user then cancels the dialog.
		reportBuilder.Refresh(_startDate, _stopDate, _statusFilter, postItems, consignorItems, consigneeItems);

		SaveFileDialog dlg = new SaveFileDialog();
		if (reportBuilder.DocumentType == VskladDocumentType.Import)
		{
			// The name ends with a timestamp in the form yyyyMMdd_HHmmss; every non-Import type
			// gets the customs-union name.
			dlg.FileName = string.Format("Отчет_по_таможенным_декларациям_{0}", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
		}
		else
		{
			dlg.FileName = string.Format("Отчет_по_товарам_таможенного_союза_{0}", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
		}
		dlg.Filter = "*.xlsx|*.xlsx";
		// The window switches to progress mode only when the user confirms a file name.
		if (dlg.ShowDialog(this.GetWindow()) == true)
		{
			gridPeriodAndStatus.Visibility = Visibility.Collapsed;
			gridCustomsPost.Visibility = Visibility.Collapsed;
			gridConsignor.Visibility = Visibility.Collapsed;
			gridConsignee.Visibility = Visibility.Collapsed;
			gridProgress.Visibility = Visibility.Visible;
			bSaveExcel.Visibility = Visibility.Collapsed;
			bCancel.Visibility = Visibility.Visible;
			try
			{
				// The window closes through the completion handler, not here.
				reportBuilder.BuildReportAndOpenAsync(dlg.FileName, openedDocument);
			}
			catch
			{
				throw;
			}
		}
	}

	private void bCancel_Click(object sender, RoutedEventArgs e)
	{
		// Answering No leaves the build running and the progress view on screen.
		if (CoreDXMessageBox.Show("Вы действительно хотите отменить выгрузку отчета?", "Внимание!",
								 MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
		{
			return;
		}

		// After cancelling, the input layout and the Save button are restored so the user can try
		// again.
		reportBuilder.CancelBuildReport();
		gridPeriodAndStatus.Visibility = Visibility.Visible;
		gridCustomsPost.Visibility = Visibility.Visible;
		gridConsignor.Visibility = Visibility.Visible;
		gridConsignee.Visibility = Visibility.Visible;
		gridProgress.Visibility = Visibility.Collapsed;
		bSaveExcel.Visibility = Visibility.Visible;
		bCancel.Visibility = Visibility.Collapsed;
	}

	private void Window_Closing(object sender, CancelEventArgs e)
	{
		// Runs on every close, including the close queued by the completion handler after the
		// build has finished.
		reportBuilder.CancelBuildReport();
	}
}

/// <summary>
/// One entry in the status combo: Name is shown to the user, and Status is the code sent to the
/// builder.
/// </summary>
public class StatusItem
{
	public int Status { get; set; }

	public string Name { get; set; }
}
