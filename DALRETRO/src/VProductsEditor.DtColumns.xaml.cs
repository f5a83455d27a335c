/*
 * Builds the column layouts of the product-editor grid: one method per kind of document, plus
 * helpers that add single columns and show or hide them by parameter type. Each layout method
 * appends its columns in display order, then a hidden IsWarning column, and calls
 * SetReadOnlyColumns(isReadOnly) last so the read-only state is applied once every column of the
 * layout exists. Columns are later found again by GetParameterType(), which is how
 * SetColumnVisible and SetCustomsPaymentColumnsVisible reach columns the layouts created. The
 * layout methods only append and never clear grid.Columns, so they expect to run once on a grid
 * that has no product columns yet.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Controls.DataGrid;
using DALRETRO.Domain.Enum;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace DALRETRO
{
	public partial class VProductsEditor : UserControl
	{
		/// <summary>
		/// Appends a hidden column at the end of grid.Columns, after any IsWarning column a layout
		/// added. SetReadOnlyColumns is not called here, so the read-only state is not applied to
		/// the new column by this method.
		/// </summary>
		private void AddInvisibleColumn(ParameterType parameterType)
		{
			GridColumn column = CreateColumn(parameterType, "", "");
			column.Visible = false;
			grid.Columns.Add(column);
		}

		/// <summary>
		/// Same as AddInvisibleColumn but leaves the column with whatever visibility CreateColumn
		/// gave it. It also appends at the end and does not call SetReadOnlyColumns.
		/// </summary>
		private void AddColumn(ParameterType parameterType)
		{
			GridColumn column = CreateColumn(parameterType, "", "");
			grid.Columns.Add(column);
		}

		/// <summary>
		/// Of the layouts built in this file, only CreateDTAutoColumns adds these four columns, so
		/// in the other layouts this does nothing unless AddColumn added them. Each missing column
		/// is skipped quietly by SetColumnVisible.
		/// </summary>
		public void SetCustomsPaymentColumnsVisible(bool visible)
		{
			SetColumnVisible(ParameterType.PaymentType, visible);
			SetColumnVisible(ParameterType.RatePaymentsTS, visible);
			SetColumnVisible(ParameterType.RatePaymentsTS2, visible);
			SetColumnVisible(ParameterType.CurrencyTypeTS, visible);
		}
		/// <summary>
		/// False both when no vFormatDTDocument is set and when it is set with IsFSExpense false.
		/// </summary>
		private bool IsFSExpenseFormatDT
		{
			get
			{
				return vFormatDTDocument != null && vFormatDTDocument.IsFSExpense;
			}
		}

		/// <summary>
		/// Only the first column whose GetParameterType() matches is changed, so if a parameter
		/// type was added twice the later copy keeps its visibility. A type with no column is a
		/// no-op rather than an error.
		/// </summary>
		private void SetColumnVisible(ParameterType parameterType, bool visible)
		{
			var column = grid.Columns.FirstOrDefault(col => col.GetParameterType() == parameterType);
			if (column != null)
				column.Visible = visible;
		}

		/// <summary>
		/// Full declaration layout. The order of the Add calls is the left-to-right column order of
		/// the grid, with Position first and IsWarning last.
		/// </summary>
		private void CreateDTAutoColumns()
		{
			grid.Columns.Add(CreateColumn(ParameterType.Position, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Name, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.TnvedCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PackInfoKind, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PackageKind, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ContainerNumber, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.DescriptionOfGoods, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.OriginCountry, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Brutto, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Netto, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Cost, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.DutiableCostAmount, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.InvoiceCost, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.InvoiceCostCurrency, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.InvoiceGTDCostAmount, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.TnvedUnitQty, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.TnvedUnit, "", ""));

			// These four payment columns are the ones SetCustomsPaymentColumnsVisible shows or
			// hides as a group.
			grid.Columns.Add(CreateColumn(ParameterType.PaymentType, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.RatePaymentsTS, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.RatePaymentsTS2, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.CurrencyTypeTS, "", ""));

			grid.Columns.Add(CreateColumn(ParameterType.CountryOfOriginCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PreferenceCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.CustomsProcedureCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PrecedingDocKind, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PrecedingDocNumber, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PrecedingDocDate, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PrecedingDocGoodsNumber, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.QuotaQuantity, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.QuotaMeasureUnitName, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.QuotaMeasureUnitCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.StatisticalCostAmount, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ValuationMethodCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.CustomsCost, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Manufacturer, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Trademark, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ProductModel, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Grade, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.TsMark, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsMarking, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Gost, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ReleaseDate, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ExpiryDate, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.SerialNum, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.QtyTransp, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.QtyTranspUnit, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.MeasureUnitQualifierCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.IntellectPropertySign, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.LicenseNumber, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.LicenseDate, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.CertificateNumber, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.CertificateDate, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PermitDocumentNumber, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PermitDocumentDate, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PermitDocumentKind, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ExciseSeries, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ExciseStampNumber, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.AdditionalInfo, "", ""));
			// This header is renamed after creation. The cast with as relies on CreateColumn
			// setting Header to a ProductEditorHeaderData. For any other header type it yields
			// null, and setting Title then throws NullReferenceException.
			DevExpress.Xpf.Grid.GridColumn column = CreateColumn(ParameterType.PhysicalQty1, "", "");
			(column.Header as ProductEditorHeaderData).Title = "Количество физического объема";
			grid.Columns.Add(column);
			// Same header-title override as PhysicalQty1, with the same dependence on the header
			// type.
			DevExpress.Xpf.Grid.GridColumn column1 = CreateColumn(ParameterType.PhysicalQtyUnit1, "", "");
			(column1.Header as ProductEditorHeaderData).Title = "Единица измерения физического объема";
			grid.Columns.Add(column1);
			grid.Columns.Add(CreateColumn(ParameterType.TNVEDOfCustomsUnionCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ReliefFlag, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ReliefID, "", ""));
			// The mark columns are added hidden but stay in grid.Columns. SetColumnVisible can
			// still find and show them by parameter type.
			DevExpress.Xpf.Grid.GridColumn tsMarksColumn = CreateColumn(ParameterType.GoodsMark, "", "");
			tsMarksColumn.Visible = false;
			grid.Columns.Add(tsMarksColumn);
			DevExpress.Xpf.Grid.GridColumn graphMark13Column = CreateColumn(ParameterType.GoodsGraphMark13, "", "");
			graphMark13Column.Visible = false;
			grid.Columns.Add(graphMark13Column);
			DevExpress.Xpf.Grid.GridColumn graphMark14Column = CreateColumn(ParameterType.GoodsGraphMark14, "", "");
			graphMark14Column.Visible = false;
			grid.Columns.Add(graphMark14Column);
			// IsWarning is built directly rather than through CreateColumn. It has no
			// ProductEditorHeaderData header and is bound only by FieldName to the row's IsWarning
			// value.
			DevExpress.Xpf.Grid.GridColumn colIsWarning = new DevExpress.Xpf.Grid.GridColumn();
			colIsWarning.Name = "clmIsWarning";
			colIsWarning.FieldName = "IsWarning";
			// Keeping it out of the column chooser stops users from turning the hidden column back
			// on from the grid UI.
			colIsWarning.ShowInColumnChooser = false;
			grid.Columns.Add(colIsWarning);
			colIsWarning.Visible = false;

			// Runs after the last Add so the read-only state from isReadOnly reaches every column
			// of this layout. Columns added later through AddColumn or AddInvisibleColumn are not
			// covered by this call.
			SetReadOnlyColumns(isReadOnly);
		}

		/// <summary>
		/// This builds the goods list layout. Name gets a custom header here, while in the
		/// full declaration it keeps the header that CreateColumn produces.
		/// </summary>
		private void CreateGoodsTSColumns()
		{
			// Unlike the declaration layout, this one has no payment-type columns. Its rates and
			// currency come from the GoodsTS-specific types instead.
			grid.Columns.Add(CreateColumn(ParameterType.Position, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Name, "Полное наименование товара", ""));
			grid.Columns.Add(CreateColumn(ParameterType.CommercialAndCatalogName, "", ""));		
			grid.Columns.Add(CreateColumn(ParameterType.TnvedCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PackInfoKind, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.OriginCountry, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ManufacturerItemCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.InvoiceCost, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Netto, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Cost, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Brutto, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsTSPaymentRate, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsTSPaymentRate2, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsTSPaymentCurrency, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsTSDescription, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsTSPackageKind, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PackCount, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.AccompanyingDoc, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsTNVEDCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.TsMark, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsComment, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsTSRemark, "", ""));
			// The same hidden IsWarning column, under the same name clmIsWarning, closes every
			// layout in this file.
			DevExpress.Xpf.Grid.GridColumn colIsWarning = new DevExpress.Xpf.Grid.GridColumn();
			colIsWarning.Name = "clmIsWarning";
			colIsWarning.FieldName = "IsWarning";
			colIsWarning.ShowInColumnChooser = false;
			grid.Columns.Add(colIsWarning);
			colIsWarning.Visible = false;

			SetReadOnlyColumns(isReadOnly);
		}

		/// <summary>
		/// Product directory layout: a short list that shares the custom Name header and several
		/// columns with the goods list. It is the one of the two that adds CustomsCost, while the
		/// goods list has weights, rates and packaging.
		/// </summary>
		private void CreateNomenclatureColumns()
		{
			// Position and Name come first, as in the goods list, so both layouts open with the
			// same two leading columns.
			grid.Columns.Add(CreateColumn(ParameterType.Position, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Name, "Полное наименование товара", ""));
			grid.Columns.Add(CreateColumn(ParameterType.CommercialAndCatalogName, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.TnvedCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.CustomsCost, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.InvoiceCost, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.PackCount, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsTNVEDCode, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.TsMark, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.GoodsComment, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.AccompanyingDoc, "", ""));
			// Added after all data columns so it sits last and stays out of the way of the visible
			// order.
			DevExpress.Xpf.Grid.GridColumn colIsWarning = new DevExpress.Xpf.Grid.GridColumn();
			colIsWarning.Name = "clmIsWarning";
			colIsWarning.FieldName = "IsWarning";
			colIsWarning.ShowInColumnChooser = false;
			grid.Columns.Add(colIsWarning);
			colIsWarning.Visible = false;

			// The read-only state is applied last here too, after every column exists.
			SetReadOnlyColumns(isReadOnly);
		}

		/// <summary>
		/// This builds the express-courier layout. OriginCountry is reused with a sender-specific
		/// header. The recipient's country uses its own type, ConsigneeCountry.
		/// </summary>
		private void CreateExpressDTColumns()
		{
			// Courier layout: the sender block comes first, then the recipient block. Each block
			// has its country, region, city and street-house columns in that order.
			grid.Columns.Add(CreateColumn(ParameterType.KPU_ExpressNumber, "Инд. накладная", ""));
			grid.Columns.Add(CreateColumn(ParameterType.Consignor, "Инд. отправитель (ИО)", ""));
			// The header marks this as the sender's country. The same OriginCountry type appears
			// with its default header in the other layouts.
			grid.Columns.Add(CreateColumn(ParameterType.OriginCountry, "Страна (ИО)", ""));
			// Region, city and street pass empty header text, unlike the three columns with
			// explicit headers in this layout.
			grid.Columns.Add(CreateColumn(ParameterType.ConsignorRegion, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ConsignorCity, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ConsignorStreetHouse, "", ""));
			// The recipient block mirrors the sender block. Only the recipient's name column gets
			// an explicit header.
			grid.Columns.Add(CreateColumn(ParameterType.Consignee, "Инд. получатель (ИП)", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ConsigneeCountry, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ConsigneeRegion, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ConsigneeCity, "", ""));
			grid.Columns.Add(CreateColumn(ParameterType.ConsigneeStreetHouse, "", ""));

			// There is no Position column in this layout, so IsWarning follows straight after the
			// recipient's address columns.
			DevExpress.Xpf.Grid.GridColumn colIsWarning = new DevExpress.Xpf.Grid.GridColumn();
			colIsWarning.Name = "clmIsWarning";
			colIsWarning.FieldName = "IsWarning";
			colIsWarning.ShowInColumnChooser = false;
			grid.Columns.Add(colIsWarning);
			colIsWarning.Visible = false;
			// Applied after IsWarning, as in the other layouts, so the read-only pass sees the
			// full set of columns.
			SetReadOnlyColumns(isReadOnly);
		}
	}
}
