/*
 * Builds the column-header context menus of the import grid's view, so that each grid column can
 * be mapped to an import parameter. Each InitColumnMenu method serves one document layout. It
 * clears the view's menu customizations, removes earlier popup items, adds that layout's
 * parameters through AddMenuItem (either directly on the view or inside grouped sub-menus), and
 * finishes with AddChooserUserFields. The container part keeps containerSlotCount and
 * containerSlotItems in step with the numbered "Контейнер N" sub-menus. The count never drops
 * below the highest slot index already assigned to a dataTable column, and it grows when the user
 * asks for another slot.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DALRETRO.Domain.Enum;
using DALRETRO.AppServices;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure;
using MessageBox = System.Windows.MessageBox;
using System.Data;

namespace DALRETRO.Import
{
	/// <summary>
	/// Логика взаимодействия для ImportWindow.xaml
	/// </summary>
	public partial class ImportWindow : DXRibbonWindow
	{
		/// <summary>
		/// Rebuilds the container sub-menu from scratch: one sub-menu per slot from 1 to
		/// containerSlotCount, then the add button, then the container number entry with the group
		/// title. The finished group is added to the view's column menu customizations.
		/// </summary>
		private void InitContainersMenu()
		{
			this.itemContainersGroup = new DevExpress.Xpf.Bars.BarSubItem
			{
				Content = "Сведения о контейнерах"
			};

			// CloseSubMenuOnClick is false, so the menu stays open after a click and the slot that
			// itemAddContainerSlot_ItemClick inserts shows up at once.
			this.itemAddContainerSlot = new DevExpress.Xpf.Bars.BarButtonItem
			{
				Content = "+ Добавить контейнер",
				Glyph = new BitmapImage(new Uri("pack://application:,,,/DALRETRO;component/Images/add_16x16.png")),
				CloseSubMenuOnClick = false
			};
			this.itemAddContainerSlot.ItemClick += this.itemAddContainerSlot_ItemClick;

			// The list is emptied so that it mirrors only the group built here;
			// EnsureContainerSlots relies on its Count to know where the slot links end.
			this.containerSlotItems.Clear();
			// Taking the maximum keeps slots the user added earlier and covers columns already
			// bound to higher slots. For example, a stored count of 2 and a column on slot 3 give
			// 3 slots.
			this.containerSlotCount = Math.Max(this.containerSlotCount, this.GetMaxAssignedContainerSlot());

			for (int index = 1; index <= this.containerSlotCount; index++)
			{
				DevExpress.Xpf.Bars.BarSubItem containerItem = this.CreateContainerSlotItem(index);
				this.containerSlotItems.Add(containerItem);
				this.itemContainersGroup.ItemLinks.Add(containerItem);
			}

			// The add button goes after the slot sub-menus, so slot links occupy positions 0 to
			// Count-1 of ItemLinks, which is the layout EnsureContainerSlots inserts into.
			this.itemContainersGroup.ItemLinks.Add(this.itemAddContainerSlot);

			this.AddMenuItem(this.itemContainersGroup, ParameterType.ContainerNumber, ContainerNumbersTitle);
			this.view.ColumnMenuCustomizations.Add(this.itemContainersGroup);
		}

		/// <summary>
		/// Makes the "Контейнер N" sub-menu for one slot, holding the number, actual weight,
		/// description and seal entries. Each entry receives the slot number as its index, and this
		/// is how it stays separate from the same parameter in other slots.
		/// </summary>
		private DevExpress.Xpf.Bars.BarSubItem CreateContainerSlotItem(int index)
		{
			DevExpress.Xpf.Bars.BarSubItem containerItem = new DevExpress.Xpf.Bars.BarSubItem
			{
				Content = "Контейнер " + index
			};

			this.AddMenuItem(containerItem, ParameterType.ContainerNumber, "Номер контейнера", index);
			this.AddMenuItem(containerItem, ParameterType.ContainerActualWeight, "", index);
			this.AddMenuItem(containerItem, ParameterType.ContainerDescription, "", index);
			this.AddMenuItem(containerItem, ParameterType.ContainerSeal, "", index);
			return containerItem;
		}

		/// <summary>
		/// Raises the slot count to at least count and, if the group menu exists, appends the
		/// missing slot sub-menus. The count never shrinks here; a smaller argument changes
		/// nothing.
		/// </summary>
		private void EnsureContainerSlots(int count)
		{
			this.containerSlotCount = Math.Max(this.containerSlotCount, count);

			// Before InitContainersMenu has built the group, only the count is recorded, so the
			// later build creates that many slots.
			if (this.itemContainersGroup == null)
				return;

			// New slots are numbered from Count + 1. For example, with 3 items and a count of 5,
			// the loop adds "Контейнер 4" and "Контейнер 5".
			while (this.containerSlotItems.Count < this.containerSlotCount)
			{
				DevExpress.Xpf.Bars.BarSubItem containerItem = this.CreateContainerSlotItem(this.containerSlotItems.Count + 1);
				// The insert uses Count before the new item is added to the list. That position is
				// just after the last slot link and before the add button: with links [1, 2, add],
				// the new slot goes in at 2, giving [1, 2, 3, add].
				this.itemContainersGroup.ItemLinks.Insert(this.containerSlotItems.Count, containerItem);
				this.containerSlotItems.Add(containerItem);
			}
		}

		/// <summary>
		/// Returns the highest Index among dataTable columns whose parameter type has slots, or 0
		/// when there is no table or no such column.
		/// </summary>
		private int GetMaxAssignedContainerSlot()
		{
			if (this.dataTable == null)
				return 0;

			// The Cast requires every column to be an ExDataColumn, or enumeration throws.
			// DefaultIfEmpty(0) makes Max return 0 instead of throwing when no column qualifies.
			// For example, slotted indexes 1 and 3 give 3.
			return this.dataTable.Columns.Cast<ExDataColumn>()
				.Where(count => count.ParameterInfo != null && DALRETRO.Infrastructure.Import.ParameterInfo.HasSlots(count.ParameterInfo.ParameterType))
				.Select(count => count.ParameterInfo.Index)
				.DefaultIfEmpty(0)
				.Max();
		}

		/// <summary>
		/// Each click asks for one slot more than the menu holds, so 3 slots become 4.
		/// </summary>
		private void itemAddContainerSlot_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
		{
			this.EnsureContainerSlots(this.containerSlotItems.Count + 1);
		}

		/// <summary>
		/// For a slotted parameter the title carries the container number, e.g. Index 2 with
		/// ContainerNumber gives "Контейнер 2. Номер контейнера". Index 0 or below falls back to
		/// the plain title, using ContainerNumbersTitle for the container number field.
		/// </summary>
		private string GetContainerFieldTitle(DALRETRO.Infrastructure.Import.ParameterInfo parameterInfo)
		{
			if (parameterInfo.Index > 0)
			{
				// Inside a numbered slot the container number field uses its short label, because
				// the "Контейнер N." prefix already names the container.
				string baseTitle = parameterInfo.ParameterType == ParameterType.ContainerNumber
					? "Номер контейнера"
					: this.GetHeaderNameByParameterType(parameterInfo.ParameterType);
				return String.Format("Контейнер {0}. {1}", parameterInfo.Index, baseTitle);
			}

			// An unslotted container number field gets the group-level title, matching the entry
			// that InitContainersMenu adds with ContainerNumbersTitle.
			if (parameterInfo.ParameterType == ParameterType.ContainerNumber)
				return ContainerNumbersTitle;

			return this.GetHeaderNameByParameterType(parameterInfo.ParameterType);
		}

		/// <summary>
		/// Adds the four payment parameters (type, code, sum, currency) that
		/// InitColumnMenuPurchaseInvoice and InitColumnMenuPurchaseInvoicePT share; callers may
		/// append more items to the same group afterwards.
		/// </summary>
		private void AddCustomsPaymentMenuItems(DevExpress.Xpf.Bars.BarSubItem itemPaymentsGroup)
		{
			this.AddMenuItem(itemPaymentsGroup, ParameterType.PaymentType);
			this.AddMenuItem(itemPaymentsGroup, ParameterType.PaymentCode);
			this.AddMenuItem(itemPaymentsGroup, ParameterType.PaymentSum);
			this.AddMenuItem(itemPaymentsGroup, ParameterType.PaymentCurr);
		}

		#region Меню в колонках - начинается
		/// <summary>
		/// Column menu for the goods layout: top-level identity fields, then "Количество", "Вес"
		/// and "Характеристики" groups, then user fields.
		/// </summary>
		private void InitColumnMenuGoodsTS()
		{
			// Clearing first, together with RemovePopupMenuItems, stops entries from a previously
			// chosen layout from adding up when the user switches layouts.
			this.view.ColumnMenuCustomizations.Clear();
			this.RemovePopupMenuItems();

			this.AddMenuItem(this.view, ParameterType.Name, "Полное наименование товара");
			this.AddMenuItem(this.view, ParameterType.CustomsNumber);
			this.AddMenuItem(this.view, ParameterType.TnvedCode);
			this.AddMenuItem(this.view, ParameterType.OriginCountry);
			this.AddMenuItem(this.view, ParameterType.Country);
			this.AddMenuItem(this.view, ParameterType.CustomsCost);

			// Grouped items pass an empty title and index 0, the value that GetContainerFieldTitle
			// treats as unslotted.
			DevExpress.Xpf.Bars.BarSubItem itemCountGroup = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Количество" };
			this.AddMenuItem(itemCountGroup, ParameterType.QtyTransp, "", 0);
			this.AddMenuItem(itemCountGroup, ParameterType.QtyTranspUnit, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemCountGroup);

			DevExpress.Xpf.Bars.BarSubItem itemWeightGroup = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Вес" };
			this.AddMenuItem(itemWeightGroup, ParameterType.Brutto, "", 0);
			this.AddMenuItem(itemWeightGroup, ParameterType.Netto, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemWeightGroup);

			DevExpress.Xpf.Bars.BarSubItem itemSizeGroup = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Характеристики" };
			this.AddMenuItem(itemSizeGroup, ParameterType.Sign, "", 0);
			this.AddMenuItem(itemSizeGroup, ParameterType.Article, "", 0);
			this.AddMenuItem(itemSizeGroup, ParameterType.ProductModel, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemSizeGroup);

			// User-field entries are added last in every layout, so they come after the layout's
			// own parameters.
			this.AddChooserUserFields();
		}

		/// <summary>
		/// Nomenclature layout, where every parameter sits directly on the view with no sub-menus;
		/// Manufacturer and MarkingCodes appear only in this layout.
		/// </summary>
		private void InitColumnMenuNomenclature()
		{
			this.view.ColumnMenuCustomizations.Clear();
			this.RemovePopupMenuItems();

			this.AddMenuItem(this.view, ParameterType.Name, "Полное наименование товара");
			this.AddMenuItem(this.view, ParameterType.CustomsNumber);
			this.AddMenuItem(this.view, ParameterType.TnvedCode);
			this.AddMenuItem(this.view, ParameterType.Manufacturer);
			this.AddMenuItem(this.view, ParameterType.QtyTranspUnit);
			this.AddMenuItem(this.view, ParameterType.Sign);
			this.AddMenuItem(this.view, ParameterType.ProductModel);
			this.AddMenuItem(this.view, ParameterType.Article);
			this.AddMenuItem(this.view, ParameterType.MarkingCodes);

			this.AddChooserUserFields();
		}

		/// <summary>
		/// Express layout for consignments of individuals, where Country and the sender and
		/// recipient get custom titles tagged "(ИО)" and "(ИП)" to tell the two parties apart.
		/// </summary>
		private void InitColumnMenuExpressDT()
		{
			this.view.ColumnMenuCustomizations.Clear();
			this.RemovePopupMenuItems();
			this.AddMenuItem(this.view, ParameterType.DtInvoice, "Инд. накладная");
			this.AddMenuItem(this.view, ParameterType.Consignor, "Инд. отправитель (ИО)");
			this.AddMenuItem(this.view, ParameterType.Country, "Страна (ИО)");
			this.AddMenuItem(this.view, ParameterType.ReceiveIndividualDocType);
			this.AddMenuItem(this.view, ParameterType.ReceiveIndividualDocSeries);
			this.AddMenuItem(this.view, ParameterType.ReceiveIndividualDocNumber);
			this.AddMenuItem(this.view, ParameterType.Consignee, "Инд. получатель (ИП)");
			this.AddMenuItem(this.view, ParameterType.SendIndividalDocType);
			this.AddMenuItem(this.view, ParameterType.SendIndividalDocSeries);
			this.AddMenuItem(this.view, ParameterType.SendIndividalDocNummber);
			this.AddMenuItem(this.view, ParameterType.PassengerRequested);
			this.AddChooserUserFields();
		}

		/// <summary>
		/// Second express layout: item fields at the top level, then ten "Документ N" sub-menus.
		/// Sub-menu N holds DocumentCodeN, DocumentNumberN and DocumentDateN, so a column maps to
		/// one field of one numbered document.
		/// </summary>
		private void InitColumnMenuExpressDT2()
		{
			this.view.ColumnMenuCustomizations.Clear();
			this.RemovePopupMenuItems();
			this.AddMenuItem(this.view, ParameterType.DtInvoice, "Инд. наклданая");
			this.AddMenuItem(this.view, ParameterType.TnvedCode);
			this.AddMenuItem(this.view, ParameterType.Name);
			this.AddMenuItem(this.view, ParameterType.QtyTransp);
			this.AddMenuItem(this.view, ParameterType.Netto);
			this.AddMenuItem(this.view, ParameterType.Brutto);
			this.AddMenuItem(this.view, ParameterType.CustomsCost);
			this.AddMenuItem(this.view, ParameterType.InvoiceCostCurrency);

			// The document groups are written out one by one, each with its own set of parameter
			// types; a new document slot needs its own three enum members and its own block here.
			DevExpress.Xpf.Bars.BarSubItem itemDoc1 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 1" };
			this.AddMenuItem(itemDoc1, ParameterType.DocumentCode1, "", 0);
			this.AddMenuItem(itemDoc1, ParameterType.DocumentNumber1, "", 0);
			this.AddMenuItem(itemDoc1, ParameterType.DocumentDate1, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc1);

			DevExpress.Xpf.Bars.BarSubItem itemDoc2 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 2" };
			this.AddMenuItem(itemDoc2, ParameterType.DocumentCode2, "", 0);
			this.AddMenuItem(itemDoc2, ParameterType.DocumentNumber2, "", 0);
			this.AddMenuItem(itemDoc2, ParameterType.DocumentDate2, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc2);

			DevExpress.Xpf.Bars.BarSubItem itemDoc3 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 3" };
			this.AddMenuItem(itemDoc3, ParameterType.DocumentCode3, "", 0);
			this.AddMenuItem(itemDoc3, ParameterType.DocumentNumber3, "", 0);
			this.AddMenuItem(itemDoc3, ParameterType.DocumentDate3, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc3);

			DevExpress.Xpf.Bars.BarSubItem itemDoc4 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 4" };
			this.AddMenuItem(itemDoc4, ParameterType.DocumentCode4, "", 0);
			this.AddMenuItem(itemDoc4, ParameterType.DocumentNumber4, "", 0);
			this.AddMenuItem(itemDoc4, ParameterType.DocumentDate4, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc4);

			DevExpress.Xpf.Bars.BarSubItem itemDoc5 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 5" };
			this.AddMenuItem(itemDoc5, ParameterType.DocumentCode5, "", 0);
			this.AddMenuItem(itemDoc5, ParameterType.DocumentNumber5, "", 0);
			this.AddMenuItem(itemDoc5, ParameterType.DocumentDate5, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc5);

			DevExpress.Xpf.Bars.BarSubItem itemDoc6 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 6" };
			this.AddMenuItem(itemDoc6, ParameterType.DocumentCode6, "", 0);
			this.AddMenuItem(itemDoc6, ParameterType.DocumentNumber6, "", 0);
			this.AddMenuItem(itemDoc6, ParameterType.DocumentDate6, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc6);

			DevExpress.Xpf.Bars.BarSubItem itemDoc7 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 7" };
			this.AddMenuItem(itemDoc7, ParameterType.DocumentCode7, "", 0);
			this.AddMenuItem(itemDoc7, ParameterType.DocumentNumber7, "", 0);
			this.AddMenuItem(itemDoc7, ParameterType.DocumentDate7, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc7);

			DevExpress.Xpf.Bars.BarSubItem itemDoc8 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 8" };
			this.AddMenuItem(itemDoc8, ParameterType.DocumentCode8, "", 0);
			this.AddMenuItem(itemDoc8, ParameterType.DocumentNumber8, "", 0);
			this.AddMenuItem(itemDoc8, ParameterType.DocumentDate8, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc8);

			DevExpress.Xpf.Bars.BarSubItem itemDoc9 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 9" };
			this.AddMenuItem(itemDoc9, ParameterType.DocumentCode9, "", 0);
			this.AddMenuItem(itemDoc9, ParameterType.DocumentNumber9, "", 0);
			this.AddMenuItem(itemDoc9, ParameterType.DocumentDate9, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc9);

			DevExpress.Xpf.Bars.BarSubItem itemDoc10 = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документ 10" };
			this.AddMenuItem(itemDoc10, ParameterType.DocumentCode10, "", 0);
			this.AddMenuItem(itemDoc10, ParameterType.DocumentNumber10, "", 0);
			this.AddMenuItem(itemDoc10, ParameterType.DocumentDate10, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDoc10);

			this.AddChooserUserFields();
		}

		/// <summary>
		/// Purchase invoice layout: seller, buyer and item fields on the view, then count, weight,
		/// characteristics, documents and payments groups.
		/// </summary>
		private void InitColumnMenuPurchaseInvoice()
		{
			this.view.ColumnMenuCustomizations.Clear();
			this.RemovePopupMenuItems();

			this.AddMenuItem(this.view, ParameterType.SellerTitle);
			this.AddMenuItem(this.view, ParameterType.BuyerTitle);

			this.AddMenuItem(this.view, ParameterType.TnvedCode);
			this.AddMenuItem(this.view, ParameterType.Name);
			this.AddMenuItem(this.view, ParameterType.CustomsCost);
			this.AddMenuItem(this.view, ParameterType.Position);

			DevExpress.Xpf.Bars.BarSubItem itemCountGroup = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Количество" };
			this.AddMenuItem(itemCountGroup, ParameterType.QtyTransp, "", 0);
			this.AddMenuItem(itemCountGroup, ParameterType.QtyTranspUnit, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemCountGroup);

			DevExpress.Xpf.Bars.BarSubItem itemWeightGroup = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Вес" };
			this.AddMenuItem(itemWeightGroup, ParameterType.Brutto, "", 0);
			this.AddMenuItem(itemWeightGroup, ParameterType.Netto, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemWeightGroup);

			DevExpress.Xpf.Bars.BarSubItem itemSizeGroup = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Характеристики" };
			this.AddMenuItem(itemSizeGroup, ParameterType.ProductModel, "", 0);
			this.AddMenuItem(itemSizeGroup, ParameterType.GoodsCode, "", 0);
			this.AddMenuItem(itemSizeGroup, ParameterType.Cost, "", 0);
			this.AddMenuItem(itemSizeGroup, ParameterType.InvoiceCost, "", 0);
			this.AddMenuItem(itemSizeGroup, ParameterType.Article, "", 0);
			this.AddMenuItem(itemSizeGroup, ParameterType.SimplePolynom, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemSizeGroup);

			DevExpress.Xpf.Bars.BarSubItem itemDocumentsGroup = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Документы" };
			this.AddMenuItem(itemDocumentsGroup, ParameterType.G44ContractName, "", 0);
			this.AddMenuItem(itemDocumentsGroup, ParameterType.G44ContractDate, "", 0);
			this.AddMenuItem(itemDocumentsGroup, ParameterType.InvoiceNumber, "", 0);
			this.AddMenuItem(itemDocumentsGroup, ParameterType.InvoiceDate, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemDocumentsGroup);

			// The payments group is filled by the shared helper before the group is added to the
			// view, so it holds the four standard payment parameters.
			DevExpress.Xpf.Bars.BarSubItem itemPaymentsGroup = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Платежи" };
			this.AddCustomsPaymentMenuItems(itemPaymentsGroup);
			this.view.ColumnMenuCustomizations.Add(itemPaymentsGroup);

			this.AddChooserUserFields();
		}

		/// <summary>
		/// Purchase invoice variant where almost every parameter sits directly on the view with
		/// custom titles; only payments are grouped.
		/// </summary>
		private void InitColumnMenuPurchaseInvoicePT()
		{
			this.view.ColumnMenuCustomizations.Clear();
			this.RemovePopupMenuItems();

			this.AddMenuItem(this.view, ParameterType.GoodsCode);
			this.AddMenuItem(this.view, ParameterType.Name);
			this.AddMenuItem(this.view, ParameterType.TnvedCode);
			this.AddMenuItem(this.view, ParameterType.QtyTransp, "Количество");
			this.AddMenuItem(this.view, ParameterType.QtyTranspUnit, "Ед. измерения");
			this.AddMenuItem(this.view, ParameterType.GoodsPriceUom);
			this.AddMenuItem(this.view, ParameterType.G44ContractName, "Номер договора");
			this.AddMenuItem(this.view, ParameterType.G44ContractDate, "Дата договора");
			this.AddMenuItem(this.view, ParameterType.InvoiceNumber, "Номер инвойса");
			this.AddMenuItem(this.view, ParameterType.InvoiceDate, "Дата инвойса");
			this.AddMenuItem(this.view, ParameterType.ControlGrCustomsVal);
			this.AddMenuItem(this.view, ParameterType.ControlGrGoodsVal);
			this.AddMenuItem(this.view, ParameterType.Reference1);
			this.AddMenuItem(this.view, ParameterType.Reference2);
			this.AddMenuItem(this.view, ParameterType.Reference3);
			this.AddMenuItem(this.view, ParameterType.Position);
			this.AddMenuItem(this.view, ParameterType.CustomsCost);
			this.AddMenuItem(this.view, ParameterType.InvoiceCostCurrency);
			this.AddMenuItem(this.view, ParameterType.SellInvoiceCode);
			DevExpress.Xpf.Bars.BarSubItem itemPaymentsGroup = new DevExpress.Xpf.Bars.BarSubItem() { Content = "Платежи" };
			this.AddCustomsPaymentMenuItems(itemPaymentsGroup);
			// After the four shared payment items, this layout adds CSINumber, so here the
			// payments group has five entries.
			this.AddMenuItem(itemPaymentsGroup, ParameterType.CSINumber, "", 0);
			this.view.ColumnMenuCustomizations.Add(itemPaymentsGroup);

			this.AddChooserUserFields();
		}

		/// <summary>
		/// Expense invoice layout with a flat list covering income, sale and payment references.
		/// Custom titles here, such as "Количество прихода по инвойсу", replace the defaults only
		/// within this layout.
		/// </summary>
		private void InitColumnMenuExpenseInvoice()
		{
			this.view.ColumnMenuCustomizations.Clear();
			this.RemovePopupMenuItems();

			this.AddMenuItem(this.view, ParameterType.GoodsCode);
			this.AddMenuItem(this.view, ParameterType.Name);
			this.AddMenuItem(this.view, ParameterType.QtyTranspUnit, "Ед. изм.");
			this.AddMenuItem(this.view, ParameterType.QtyTransp, "Количество прихода по инвойсу");
			this.AddMenuItem(this.view, ParameterType.GoodsPriceUom);
			this.AddMenuItem(this.view, ParameterType.Cost);
			this.AddMenuItem(this.view, ParameterType.IncomeInvoiceCode);
			this.AddMenuItem(this.view, ParameterType.IncomeInvoiceDate);
			this.AddMenuItem(this.view, ParameterType.SellerTitle);
			this.AddMenuItem(this.view, ParameterType.BuyerTitle);
			this.AddMenuItem(this.view, ParameterType.TnvedCode, "Код ТНВЭД товара в ДТ по приходу");
			this.AddMenuItem(this.view, ParameterType.LineNumber2);
			this.AddMenuItem(this.view, ParameterType.Country2);
			this.AddMenuItem(this.view, ParameterType.InvoiceCostCurrency, "Валюта");
			this.AddMenuItem(this.view, ParameterType.SellInvoiceCode);
			this.AddMenuItem(this.view, ParameterType.SellInvoiceDate);
			this.AddMenuItem(this.view, ParameterType.SellAgreementCode);
			this.AddMenuItem(this.view, ParameterType.SellAgreementDate);
			this.AddMenuItem(this.view, ParameterType.SellInvoiceLine);
			// Payment parameters are listed directly rather than through
			// AddCustomsPaymentMenuItems, because this layout also needs base, paid-sum,
			// paid-currency and national-currency fields that the helper does not add.
			this.AddMenuItem(this.view, ParameterType.PaymentType);
			this.AddMenuItem(this.view, ParameterType.PaymentBase);
			this.AddMenuItem(this.view, ParameterType.PaymentCode);
			this.AddMenuItem(this.view, ParameterType.PaymentPlatSum);
			this.AddMenuItem(this.view, ParameterType.PaymentSum);
			this.AddMenuItem(this.view, ParameterType.PaymentPlatCurr);
			this.AddMenuItem(this.view, ParameterType.PaymentCurr);
			this.AddMenuItem(this.view, ParameterType.PaymentNbCurSum);
			this.AddMenuItem(this.view, ParameterType.PaymentNbCurCurr);
			this.AddChooserUserFields();
		}
		#endregion
	}
}
