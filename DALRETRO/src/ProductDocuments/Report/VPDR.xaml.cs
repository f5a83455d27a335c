/*
 * Lists the product-document items of one document header in a DevExpress grid, lets the user
 * regroup them with radio buttons, and exports the current list to an Excel file. ShowPD loads two
 * lists from the PD context, and GetSource picks one of them by the stored groupType. Each radio
 * handler first sets groupType from the checked button, then calls a Group method. Each Group
 * method starts with ClearGroup, which rebinds the chosen list and restores every column and its
 * order, then hides columns and sets the group column. The export saves the same GetSource list
 * together with the group type.
 */
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PDServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALRETRO.ProductDocuments.Report {
	/// <summary>
	/// Логика взаимодействия для VPDR.xaml
	/// </summary>
	public partial class VPDR : UserControl {
		/// <summary>
		/// Stays null in design mode, because the constructor returns before assigning it.
		/// </summary>
		private readonly PDContext pdContext;
		private string documentNumber;
		private string documentName;
		
		/// <summary>
		/// Backs every grouping except WoDocument, which uses pdResultWoDocs; ShowPD reloads both
		/// lists on each call.
		/// </summary>
		private List<ProductDocumentItem> pdResult;
		private List<ProductDocumentItem> pdResultWoDocs;
		
		private DocHeader docHeader;
		private DateTime date;
		/// <summary>
		/// Keeps its default value until a radio handler calls UpdateGroupType; GetSource treats
		/// only WoDocument differently.
		/// </summary>
		private PDReportGroupType groupType;

		public VPDR() {
			InitializeComponent();

			// In the designer, this skips the context lookup and the menu setup.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			pdContext = Context.GetPDContext();
			InitColumnMenu(view);
		}

		/// <summary>
		/// Strips the grouping, search, sorting, best-fit and column-chooser items from the column
		/// header menu, which leaves grouping and sorting to the Group methods driven by the radio
		/// buttons.
		/// </summary>
		private static void InitColumnMenu(TableView view) {
			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemClearGrouping" });
			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemGroupBox" });
			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemGroupColumn" });
			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemGroupSummaryEditor" });
			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemUnGroupColumn" });

			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "SearchPanel" });

			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemSortAscending" });
			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemSortDescending" });
			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "BestFit" });
			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "BestFitColumns" });
			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemClearSorting" });

			view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemColumnChooser" });
		}

		/// <summary>
		/// Stores the name, number and date for the later export, reloads both lists, and binds the
		/// one the current groupType selects; no grouping is reapplied here.
		/// </summary>
		public void ShowPD(DocHeader aDocHeader, Guid documentID, string aDocumentName, DateTime aDate, string aDocumentNumber) {
			docHeader = aDocHeader;
			documentName = aDocumentName;
			documentNumber = aDocumentNumber;
			date = aDate;

			pdResult = pdContext.GetProductDocumentItems(docHeader);
			pdResultWoDocs = pdContext.GetProductDocumentItemsWoDocuments(docHeader);
			var res = GetSource();
			grid.ItemsSource = res;
			// The export button shows only when the bound list is non-null and has at least one
			// row.
			bExportExcel.Visibility = res != null && res.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

			// The header shows the document number, while documentName is used only by the export.
			textDocumentName.Text = aDocumentNumber;
		}

		private List<ProductDocumentItem> GetSource()
		{
			switch (groupType)
			{
				case PDReportGroupType.WoDocument:
					return pdResultWoDocs;
				default:
					return pdResult;
			}
		}

		/// <summary>
		/// Rebinding here is how a switch to or from WoDocument swaps the grid between the two
		/// lists.
		/// </summary>
		public void ClearGroup() {
			var res = GetSource();
			grid.ItemsSource = res;
			if (bExportExcel != null)
			{
				bExportExcel.Visibility = res != null && res.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
			}

			// Ungroups the only three columns that the Group methods group by.
			clmDocumentCode.GroupIndex = -1;
			clmDocumentID.GroupIndex = -1;
			clmPosition.GroupIndex = -1;

			//восстановление столбцов
			clmTnvedCode.Visible = true;
			clmProductName.Visible = true;
			clmProductGoodyName.Visible = true;
			clmProductArticle.Visible = true;
			clmProductManufacturer.Visible = true;
			clmDocumentCode.Visible = true;
			clmDocumentComment.Visible = true;
			clmDocumentDate.Visible = true;
			clmDocumentName.Visible = true;
			clmDocumentNumber.Visible = true;
			clmDocumentStartDate.Visible = true;

			//восстановление порядка добавления столбцов
			grid.Columns.Clear();
			clmPosition.VisibleIndex = 0;
			grid.Columns.Add(clmPosition);
			clmTnvedCode.VisibleIndex = 1;
			grid.Columns.Add(clmTnvedCode);
			clmDocumentCode.VisibleIndex = 2;
			grid.Columns.Add(clmDocumentCode);
			clmDocumentNumber.VisibleIndex = 3;
			grid.Columns.Add(clmDocumentNumber);
			clmDocumentDate.VisibleIndex = 4;
			grid.Columns.Add(clmDocumentDate);
			clmDocumentStartDate.VisibleIndex = 5;
			grid.Columns.Add(clmDocumentStartDate);
			clmDocumentName.VisibleIndex = 6;
			grid.Columns.Add(clmDocumentName);
			clmDocumentComment.VisibleIndex = 7;
			grid.Columns.Add(clmDocumentComment);
			clmProductName.VisibleIndex = 8;
			grid.Columns.Add(clmProductName);
			clmProductGoodyName.VisibleIndex = 9;
			grid.Columns.Add(clmProductGoodyName);
			clmProductArticle.VisibleIndex = 10;
			grid.Columns.Add(clmProductArticle);
			clmProductManufacturer.VisibleIndex = 11;
			grid.Columns.Add(clmProductManufacturer);
			grid.Columns.Add(clmDocumentID);
		}

		/// <summary>
		/// BeginInit and EndInit batch the changes, and EndInit sits in finally so the grid leaves
		/// init mode even if ClearGroup throws. Each row's document shows in the group row text, so
		/// the document columns are hidden.
		/// </summary>
		public void GroupByDocument() {
			grid.BeginInit();
			try {
				ClearGroup();

				clmDocumentCode.Visible = false;
				clmDocumentComment.Visible = false;
				clmDocumentDate.Visible = false;
				clmDocumentName.Visible = false;
				clmDocumentNumber.Visible = false;
				clmDocumentStartDate.Visible = false;

				clmDocumentID.GroupIndex = 0;
				clmDocumentID.SortIndex = 0;
				clmDocumentID.SortOrder = ColumnSortOrder.Ascending;
			} finally {
				grid.EndInit();
			}
		}

		/// <summary>
		/// Grouping by document code keeps every column visible.
		/// </summary>
		public void GroupByDocumentCode() {
			grid.BeginInit();
			try {
				ClearGroup();

				clmDocumentCode.GroupIndex = 0;
				clmDocumentCode.SortIndex = 0;
				clmDocumentCode.SortOrder = ColumnSortOrder.Ascending;
			} finally {
				grid.EndInit();
			}
		}

		/// <summary>
		/// The product fields appear in the group row text, so their columns are hidden while rows
		/// are grouped by position.
		/// </summary>
		public void GroupByProduct() {
			grid.BeginInit();
			try {
				ClearGroup();

				clmTnvedCode.Visible = false;
				clmProductName.Visible = false;
				clmProductGoodyName.Visible = false;
				clmProductArticle.Visible = false;
				clmProductManufacturer.Visible = false;

				clmPosition.GroupIndex = 0;
				clmPosition.SortIndex = 0;
				clmPosition.SortOrder = ColumnSortOrder.Ascending;
			} finally {
				grid.EndInit();
			}
		}

		/// <summary>
		/// Sets no group column; it only hides all document columns, including the ID, over the
		/// list GetSource returns for WoDocument.
		/// </summary>
		public void GroupByWODocument()
		{
      grid.BeginInit();
			try
			{
				ClearGroup();

        clmDocumentCode.Visible = false;
        clmDocumentComment.Visible = false;
        clmDocumentDate.Visible = false;
        clmDocumentName.Visible = false;
        clmDocumentNumber.Visible = false;
        clmDocumentStartDate.Visible = false;
        clmDocumentID.Visible = false;
			}
			finally
			{
				grid.EndInit();
			}

		}

		/// <summary>
		/// Builds the group row text for each grouped column. Rows that are not ProductDocumentItem
		/// keep the grid's default text. For example, Position 5, TnvedCode "8471", Article "A1",
		/// Manufacturer "M" and Name "N" give "Товар 5(8471) - A1 (M) - N".
		/// </summary>
		private void grid_CustomGroupDisplayText(object sender, CustomGroupDisplayTextEventArgs e) {
			if (e.Column == clmDocumentID) {
				var pd = e.Row as ProductDocumentItem;
				if (pd != null) {
					e.DisplayText = String.Format("{0} {1}",pd.Document.StringValue, pd.Document.CommentValue);
					return;
				}
			} else if (e.Column == clmDocumentCode) {
				var pd = e.Row as ProductDocumentItem;
				if (pd != null) {
					e.DisplayText = String.Format("{0}", pd.Document.DocumentCode);
					return;
				}
			} else if (e.Column == clmPosition) {
				var pd = e.Row as ProductDocumentItem;
				if (pd != null) {
					e.DisplayText = String.Format("Товар {0}({1}) - {2} ({3}) - {4}",
						pd.Product.Position,
						pd.Product.TnvedCode,
						pd.Product.Article,
						pd.Product.Manufacturer,
						pd.Product.Name);
				}
			}
		}

		/// <summary>
		/// UpdateGroupType must run first, because ClearGroup rebinds through GetSource, which
		/// reads groupType. The cursor is reset in finally even when UpdateGroupType throws.
		/// </summary>
		private void rbNone_Checked(object sender, RoutedEventArgs e) {
			Cursor = Cursors.Wait;
			try {
				UpdateGroupType();
				ClearGroup();
			} finally {
				Cursor = Cursors.Arrow;
			}
		}

		private void rbDocument_Checked(object sender, RoutedEventArgs e) {
			Cursor = Cursors.Wait;
			try {
				UpdateGroupType();
				GroupByDocument();
			} finally {
				Cursor = Cursors.Arrow;
			}
		}

		private void rbDocumentCode_Checked(object sender, RoutedEventArgs e) {
			Cursor = Cursors.Wait;
			try {
				UpdateGroupType();
				GroupByDocumentCode();
			} finally {
				Cursor = Cursors.Arrow;
			}
		}

		private void rbProduct_Checked(object sender, RoutedEventArgs e) {
			Cursor = Cursors.Wait;
			try {
				UpdateGroupType();
				GroupByProduct();
			} finally {
				Cursor = Cursors.Arrow;
			}
		}

		private void rbNoDocument_Checked(object sender, RoutedEventArgs e)
		{
			Cursor = Cursors.Wait;
			try
			{
				UpdateGroupType();
				GroupByWODocument();
        // This sort is set after GroupByWODocument has already called EndInit, and no SortIndex is
        // given.
        clmDocumentNumber.SortOrder = ColumnSortOrder.Ascending;
			}
			finally
			{
				Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// IsChecked is a nullable bool, so each test compares with true. The method throws only
		/// when none of the five buttons is checked.
		/// </summary>
		private void UpdateGroupType() {
			if (rbNone.IsChecked == true)
				groupType = PDReportGroupType.None;
			else if (rbDocument.IsChecked == true)
				groupType = PDReportGroupType.Document;
			else if (rbDocumentCode.IsChecked == true)
				groupType = PDReportGroupType.DocumentCode;
			else if (rbProduct.IsChecked == true)
				groupType = PDReportGroupType.Product;
			else if (rbNoDocument.IsChecked == true)
				groupType = PDReportGroupType.WoDocument;
			else
				throw new Exception("Неопределен тип группировки.");
		}

		/// <summary>
		/// The suggested file name comes from pdContext. Cancelling or closing the dialog ends the
		/// export.
		/// </summary>
		private void bExportExcel_Click(object sender, RoutedEventArgs e) {
			var sfDialog = new SaveFileDialog { FileName = pdContext.GetExcelFileName(this.documentNumber), Filter = "*.xlsx|*.xlsx" };
			var result = sfDialog.ShowDialog();
			if (result != true)
				return;

			Cursor = Cursors.Wait;
			// Invoking an empty delegate at Background priority waits until higher-priority work,
			// such as rendering, has run, so the wait cursor appears before the synchronous save.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));

			try {
				// Saves the list bound to the grid and passes the grouping only as groupType. The
				// file is opened with its associated program only if it exists after the save.
				pdContext.SaveReport(GetSource(), documentName, date, groupType, sfDialog.FileName);
				if (File.Exists(sfDialog.FileName))
					Process.Start(sfDialog.FileName);
			} finally {
				Cursor = Cursors.Arrow;
			}

		}
	}
}
