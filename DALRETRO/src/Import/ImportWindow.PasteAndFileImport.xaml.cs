/*
 * Brings tabular data into the import grid from the clipboard, CSV files or Excel sheets, and
 * builds the column-header menus used to map and swap parameters. Pasted rows are written into the
 * shared dataTable at the focused cell, growing it as needed. A file load replaces dataTable
 * outright, may run it through a matching converter, moves the error and warning collection
 * handlers to the new table and rebinds the grid. While a file loads, importWindowState is
 * ImportFile, and a finally block resets it. Header clicks rebuild view.ColumnMenuCustomizations
 * from importMode and the document type, then add remove and swap entries for a mapped column.
 */
using DevExpress.Utils.Menu;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Helpers;
using DALRETRO.Import.DataConverter;
using static DALRETRO.Infrastructure.Common;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.DataConverter;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DALRETRO.Import
{
  public partial class ImportWindow : DXRibbonWindow
	{
		/// <summary>
		/// Writes clipboard rows into dataTable as a block anchored at the focused cell, adding
		/// columns and rows when the block runs past the table's edge. With no focused cell, the
		/// table is emptied down to one cell and the block starts at 0,0. Afterwards the pasted
		/// block is selected and the focus moves to its top-left cell.
		/// </summary>
		private void PasteTable(List<string[]> rows)
		{
			UpdateColumnsWidth();
			if (rows != null)
			{
				// Width and height below come from the filtered list, so a paste that leaves no
				// rows changes nothing past UpdateColumnsWidth.
				List<string[]> list = ClipboardTable.WithoutBlankRows(rows);
				// pasteWidth is the widest row's cell count; rows may be ragged, so shorter rows are
				// padded with empty strings below.
				int pasteWidth = (list.Count > 0) ? list.Max((string[] r) => r.Length) : 0;
				if (list.Count > 0)
				{
					int startColumn = -1;
					if (view.FocusedColumn != null)
					{
						// The focused grid column's Tag holds its DataColumn; IndexOf gives -1
						// when that column is not in the current table, which forces the reset
						// below.
						startColumn = dataTable.Columns.IndexOf((DataColumn)view.FocusedColumn.Tag);
					}
					int startRow = -1;
					if (view.FocusedRow != null)
					{
						startRow = dataTable.Rows.IndexOf(((DataRowView)view.FocusedRow).Row);
					}
					// Resetting discards all existing cell data, not only the area the paste
					// covers.
					if (startColumn == -1 || startRow == -1)
					{
						dataTable.Rows.Clear();
						dataTable.Columns.Clear();
						dataTable.AddColumn();
						dataTable.AddRow();
						startColumn = 0;
						startRow = 0;
					}
					// Only the overhang is added. Example: the table has 4 columns and 3 rows,
					// focus is at column 2, row 1, and the paste is 2 rows of 3 cells.
					// columnsToAdd = 3 - (4 - 2) = 1 and rowsToAdd = 2 - (3 - 1) = 0.
					int columnsToAdd = pasteWidth - (dataTable.Columns.Count - startColumn);
					if (columnsToAdd < 0)
					{
						columnsToAdd = 0;
					}
					int rowsToAdd = list.Count - (dataTable.Rows.Count - startRow);
					if (rowsToAdd < 0)
					{
						rowsToAdd = 0;
					}
					for (int i = 0; i < columnsToAdd; i++)
					{
						dataTable.AddColumn();
					}
					for (int j = 0; j < rowsToAdd; j++)
					{
						dataTable.AddRow();
					}
					// Every cell in the pasteWidth-wide block is written, so cells past the end of a
					// short row are cleared rather than keeping old values.
					for (int k = 0; k < list.Count; k++)
					{
						for (int l = 0; l < pasteWidth; l++)
						{
							if (l < list[k].Length)
							{
								((CellDataType)dataTable.Rows[startRow + k][startColumn + l]).StrValue = list[k][l];
							}
							else
							{
								((CellDataType)dataTable.Rows[startRow + k][startColumn + l]).StrValue = string.Empty;
							}
						}
					}
					// Grid columns are rebuilt so that any added DataColumns show. The selection
					// maps list indices to row handles through GetRowHandleByListIndex, because
					// handles need not equal table positions.
					PopulateColumns(grid, dataTable);
					view.SelectCells(grid.GetRowHandleByListIndex(startRow), grid.Columns[startColumn], grid.GetRowHandleByListIndex(startRow + list.Count - 1), grid.Columns[startColumn + pasteWidth - 1]);
					view.FocusedRow = grid.GetRowByListIndex(startRow);
					view.FocusedColumn = grid.Columns[startColumn];
					RefreshGridHeader();
				}
			}
		}

		/// <summary>
		/// Collects the handle of each visible row and returns them sorted ascending by handle, not
		/// in visible order.
		/// </summary>
		private List<int> GetRowHandleList(GridControl grid)
		{
			List<int> list = new List<int>();
			for (int visibleIndex = 0; visibleIndex < grid.VisibleRowCount; visibleIndex++)
			{
				list.Add(grid.GetRowHandleByVisibleIndex(visibleIndex));
			}
			return list.OrderBy((int a) => a).ToList();
		}

		private void CopySelectedCellsToClipboard()
		{
			CopyParameters();
		}

		private void ClearSelectedCells()
		{
			foreach (GridCell selectedCell in view.GetSelectedCells())
			{
				// Sets each selected cell to an empty string through the grid, so the grid's own
				// cell-value path handles the change.
				grid.SetCellValue(selectedCell.RowHandle, selectedCell.Column, string.Empty);
			}
		}

		/// <summary>
		/// Nothing happens, the status label included, when progress is null. Both 0 and 100 leave
		/// the bar hidden, so it shows only for values in between. The empty Invoke at Background
		/// priority lets pending higher-priority dispatcher work such as rendering run, so the
		/// update appears while the UI thread stays busy.
		/// </summary>
		private void SetProgress(int percentage, string state)
		{
			if (progress != null)
			{
				if (progress.Visibility != Visibility.Visible)
				{
					progress.Visibility = Visibility.Visible;
				}
				progress.Value = (double)percentage;
				if (percentage == 100 || percentage == 0)
				{
					progress.Visibility = Visibility.Hidden;
				}
				statusProgressState.Content = state;
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate
				{
				});
			}
		}

		private void bImportOther_ItemClick(object sender, ItemClickEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "*Файлы CSV,CVS|*.cvs;*.csv";
			bool? dialogResult = openFileDialog.ShowDialog(WindowHelper.GetWindow(this));
			bool valueOrDefault = dialogResult.GetValueOrDefault() == true;
			// Loading goes ahead only when the dialog returned true; cancel or close returns at
			// once.
			if (!valueOrDefault || !dialogResult.HasValue)
			{
				return;
			}
			// The loader gets the document date from formatDTCatalogsManager when one exists,
			// otherwise today's date.
			csvLoader = new CSVLoader(openFileDialog.FileName, (formatDTCatalogsManager != null) ? formatDTCatalogsManager.DocumentDate : DateTime.Today);
			try
			{
				importWindowState = ImportWindowState.ImportFile;
				try
				{
					// Handlers come off the old table before dataTable is replaced and go onto the
					// new one further down, so only the new table's error and warning changes
					// reach this window.
					dataTable.ErrorCells.CollectionChanged -= ErrorCells_CollectionChanged;
					dataTable.WarningCells.CollectionChanged -= WarningCells_CollectionChanged;
					dataTable = csvLoader.LoadFromFile();
					// Returning here skips the converter, handler reattachment and grid rebinding,
					// while both finally blocks still reset the state and close the loader.
					if (isInterrupt)
					{
						return;
					}
					// Any converter found has its prerequisite message shown whenever it is not
					// empty, but converts only when the prerequisites are met.
					IDataConverter dataConverter = new DataConverterFinder(this).FindMachConverter(dataTable);
					if (dataConverter != null)
					{
						bool preRequestsComplete = dataConverter.IsAllPreRquestsComplete(out string preRequestsMessage);
						if (!string.IsNullOrEmpty(preRequestsMessage))
						{
							DXMessageBox.Show(this, preRequestsMessage, "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
						}
						if (preRequestsComplete)
						{
							dataTable = dataConverter.Convert(dataTable);
						}
					}
					dataTable.ErrorCells.CollectionChanged += ErrorCells_CollectionChanged;
					dataTable.WarningCells.CollectionChanged += WarningCells_CollectionChanged;
					dataTable.StartRowImport = (int)spinEditStartRow.Value;
					SetProgress(0, string.Empty);
					// Columns are cleared before ItemsSource is swapped so that PopulateColumns
					// builds them from the new table alone.
					grid.Columns.Clear();
					grid.ItemsSource = dataTable;
					PopulateColumns(grid, dataTable);
					base.Title = $"Импорт из файла - {Path.GetFileName(openFileDialog.FileName)}";
					RefreshButtons();
					SetHeaderColumns();
					RefreshSendDataButtons();
					if (dataConverter != null)
					{
						// The result message shows whenever a converter was found, even if
						// conversion was skipped. It gets the exclamation icon on success and the
						// hand icon otherwise.
						bool convertComplete = dataConverter.IsConvertComplete(out string message);
						DXMessageBox.Show(this, message, "Внимание", MessageBoxButton.OK, convertComplete ? MessageBoxImage.Exclamation : MessageBoxImage.Hand, MessageBoxResult.OK);
					}
				}
				finally
				{
					importWindowState = ImportWindowState.None;
				}
			}
			finally
			{
				// Closing sits in the outer finally, so the loader is closed on the interrupt
				// return and on exceptions as well.
				csvLoader.Close();
			}
			grid.Focus();
			view.Focus();
			// The first cell is selected only when the loaded table has both columns and rows.
			if (grid.Columns.Count > 0 && dataTable.Rows.Count > 0)
			{
				view.SelectCell(grid.GetRowHandleByListIndex(0), grid.Columns[0]);
			}
		}

		/// <summary>
		/// Follows the CSV path and adds a usage counter, progress reporting, sheet selection and a
		/// message when the grid ends up empty.
		/// </summary>
		private void bImportExcel_ItemClick_1(object sender, ItemClickEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "*Файлы Excel|*.xlsx;*.xlsm;*.xltx;*.xltm;*.xls";
			bool? dialogResult = openFileDialog.ShowDialog(WindowHelper.GetWindow(this));
			bool valueOrDefault = dialogResult.GetValueOrDefault() == true;
			if (!(valueOrDefault && dialogResult.HasValue))
			{
				return;
			}
			Metrics.Inc("dalretro_excel_import");
			excelLoader = new ExcelLoader(openFileDialog.FileName, (formatDTCatalogsManager != null) ? formatDTCatalogsManager.DocumentDate : DateTime.Today);
			try
			{
				// Loader progress goes straight to SetProgress, so the bar is visible only while
				// the percentage is strictly between 0 and 100.
				excelLoader.ProgressChanged += delegate(object s, ProgressChangedEventArgs a)
				{
					SetProgress(a.ProgressPercentage, "Импорт данных");
				};
				List<string> allSheetNames = excelLoader.GetAllSheetNames();
				string defaultSheetName = excelLoader.GetDefaultSheetName();
				// A workbook with one sheet uses the default sheet with no prompt. If the sheet
				// dialog is cancelled, sheetName stays empty, the load is skipped, and control
				// still reaches the focus and no-data check after the finally.
				bool hasSeveralSheets = allSheetNames.Count > 1;
				string sheetName = string.Empty;
				if (!hasSeveralSheets)
				{
					sheetName = defaultSheetName;
				}
				else
				{
					ExcelChooseTableSheetWindow excelChooseTableSheetWindow = new ExcelChooseTableSheetWindow(allSheetNames, defaultSheetName);
					excelChooseTableSheetWindow.Owner = this;
					dialogResult = ((Window)excelChooseTableSheetWindow).ShowDialog();
					bool valueOrDefault2 = dialogResult.GetValueOrDefault() == true;
					if (valueOrDefault2 && dialogResult.HasValue)
					{
						sheetName = excelChooseTableSheetWindow.SelectedSheet;
					}
				}
				if (!string.IsNullOrEmpty(sheetName))
				{
					importWindowState = ImportWindowState.ImportFile;
					SetProgress(0, "Импорт данных");
					try
					{
						dataTable.ErrorCells.CollectionChanged -= ErrorCells_CollectionChanged;
						dataTable.WarningCells.CollectionChanged -= WarningCells_CollectionChanged;
						dataTable = excelLoader.LoadFromFile(sheetName);
						if (isInterrupt)
						{
							return;
						}
						IDataConverter dataConverter = new DataConverterFinder(this).FindMachConverter(dataTable);
						if (dataConverter != null)
						{
							bool preRequestsComplete = dataConverter.IsAllPreRquestsComplete(out string preRequestsMessage);
							if (!string.IsNullOrEmpty(preRequestsMessage))
							{
								DXMessageBox.Show(this, preRequestsMessage, "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
							}
							if (preRequestsComplete)
							{
								dataTable = dataConverter.Convert(dataTable);
							}
						}
						dataTable.ErrorCells.CollectionChanged += ErrorCells_CollectionChanged;
						dataTable.WarningCells.CollectionChanged += WarningCells_CollectionChanged;
						dataTable.StartRowImport = (int)spinEditStartRow.Value;
						SetProgress(0, string.Empty);
						// As in the CSV path, PopulateColumns is called here after swapping
						// the source.
						grid.Columns.Clear();
						grid.ItemsSource = dataTable;
						PopulateColumns(grid, dataTable);
						base.Title = $"Импорт из файла - {Path.GetFileName(openFileDialog.FileName)}";
						RefreshButtons();
						SetHeaderColumns();
						RefreshSendDataButtons();
						if (dataConverter != null)
						{
							bool convertComplete = dataConverter.IsConvertComplete(out string message);
							DXMessageBox.Show(this, message, "Внимание", MessageBoxButton.OK, convertComplete ? MessageBoxImage.Exclamation : MessageBoxImage.Hand, MessageBoxResult.OK);
						}
					}
					finally
					{
						importWindowState = ImportWindowState.None;
					}
				}
			}
			finally
			{
				excelLoader.Close();
			}
			grid.Focus();
			view.Focus();
			if (grid.Columns.Count > 0 && dataTable.Rows.Count > 0)
			{
				view.SelectCell(grid.GetRowHandleByListIndex(0), grid.Columns[0]);
			}
			else
			{
				// This shows whenever the grid lacks columns or rows, which covers a cancelled
				// sheet choice on a table that was already empty.
				DXMessageBox.Show(this, "Отсутствуют данные для загрузки.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		private void view_ShowGridMenu_1(object sender, GridMenuEventArgs e)
		{
			GridMenuType? menuType = e.MenuType;
			GridMenuType valueOrDefault = GridMenuType.Column;
			// Only column menus are handled: the menu's column becomes activeColumn, and the
			// current customizations go to RefreshCheckItems.
			if (menuType.GetValueOrDefault() == valueOrDefault && menuType.HasValue)
			{
				activeColumn = (GridColumn)e.MenuInfo.Column;
        List<IBarManagerControllerAction> customizeds = ((DataViewBase)view).ColumnMenuCustomizations.ToList();
				RefreshCheckItems(customizeds);
			}
		}

		private void view_PastingFromClipboard_1(object sender, PastingFromClipboardEventArgs e)
		{
		}

		private void grid_PreviewMouseUp_1(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>
		/// A left click on a column header rebuilds the column menu and shows it. The header's
		/// DataContext becomes activeColumn first, so the mapping checks below see the clicked
		/// column.
		/// </summary>
		private void grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			GridColumnHeader gridColumnHeader = e.OriginalSource as GridColumnHeader;
			GridColumn gridColumn;
			if (gridColumnHeader != null)
			{
				gridColumn = (gridColumnHeader.DataContext as GridColumn);
				if (gridColumn != null)
				{
					activeColumn = gridColumn;
				}
			}
			TableViewHitInfo tableViewHitInfo = view.CalcHitInfo(e.OriginalSource as DependencyObject);
			if (tableViewHitInfo != null && tableViewHitInfo.InColumnHeader)
			{
				// The base menu depends on importMode. In product mode it also depends on the
				// document's runtime type, and the first matching type wins.
				if (importMode == ImportMode.Products)
				{
					if (document is DALRETRO.Domain.Models.Documents.GoodsTS)
					{
						InitColumnMenuGoodsTS();
					}
					else if (document is DALRETRO.Domain.Models.Documents.Nomenclature)
					{
						InitColumnMenuNomenclature();
					}
					else if (document is DALRETRO.Domain.Models.Documents.ExpressDT)
					{
						// An ExpressDT import must name tab 1 or tab 2; any other value throws
						// before a menu is shown.
						if (expressDTTab == VRibbon.ExpressDTTab.Tab1)
						{
							InitColumnMenuExpressDT();
						}
						else
						{
							if (expressDTTab != VRibbon.ExpressDTTab.Tab2)
							{
								throw new Exception("Не указана вкладка для импорта Спецификации ДТЭГ");
							}
							InitColumnMenuExpressDT2();
						}
					}
					else if (document is DALRETRO.Domain.Models.Documents.PurchaseInvoice)
					{
						InitColumnMenuPurchaseInvoice();
					}
					else if (document is DALRETRO.Domain.Models.Documents.PurchaseInvoicePT)
					{
						InitColumnMenuPurchaseInvoicePT();
					}
					else if (document is DALRETRO.Domain.Models.Documents.ExpenseInvoice)
					{
						InitColumnMenuExpenseInvoice();
					}
					else if (document is DALRETRO.Domain.Models.Documents.FSReceipt fsReceipt)
					{
						bool? isPT = fsReceipt.IsPT;
						bool expected = true;
						// True only when IsPT is true; a null IsPT counts as false.
						InitColumnMenuFSReceipt(isPT.GetValueOrDefault() == expected && isPT.HasValue);
					}
					else if (document is DALRETRO.Domain.Models.Documents.FSExpense)
					{
						InitColumnMenuFSExpense();
					}
					else if (document is DALRETRO.Domain.Models.Documents.MnrProductComplianceCatalog)
					{
						InitColumnMenuMnrProductCompliance();
					}
					else
					{
						InitColumnMenu();
					}
				}
				else if (importMode == ImportMode.PresentedDocuments)
				{
					InitColumnMenuPresentedDocuments();
				}
				else
				{
					InitColumnMenuEnsTruIdentifiers();
				}
				// isColumnMapped is true only when the active column is already mapped to a parameter;
				// removal and swapping are offered only then.
				bool isColumnMapped = false;
				if (activeColumn != null)
				{
					DALRETRO.Infrastructure.Import.ExDataColumn exDataColumn = activeColumn.Tag as DALRETRO.Infrastructure.Import.ExDataColumn;
					if (exDataColumn != null)
					{
						isColumnMapped = (exDataColumn.ParameterInfo != null);
					}
				}
				int countAssignedColumns = GetCountAssignedColumns();
				// The removal entry goes to index 0, the swap submenu to index 1 and the separator
				// to index 2, ahead of the mapping entries built by the InitColumnMenu call.
				if (isColumnMapped)
				{
					BarButtonItem barButtonItem = new BarButtonItem
					{
						Name = "itemEmpty",
						Content = "Убрать сопоставление",
						Glyph = new BitmapImage(new Uri("pack://application:,,,/DALRETRO;component/Images/remove_mapping_black_24x24.png", UriKind.Absolute))
					};
					((BarItem)barButtonItem).ItemClick += item_ItemClick;
          ((DataViewBase)view).ColumnMenuCustomizations.Insert(0, (IBarManagerControllerAction)barButtonItem);
				}
				if (isColumnMapped && countAssignedColumns > 1)
				{
					BarSubItem barSubItem = new BarSubItem
					{
						Name = "itemSwap",
						Content = "Поменять столбцы"
					};
          ((DataViewBase)view).ColumnMenuCustomizations.Insert(1, (IBarManagerControllerAction)barSubItem);
					// Holds one key per other mapped column with a non-zero ParameterType: type,
					// user field name and index joined by underscores. A type formatting as A,
					// field B and index 2 gives A_B_2. ProcessSwapItem builds keys the same way,
					// so a menu entry is offered only when another column already holds that
					// parameter.
					HashSet<string> swapParameters = new HashSet<string>();
					foreach (GridColumn item in grid.Columns)
					{
						if (item != activeColumn)
						{
							DALRETRO.Infrastructure.Import.ExDataColumn otherExDataColumn = item.Tag as DALRETRO.Infrastructure.Import.ExDataColumn;
							if (otherExDataColumn != null && otherExDataColumn.ParameterInfo != null && otherExDataColumn.ParameterInfo.ParameterType != 0)
							{
								swapParameters.Add($"{otherExDataColumn.ParameterInfo.ParameterType}_{otherExDataColumn.ParameterInfo.UserFieldName}_{otherExDataColumn.ParameterInfo.Index}");
							}
						}
					}
					// Each button in the freshly built menu is matched against the keys. Matches
					// are copied into the swap submenu, so it reuses the mapping menu's captions
					// and nesting.
					foreach (IBarManagerControllerAction menuAction in ((DataViewBase)view).ColumnMenuCustomizations)
					{
            BarButtonItem barButtonItem2 = menuAction as BarButtonItem;
						if (barButtonItem2 != null)
						{
							ProcessSwapItem(barSubItem, barButtonItem2, swapParameters);
						}
					}
				}
				if (isColumnMapped)
				{
          ((DataViewBase)view).ColumnMenuCustomizations.Insert(2, (IBarManagerControllerAction)new BarItemLinkSeparator());
				}
				((BarPopupBase)view.GridMenu).ShowPopup(e.OriginalSource as UIElement);
			}
		}

		/// <summary>
		/// Adds to itemSwapGroup an italic copy of a menu button whose ParameterInfo key is in
		/// swapParameters. The copy keeps the original Tag, so itemSwap_ItemClick can find the
		/// column holding that parameter. An item without a ParameterInfo is treated as a submenu
		/// and mirrored recursively, and the mirror is attached only when it ends up non-empty.
		/// </summary>
		private void ProcessSwapItem(BarSubItem itemSwapGroup, BarButtonItem item, HashSet<string> swapParameters)
		{
			DALRETRO.Infrastructure.Import.ParameterInfo parameterInfo = ((FrameworkContentElement)item).Tag as DALRETRO.Infrastructure.Import.ParameterInfo;
			if (parameterInfo != null)
			{
				// Zero ParameterType is excluded here as it was when the keys were built, so
				// unmapped placeholder entries never appear as swap targets.
				if (parameterInfo != null && parameterInfo.ParameterType != 0 && swapParameters.Contains($"{parameterInfo.ParameterType}_{parameterInfo.UserFieldName}_{parameterInfo.Index}"))
				{
					BarButtonItem barButtonItem = new BarButtonItem
					{
						Content = new Run((string)item.Content)
						{
							FontStyle = FontStyles.Italic
						},
						Glyph = new BitmapImage(new Uri("pack://application:,,,/DALRETRO;component/Images/swap_24x24.png", UriKind.Absolute)),
						Tag = ((FrameworkContentElement)item).Tag
					};
					((BarItem)barButtonItem).ItemClick += itemSwap_ItemClick;
					itemSwapGroup.ItemLinks.Add(barButtonItem);
				}
			}
			else
			{
        BarSubItem barSubItem = (object)item as BarSubItem;
				if (barSubItem != null)
				{
					BarSubItem barSubItem2 = new BarSubItem
					{
						Content = ((BarItem)barSubItem).Content
					};
					foreach (BarItemLinkBase itemLink in barSubItem.ItemLinks)
					{
            BarButtonItemLink barButtonItemLink = itemLink as BarButtonItemLink;
						if (barButtonItemLink != null)
						{
							BarButtonItem barButtonItem2 = ((BarItemLink)barButtonItemLink).Item as BarButtonItem;
							if (barButtonItem2 != null)
							{
								ProcessSwapItem(barSubItem2, barButtonItem2, swapParameters);
							}
						}
					}
					// Empty branches are left out, so the swap menu holds no submenu without a
					// usable target.
					if (barSubItem2.ItemLinks.Count > 0)
					{
						itemSwapGroup.ItemLinks.Add(barSubItem2);
					}
				}
			}
		}

		/// <summary>
		/// Exchanges ParameterInfo and Caption between activeColumn and the first grid column whose
		/// ParameterInfo IsSame as the clicked entry's Tag. It then retitles both headers,
		/// recalculates expressions, revalidates both columns and refreshes the grid. The wait
		/// cursor is flushed to screen first, and the arrow cursor comes back in finally.
		/// </summary>
		private void itemSwap_ItemClick(object sender, ItemClickEventArgs e)
		{
			base.Cursor = Cursors.Wait;
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate
			{
			});
			try
			{
				DALRETRO.Infrastructure.Import.ParameterInfo parameterInfo = (DALRETRO.Infrastructure.Import.ParameterInfo)((FrameworkContentElement)(BarButtonItem)e.Item).Tag;
				foreach (GridColumn item in grid.Columns)
				{
					// Each grid column's Tag must be an ExDataColumn here; any other type makes
					// the cast throw.
					DALRETRO.Infrastructure.Import.ExDataColumn exDataColumn = (DALRETRO.Infrastructure.Import.ExDataColumn)item.Tag;
					if (exDataColumn.ParameterInfo != null && exDataColumn.ParameterInfo.IsSame(parameterInfo))
					{
						DALRETRO.Infrastructure.Import.ExDataColumn activeExDataColumn = (DALRETRO.Infrastructure.Import.ExDataColumn)activeColumn.Tag;
						DALRETRO.Infrastructure.Import.ParameterInfo activeParameterInfo = activeExDataColumn.ParameterInfo;
						// The active column's caption and parameter are saved before being
						// overwritten, so the other column can receive them.
						string caption = activeExDataColumn.Caption;
						activeExDataColumn.ParameterInfo = exDataColumn.ParameterInfo;
						activeExDataColumn.Caption = exDataColumn.Caption;
						exDataColumn.ParameterInfo = activeParameterInfo;
						exDataColumn.Caption = caption;
						((HeaderObj)activeColumn.Header).Title = GetHeaderTitle(activeExDataColumn.ColumnName, activeExDataColumn.Caption);
						((HeaderObj)item.Header).Title = GetHeaderTitle(exDataColumn.ColumnName, exDataColumn.Caption);
						RecalcExpressions();
						RefreshGridHeader();
						activeExDataColumn.Validate();
						exDataColumn.Validate();
						((DataControlBase)grid).RefreshData();
						RefreshSendDataButtons();
						break;
					}
				}
			}
			finally
			{
				base.Cursor = Cursors.Arrow;
			}
			// Activation gives focus back to this window once the popup menu has closed.
			Activate();
		}

		private void grid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			// A right click on a column header shows the menu built by InitRightColumnMenu in
			// place of the default one.
			TableViewHitInfo tableViewHitInfo = view.CalcHitInfo(e.OriginalSource as DependencyObject);
			if (tableViewHitInfo != null && tableViewHitInfo.InColumnHeader)
			{
				InitRightColumnMenu();
				((BarPopupBase)view.GridMenu).ShowPopup(e.OriginalSource as UIElement);
			}
		}

		private void grid_PreviewKeyDown_1(object sender, KeyEventArgs e)
		{
			// With no columns, Shift+arrow is swallowed so the grid does not try to extend a
			// selection in an empty table.
			if (Keyboard.Modifiers == ModifierKeys.Shift && (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down) && dataTable.Columns.Count == 0)
			{
				e.Handled = true;
			}
			if ((e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control) || (e.Key == Key.Insert && Keyboard.Modifiers == ModifierKeys.Shift))
			{
				// Paste and copy are taken over only when no cell editor is open, so an editor
				// keeps its own clipboard handling.
				if (((DataViewBase)view).ActiveEditor == null)
				{
					PasteParameters();
					e.Handled = true;
				}
			}
			else if ((e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control) || (e.Key == Key.Insert && Keyboard.Modifiers == ModifierKeys.Control))
			{
				if (((DataViewBase)view).ActiveEditor == null)
				{
					CopySelectedCellsToClipboard();
					e.Handled = true;
				}
			}
			else if (e.Key == Key.Delete)
			{
				// Delete clears the selection even while an editor is open and leaves the event
				// unhandled, so the grid still sees the key.
				ClearSelectedCells();
			}
		}
	}
}
