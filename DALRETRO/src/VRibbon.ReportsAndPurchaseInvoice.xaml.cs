/*
 * Handles ribbon and main-menu commands of the VRibbon control: duty-rate and Excel exports, the
 * warnings filter, tariff-rate attributes, the license popup, the DT statement, allocation of
 * additional expenses, purchase invoices and expanding their product tree. Nearly every handler
 * first works out its document from the type of `tabs.SelectedItem` and then hands the real work
 * to `Context`, a report or exporter class, or the tab's own document view. Long operations set a
 * wait cursor and restore it in `finally`, so the cursor comes back even when the work throws.
 * `Metrics.Inc` runs only after the main call returns without an exception. Several fields such as
 * `chkFilterWarnings`, `buttonLicense`, `textLicenseInfo` and the license images are filled from
 * `Loaded` events, so code that reads them must allow for null.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid.Printing;
using DevExpress.Xpf.Printing;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Timers;
using System.Windows.Media.Animation;
using Sector.Account;
using Cat.Desktop.SDK;
using DALRETRO.Info;
using DALRETRO.Windows;
using DALRETRO.Components;
using DALRETRO.Helpers;
using DALRETRO.Domain;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Enum;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Reports;
using DALRETRO.AppServices.DataSets;
using DALRETRO.AppServices.Grouping;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;

namespace DALRETRO
{
	public partial class VRibbon : UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
	{
		//предпросмотр ставок пошлин
		void bProductRatesReport_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Only a standalone FormatDt tab or an FSExpense tab carries the FormatDt used by the
			// rates report; any other selected tab throws.
			FormatDt formatDt = null;
			if (tabs.SelectedItem is VFormatDTTabItem)
				formatDt = (tabs.SelectedItem as VFormatDTTabItem).FormatDT;
			else if (tabs.SelectedItem is VFSExpenseTabItem)
				formatDt = (tabs.SelectedItem as VFSExpenseTabItem).FSExpense.FormatDt;
			else
				throw new Exception("Неопределена вкладка.");
			
			// A missing customs procedure stops the command before any file prompt, because the
			// report cannot be built without the regime.
			if (formatDt.GtdRegime == null)
			{
				DXMessageBox.Show(this, "Процедура не выбрана.", "Внимание!",
					MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			// The suggested file name carries a yyyyMMdd_HHmmss timestamp, so repeated exports do
			// not offer the same name twice.
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.FileName = String.Format("Отчет_{0}", 
				DateTime.Now.ToString("yyyyMMdd_HHmmss"));
			dlg.Filter = "*.xlsx|*.xlsx";
			if (dlg.ShowDialog() == true)
			{
				Cursor = Cursors.Wait;
				ThreadUtils.ProcessMessage();
				try
				{
					// The workbook is fully written by `BuildReport` before `Process.Start` opens
					// it with the application registered for .xlsx files; if building throws,
					// nothing is opened and no metric is recorded.
					RatesReport report = new RatesReport();
					report.BuildReport(formatDt, dlg.FileName);

					Process.Start(dlg.FileName);
					Metrics.Inc("dalretro_rates_report");
				}
				finally
				{
					Cursor = Cursors.Arrow;
				}
			}
		}

		//печать и выгрузка в Excel
		void bExportExcel_ItemClick(object sender, ItemClickEventArgs e)
		{
			// If no products editor is active, the command does nothing and no save dialog is
			// shown.
			VProductsEditor grid = GetActiveProductsEditor();
			if (grid == null)
				return;

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.FileName = String.Format("Спецификация_для_печати_{0}",
					DateTime.Now.ToString("yyyyMMdd_HHmmss"));
			dlg.Filter = "*.xlsx|*.xlsx";
			if (dlg.ShowDialog() != true)
				return;

			String fileName = dlg.FileName;

			this.Cursor = Cursors.Wait;
			ThreadUtils.ProcessMessage();
			try
			{
				// Only visible columns whose Tag is a `GridColumnTagObject` are exported, ordered
				// by `VisibleIndex`, so the sheet keeps the on-screen order. For example, visible
				// tagged columns at positions 3, 0 and 1 come out as 0, 1, 3. `Title` stays unset
				// when the header is not a `ProductEditorHeaderData`.
				List<ExportColumnInfo> exportColumns = new List<ExportColumnInfo>();
				//столбцы которые можно экспортировать
				grid.grid.Columns.Where(a => a.Visible && a.Tag is GridColumnTagObject).OrderBy(a => a.VisibleIndex).ToList().ForEach(a =>
				{
					var tagObject = (GridColumnTagObject)a.Tag;

					var exportColumn = new ExportColumnInfo();
					exportColumn.ParameterType = tagObject.ParameterType;
					exportColumn.UserField = tagObject.UserField;
					if (a.Header is ProductEditorHeaderData)
						exportColumn.Title = (a.Header as ProductEditorHeaderData).Title;
					exportColumns.Add(exportColumn);
				});

				// Rows come through the grid's current filter, so the export contains only what
				// the user can see, not the whole specification.
				var items = GridHelper.GetFilteredRows<Product>(grid.grid);

				ExportExcel.Export(fileName, exportColumns, items);

				Process.Start(fileName);
				Metrics.Inc("dalretro_formatdt_export_print");
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
			}
		}

		// Ошибки и предупреждения
		void chkFilterWarnings_Loaded(object sender, RoutedEventArgs e)
		{
			// WPF can raise Loaded more than once for the same element; removing the handlers
			// before adding them keeps exactly one Checked and one Unchecked subscription per
			// checkbox.
			chkFilterWarnings = sender as CheckBox;
			if (chkFilterWarnings != null)
			{
				chkFilterWarnings.Checked -= chkFilterWarnings_Checked;
				chkFilterWarnings.Unchecked -= chkFilterWarnings_Unchecked;
				chkFilterWarnings.Checked += chkFilterWarnings_Checked;
				chkFilterWarnings.Unchecked += chkFilterWarnings_Unchecked;
			}
		}

		void chkFilterWarnings_Unchecked(object sender, RoutedEventArgs e)
		{
			// The flag is set on the errors navigator first, so every editor refreshed below reads
			// the new filter state.
			GetErrorsNavigator().IsFiltered = false;
			UpdateFilterWarnings();
		}

		void chkFilterWarnings_Checked(object sender, RoutedEventArgs e)
		{
			GetErrorsNavigator().IsFiltered = true;
			UpdateFilterWarnings();
		}

		void UpdateFilterWarnings()
		{
			// Every open tab is refreshed, not just the selected one, so the filter setting is the
			// same across all documents. Each tab type exposes its own editors. FormatDt tabs
			// refresh both the products and the auto editors.
			foreach (var item in tabs.Items)
			{
				if (item is VFormatDTTabItem)
				{
					var vFormatDTTabItem = item as VFormatDTTabItem;
					vFormatDTTabItem.VFormatDTDocument.vDTProductsEditor.UpdateFilterWarnings();
					vFormatDTTabItem.VFormatDTDocument.vDTAutoEditor.UpdateFilterWarnings();
				}
				else if (item is VGoodsTSTabItem)
				{
					(item as VGoodsTSTabItem).VGoodsTSDocument.vProductsEditor.UpdateFilterWarnings();
				}
				else if (item is VNomenclatureTabItem)
				{
					(item as VNomenclatureTabItem).VNomenclatureDocument.vProductsEditor.UpdateFilterWarnings();
				}
				else if (item is VExpressDTTabItem)
				{
					(item as VExpressDTTabItem).VExpressDTDocument.vProductsEditor2.UpdateFilterWarnings();
				}
				else if (item is VPurchaseInvoiceTabItem)
				{
					(item as VPurchaseInvoiceTabItem).VPurchaseInvoiceDocument.vProductsEditor
						.UpdateFilterWarnings();
				}
				else if (item is VPurchaseInvoicePTTabItem)
				{
					(item as VPurchaseInvoicePTTabItem).VPurchaseInvoicePTDocument.vProductsEditor
						.UpdateFilterWarnings();
				}
				else if (item is VExpenseInvoiceTabItem)
				{
					(item as VExpenseInvoiceTabItem).VExpenseInvoiceDocument.vProductsEditor
						.UpdateFilterWarnings();
				}
				else if (item is VFSReceiptTabItem)
				{
					(item as VFSReceiptTabItem).VFSReceipt.vProductsEditor.UpdateFilterWarnings();
				}
				else if (item is VFSExpenseTabItem)
				{
					// FSExpense tabs hold their own products editor plus an embedded FormatDt with
					// two more editors. The editor for unprocessed products may not exist, hence
					// the null check.
					var vFSExpenseTabItem = item as VFSExpenseTabItem;
					vFSExpenseTabItem.VFSExpense.vProductsEditor.UpdateFilterWarnings();
					vFSExpenseTabItem.VFSExpense.vFormatDT.vDTProductsEditor.UpdateFilterWarnings();
					vFSExpenseTabItem.VFSExpense.vFormatDT.vDTAutoEditor.UpdateFilterWarnings();

					if (vFSExpenseTabItem.VFSExpense.vProductsEditorNotProcessed != null)
						vFSExpenseTabItem.VFSExpense.vProductsEditorNotProcessed.UpdateFilterWarnings();
				}
				else if (item is VCSReceiptTabItem)
				{
					(item as VCSReceiptTabItem).VCSReceipt.vProductsEditor.UpdateFilterWarnings();
				}
			}
		}

		//Установка атрибутов акциза, утильсбора и НДС для спецификации
		public void bCalcTariffRateAttribute_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Each supported tab supplies four values: the item collection, the document ID, a
			// regime with only `Direction` set, and the event date. On any other tab the command
			// silently does nothing.
			var productList = new List<IPaymentProduct>();

			DateTime eventDate;
			GtdRegime regime;
			Guid docRefID;
			ProductItems productItems;

			if (tabs.SelectedItem is VGoodsTSTabItem)
			{
				GoodsTS goodsTS = (tabs.SelectedItem as VGoodsTSTabItem).GoodsTS;
				productItems = goodsTS.Items;
				docRefID = goodsTS.ID;
				// For goods documents the direction comes from the customs procedure: "ИМ" gives
				// Direction 1, and any other value, including null, gives Direction 2. All the
				// other document types always use Direction 1.
				regime = goodsTS.CustomsProcedure == "ИМ" 
					? new GtdRegime { Direction = 1 }
					: new GtdRegime { Direction = 2 };
				eventDate = goodsTS.DocHeader.EventDate;
			}
			else if (tabs.SelectedItem is VNomenclatureTabItem)
			{
				Nomenclature nomenclature = (tabs.SelectedItem as VNomenclatureTabItem).Nomenclature;
				productItems = nomenclature.Items;
				docRefID = nomenclature.ID;
				regime = new GtdRegime { Direction = 1 };
				eventDate = nomenclature.DocHeader.EventDate;
			}
			else if (tabs.SelectedItem is VExpressDTTabItem)
			{
				ExpressDT expressDT = (tabs.SelectedItem as VExpressDTTabItem).ExpressDT;
				productItems = expressDT.Items1;
				docRefID = expressDT.ID;
				regime = new GtdRegime { Direction = 1 };
				eventDate = expressDT.Header1.EventDate;
			}
			else if (tabs.SelectedItem is VFSExpenseTabItem)
			{
				FormatDt formatDT = (tabs.SelectedItem as VFSExpenseTabItem).FSExpense.FormatDt;
				productItems = formatDT.Items;
				docRefID = formatDT.ID;
				regime = new GtdRegime { Direction = 1 };
				eventDate = formatDT.DocHeader.EventDate;
			}
			else
				return;

			// Every product's attribute is cleared, but only products with a non-empty TNVED code
			// are sent for calculation. With 5 items of which 2 lack a code, all 5 are cleared and
			// 3 are recalculated, so the other 2 end up with an empty attribute.
			foreach (IPaymentProduct product in productItems)
			{
				product.TariffRateAttribute = String.Empty;
				if (product.TnvedCode != null && product.TnvedCode.Length > 0)
					productList.Add(product);
			}

			this.Cursor = Cursors.Wait;
			ThreadUtils.ProcessMessage();
			// `BeginUpdate` and `EndUpdate` bracket the calculation, and `EndUpdate` is in
			// `finally` so the collection leaves update mode even when the calculation throws. The
			// metric is counted even when no product qualified.
			productItems.BeginUpdate();
			try
			{
				if (productList.Count > 0)
					Context.CalcTariffRateAttribute(productList, regime, eventDate, docRefID);

				Metrics.Inc("dalretro_calc_tariff_rate_attr");
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
				productItems.EndUpdate();
			}
		}

		/// <summary>
		/// While the license toggle is checked, a mouse press anywhere in the control is tested
		/// against the popup content's bounds, and a press outside them closes the popup. If the
		/// pressed element's parent is named gridLicenseInfo, the event is marked handled so it
		/// goes no further.
		/// </summary>
		void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (popupLicenseInfo != null && buttonLicense != null && buttonLicense.IsChecked == true)
			{
				// The position is taken relative to the popup's child, so "inside" means
				// 0..ActualWidth and 0..ActualHeight. For example, with a width of 300, X = -5 or
				// X = 301 is outside.
				var p = e.GetPosition(popupLicenseInfo.Child);
				if (!IsInRange(p.X, 0, (popupLicenseInfo.Child as FrameworkElement).ActualWidth) ||
				    !IsInRange(p.Y, 0, (popupLicenseInfo.Child as FrameworkElement).ActualHeight))
				{
					buttonLicense.IsChecked = false;
					if (e.OriginalSource is FrameworkElement)
					{
						if ((e.OriginalSource as FrameworkElement).Parent is FrameworkElement &&
						    ((e.OriginalSource as FrameworkElement).Parent as FrameworkElement).Name =="gridLicenseInfo")
						e.Handled = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Both ends are inclusive, so a press exactly on the popup's edge counts as inside.
		/// </summary>
		static bool IsInRange(double target, double start, double end)
		{
			return target >= start && target <= end;
		}

		#region Лицензиия

		/// <summary>
		/// The license elements live inside templates, so their references are captured when each
		/// one loads.
		/// </summary>
		void buttonLicense_Loaded(object sender, RoutedEventArgs e)
		{
			buttonLicense = (ToggleButton)sender;
		}

		void textLicenseInfo_Loaded(object sender, RoutedEventArgs e)
		{
			// The text and image handlers each call `RefreshLicenseInfo` because the elements can
			// load in any order. Whichever loads last still shows the current state, and
			// `RefreshLicenseInfo` checks each field for null.
			textLicenseInfo = (TextBlock)sender;
			RefreshLicenseInfo();
		}

		void Popup_Loaded(object sender, RoutedEventArgs e)
		{
			popupLicenseInfo = (Popup)sender;
		}

		void Popup_Opened(object sender, EventArgs e)
		{
		}

		void VLicenseInfo_Loaded(object sender, RoutedEventArgs e)
		{
			vLicenseInfo = (VLicenseInfo)sender;
			RefreshLicenseInfo();
		}

		void imgHasp_Loaded(object sender, RoutedEventArgs e)
		{
			imgHasp = (Image)sender;
			RefreshLicenseInfo();
		}

		void imgComputer_Loaded(object sender, RoutedEventArgs e)
		{
			imgComputer = (Image)sender;
			RefreshLicenseInfo();
		}

		/// <summary>
		/// Unchecking the toggle is the same step the outside-click handler uses to close the
		/// popup.
		/// </summary>
		public void CloseLicenseInfo()
		{
			if (buttonLicense != null)
				buttonLicense.IsChecked = false;
		}

		/// <summary>
		/// Both images are collapsed first, so at most one is visible afterwards.
		/// WorkplaceType.None shows only the "not activated" text. Hasp1 shows the HASP image,
		/// Computer shows the computer image, and any other type shows neither.
		/// </summary>
		public void RefreshLicenseInfo()
		{
			LicenseData data = LicContext.LicenseData;

			if (imgHasp != null)
				imgHasp.Visibility = Visibility.Collapsed;
			if (imgComputer != null)
				imgComputer.Visibility = Visibility.Collapsed;

			if (data.WorkplaceType == WorkplaceType.None)
			{
				if (textLicenseInfo != null)
					textLicenseInfo.Text = "РМ не активировано";
			}
			else
			{
				if (textLicenseInfo != null)
				{
					// A positive `DaysLeft` shows the formatted remaining time from `DaysLeftStr`;
					// zero or negative shows the "no license" text instead.
					if (data.DaysLeft > 0)
						textLicenseInfo.Text = String.Format("Рабочее место: {0} (Осталось {1})",
							data.Workplace, data.DaysLeftStr);
					else
						textLicenseInfo.Text = String.Format("Рабочее место: {0} (Нет лицензии)", data.Workplace);
				}


				if (data.WorkplaceType == WorkplaceType.Hasp1 && imgHasp != null)
					imgHasp.Visibility = Visibility.Visible;
				else if (data.WorkplaceType == WorkplaceType.Computer && imgComputer != null)
					imgComputer.Visibility = Visibility.Visible;
			}
		}
		#endregion

		#region Заявление ДТ

		void bExecStatementDT_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement(); //если активен редактор аддэкспенсов, см. баг с текстовыми параметрами

			// The statement can start from a FormatDt tab or from the FormatDt embedded in an
			// FSExpense tab. The FSExpense object is passed along only in the second case and is
			// otherwise null.
			VFormatDTDocument vFormatDTDocument = null;
			FormatDt formatDT = null;
			ErrorsNavigator errorsNavigator = null;
			bool isFSExpense = false;
			FSExpense fsExpense = null;

			if (tabs.SelectedItem is VFormatDTTabItem)
			{
				VFormatDTTabItem tabFormatDT = (VFormatDTTabItem)tabs.SelectedItem;
				vFormatDTDocument = tabFormatDT.VFormatDTDocument;
				formatDT = tabFormatDT.FormatDT;
				errorsNavigator = tabFormatDT.ErrorsNavigator;
			}
			else if (tabs.SelectedItem is VFSExpenseTabItem)
			{
				VFSExpenseTabItem tabFSExpense = (VFSExpenseTabItem)tabs.SelectedItem;
				vFormatDTDocument = tabFSExpense.VFormatDT;
				formatDT = tabFSExpense.FSExpense.FormatDt;
				errorsNavigator = tabFSExpense.ErrorsNavigatorDT;
				isFSExpense = true;
				fsExpense = tabFSExpense.FSExpense;
			}
			else
				throw new Exception("Активная вкладка не является спецификацией \"Экспорт в ДТ\".");

			// `Number == 0` marks a document that has never been saved. The user must agree to
			// save it, with the save method matching the tab type, or the statement is cancelled.
			if (formatDT.DocHeader.Number == 0)
			{
				if (DXMessageBox.Show(WindowHelper.GetWindow(this), "Для создания заявления, необходимо сохранить документ. Сохранить документ?",
					"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					if (isFSExpense)
						SaveFSExpense();
					else
						SaveFormatDT();
				}
				else
					return;
			}

			// The 999 limit applies to the parent products of the active grid, in its current sort
			// order. For example, 1000 parents triggers the prompt, and answering anything but Yes
			// cancels.
			List<Product> products = vFormatDTDocument.GetActiveGridControl().GetSortedParentProducts();
			if (products.Count > 999)
			{
				if (DXMessageBox.Show(WindowHelper.GetWindow(this), "В списке более 999 товаров. Для корректного формирования заявления необходимо сгруппировать товары или разделить их на несколько спецификаций. Продолжить?",
					"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
					return;
			}

			// The flag is cleared before running the checks, so they run in FormatDt mode even
			// when the statement comes from an FSExpense tab.
			formatDT.UseFLKCSExpense = false;

			// If the checks are not passed (`OpenFLK` returns false), nothing is posted-processed
			// or sent.
			if (!OpenFLK(formatDT, errorsNavigator.WarningsCount, true, true, null))
				return;

			BeginWaitCursor();
			try
			{
				var voidedDocumentsResolution = new VoidedDocumentsResolution(WindowHelper.GetWindow(this));
				voidedDocumentsResolution.IsStatementDT = true;

				// `Postprocessing` runs on the document before `ExecStatementDT`, and both run
				// under the same wait cursor.
				Postprocessing(formatDT);

				Context.ExecStatementDT(formatDT, voidedDocumentsResolution, products, fsExpense);
				Metrics.Inc("dalretro_formatdt_exec_statement_dt");

				DoPrcessedDocsMetrics();
			}
			finally
			{
				EndWaitCursor();
			}
		}

		#endregion

		#region Распределение доп. расходов
		void bAddAddExpenses_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement(); //если активен редактор аддэкспенсов, см. баг с текстовыми параметрами

			FormatDt formatDT = null;
			VFormatDTDocument vFormatDTDocument = null;

			VFormatDTTabItem tabFormatDT = null;
			VFSExpenseTabItem tabFSExpense = null;

			if (tabs.SelectedItem is VFormatDTTabItem)
			{
				tabFormatDT = (VFormatDTTabItem)tabs.SelectedItem;
				formatDT = tabFormatDT.FormatDT;
				vFormatDTDocument = tabFormatDT.VFormatDTDocument;
			}
			else if (tabs.SelectedItem is VFSExpenseTabItem)
			{
				tabFSExpense = (VFSExpenseTabItem)tabs.SelectedItem;
				formatDT = tabFSExpense.FSExpense.FormatDt;
				vFormatDTDocument = tabFSExpense.VFormatDT;
			}
			else
				throw new Exception("Активная вкладка не является спецификацией \"Экспорт в ДТ\".");

			// `Context` decides whether additional expenses may be added. When it refuses, the
			// command ends with no message from this handler.
			if (!Context.AllowAddAddExpenses(formatDT))
				return;

			// A null free parameter means no allocation window opens. When one is found, the
			// owning tab refreshes its ribbon buttons afterwards so their enabled state matches
			// the changed document.
			var freeParameter = Context.GetFreeAddExpensesParameter(formatDT);

			if (freeParameter != null)
			{
				vFormatDTDocument.ShowAllocateAddExpensesWindow(freeParameter.Value, true);
				if (tabFormatDT != null)
					tabFormatDT.RefreshRibbonStateButtons();
                if (tabFSExpense != null)
                    tabFSExpense.RefreshRibbonStateButtons();
			}
		}
		#endregion

		#region Приходная накладная

		void vCreate_ButtonPurchaseInvoiceNewClick(object sender, EventArgs e)
		{
			// A new invoice starts from empty registry number parts and `DateTime.MinValue`; the
			// document is created only if the dialog is confirmed.
			var window = new InputRegistryNumberWindow(DocType.PurchaseInvoice, String.Empty, DateTime.MinValue, String.Empty, false);
			{
				window.Owner = WindowHelper.GetWindow(this);
			}
			if (window.ShowDialog() == true)
			{
				CreatePurchaseInvoice(window.RegNumber1, window.RegNumber2, window.RegNumber3, window.IsRewrite);
			}
		}

		/// <summary>
		/// Choosing one .xd3 file imports a single invoice interactively. Choosing several starts a
		/// bulk import.
		/// </summary>
		void vCreate_ButtonPurchaseInvoiceFromDTClick(object sender, EventArgs e)
		{
			var dlg = new OpenFileDialog();
			dlg.Multiselect = true;
			dlg.Filter = "*.xd3|*.xd3";
			if (dlg.ShowDialog(WindowHelper.GetWindow(this)) == true)
			{
				if (dlg.FileNames.Length == 1)
				{
					BeginWaitCursor();
					PurchaseInvoice purchaseInvoice;
					try
					{
						// The file is loaded before asking for registry numbers, so the dialog
						// opens pre-filled with the numbers read from the declaration. Cancelling
						// the dialog drops the loaded invoice without saving it.
						purchaseInvoice = Context.LoadPurchaseInvoiceFromXD3(dlg.FileName);
					}
					finally
					{
						EndWaitCursor();
					}
					var window = new InputRegistryNumberWindow(DocType.PurchaseInvoice,
						purchaseInvoice.RegNum1, purchaseInvoice.RegNum2, purchaseInvoice.RegNum3, false);
					{
						window.Owner = WindowHelper.GetWindow(this);
					}
					if (window.ShowDialog() == true)
					{
						purchaseInvoice.RegNum1 = window.RegNumber1;
						purchaseInvoice.RegNum2 = window.RegNumber2;
						purchaseInvoice.RegNum3 = window.RegNumber3;
						BeginWaitCursor();
						try
						{
							Context.SavePurchaseInvoice(purchaseInvoice, window.IsRewrite);
						}
						finally
						{
							EndWaitCursor();
						}

						foreach (DXTabItem tabItem in tabs.Items)
						{
							if (tabItem is VPurchaseInvoiceTabItem)
							{
								PurchaseInvoice existPurchaseInvoice = ((VPurchaseInvoiceTabItem)tabItem).PurchaseInvoice;
								// An open tab counts as the same invoice when parts 1 and 3 match
								// ignoring case and part 2 matches exactly. A match reuses that
								// tab instead of opening a duplicate.
								if (String.Compare(existPurchaseInvoice.RegNum1, purchaseInvoice.RegNum1, true) == 0 &&
									existPurchaseInvoice.RegNum2 == purchaseInvoice.RegNum2 &&
									String.Compare(existPurchaseInvoice.RegNum3, purchaseInvoice.RegNum3, true) == 0)
								{
									tabs.SelectedItem = tabItem;
									// The invoice is assigned to the tab at ApplicationIdle
									// priority, after the dispatcher has finished the pending work
									// from selecting or adding the tab.
									Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
										new Action(() => { ((VPurchaseInvoiceTabItem)tabItem).PurchaseInvoice = purchaseInvoice; }));
									mainMenu.IsOpen = false;
									return;
								}
							}
						}
						VPurchaseInvoiceTabItem tabPurchaseInvoice = AddPurchaseInvoiceTabItem();
						Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
							new Action(() => { tabPurchaseInvoice.PurchaseInvoice = purchaseInvoice; }));
						mainMenu.IsOpen = false;
						return;
					}
				}
				else if (dlg.FileNames.Length > 1)
				{
					// Bulk import is refused while any document tab is open.
					if (tabs.Items.Count > 0)
					{
						DXMessageBox.Show(WindowHelper.GetWindow(this), "Для выполнения массовой загрузки необходимо закрыть все документы.",
							"Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
						return;
					}
					if (DXMessageBox.Show(WindowHelper.GetWindow(this), "Выполнить массовую загрузку выбранных деклараций?",
						"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
					{
						// The import window is shown modelessly and `DoImport` is then called
						// directly, so the import runs while that window stays on screen.
						var window = new ImportPurchaseInvoicesWindow(dlg.FileNames, true, null, false);
						{
							window.Owner = WindowHelper.GetWindow(this);
						}
						window.Show();
						window.DoImport();
					}
				}
			}
		}

		void bDeletePurchaseInvoice_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			VPurchaseInvoiceTabItem tabPurchaseInvoice = tabs.SelectedItem as VPurchaseInvoiceTabItem;
			if (tabPurchaseInvoice == null)
				throw new Exception("Активная вкладка не является документом \"Приход\".");
			if (DXMessageBox.Show(WindowHelper.GetWindow(this), "Вы действительно хотите удалить документ?",
				"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// The document is marked as deleted through `Context` and its tab is then closed.
				// Declining the prompt leaves both unchanged.
				Context.MarkDocumentDelete(tabPurchaseInvoice.PurchaseInvoice);
				ClosePurchaseInvoiceTabItem();
			}
		}

		void bSavePurchaseInvoice_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			SavePurchaseInvoice();
		}

		void bSavePurchaseInvoiceFile_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			// The generic file-save handler is reused; it is passed null for both arguments.
			biSaveFile_Click(null, null);
		}

		void bAddPurchaseInvoiceProduct_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			VPurchaseInvoiceTabItem tabPurchaseInvoice = tabs.SelectedItem as VPurchaseInvoiceTabItem;
			if (tabPurchaseInvoice == null)
				throw new Exception("Активная вкладка не является документом \"Приход\".");
			tabPurchaseInvoice.VPurchaseInvoiceDocument.AddProduct();
		}

		void bDeletePurchaseInvoiceProduct_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			VPurchaseInvoiceTabItem tabPurchaseInvoice = tabs.SelectedItem as VPurchaseInvoiceTabItem;
			if (tabPurchaseInvoice == null)
				throw new Exception("Активная вкладка не является документом \"Приход\".");
			tabPurchaseInvoice.VPurchaseInvoiceDocument.DeleteProduct();
		}

		void biSavePurchaseInvoice_Click(object sender, EventArgs e)
		{
			// The menu versions close the main menu first and then follow the same path as the
			// ribbon buttons.
			mainMenu.IsOpen = false;
			
			SaveFocusedElement();
			SavePurchaseInvoice();
		}

		void biDeletePurchaseInvoice_Click(object sender, EventArgs e)
		{
			mainMenu.IsOpen = false;
			// The ribbon delete handler is reused with null arguments; it reads neither argument.
			bDeletePurchaseInvoice_ItemClick(null, null);
		}
		#endregion

		void bExpand_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			VPurchaseInvoiceTabItem tabPurchaseInvoice = tabs.SelectedItem as VPurchaseInvoiceTabItem;
			if (tabPurchaseInvoice == null)
				throw new Exception("Активная вкладка не является документом \"Приход\".");

			// The products editor's view is cast to `TreeListView`, and the cast throws if the
			// view is of any other type.
			TreeListView treeListView = (TreeListView)tabPurchaseInvoice.VPurchaseInvoiceDocument
				.vProductsEditor.grid.View;
			this.Cursor = Cursors.Wait;
			ThreadUtils.ProcessMessage();
			try
			{
				// Each tab keeps its own `IsExpanded` flag, which decides whether this click
				// collapses or expands. The button's glyph and caption then show the opposite
				// action for the next click.
				if (tabPurchaseInvoice.IsExpanded)
				{
					treeListView.CollapseAllNodes();
					bExpand.LargeGlyph = imgExpand;
					bExpand.Content = "Развернуть дерево";
					tabPurchaseInvoice.IsExpanded = false;
				}
				else
				{
					treeListView.ExpandAllNodes();
					bExpand.LargeGlyph = imgCollapsed;
					bExpand.Content = "Свернуть дерево";
					tabPurchaseInvoice.IsExpanded = true;
				}
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
			}
		}
	}
}
