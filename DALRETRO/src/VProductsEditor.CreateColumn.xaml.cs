/*
 * Builds one DevExpress grid column for the products editor from a ParameterType value, so callers
 * can assemble the grid one parameter at a time. Every column starts from the same filter and
 * sizing defaults. A large switch then sets the bound field, width and sorting, plus either an
 * editor (EditSettings) or a cell template looked up in the grid's XAML resources. After that the
 * column gets header data and a tag holding the parameter type. The method reads editor instance
 * state (grid, productsEditorView, Context, Products), and an explicit template argument is
 * applied last, replacing whatever editor the switch chose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LoadingIndicators.WPF;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.CommonControls;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Infrastructure;
using ComboBoxEdit = DevExpress.Xpf.Editors.ComboBoxEdit;

namespace DALRETRO
{
    /// <summary>
    ///     Логика взаимодействия для VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor
    {
        /// <summary>Создать колонку</summary>
        /// <param name="parameterType">Тип колонки</param>
        /// <param name="title">Название</param>
        /// <param name="template">Шаблон для TemplateColumn</param>
        /// <returns>Колонка</returns>
        private GridColumn CreateColumn(ParameterType parameterType, string title = "", string template = "")
        {
            // Defaults every column gets before the switch runs. The auto-filter row matches
            // substrings, so typing "45" finds "12345". The header filter pops up a value list,
            // and both filters re-apply while the user types instead of waiting for a commit.
            // MinWidth 30 equals the narrowest width any case sets (the nomenclature status
            // column), so no column can be dragged narrower than that. Cases only add to these
            // settings; none of them resets the filter options.
            GridColumn column = new GridColumn
            {
                AutoFilterCondition = AutoFilterCondition.Contains, FilterPopupMode = FilterPopupMode.List,
                MinWidth = 30, ImmediateUpdateAutoFilter = true, ImmediateUpdateColumnFilter = true
            };

            // Header tooltip text handed to ProductEditorHeaderData after the switch. Only the
            // NomenclatureStatus and ReceiptType cases assign it; every other case leaves it null.
            // Name and ContainerNumber put their hint in column.HeaderToolTip instead, a separate
            // property set directly on the column.
            string toolTip = null;

            // A parameter with no case in this switch gets a hidden column with only the shared
            // defaults above, the header and the tag: no Name and no FieldName.
            switch (parameterType)
            {
                // Display-only indicator bound to IsExistsInNomenclature. ReadOnly and
                // AllowEditing are both switched off, so the cell can neither be typed into nor
                // opened as an editor. The combo settings built below therefore serve only to
                // render the stored value through a template.
                case ParameterType.NomenclatureStatus:
                    toolTip = "Статус нахождения товара в номенклатурном справочнике";
                    column.Name = "clmNomenclatureStatus";
                    column.FieldName = "IsExistsInNomenclature";
                    column.Width = 30;
                    column.AllowSorting = DefaultBoolean.True;
                    column.ReadOnly = true;
                    column.AllowEditing = DefaultBoolean.False;
                    // ComboBoxEditSettingsEx matches the bound value to an item through
                    // ValueMember "Status", so each item returned by
                    // GetProductNomenclatureStatusList needs a Status value comparable to
                    // IsExistsInNomenclature. ApplyItemTemplateToSelectedItem makes the closed
                    // cell draw comboNomenclatureStatusTemplate too, so the 30-pixel cell shows
                    // the templated item rather than plain text. FindResource throws when the key
                    // cannot be resolved from the grid, so that template must be reachable from
                    // the grid's resources before this column is built.
                    ComboBoxEditSettingsEx nomenclatureStatusComboBox = new ComboBoxEditSettingsEx
                    {
                        Name = "comboNomenclatureStatus",
                        ValueMember = "Status",
                        ApplyItemTemplateToSelectedItem = true,
                        IsTextEditable = false,
                        ItemTemplate =
                            (DataTemplate)grid.FindResource("comboNomenclatureStatusTemplate"),
                        ItemsSource = GetProductNomenclatureStatusList()
                    };
                    // Assigned only after the settings object is fully initialised, so the column
                    // never carries a half-configured combo.
                    column.EditSettings = nomenclatureStatusComboBox;
                    break;
                // ДТ/ПТ column with neither EditSettings nor CellTemplate, so the grid uses its
                // default display for the ReceiptType value. Editing is blocked twice, through
                // ReadOnly and AllowEditing, as for the nomenclature status column.
                case ParameterType.ReceiptType:
                    toolTip = "ДТ/ПТ";
                    column.Name = "clmReceiptType";
                    column.FieldName = "ReceiptType";
                    column.Width = 60;
                    column.AllowSorting = DefaultBoolean.True;
                    column.ReadOnly = true;
                    column.AllowEditing = DefaultBoolean.False;
                    break;
                // Position is the only case that sets an initial SortOrder. Once this column is in
                // the grid, rows appear in ascending Position order until the user sorts by
                // something else. The column is ReadOnly, but unlike the two cases above
                // AllowEditing is left at its default.
                case ParameterType.Position:
                    column.Name = "clmPosition";
                    column.FieldName = "Position";
                    column.Width = 80;
                    column.AllowSorting = DefaultBoolean.True;
                    column.SortOrder = ColumnSortOrder.Ascending;
                    column.ReadOnly = true;
                    break;
                // Main product name at 300 pixels. The memo editor lets long names wrap.
                // MemoAcceptsReturn and MemoAcceptsTab are false, so Enter and Tab do not insert
                // characters in the memo popup. No MaxLength is set here, unlike ShortName below.
                case ParameterType.Name:
                    column.Name = "clmName";
                    column.FieldName = "Name";
                    column.Width = 300;
                    column.AllowSorting = DefaultBoolean.True;
                    MemoEditSettings nameMemoEditSettings = new MemoEditSettings
                    {
                        IsTextEditable = true,
                        ShowIcon = false,
                        MemoAcceptsReturn = false,
                        MemoAcceptsTab = false,
                        MemoTextWrapping = TextWrapping.Wrap
                    };
                    column.EditSettings = nameMemoEditSettings;
                    // Set directly on the column, so this hint is independent of the ToolTip
                    // inside ProductEditorHeaderData, which stays null for Name.
                    column.HeaderToolTip = "Фирменное, коммерческое";
                    // For purchase and expense invoice views, the in-cell TextWrapping is also set
                    // to Wrap; MemoTextWrapping above applies to the popup memo. The cast works
                    // because EditSettings was assigned a MemoEditSettings just before. Moving
                    // that assignment after this check would leave the cast without a memo object
                    // to act on.
                    if (productsEditorView == ProductsEditorView.PurchaseInvoicve ||
                        productsEditorView == ProductsEditorView.ExpenseInvoice)
                        ((MemoEditSettings) column.EditSettings).TextWrapping = TextWrapping.Wrap;
                    break;
                // Receipt name uses the same memo editor shape as Name. It has no invoice-view
                // wrapping branch, no header tooltip and no MaxLength.
                case ParameterType.ReceiptName:
                    column.Name = "clmReceiptName";
                    column.FieldName = "ReceiptName";
                    column.Width = 300;
                    column.AllowSorting = DefaultBoolean.True;
                    MemoEditSettings receiptMemoEditSettings = new MemoEditSettings
                    {
                        IsTextEditable = true,
                        ShowIcon = false,
                        MemoAcceptsReturn = false,
                        MemoAcceptsTab = false,
                        MemoTextWrapping = TextWrapping.Wrap
                    };
                    column.EditSettings = receiptMemoEditSettings;
                    break;
                // First memo editor in the switch with a length cap. Context.GetMaxLength<Product>
                // receives the ShortName property selector, and its result limits how many
                // characters the memo accepts. The grid limit therefore follows whatever that call
                // reports for the Product property.
                case ParameterType.ShortName:
                    column.Name = "clmShortName";
                    column.FieldName = "ShortName";
                    column.Width = 300;
                    column.AllowSorting = DefaultBoolean.True;
                    MemoEditSettings shortNameMemoEditSettings = new MemoEditSettings
                    {
                        IsTextEditable = true,
                        ShowIcon = false,
                        MemoAcceptsReturn = false,
                        MemoAcceptsTab = false,
                        MemoTextWrapping = TextWrapping.Wrap,
                        MaxLength = Context.GetMaxLength<Product>(a => a.ShortName)
                    };
                    column.EditSettings = shortNameMemoEditSettings;
                    break;
                // Pattern repeated by most plain text columns: a TextEditSettings whose MaxLength
                // comes from Context.GetMaxLength<Product> for the same property the column binds
                // through FieldName. When adding such a column, point the selector and FieldName
                // at the same property; otherwise the limit taken belongs to a different field
                // than the one being edited.
                case ParameterType.Article:
                    column.Name = "clmArticle";
                    column.FieldName = "Article";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Article)
                    };
                    break;
                // Created hidden. The column exists with its width and length limit already
                // configured, and any later code that sets Visible to true shows it as built here.
                case ParameterType.OldIdentifier:
                    column.Name = "clmOldIdentifier";
                    column.FieldName = "OldIdentifier";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.OldIdentifier) };
                    column.Visible = false;
                    break;
                // Same shape as Article, bound to ArticleDT with the length limit reported for
                // that property.
                case ParameterType.ArticleDT:
                    column.Name = "clmArticleDT";
                    column.FieldName = "ArticleDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.ArticleDT)
                    };
                    break;
                // Columns that take a CellTemplate instead of EditSettings get their editing
                // behaviour entirely from the named DataTemplate in the grid's resources; this
                // code only binds the field and sets width and sorting. The key is a literal
                // string, so renaming the template in XAML without changing it here makes
                // FindResource throw when this column is built.
                case ParameterType.TnvedCode:
                    column.Name = "clmTnved";
                    column.FieldName = "TnvedCode";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("tnvedEditTemplate");
                    break;
                // Length-limited text column for IntellectPropertySign, 150 pixels wide, same
                // pattern as Article.
                case ParameterType.IntellectPropertySign:
                    column.Name = "clmIntellectPropertySign";
                    column.FieldName = "IntellectPropertySign";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.IntellectPropertySign)
                    };
                    break;
                // Cost is rendered through costTemplate. How the value is formatted or edited is
                // decided by that template, not by this method.
                case ParameterType.Cost:
                    column.Name = "clmInvoiceCost";
                    column.FieldName = "Cost";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("costTemplate");
                    break;
                // Transport quantity and its unit are separate columns; the unit is built by the
                // QtyTranspUnit case below. This method does not keep the pair adjacent; their
                // order depends on the order in which parameters are turned into columns.
                case ParameterType.QtyTransp:
                    column.Name = "clmQtyTransp";
                    column.FieldName = "QtyTransp";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("qtyTranspTemplate");
                    break;
                // The parameter is QtyTranspUnit, but the bound field is Unit and the column name
                // is clmUnit. Code that looks the column up by name or field must use those
                // values.
                case ParameterType.QtyTranspUnit:
                    column.Name = "clmUnit";
                    column.FieldName = "Unit";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("qtyUnitTemplate");
                    break;
                // First of two physical-quantity pairs. Value and unit each get their own
                // 160-pixel templated column, and the 2-numbered pair below repeats the shape with
                // its own templates.
                case ParameterType.PhysicalQty1:
                    column.Name = "clmPhysicalQty1";
                    column.FieldName = "PhysicalQty1";
                    column.Width = 160;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("physicalQty1Template");
                    break;
                // Unit half of the first physical-quantity pair, bound to PhysicalQtyUnit1.
                case ParameterType.PhysicalQtyUnit1:
                    column.Name = "clmPhysicalQtyUnit1";
                    column.FieldName = "PhysicalQtyUnit1";
                    column.Width = 160;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("physicalQtyUnit1Template");
                    break;
                // Second physical-quantity value, bound to PhysicalQty2 with physicalQty2Template.
                case ParameterType.PhysicalQty2:
                    column.Name = "clmPhysicalQty2";
                    column.FieldName = "PhysicalQty2";
                    column.Width = 160;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("physicalQty2Template");
                    break;
                // Unit half of the second pair, bound to PhysicalQtyUnit2.
                case ParameterType.PhysicalQtyUnit2:
                    column.Name = "clmPhysicalQtyUnit2";
                    column.FieldName = "PhysicalQtyUnit2";
                    column.Width = 160;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("physicalQtyUnit2Template");
                    break;
                // The column name stays clmCurrency in every view; only the bound field switches.
                // With productsEditorView set to FSExpensePT the column reads Currency, and with
                // PurchaseInvoicve it reads InvCurrency. Both variants use costCurrencyTemplate.
                case ParameterType.InvoiceCostCurrency:
                    column.Name = "clmCurrency";
                    // FS rows carry only Currency; the other documents keep the invoice currency in InvCurrency.
                    column.FieldName = productsEditorView == ProductsEditorView.FSReceipt || productsEditorView == ProductsEditorView.FSReceipt77 || productsEditorView == ProductsEditorView.FSReceiptPT ||
                        productsEditorView == ProductsEditorView.FSExpense || productsEditorView == ProductsEditorView.FSExpensePT ? "Currency" : "InvCurrency";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("costCurrencyTemplate");
                    break;
                // Origin country binds the Country field and renders through its own edit template
                // resource.
                case ParameterType.OriginCountry:
                    column.Name = "clmOriginCountry";
                    column.FieldName = "Country";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate = (DataTemplate) grid.FindResource("counrtyEditTemplate");
                    break;
                // Hidden on creation like OldIdentifier, with a template rather than a text
                // editor.
                case ParameterType.DopCode:
                    column.Name = "clmDopCode";
                    column.FieldName = "DopCode";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate = (DataTemplate) grid.FindResource("tnvedDopCodeEditTemplate");
                    column.Visible = false;
                    break;
                // The column name is clmGroupField while the bound field is GroupAttr. Lookups by
                // name must use the former, and the length limit uses the latter.
                case ParameterType.GroupAttr:
                    column.Name = "clmGroupField";
                    column.FieldName = "GroupAttr";
                    column.Width = 300;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.GroupAttr)
                    };
                    break;
                // InvoiceCost is bound through invoiceCostTemplate at 150 pixels.
                case ParameterType.InvoiceCost:
                    column.Name = "clmInvoiceCost";
                    column.FieldName = "InvoiceCost";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("invoiceCostTemplate");
                    break;
                // Net weight, rendered by nettoTemplate. NettoWp below is the same kind of column
                // at 250 pixels, and Brutto follows at 150.
                case ParameterType.Netto:
                    column.Name = "clmNetto";
                    column.FieldName = "Netto";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("nettoTemplate");
                    break;
                // Widest of the weight columns at 250 pixels, bound to NettoWp.
                case ParameterType.NettoWp:
                    column.Name = "clmNettoWp";
                    column.FieldName = "NettoWp";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("nettoWpTemplate");
                    break;
                // Gross weight, rendered by bruttoTemplate.
                case ParameterType.Brutto:
                    column.Name = "clmBrutto";
                    column.FieldName = "Brutto";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("bruttoTemplate");
                    break;
                // IsPacking uses a template resource, not CheckEditSettings as MadeInKaz and
                // IsEquipment do. Its look and editing come from isPackingTemplate.
                case ParameterType.IsPacking:
                    column.Name = "clmIsPacking";
                    column.FieldName = "IsPacking";
                    column.Width = 200;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("isPackingTemplate");
                    break;
                // Package count, templated and 150 pixels wide. PackCountPart below is a separate
                // 240-pixel column with its own template.
                case ParameterType.PackCount:
                    column.Name = "clmPackCount";
                    column.FieldName = "PackCount";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("packCountTemplate");
                    break;
                // Bound to PackCountPart through packCountPartTemplate.
                case ParameterType.PackCountPart:
                    column.Name = "clmPackСountPart";
                    column.FieldName = "PackCountPart";
                    column.Width = 240;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("packCountPartTemplate");
                    break;
                // Packing description has no EditSettings and no CellTemplate, so the grid uses
                // its default editor for the field and no length limit is applied. The braces only
                // group the statements and do not change behaviour.
                case ParameterType.PackDescription:
                    {
                        column.Name = "clmPackDescription";
                        column.FieldName = "PackDescription";
                        column.AllowSorting = DefaultBoolean.True;
                        column.Width = 200;
                    }
                    break;
                // The column name is clmDtGoodPackType while the bound field is PackingView; the
                // template key follows the column name.
                case ParameterType.PackingView:
                    column.Name = "clmDtGoodPackType";
                    column.FieldName = "PackingView";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dtGoodPackTypeTemplate");
                    break;
                // Package code, templated through dtCodePackTemplate.
                case ParameterType.CodePack:
                    column.Name = "clmCodePack";
                    column.FieldName = "CodePack";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dtCodePackTemplate");
                    break;
                // Individual package count at 240 pixels; the individual package kind follows in
                // its own 200-pixel column.
                case ParameterType.IndivPackCount:
                    column.Name = "clmIndivPackCount";
                    column.FieldName = "IndivPackCount";
                    column.Width = 240;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("indivPackCountTemplate");
                    break;
                // Bound to IndivPack, rendered by dtGoodIndivPackTemplate.
                case ParameterType.IndivPack:
                    column.Name = "clmIndivPack";
                    column.FieldName = "IndivPack";
                    column.Width = 200;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dtGoodIndivPackTemplate");
                    break;
                // First of four preference columns (fee, duty, excise, NDS). Each is 170 pixels
                // wide and templated, and the column name uses the full word Preference.
                case ParameterType.PrefSbor:
                    column.Name = "clmPreferenceSbor";
                    column.FieldName = "PreferenceSbor";
                    column.Width = 170;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("preferenceSborTemplate");
                    break;
                // Preference duty column, bound to PreferenceDuty.
                case ParameterType.PrefDuty:
                    column.Name = "clmPreferenceDuty";
                    column.FieldName = "PreferenceDuty";
                    column.Width = 170;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("preferenceDutyTemplate");
                    break;
                // Preference excise column. Binding happens through FieldName, so the value shown
                // is the one named there, not the one implied by the column name.
                case ParameterType.PrefExcise:
                    column.Name = "clmPreferenceExcise";
                    column.FieldName = "PreferenceExcice";
                    column.Width = 170;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("preferenceExciseTemplate");
                    break;
                // Preference NDS column, bound to PreferenceNds with preferenceNDSTemplate.
                case ParameterType.PrefNds:
                    column.Name = "clmPreferenceNDS";
                    column.FieldName = "PreferenceNds";
                    column.Width = 170;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("preferenceNDSTemplate");
                    break;
                // Manufacturer is the only column whose item list is built at run time from a
                // catalog plus the products being edited.
                case ParameterType.Manufacturer:
                    column.Name = "clmManufacturer";
                    column.FieldName = "Manufacturer";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    // The combo starts with no ItemsSource; its list is filled only when the
                    // default button is clicked, by the handler attached below. IsTextEditable is
                    // not turned off, so a name absent from the catalog can still be typed, and
                    // MaxLength caps such free text at the limit reported for Manufacturer.
                    column.EditSettings = new ComboBoxEditSettings {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Manufacturer),
                    };
                    ((ComboBoxEditSettings)column.EditSettings).DefaultButtonClick += (s, e) =>
                    {
                        // Reload runs before GetManufacturers on each click, so every opening
                        // calls both again rather than reusing a list from an earlier click.
                        Context.SessionManager.Catalogs.ManufacturerCatalog.Reload();
                        // Takes ManufacturerName.Name from each catalog entry into a new
                        // List<string>. Because ToList makes a separate list, the loop below can
                        // append product values without changing the catalog's own collection.
                        var manufacturersItemSource = Context.SessionManager.Catalogs.ManufacturerCatalog.GetManufacturers().Select(a => a.ManufacturerName.Name).ToList();
                        
                        // Manufacturers already entered on products but absent from the catalog
                        // are added so they can be picked again. Example: catalog {"Beta",
                        // "Alpha"} and products with "Gamma", "  ", null and "Alpha" give {"Beta",
                        // "Alpha", "Gamma"}. The blank and null values are skipped, and "Alpha" is
                        // already present.
                        foreach (Product product in Products)
                        {
                            // Read once per product so the null check, the trim and the add below
                            // all use the same value.
                            var manufacturer = product.Manufacturer;
                            // Trim is used only for the emptiness test; the untrimmed value is
                            // what gets added. Contains compares strings exactly, so "Alpha " and
                            // "alpha" each count as new entries next to "Alpha".
                            if (manufacturer != null && manufacturer.Trim().Length > 0 && !manufacturersItemSource.Contains(manufacturer))
                                manufacturersItemSource.Add(manufacturer);
                        }

                        // Sorted with the default string ordering just before assignment, so the
                        // example above shows as Alpha, Beta, Gamma. A fresh sorted list is
                        // assigned on every click, replacing the previous ItemsSource.
                        if (s is ComboBoxEditSettings)
                            ((ComboBoxEditSettings) s).ItemsSource = manufacturersItemSource.OrderBy(a => a).ToList();
                        else
                            ((ComboBoxEdit)s).ItemsSource = manufacturersItemSource.OrderBy(a => a).ToList();
                    };

                    break;
                // ProductBrand and AutoBrand further down both bind Brand and take its length
                // limit. They differ only in column name, so either one shows and edits the same
                // Product value.
                case ParameterType.ProductBrand:
                    column.Name = "clmProductBrand";
                    column.FieldName = "Brand";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Brand)
                    };
                    break;
                // As with brand, ProductModel and AutoModel below both bind Model with the same
                // limit and differ only in column name.
                case ParameterType.ProductModel:
                    column.Name = "clmProductModel";
                    column.FieldName = "Model";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Model)
                    };
                    break;
                // Serial numbers have no EditSettings or template, so the grid's default editor
                // applies and no length limit is enforced here.
                case ParameterType.SerialNum:
                    column.Name = "clmSerialNumbers";
                    column.FieldName = "SerialNum";
                    column.AllowSorting = DefaultBoolean.True;
                    column.Width = 200;
                    break;
                // Trademark text column, 150 pixels, same pattern as Article.
                case ParameterType.Trademark:
                    column.Name = "clmTrademark";
                    column.FieldName = "Trademark";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Trademark)
                    };
                    break;
                // Hidden free-text dimension. The three numeric dimension columns and their unit
                // that follow are visible and templated.
                case ParameterType.Dimension:
                    column.Name = "clmDimension";
                    column.FieldName = "Dimension";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Dimension) };
                    column.Visible = false;
                    break;
                // Length, width and height each get their own 120-pixel templated column; the unit
                // has a separate 150-pixel column.
                case ParameterType.DimensionsLength:
                    column.Name = "clmDimensionsLength";
                    column.FieldName = "DimensionsLength";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dimensionsLengthTemplate");
                    break;
                // Width dimension, bound to DimensionsWidth through dimensionsWidthTemplate.
                case ParameterType.DimensionsWidth:
                    column.Name = "clmDimensionsWidth";
                    column.FieldName = "DimensionsWidth";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dimensionsWidthTemplate");
                    break;
                // Height dimension, bound to DimensionsHeight through dimensionsHeightTemplate.
                case ParameterType.DimensionsHeight:
                    column.Name = "clmDimensionsHeight";
                    column.FieldName = "DimensionsHeight";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dimensionsHeightTemplate");
                    break;
                // Unit column for the dimensions group, bound to DimensionsUnit.
                case ParameterType.DimensionsUnit:
                    column.Name = "clmDimensionsUnit";
                    column.FieldName = "DimensionsUnit";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dimensionsUnitTemplate");
                    break;
                
                // Quantity half of the traceable-goods pair at 140 pixels; its unit follows at
                // 150.
                case ParameterType.TraceableGoodsQty:
                    column.Name = "clmTraceableGoodsQty";
                    column.FieldName = "TraceableGoodsQty";
                    column.Width = 140;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate)grid.FindResource("traceableGoodsQtyTemplate");
                    break;
                // Traceable goods unit, rendered by traceableGoodsUnitTemplate.
                case ParameterType.TraceableGoodsUnit:
                    column.Name = "clmTraceableGoodsUnit";
                    column.FieldName = "TraceableGoodsUnit";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate)grid.FindResource("traceableGoodsUnitTemplate");
                    break;

                // Release date is templated and starts hidden, at 110 pixels like the other
                // single-date columns.
                case ParameterType.ReleaseDate:
                    column.Name = "clmReleaseDate";
                    column.FieldName = "ReleaseDate";
                    column.Width = 110;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("releaseDateTemplate");
                    column.Visible = false;
                    break;
                // First of four hidden text columns (Gost, Grade, Grades4403, KindOfWood). Each
                // takes its length limit from the matching Product property.
                case ParameterType.Gost:
                    column.Name = "clmGost";
                    column.FieldName = "Gost";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Gost) };
                    column.Visible = false;
                    break;
                // Hidden grade column, bound to Grade.
                case ParameterType.Grade:
                    column.Name = "clmGrade";
                    column.FieldName = "Grade";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Grade) };
                    column.Visible = false;
                    break;
                // Wider than its neighbours at 235 pixels, otherwise the same hidden,
                // length-limited text pattern.
                case ParameterType.Grades4403:
                    column.Name = "clmGrades4403";
                    column.FieldName = "Grades4403";
                    column.Width = 235;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a=>a.Grades4403) };
                    column.Visible = false;
                    break;
                // Hidden wood-kind column, bound to KindOfWood.
                case ParameterType.KindOfWood:
                    column.Name = "clmKindOfWood";
                    column.FieldName = "KindOfWood";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a=>a.KindOfWood) };
                    column.Visible = false;
                    break;
                // Vehicle-oriented alias of ProductBrand: same field and limit, different column
                // name (clmAutoBrand). It stays visible.
                case ParameterType.AutoBrand:
                    column.Name = "clmAutoBrand";
                    column.FieldName = "Brand";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Brand) };
                    break;
                // Vehicle-oriented alias of ProductModel, bound to Model under the name
                // clmAutoModel.
                case ParameterType.AutoModel:
                    column.Name = "clmAutoModel";
                    column.FieldName = "Model";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Model) };
                    break;
                // Width is assigned after the template here; the order of these property sets has
                // no effect on the result.
                case ParameterType.YearOfConstruct:
                    column.Name = "clmYearOfConstruction";
                    column.FieldName = "YearOfConstruct";
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate = (DataTemplate) grid.FindResource("yearOfConstructTemplate");
                    column.Width = 150;
                    break;
                // Engine volume at 120 pixels via engineVolumeTemplate.
                case ParameterType.EngineVolume:
                    column.Name = "clmEngineVolume";
                    column.FieldName = "EngineVolume";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("engineVolumeTemplate");
                    break;
                // First of a run of 120-pixel vehicle identifier text columns (VIN, body, engine,
                // chassis, cabin). Each takes its MaxLength from the matching Product property.
                case ParameterType.VinCode:
                    column.Name = "clmVINCode";
                    column.FieldName = "VinCode";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.VinCode) };
                    break;
                // Body number, length-limited by the BodyNumber property.
                case ParameterType.BodyNumber:
                    column.Name = "clmBodyNumber";
                    column.FieldName = "BodyNumber";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.BodyNumber) };
                    break;
                // Engine number, length-limited by the EngineNumber property.
                case ParameterType.EngineNumber:
                    column.Name = "clmEngineNumber";
                    column.FieldName = "EngineNumber";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.EngineNumber) };
                    break;
                // Chassis number, length-limited by the ChassisNumber property.
                case ParameterType.ChassisNumber:
                    column.Name = "clmChassisNumber";
                    column.FieldName = "ChassisNumber";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ChassisNumber) };
                    break;
                // Cabin number, length-limited by the CabinNumber property.
                case ParameterType.CabinNumber:
                    column.Name = "clmCabinNumber";
                    column.FieldName = "CabinNumber";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.CabinNumber) };
                    break;
                // Engine power value at 200 pixels via energyValueTemplate. Its unit is chosen in
                // the next column.
                case ParameterType.EnergyValue:
                    column.Name = "clmEnergyValue";
                    column.FieldName = "EnergyValue";
                    column.Width = 200;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("energyValueTemplate");
                    break;
                // The unit list is a fixed two-item list built in code, not read from a catalog or
                // resource. With IsTextEditable false the user can only pick one of the two items,
                // and MaxLength 3 matches the longer item, "КВТ".
                case ParameterType.EnergyEdIzm:
                    ComboBoxEditSettings unitOfEnergyValueCombobox = new ComboBoxEditSettings();
                    unitOfEnergyValueCombobox.Items.Add("ЛС");
                    unitOfEnergyValueCombobox.Items.Add("КВТ");
                    unitOfEnergyValueCombobox.IsTextEditable = false;
                    unitOfEnergyValueCombobox.MaxLength = 3;
                    column.Name = "clmEnergyEdIzm";
                    column.FieldName = "EnergyEdIzm";
                    column.Width = 200;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = unitOfEnergyValueCombobox;
                    break;
                // Mileage value and its unit are a templated pair, each 150 pixels.
                case ParameterType.Mileage:
                    column.Name = "clmMileage";
                    column.FieldName = "Mileage";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("mileageTemplate");
                    break;
                // Unit half of the mileage pair.
                case ParameterType.MileageUnit:
                    column.Name = "clmMileageUnit";
                    column.FieldName = "MileageUnit";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("mileageUnitTemplate");
                    break;
                // Carrying capacity value and unit form another templated 150-pixel pair.
                case ParameterType.CarryingCapacity:
                    column.Name = "clmCarryingCapacity";
                    column.FieldName = "CarryingCapacity";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("carryingCapacityTemplate");
                    break;
                // Unit half of the carrying capacity pair.
                case ParameterType.CarryingCapacityUnit:
                    column.Name = "clmCarryingCapacityUnit";
                    column.FieldName = "CarryingCapacityUnit";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("carryingCapacityUnitTemplate");
                    break;
                // Vehicle model as free text limited by the ModelAutomobile property. It is
                // independent of the Model field bound by ProductModel and AutoModel.
                case ParameterType.ModelAutomobile:
                    column.Name = "clmModelAutomobile";
                    column.FieldName = "ModelAutomobile";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ModelAutomobile) };
                    break;
                // Restriction sign rendered by restrictionSignTemplate.
                case ParameterType.RestrictionSign:
                    column.Name = "clmRestrictionSign";
                    column.FieldName = "RestrictionSign";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("restrictionSignTemplate");
                    break;
                // The G-numbered columns from here through G23 share one shape: 250 pixels wide, a
                // template whose key is the lower-cased field name plus Template, and hidden on
                // creation.
                case ParameterType.G13a:
                    column.Name = "clmG13a";
                    column.FieldName = "G13a";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g13aTemplate");
                    column.Visible = false;
                    break;
                case ParameterType.G13b:
                    column.Name = "clmG13b";
                    column.FieldName = "G13b";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g13bTemplate");
                    column.Visible = false;
                    break;
                // The G14 group has four variants (a, b, v, g), each with its own field and
                // template.
                case ParameterType.G14a:
                    column.Name = "clmG14a";
                    column.FieldName = "G14a";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g14aTemplate");
                    column.Visible = false;
                    break;
                case ParameterType.G14b:
                    column.Name = "clmG14b";
                    column.FieldName = "G14b";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g14bTemplate");
                    column.Visible = false;
                    break;
                case ParameterType.G14v:
                    column.Name = "clmG14v";
                    column.FieldName = "G14v";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g14vTemplate");
                    column.Visible = false;
                    break;
                case ParameterType.G14g:
                    column.Name = "clmG14g";
                    column.FieldName = "G14g";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g14gTemplate");
                    column.Visible = false;
                    break;
                // G15 through G23 continue the same hidden, 250-pixel templated shape with one
                // column per field.
                case ParameterType.G15:
                    column.Name = "clmG15";
                    column.FieldName = "G15";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g15Template");
                    column.Visible = false;
                    break;
                case ParameterType.G16:
                    column.Name = "clmG16";
                    column.FieldName = "G16";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g16Template");
                    column.Visible = false;
                    break;
                case ParameterType.G17:
                    column.Name = "clmG17";
                    column.FieldName = "G17";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g17Template");
                    column.Visible = false;
                    break;
                case ParameterType.G18:
                    column.Name = "clmG18";
                    column.FieldName = "G18";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g18Template");
                    column.Visible = false;
                    break;
                case ParameterType.G19:
                    column.Name = "clmG19";
                    column.FieldName = "G19";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g19Template");
                    column.Visible = false;
                    break;
                case ParameterType.G21:
                    column.Name = "clmG21";
                    column.FieldName = "G21";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g21Template");
                    column.Visible = false;
                    break;
                case ParameterType.G22:
                    column.Name = "clmG22";
                    column.FieldName = "G22";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g22Template");
                    column.Visible = false;
                    break;
                case ParameterType.G23:
                    column.Name = "clmG23";
                    column.FieldName = "G23";
                    column.Width = 250;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g23Template");
                    column.Visible = false;
                    break;
                // Invoice number is a length-limited text column at 200 pixels; the invoice date
                // that follows is templated.
                case ParameterType.InvoiceNumber:
                    column.Name = "clmInvoiceNumber";
                    column.FieldName = "InvoiceNumber";
                    column.Width = 200;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.InvoiceNumber) };
                    break;
                // Invoice date at the 110-pixel width used for single-date columns.
                case ParameterType.InvoiceDate:
                    column.Name = "clmInvoiceDate";
                    column.FieldName = "InvoiceDate";
                    column.Width = 110;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("invoiceDateTemplate");
                    break;
                // Pallet quantity at 240 pixels; pallet pack and pallet description follow as
                // separate columns.
                case ParameterType.PalleteQuantity:
                    column.Name = "clmPalleteQuantity";
                    column.FieldName = "PalleteQuantity";
                    column.Width = 240;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("palleteQuantityTemplate");
                    break;
                // Pallet pack kind, rendered by palletePackTemplate.
                case ParameterType.PalletePack:
                    column.Name = "clmPalletePack";
                    column.FieldName = "PalletePack";
                    column.Width = 200;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("palletePackTemplate");
                    break;
                // Pallet description is plain text limited by the PalleteDescription property
                // rather than templated.
                case ParameterType.PalleteDescription:
                    column.Name = "clmPalleteDescription";
                    column.FieldName = "PalleteDescription";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.PalleteDescription) };
                    break;
                // Templated and ReadOnly. The two property sets are independent, so their order
                // here does not matter.
                case ParameterType.TariffRateAttribute:
                    column.Name = "clmTariffRateAttribute";
                    column.FieldName = "TariffRateAttribute";
                    column.Width = 180;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("tariffRateAttributeTemplate");
                    column.ReadOnly = true;
                    break;
                // CheckEditSettings renders the field as a check box in the cell instead of text.
                case ParameterType.MadeInKaz:
                    column.Name = "clmMadeInKaz";
                    column.FieldName = "MadeInKaz";
                    column.Width = 180;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new CheckEditSettings();
                    break;
                // Transport mark rendered through the trasportMarkTemplate resource key, matched
                // exactly as written.
                case ParameterType.TransportMark:
                    column.Name = "clmTransportMark";
                    column.FieldName = "TransportMark";
                    column.Width = 170;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("trasportMarkTemplate");
                    break;
                // At 50 pixels this is one of the narrowest text columns; the length limit still
                // comes from the RegNoOIS property.
                case ParameterType.RegNoOIS:
                    column.Name = "clmRegNoOIS";
                    column.FieldName = "RegNoOIS";
                    column.Width = 50;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.RegNoOIS) };
                    break;
                // Car cost and its currency form a templated pair, 180 and 120 pixels.
                case ParameterType.CarCost:
                    column.Name = "clmCarCost";
                    column.FieldName = "CarCost";
                    column.Width = 180;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("carCostTemplate");
                    break;
                // Currency half of the car cost pair.
                case ParameterType.CarCostCurrency:
                    column.Name = "clmCarCostCurrency";
                    column.FieldName = "CarCostCurrency";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("carCostCurrencyTemplate");
                    break;
                // The parentheses around the name have no effect; the column name is the plain
                // literal. Goods number at 80 pixels.
                case ParameterType.DTGoodsNumeric:
                    column.Name =("clmDTGoodsNumeric");
                    column.FieldName = "DTGoodsNumeric";
                    column.Width = 80;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dtGoodsNumericTemplate");
                    break;
                // List number at 110 pixels, rendered by dtListNumericTemplate.
                case ParameterType.DTListNumeric:
                    column.Name = ("clmDTListNumeric");
                    column.FieldName = "DTListNumeric";
                    column.Width = 110;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dtListNumericTemplate");
                    break;
                // IdentifierG31 rendered through identifierG31Template.
                case ParameterType.IdentifierG31:
                    column.Name = "clmIdentifierG31";
                    column.FieldName = "IdentifierG31";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("identifierG31Template");
                    break;
                // Customs cost at 120 pixels via customsCostTemplate.
                case ParameterType.CustomsCost:
                    column.Name = "clmCustomsCost";
                    column.FieldName = "CustomsCost";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("customsCostTemplate");
                    break;
                // G44 contract and invoice name/date pairs: names are length-limited text, dates
                // use templates. The date template keys (g44ContractDate, g44InvoiceDate) carry no
                // Template suffix, unlike most keys here.
                case ParameterType.G44ContractName:
                    column.Name = "clmG44ContractName";
                    column.FieldName = "G44ContractName";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.G44ContractName)};
                    break;
                // Contract date, 110 pixels, templated.
                case ParameterType.G44ContractDate:
                    column.Name = "clmG44ContractDate";
                    column.FieldName = "G44ContractDate";
                    column.Width = 110;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate = (DataTemplate) grid.FindResource("g44ContractDate");
                    break;
                // Invoice name, length-limited by the G44InvoiceName property.
                case ParameterType.G44InvoiceName:
                    column.Name = "clmG44InvoiceName";
                    column.FieldName = "G44InvoiceName";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.G44InvoiceName) };
                    break;
                // Invoice date, 110 pixels, templated.
                case ParameterType.G44InvoiceDate:
                    column.Name = "clmG44InvoiceDate";
                    column.FieldName = "G44InvoiceDate";
                    column.Width = 110;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate = (DataTemplate) grid.FindResource("g44InvoiceDate");
                    break;
                // Fee column rendered by sborTemplate.
                case ParameterType.Sbor:
                    column.Name = "clmSbor";
                    column.FieldName = "Sbor";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate = (DataTemplate) grid.FindResource("sborTemplate");
                    break;
                // ReadOnly, yet given a TextEditSettings with a fixed MaxLength of 100 rather than
                // a value from Context.GetMaxLength. The limit would take effect only if ReadOnly
                // were lifted.
                case ParameterType.ProductTypeName:
                    column.Name = "clmProductTypeName";
                    column.FieldName = "ProductTypeName";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings() { MaxLength = 100 };
                    column.ReadOnly = true;
                    break;
                // Contractor as length-limited text.
                case ParameterType.Contractor:
                    column.Name = "clmContractor";
                    column.FieldName = "Contractor";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Contractor) };
                    break;
                // First of the write-off columns (quantity, rate, price, customs cost, weight,
                // brutto), each bound through its own template.
                case ParameterType.QtyWriteOff:
                    column.Name = "clmQtyWriteOff";
                    column.FieldName = "QtyWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("qtyWriteOffTemplate");
                    break;
                // Write-off rate, rendered by rateWriteOffTemplate.
                case ParameterType.RateWriteOff:
                    column.Name = "clmRateWriteOff";
                    column.FieldName = "RateWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("rateWriteOffTemplate");
                    break;
                // Receipt DT number, rendered by receiptNumDTTemplate.
                case ParameterType.ReceiptNumDT:
                    column.Name = "clmReceiptNumDT";
                    column.FieldName = "ReceiptNumDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("receiptNumDTTemplate");
                    break;
                // Total invoice price for the receipt, templated.
                case ParameterType.TotalInvoicePrice:
                    column.Name = "clmTotalInvoicePrice";
                    column.FieldName = "TotalInvoicePrice";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("totalInvoicePriceTemplate");
                    break;
                // Receipt total customs cost, templated.
                case ParameterType.ReceiptTotalCustomsCost:
                    column.Name = "clmReceiptTotalCustomsCost";
                    column.FieldName = "ReceiptTotalCustomsCost";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("receiptTotalCustomsCostTemplate");
                    break;
                // Currency rate, templated through currencyRateTemplate.
                case ParameterType.CurrencyRate:
                    column.Name = "clmCurrencyRate";
                    column.FieldName = "CurrencyRate";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("currencyRateTemplate");
                    break;
                // Write-off price, templated.
                case ParameterType.PriceWriteOff:
                    column.Name = "clmPriceWriteOff";
                    column.FieldName = "PriceWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("priceWriteOffTemplate");
                    break;
                // Write-off customs cost, templated.
                case ParameterType.CustomsCostWriteOff:
                    column.Name = "clmCustomsCostWriteOff";
                    column.FieldName = "CustomsCostWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("customsCostWriteOffTemplate");
                    break;
                // Receipt total gross weight, templated.
                case ParameterType.ReceiptTotalBrutto:
                    column.Name = "clmReceiptTotalBrutto";
                    column.FieldName = "ReceiptTotalBrutto";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("receiptTotalBruttoTemplate");
                    break;
                // Receipt total net weight, templated.
                case ParameterType.ReceiptTotalNetto:
                    column.Name = "clmReceiptTotalNetto";
                    column.FieldName = "ReceiptTotalNetto";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("receiptTotalNettoTemplate");
                    break;
                // Write-off weight, templated.
                case ParameterType.WeightWriteOff:
                    column.Name = "clmWeightWriteOff";
                    column.FieldName = "WeightWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("weightWriteOffTemplate");
                    break;
                // PT number as length-limited text; DatePT below holds its date.
                case ParameterType.NumPT:
                    column.Name = "clmNumPT";
                    column.FieldName = "NumPT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings {MaxLength = Context.GetMaxLength<Product>(a => a.NumPT)};
                    break;
                // Besides its own template, this column takes the shared remainQtyCellStyle
                // resource. RemainDetailQty below uses the same style, so changing that style
                // affects both columns.
                case ParameterType.RemainTotalQty:
                    column.Name = "clmRemainTotalQty";
                    column.FieldName = "RemainTotalQty";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("remainTotalQtyTemplate");
                    column.CellStyle = (Style) grid.FindResource("remainQtyCellStyle");
                    break;
                // Second user of remainQtyCellStyle, with its own remainDetailQtyTemplate.
                case ParameterType.RemainDetailQty:
                    column.Name = "clmRemainDetailQty";
                    column.FieldName = "RemainDetailQty";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("remainDetailQtyTemplate");
                    column.CellStyle = (Style) grid.FindResource("remainQtyCellStyle");
                    break;
                // PT date at 110 pixels.
                case ParameterType.DatePT:
                    column.Name = "clmDatePT";
                    column.FieldName = "DatePT";
                    column.Width = 110;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("datePTTemplate");
                    break;
                // Bound to MnrAstana through the mnrTemplate resource key.
                case ParameterType.MnrAstana:
                    column.Name = "clmMnrAstana";
                    column.FieldName = "MnrAstana";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("mnrTemplate");
                    break;
                // Write-off gross weight, templated.
                case ParameterType.BruttoWriteOff:
                    column.Name = "clmBruttoWriteOff";
                    column.FieldName = "BruttoWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("bruttoWriteOffTemplate");
                    break;
                // Rates are length-limited text, while the matching sums below are templated. The
                // same rate/sum split repeats for antidumping and NDS.
                case ParameterType.DutyRate:
                    column.Name = "clmDutyRate";
                    column.FieldName = "DutyRate";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DutyRate) };
                    break;
                // Duty sum, templated.
                case ParameterType.DutySum:
                    column.Name = "clmDutySum";
                    column.FieldName = "DutySum";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("dutySumTemplate");
                    break;
                // Antidumping rate as length-limited text.
                case ParameterType.AntidempingRate:
                    column.Name = "clmAntidempingRate";
                    column.FieldName = "AntidempingRate";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.AntidempingRate) };
                    break;
                // Antidumping sum, templated.
                case ParameterType.AntidempingSum:
                    column.Name = "clmAntidempingSum";
                    column.FieldName = "AntidempingSum";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("antidempingSumTemplate");
                    break;
                // NDS rate as length-limited text.
                case ParameterType.NDSRate:
                    column.Name = "clmNDSRate";
                    column.FieldName = "NDSRate";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.NDSRate) };
                    break;
                // NDS sum, templated.
                case ParameterType.NDSSum:
                    column.Name = "clmNDSSum";
                    column.FieldName = "NDSSum";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("ndsSumTemplate");
                    break;
                // Procedure as length-limited text.
                case ParameterType.Procedure:
                    column.Name = "clmProcedure";
                    column.FieldName = "Procedure";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Procedure) };
                    break;
                // Contract number as length-limited text.
                case ParameterType.NumDogovor:
                    column.Name = "clmNumDogovor";
                    column.FieldName = "NumDogovor";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings{ MaxLength = Context.GetMaxLength<Product>(a => a.NumDogovor) };
                    break;
                // Supporting document slot 1 is six columns: code (bound to Doc1), number, date,
                // start, stop and presenting date. All six are visible. Slots 2 to 10 repeat the
                // same six with their own numbered fields and templates but start hidden. Each is
                // 90 pixels except presenting dates at 120.
                case ParameterType.DocumentCode1:
                    column.Name = "clmDoc1";
                    column.FieldName = "Doc1";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc1Template");
                    break;
                // In every slot the number column is a text editor limited by the matching
                // DocumentNumberN property; the other five columns rely on templates.
                case ParameterType.DocumentNumber1:
                    column.Name = "clmDocumentNumber1";
                    column.FieldName = "DocumentNumber1";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber1) };
                    break;
                case ParameterType.DocumentDate1:
                    column.Name = "clmDocumentDate1";
                    column.FieldName = "DocumentDate1";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate1Template");
                    break;
                case ParameterType.DocumentStartDate1:
                    column.Name = "clmDocumentStartDate1";
                    column.FieldName = "DocumentStartDate1";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate1Template");
                    break;
                case ParameterType.DocumentStopDate1:
                    column.Name = "clmDocumentStopDate1";
                    column.FieldName = "DocumentStopDate1";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate1Template");
                    break;
                // Presenting dates are 120 pixels wide in every slot, the only member of the six
                // that differs from 90.
                case ParameterType.DocumentPresentingDate1:
                    column.Name = "clmDocumentPresentingDate1";
                    column.FieldName = "DocumentPresentingDate1";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate1Template");
                    break;
                // Slot 2 begins the hidden slots; only slot 1 is visible when the grid is first
                // built.
                case ParameterType.DocumentCode2:
                    column.Name = "clmDoc2";
                    column.FieldName = "Doc2";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc2Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentNumber2:
                    column.Name = "clmDocumentNumber2";
                    column.FieldName = "DocumentNumber2";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber2) };
                    column.Visible = false;
                    break;
                case ParameterType.DocumentDate2:
                    column.Name = "clmDocumentDate2";
                    column.FieldName = "DocumentDate2";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate2Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStartDate2:
                    column.Name = "clmDocumentStartDate2";
                    column.FieldName = "DocumentStartDate2";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate2Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStopDate2:
                    column.Name = "clmDocumentStopDate2";
                    column.FieldName = "DocumentStopDate2";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate2Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentPresentingDate2:
                    column.Name = "clmDocumentPresentingDate2";
                    column.FieldName = "DocumentPresentingDate2";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate2Template");
                    column.Visible = false;
                    break;
                // Slot 3, hidden, same six-column layout.
                case ParameterType.DocumentCode3:
                    column.Name = "clmDoc3";
                    column.FieldName = "Doc3";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc3Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentNumber3:
                    column.Name = "clmDocumentNumber3";
                    column.FieldName = "DocumentNumber3";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber3) };
                    column.Visible = false;
                    break;
                case ParameterType.DocumentDate3:
                    column.Name = "clmDocumentDate3";
                    column.FieldName = "DocumentDate3";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate3Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStartDate3:
                    column.Name = "clmDocumentStartDate3";
                    column.FieldName = "DocumentStartDate3";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate3Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStopDate3:
                    column.Name = "clmDocumentStopDate3";
                    column.FieldName = "DocumentStopDate3";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate3Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentPresentingDate3:
                    column.Name = "clmDocumentPresentingDate3";
                    column.FieldName = "DocumentPresentingDate3";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate3Template");
                    column.Visible = false;
                    break;
                // Slot 4, hidden, same six-column layout.
                case ParameterType.DocumentCode4:
                    column.Name = "clmDoc4";
                    column.FieldName = "Doc4";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc4Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentNumber4:
                    column.Name = "clmDocumentNumber4";
                    column.FieldName = "DocumentNumber4";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber4) };
                    column.Visible = false;
                    break;
                case ParameterType.DocumentDate4:
                    column.Name = "clmDocumentDate4";
                    column.FieldName = "DocumentDate4";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate4Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStartDate4:
                    column.Name = "clmDocumentStartDate4";
                    column.FieldName = "DocumentStartDate4";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate4Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStopDate4:
                    column.Name = "clmDocumentStopDate4";
                    column.FieldName = "DocumentStopDate4";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate4Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentPresentingDate4:
                    column.Name = "clmDocumentPresentingDate4";
                    column.FieldName = "DocumentPresentingDate4";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate4Template");
                    column.Visible = false;
                    break;
                // Slot 5, hidden, same six-column layout.
                case ParameterType.DocumentCode5:
                    column.Name = "clmDoc5";
                    column.FieldName = "Doc5";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc5Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentNumber5:
                    column.Name = "clmDocumentNumber5";
                    column.FieldName = "DocumentNumber5";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber5) };
                    column.Visible = false;
                    break;
                case ParameterType.DocumentDate5:
                    column.Name = "clmDocumentDate5";
                    column.FieldName = "DocumentDate5";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate5Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStartDate5:
                    column.Name = "clmDocumentStartDate5";
                    column.FieldName = "DocumentStartDate5";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate5Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStopDate5:
                    column.Name = "clmDocumentStopDate5";
                    column.FieldName = "DocumentStopDate5";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate5Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentPresentingDate5:
                    column.Name = "clmDocumentPresentingDate5";
                    column.FieldName = "DocumentPresentingDate5";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate5Template");
                    column.Visible = false;
                    break;
                // Slot 6, hidden, same six-column layout.
                case ParameterType.DocumentCode6:
                    column.Name = "clmDoc6";
                    column.FieldName = "Doc6";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc6Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentNumber6:
                    column.Name = "clmDocumentNumber6";
                    column.FieldName = "DocumentNumber6";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber6) };
                    column.Visible = false;
                    break;
                case ParameterType.DocumentDate6:
                    column.Name = "clmDocumentDate6";
                    column.FieldName = "DocumentDate6";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate6Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStartDate6:
                    column.Name = "clmDocumentStartDate6";
                    column.FieldName = "DocumentStartDate6";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate6Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStopDate6:
                    column.Name = "clmDocumentStopDate6";
                    column.FieldName = "DocumentStopDate6";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate6Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentPresentingDate6:
                    column.Name = "clmDocumentPresentingDate6";
                    column.FieldName = "DocumentPresentingDate6";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate6Template");
                    column.Visible = false;
                    break;
                // Slot 7, hidden, same six-column layout.
                case ParameterType.DocumentCode7:
                    column.Name = "clmDoc7";
                    column.FieldName = "Doc7";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc7Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentNumber7:
                    column.Name = "clmDocumentNumber7";
                    column.FieldName = "DocumentNumber7";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber7) };
                    column.Visible = false;
                    break;
                case ParameterType.DocumentDate7:
                    column.Name = "clmDocumentDate7";
                    column.FieldName = "DocumentDate7";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate7Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStartDate7:
                    column.Name = "clmDocumentStartDate7";
                    column.FieldName = "DocumentStartDate7";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate7Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStopDate7:
                    column.Name = "clmDocumentStopDate7";
                    column.FieldName = "DocumentStopDate7";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate7Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentPresentingDate7:
                    column.Name = "clmDocumentPresentingDate7";
                    column.FieldName = "DocumentPresentingDate7";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate7Template");
                    column.Visible = false;
                    break;
                // Slot 8, hidden, same six-column layout.
                case ParameterType.DocumentCode8:
                    column.Name = "clmDoc8";
                    column.FieldName = "Doc8";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc8Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentNumber8:
                    column.Name = "clmDocumentNumber8";
                    column.FieldName = "DocumentNumber8";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber8) };
                    column.Visible = false;
                    break;
                case ParameterType.DocumentDate8:
                    column.Name = "clmDocumentDate8";
                    column.FieldName = "DocumentDate8";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate8Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStartDate8:
                    column.Name = "clmDocumentStartDate8";
                    column.FieldName = "DocumentStartDate8";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate8Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStopDate8:
                    column.Name = "clmDocumentStopDate8";
                    column.FieldName = "DocumentStopDate8";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate8Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentPresentingDate8:
                    column.Name = "clmDocumentPresentingDate8";
                    column.FieldName = "DocumentPresentingDate8";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate8Template");
                    column.Visible = false;
                    break;
                // Slot 9, hidden, same six-column layout.
                case ParameterType.DocumentCode9:
                    column.Name = "clmDoc9";
                    column.FieldName = "Doc9";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc9Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentNumber9:
                    column.Name = "clmDocumentNumber9";
                    column.FieldName = "DocumentNumber9";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber9) };
                    column.Visible = false;
                    break;
                case ParameterType.DocumentDate9:
                    column.Name = "clmDocumentDate9";
                    column.FieldName = "DocumentDate9";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate9Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStartDate9:
                    column.Name = "clmDocumentStartDate9";
                    column.FieldName = "DocumentStartDate9";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate9Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStopDate9:
                    column.Name = "clmDocumentStopDate9";
                    column.FieldName = "DocumentStopDate9";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate9Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentPresentingDate9:
                    column.Name = "clmDocumentPresentingDate9";
                    column.FieldName = "DocumentPresentingDate9";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate9Template");
                    column.Visible = false;
                    break;
                // Slot 10, the last document slot, hidden like slots 2 to 9.
                case ParameterType.DocumentCode10:
                    column.Name = "clmDoc10";
                    column.FieldName = "Doc10";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("doc10Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentNumber10:
                    column.Name = "clmDocumentNumber10";
                    column.FieldName = "DocumentNumber10";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber10) };
                    column.Visible = false;
                    break;
                case ParameterType.DocumentDate10:
                    column.Name = "clmDocumentDate10";
                    column.FieldName = "DocumentDate10";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentDate10Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStartDate10:
                    column.Name = "clmDocumentStartDate10";
                    column.FieldName = "DocumentStartDate10";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStartDate10Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentStopDate10:
                    column.Name = "clmDocumentStopDate10";
                    column.FieldName = "DocumentStopDate10";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentStopDate10Template");
                    column.Visible = false;
                    break;
                case ParameterType.DocumentPresentingDate10:
                    column.Name = "clmDocumentPresentingDate10";
                    column.FieldName = "DocumentPresentingDate10";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentPresentingDate10Template");
                    column.Visible = false;
                    break;
                // Document country columns 1 to 10 are created visible, unlike the hidden document
                // slots 2 to 10. Each is 150 pixels with a template numbered like its field.
                case ParameterType.DocumentCountry1:
                    column.Name = "clmDocumentCountry1";
                    column.FieldName = "DocumentCountry1";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry1Template");
                    break;
                case ParameterType.DocumentCountry2:
                    column.Name = "clmDocumentCountry2";
                    column.FieldName = "DocumentCountry2";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry2Template");
                    break;
                case ParameterType.DocumentCountry3:
                    column.Name = "clmDocumentCountry3";
                    column.FieldName = "DocumentCountry3";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry3Template");
                    break;
                case ParameterType.DocumentCountry4:
                    column.Name = "clmDocumentCountry4";
                    column.FieldName = "DocumentCountry4";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry4Template");
                    break;
                case ParameterType.DocumentCountry5:
                    column.Name = "clmDocumentCountry5";
                    column.FieldName = "DocumentCountry5";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry5Template");
                    break;
                case ParameterType.DocumentCountry6:
                    column.Name = "clmDocumentCountry6";
                    column.FieldName = "DocumentCountry6";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry6Template");
                    break;
                case ParameterType.DocumentCountry7:
                    column.Name = "clmDocumentCountry7";
                    column.FieldName = "DocumentCountry7";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry7Template");
                    break;
                case ParameterType.DocumentCountry8:
                    column.Name = "clmDocumentCountry8";
                    column.FieldName = "DocumentCountry8";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry8Template");
                    break;
                case ParameterType.DocumentCountry9:
                    column.Name = "clmDocumentCountry9";
                    column.FieldName = "DocumentCountry9";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry9Template");
                    break;
                case ParameterType.DocumentCountry10:
                    column.Name = "clmDocumentCountry10";
                    column.FieldName = "DocumentCountry10";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("documentCountry10Template");
                    break;
                // G40 group: document code, DT number, goods number, net write-off, net weight,
                // quantity, unit, country and TN VED code. The DT number and the TN VED code are
                // length-limited text; the rest are templated.
                case ParameterType.G40DocCode:
                    column.Name = "clmG40Doc";
                    column.FieldName = "G40Doc";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g40DocTemplate");
                    break;
                // G40 DT number, length-limited by the G40NumDT property.
                case ParameterType.G40NumDT:
                    column.Name = "clmG40NumDT";
                    column.FieldName = "G40NumDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.G40NumDT) };
                    break;
                case ParameterType.G40NumProduct:
                    column.Name = "clmG40NumProduct";
                    column.FieldName = "G40NumProduct";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g40NumProductTemplate");
                    break;
                case ParameterType.G40NettoWriteOff:
                    column.Name = "clmG40NettoWriteOff";
                    column.FieldName = "G40NettoWriteOff";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g40NettoWriteOffTemplate");
                    break;
                case ParameterType.G40Netto:
                    column.Name = "clmG40Netto";
                    column.FieldName = "G40Netto";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g40NettoTemplate");
                    break;
                // G40 quantity at 90 pixels; its unit follows at 150.
                case ParameterType.G40Qty:
                    column.Name = "clmG40Qty";
                    column.FieldName = "G40Qty";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g40QtyTemplate");
                    break;
                case ParameterType.G40Unit:
                    column.Name = "clmG40Unit";
                    column.FieldName = "G40Unit";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g40UnitTemplate");
                    break;
                // G40 country uses its own country template resource, separate from the one for
                // OriginCountry.
                case ParameterType.G40Country:
                    column.Name = "clmG40Country";
                    column.FieldName = "G40Country";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("g40CounrtyEditTemplate");
                    break;
                // G40 TN VED code is plain length-limited text rather than the tnvedEditTemplate
                // used by TnvedCode.
                case ParameterType.G40Tnved:
                    column.Name = "clmG40Tnved";
                    column.FieldName = "G40Tnved";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.G40Tnved) };
                    break;
                // FS group: procedure, DT number, DT date, goods number, identifier and statement
                // number. Numbers and identifiers are length-limited text; procedure, date and
                // goods number are templated.
                case ParameterType.FSProcedure:
                    column.Name = "clmFSProcedure";
                    column.FieldName = "FSProcedure";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("fsProcedureTemplate");
                    break;
                case ParameterType.FSNumDT:
                    column.Name = "clmFSNumDT";
                    column.FieldName = "FSNumDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.FSNumDT) };
                    break;
                case ParameterType.FSDateDT:
                    column.Name = "clmFSDateDT";
                    column.FieldName = "FSDateDT";
                    column.Width = 100;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("fsDateDTTemplate");
                    break;
                case ParameterType.FSGoodyNum:
                    column.Name = "clmFSGoodyNum";
                    column.FieldName = "FSGoodyNum";
                    column.Width = 80;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("fsGoodyNumTemplate");
                    break;
                // Identifier at 220 pixels, the widest column in the FS group.
                case ParameterType.FSIdentifier:
                    column.Name = "clmFSIdentifier";
                    column.FieldName = "FSIdentifier";
                    column.Width = 220;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.FSIdentifier) };
                    break;
                case ParameterType.FSNumStatement:
                    column.Name = "clmFSNumStatement";
                    column.FieldName = "FSNumStatement";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.FSNumStatement) };
                    break;
                // Check box column, same editor as MadeInKaz.
                case ParameterType.IsEquipment:
                    column.Name = "clmIsEquipment";
                    column.FieldName = "IsEquipment";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new CheckEditSettings();
                    break;
                // Remainder and after-write-off columns for quantity, brutto, netto, invoice cost
                // and customs cost follow. Each value has its own 150-pixel template.
                case ParameterType.QtyRemainder:
                    column.Name = "clmQtyRemainder";
                    column.FieldName = "QtyRemainder";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("qtyRemainderTemplate");
                    break;
                // The column name is clmQtyQtyAfterWriteOff as written, while the bound field is
                // QtyAfterWriteOff; name lookups must use the former.
                case ParameterType.QtyAfterWriteOff:
                    column.Name = "clmQtyQtyAfterWriteOff";
                    column.FieldName = "QtyAfterWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("qtyAfterWriteOffTemplate");
                    break;
                // Gross weight remainder, templated.
                case ParameterType.BruttoRemainder:
                    column.Name = "clmBruttoRemainder";
                    column.FieldName = "BruttoRemainder";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("bruttoRemainderTemplate");
                    break;
                // Net weight remainder, templated.
                case ParameterType.NettoRemainder:
                    column.Name = "clmNettoRemainder";
                    column.FieldName = "NettoRemainder";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("nettoRemainderTemplate");
                    break;
                // Gross weight after write-off, templated.
                case ParameterType.BruttoAfterWriteOff:
                    column.Name = "clmBruttoAfterWriteOff";
                    column.FieldName = "BruttoAfterWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("bruttoAfterWriteOffTemplate");
                    break;
                // Net weight after write-off, templated.
                case ParameterType.NettoAfterWriteOff:
                    column.Name = "clmNettoAfterWriteOff";
                    column.FieldName = "NettoAfterWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("nettoAfterWriteOffTemplate");
                    break;
                // Invoice cost remainder, templated.
                case ParameterType.InvoiceCostRemainder:
                    column.Name = "clmInvoiceCostRemainder";
                    column.FieldName = "InvoiceCostRemainder";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("invoiceCostRemainderTemplate");
                    break;
                // Invoice cost after write-off, templated.
                case ParameterType.InvoiceCostAfterWriteOff:
                    column.Name = "clmInvoiceCostAfterWriteOff";
                    column.FieldName = "InvoiceCostAfterWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("invoiceCostAfterWriteOffTemplate");
                    break;
                // Customs cost remainder, templated.
                case ParameterType.CustomsCostRemainder:
                    column.Name = "clmCustomsCostRemainder";
                    column.FieldName = "CustomsCostRemainder";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("customsCostRemainderTemplate");
                    break;
                // Customs cost after write-off, templated.
                case ParameterType.CustomsCostAfterWriteOff:
                    column.Name = "clmCustomsCostAfterWriteOff";
                    column.FieldName = "CustomsCostAfterWriteOff";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("customsCostAfterWriteOffTemplate");
                    break;
                // Previous-DT values (netto, brutto, customs cost, fee) are templated; the
                // previous DT number and procedure further down are length-limited text.
                case ParameterType.NettoPrevDT:
                    column.Name = "clmNettoPrevDT";
                    column.FieldName = "NettoPrevDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("nettoPrevDTTemplate");
                    break;
                // Previous-DT gross weight, templated.
                case ParameterType.BruttoPrevDT:
                    column.Name = "clmBruttoPrevDT";
                    column.FieldName = "BruttoPrevDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("bruttoPrevDTTemplate");
                    break;
                // Previous-DT customs cost, templated.
                case ParameterType.CustomsCostPrevDT:
                    column.Name = "clmCustomsCostPrevDT";
                    column.FieldName = "CustomsCostPrevDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("customsCostPrevDTTemplate");
                    break;
                // FS write-off date at 100 pixels, the same width as FSDateDT.
                case ParameterType.FSDateWriteOff:
                    column.Name = "clmFSDateWriteOff";
                    column.FieldName = "FSDateWriteOff";
                    column.Width = 100;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("fsDateWriteOffTemplate");
                    break;
                // Order number uses a template rather than a text editor.
                case ParameterType.OrderNum:
                    column.Name = "clmOrderNum";
                    column.FieldName = "OrderNum";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("orderNumTemplate");
                    break;
                // Previous DT number, length-limited by the NumPrevDT property.
                case ParameterType.NumPrevDT:
                    column.Name = "clmNumPrevDT";
                    column.FieldName = "NumPrevDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.NumPrevDT) };
                    break;
                // Previous DT procedure, length-limited by the ProcPrevDT property.
                case ParameterType.ProcPrevDT:
                    column.Name = "clmProcPrevDT";
                    column.FieldName = "ProcPrevDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ProcPrevDT) };
                    break;
                // Previous-DT fee, templated.
                case ParameterType.SborPrevDT:
                    column.Name = "clmSborPrevDT";
                    column.FieldName = "SborPrevDT";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("sborPrevDTTemplate");
                    break;
                // CalcInG47 is rendered by its own template.
                case ParameterType.CalcInG47:
                    column.Name = "clmCalcInG47";
                    column.FieldName = "CalcInG47";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("calcInG47Template");
                    break;
                // This parameter binds ConteinerNumber with a length limit and stays visible. The
                // separate ContainerNumber parameter below binds ContainerNumbers, starts hidden
                // and has no limit.
                case ParameterType.ConteinerNumber:
                    column.Name = "clmConteinerNumber";
                    column.FieldName = "ConteinerNumber";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ConteinerNumber) };
                    break;
                // Invoice cost in national terms, templated.
                case ParameterType.InvoiceCostNat:
                    column.Name = "clmInvoiceCostNat";
                    column.FieldName = "InvoiceCostNat";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("invoiceCostNatTemplate");
                    break;
                // NDS rate and NDS payment are templated here, unlike the text-edited NDSRate
                // column earlier, which binds a different field.
                case ParameterType.RateNDS:
                    column.Name = "clmRateNDS";
                    column.FieldName = "RateNDS";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("rateNDSTemplate");
                    break;
                // NDS payment, templated.
                case ParameterType.PaymentNDS:
                    column.Name = "clmPaymentNDS";
                    column.FieldName = "PaymentNDS";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("paymentNDSTemplate");
                    break;
                // Both cost-price columns, with and without NDS, are ReadOnly and templated.
                case ParameterType.CostPriceWithNDS:
                    column.Name = "clmCostPriceWithNDS";
                    column.FieldName = "CostPriceWithNDS";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.ReadOnly = true;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("costPriceWithNDSTemplate");
                    break;
                // Cost price without NDS, ReadOnly and templated.
                case ParameterType.CostPriceWithoutNDS:
                    column.Name = "clmCostPriceWithoutNDS";
                    column.FieldName = "CostPriceWithoutNDS";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.ReadOnly = true;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("costPriceWithoutNDSTemplate");
                    break;
                // The column name is clmOS but the field is OSBind, shown as a check box.
                case ParameterType.OS:
                    column.Name = "clmOS";
                    column.FieldName = "OSBind";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new CheckEditSettings();
                    break;
                // Consignor and consignee address parts are length-limited text columns, 150
                // pixels each. Only the consignee country is templated.
                case ParameterType.Consignor:
                    column.Name = "clmConsignor";
                    column.FieldName = "Consignor";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Consignor) };
                    break;
                // Consignor region, length-limited.
                case ParameterType.ConsignorRegion:
                    column.Name = "clmConsignorRegion";
                    column.FieldName = "ConsignorRegion";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ConsignorRegion) };
                    break;
                // Consignor city, length-limited.
                case ParameterType.ConsignorCity:
                    column.Name = "clmConsignorCity";
                    column.FieldName = "ConsignorCity";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ConsignorCity) };
                    break;
                // Consignor street and house, length-limited.
                case ParameterType.ConsignorStreetHouse:
                    column.Name = "clmConsignorStreetHouse";
                    column.FieldName = "ConsignorStreetHouse";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ConsignorStreetHouse) };
                    break;
                // Consignee name, length-limited.
                case ParameterType.Consignee:
                    column.Name = "clmConsignee";
                    column.FieldName = "Consignee";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Consignee) };
                    break;
                // Consignee country uses a template, unlike the other address parts.
                case ParameterType.ConsigneeCountry:
                    column.Name = "clmConsigneeCountry";
                    column.FieldName = "ConsigneeCountry";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("consigneeCounrtyEditTemplate");
                    break;
                // Consignee region, length-limited.
                case ParameterType.ConsigneeRegion:
                    column.Name = "clmConsigneeRegion";
                    column.FieldName = "ConsigneeRegion";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ConsigneeRegion) };
                    break;
                // Consignee city, length-limited.
                case ParameterType.ConsigneeCity:
                    column.Name = "clmConsigneeCity";
                    column.FieldName = "ConsigneeCity";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ConsigneeCity) };
                    break;
                // Consignee street and house, length-limited.
                case ParameterType.ConsigneeStreetHouse:
                    column.Name = "clmConsigneeStreetHouse";
                    column.FieldName = "ConsigneeStreetHouse";
                    column.Width = 150;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ConsigneeStreetHouse) };
                    break;
                // Hidden text column with no MaxLength, bound to ContainerNumbers. The header
                // tooltip asks for container numbers separated by commas and points the user to
                // the containers tab for type, size codes and fullness.
                case ParameterType.ContainerNumber:
                    column.Name = "clmContainerNumbers";
                    column.FieldName = "ContainerNumbers";
                    column.Width = 200;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings();
                    column.Visible = false;
                    column.HeaderToolTip = "Номера контейнеров через запятую. Код типа, коды размеров и признак полноты - на вкладке «Контейнеры»";
                    break;
                // Marking codes, GTIN and NTIN are hidden text columns without a length limit.
                case ParameterType.MarkingCodes:
                    column.Name = "clmMarkingCodes";
                    column.FieldName = "MarkingCodes";
                    column.Width = 200;
                    column.AllowSorting = DefaultBoolean.True;
                    column.Visible = false;
                    column.EditSettings = new TextEditSettings();
                    break;
                // GTIN column, hidden, 140 pixels.
                case ParameterType.Gtin:
                    column.Name = "clmGtin";
                    column.FieldName = "Gtin";
                    column.Width = 140;
                    column.AllowSorting = DefaultBoolean.True;
                    column.Visible = false;
                    column.EditSettings = new TextEditSettings();
                    break;
                // NTIN column, hidden, 140 pixels.
                case ParameterType.Ntin:
                    column.Name = "clmNtin";
                    column.FieldName = "Ntin";
                    column.Width = 140;
                    column.AllowSorting = DefaultBoolean.True;
                    column.Visible = false;
                    column.EditSettings = new TextEditSettings();
                    break;
                // Same memo editor and invoice-view wrapping rule as Name, bound to GoodyName.
                case ParameterType.GoodyName:
                    column.Name = "clmGoodyName";
                    column.FieldName = "GoodyName";
                    column.Width = 300;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new MemoEditSettings
                    {
                        IsTextEditable = true,
                        ShowIcon = false,
                        MemoAcceptsReturn = false,
                        MemoAcceptsTab = false,
                        MemoTextWrapping = TextWrapping.Wrap,
                    };
                    // The cast relies on the MemoEditSettings assigned just above; in invoice
                    // views the in-cell text wraps too.
                    if (productsEditorView == ProductsEditorView.PurchaseInvoicve ||
                        productsEditorView == ProductsEditorView.ExpenseInvoice)
                        ((MemoEditSettings)column.EditSettings).TextWrapping = TextWrapping.Wrap;
                    break;
                // Car identification number, length-limited text at 120 pixels.
                case ParameterType.CarIdNumber:
                    column.Name = "clmCarIdNumber";
                    column.FieldName = "CarIdNumber";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.CarIdNumber) };
                    break;
                // Limit date at 90 pixels, templated.
                case ParameterType.CSLimitDate:
                    column.Name = "clmCSLimitDate";
                    column.FieldName = "CSLimitDate";
                    column.Width = 90;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("csLimitDateTemplate");
                    break;
                // Cost of processing products, templated at 120 pixels.
                case ParameterType.ProcessingProductsCost:
                    column.Name = "clmProcessingProductsCost";
                    column.FieldName = "ProcessingProductsCost";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("processingProductsCostTemplate");
                    break;
                // Excise series is plain length-limited text; the two excise number columns below
                // add a generated template.
                case ParameterType.ExciseSeries:
                    column.Name = "clmExciseSerieses";
                    column.FieldName = "ExciseSeries";
                    column.Width = 100;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ExciseSeries) };
                    break;
                // EditSettings must be assigned before the next-but-one line, because that line
                // reads its MaxLength back.
                case ParameterType.ExciseFirstNumber:
                    column.Name = "clmExciseFirstNumber";
                    column.FieldName = "ExciseFirstNumber";
                    column.Width = 100;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ExciseFirstNumber) };
                    // CreateExciseNumberTemplate receives the property name and the limit just
                    // set, and its result becomes the cell template instead of a resource lookup.
                    // A template argument to CreateColumn would still replace both at the end.
                    column.CellTemplate = CreateExciseNumberTemplate(nameof(Product.ExciseFirstNumber), ((TextEditSettings)column.EditSettings).MaxLength);
                    break;
                // Same two-step setup as ExciseFirstNumber: settings first, then a template built
                // from their MaxLength.
                case ParameterType.ExciseLastNumber:
                    column.Name = "clmExciseLastNumber";
                    column.FieldName = "ExciseLastNumber";
                    column.Width = 100;
                    column.AllowSorting = DefaultBoolean.True;
                    column.EditSettings = new TextEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.ExciseLastNumber) };
                    column.CellTemplate = CreateExciseNumberTemplate(nameof(Product.ExciseLastNumber), ((TextEditSettings)column.EditSettings).MaxLength);
                    break;
                // MDP part number, templated at 120 pixels.
                case ParameterType.MdpPartNumber:
                    column.Name = "clmMdpPartNumber";
                    column.FieldName = "MdpPartNumber";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.CellTemplate =
                        (DataTemplate) grid.FindResource("mdpPartNumberTemplate");
                    break;
                // Read-only memo for the TN VED tree description. IsTextEditable false also blocks
                // typing in the editor itself, and the text wraps in the popup.
                case ParameterType.TnvedTreeDescription:
                    column.Name = "clmTnvedTreeDescription";
                    column.FieldName = "TnvedTreeDescription";
                    column.Width = 300;
                    column.AllowSorting = DefaultBoolean.True;
                    column.ReadOnly = true;
                    column.EditSettings = new MemoEditSettings
                    {
                        IsTextEditable = false,
                        ShowIcon = false,
                        MemoAcceptsReturn = false,
                        MemoAcceptsTab = false,
                        MemoTextWrapping = TextWrapping.Wrap
                    };
                    break;
                // ReadOnly is set to false explicitly. The break sits inside the braces, which is
                // equivalent to placing it after them.
                case ParameterType.TnvedUnitQty:
                    {
                        column.Name = "clmTnvedUnitQty";
                        column.FieldName = "TnvedUnitQty";
                        column.Width = 100;
                        column.AllowSorting = DefaultBoolean.True;
                        column.ReadOnly = false;
                        column.CellTemplate = (DataTemplate) grid.FindResource("tnvedUnitQtyTemplate");
                        break;
                    }
                // Display-only unit with no editor or template, blocked both through ReadOnly and
                // AllowEditing.
                case ParameterType.TnvedUnit:
                    column.Name = "clmTnvedUnit";
                    column.FieldName = "TnvedUnit";
                    column.Width = 120;
                    column.AllowSorting = DefaultBoolean.True;
                    column.ReadOnly = true;
                    column.AllowEditing = DefaultBoolean.False;
                    break;
                default:
                    column.Visible = false;
                    break;
            }

            // Runs for every case, including default. The title falls back to the enum description
            // when title is null or empty, so CreateColumn(ParameterType.Netto) shows that
            // description, while CreateColumn(ParameterType.Netto, "Вес") shows "Вес".
            column.Header = new ProductEditorHeaderData
            {
                Title = string.IsNullOrEmpty(title) ? parameterType.GetEnumDescription() : title,
                ToolTip = toolTip
            };

            // The tag carries the ParameterType, so code that later walks the grid's columns can
            // tell which parameter built each one without relying on Name. Columns from the
            // default case have no Name, so the tag is their only identifier.
            column.Tag = new GridColumnTagObject {ParameterType = parameterType};

            // A non-empty template argument overrides the switch. It runs last so it wins over any
            // editor or template a case assigned.
            if (!string.IsNullOrEmpty(template))
            {
                // EditSettings is cleared so that only the named template draws and edits the
                // cell. This discards the switch's editor, including the Manufacturer combo with
                // its click handler and the excise number settings. For example,
                // CreateColumn(ParameterType.Article, "", "myTemplate") keeps the Article binding
                // but drops its MaxLength, and FindResource throws if "myTemplate" cannot be
                // resolved.
                column.EditSettings = null;
                column.CellTemplate =
                    (DataTemplate) grid.FindResource(template);
            }

            // The column is built but not added to any grid here.
            return column;
        }
    }
}
