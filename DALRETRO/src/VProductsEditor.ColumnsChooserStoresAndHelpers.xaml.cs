/*
 * Builds context menus that let the user show or hide columns of the products grid, one per
 * document type, along with helpers for read-only mode, header refresh and binding the product
 * collection. Each InitColumnsChooser method looks up tagged grid columns through
 * CreateMenuItemByParameter or GetColumn and adds the entries to a ContextMenu. All but the
 * catalog variant append a user-field submenu when the context reports any user fields. The menu
 * and the grid then go to a new GridColumnsChooser held in gridColumnsChooser. Columns and their
 * GridColumnTagObject tags must already be in the grid before an Init method runs, because every
 * lookup reads grid.Columns at the moment of the call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Expressions;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf;
using DALRETRO.Domain.Models.Settings;

namespace DALRETRO
{
    public partial class VProductsEditor : UserControl
    {
        /// <summary>
        /// Builds the column chooser for the purchase invoice. Menu order is display order, and
        /// a listed parameter without a tagged column is left out.
        /// </summary>
        private void InitColumnsChooserPurchaseInvoicePT()
        {
            // Twenty fixed entries go in here, in this order. With, for example, three user
            // fields, the menu ends with a twenty-first top-level entry, the user-field submenu
            // holding three items.
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Position));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.TnvedCode));
            // A header passed as the second argument replaces the enum description as the menu
            // text. Entries without one use Enumerations.GetEnumDescription instead.
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTransp, "Количество"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTranspUnit, "Ед. измерения"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Contractor));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractName, "Номер договора"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractDate, "Дата договора"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.InvoiceNumber, "Номер инвойса"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.InvoiceDate, "Дата инвойса"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.COOCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsPayment));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductType));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductBrand));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductModel));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductArticle));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CountryCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.InvoiceCostCurrency));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.NomenclatureCode));

            //Пользовательские поля.
            var listUserFields = Context.GetUserFields();

            // The user-field submenu is only added when GetUserFields returns at least one field,
            // so an empty submenu header never appears. Count is read directly, so the returned
            // list has to be non-null.
            if (listUserFields.Count > 0)
            {
                var userFieldsItem = new MenuItem { Header = "Пользовательские поля" };
                foreach (var item in listUserFields)
                {
                    // Unlike the fixed entries, each user field is found with GetColumn, which
                    // throws when no column carries that field name. Every field the context
                    // reports therefore needs a matching grid column before this method runs, or
                    // building the menu stops here.
                    GridColumn gc = GetColumn(ParameterType.UserField, item.FieldName);
                    // The menu text comes from the field's Caption rather than an enum
                    // description. The Tag carries the column this entry stands for.
                    MenuItem menuItem = new MenuItem() { Header = item.Caption, Tag = gc };
                    userFieldsItem.Items.Add(menuItem);
                }
                contextMenu.Items.Add(userFieldsItem);
            }

            // The new chooser replaces whatever chooser an earlier Init call stored in the field,
            // and it works from the menu just built.
            this.gridColumnsChooser = new Helpers.GridColumnsChooser(this.grid, contextMenu);            
        }

        private void InitColumnsChooserExpenseInvoice()
        {
            // There are 32 fixed entries here. Several of them get explicit headers instead of
            // their enum descriptions, while the rest keep the descriptions.
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Position));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTranspUnit, "Ед. изм."));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTransp, "Количество прихода по анализу"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Contractor));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CurrencyValue));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CurrencyRate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CurrencyDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.TnvedCode, "Код ТНВЭД товара в ДТ по приходу"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Form));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Grade));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.InvoiceCostCurrency, "Валюта"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.NomenclatureCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsDeclaration));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.PackageType));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsDeclarationDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ActualCount));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ExpenseCount));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.RemainingCount));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsPayment));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsDutyRate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsPaymentVAT));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsVatRate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsPenalty));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsPenaltyVAT));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsPaymentDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsVatPaymentDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsPenaltyDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductType));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductBrand));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductModel));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductArticle));

            //Пользовательские поля.
            var listUserFields = Context.GetUserFields();

            // This is the same user-field submenu as in the purchase invoice menu, and GetColumn
            // throws here too if a reported field has no column.
            if (listUserFields.Count > 0)
            {
                var userFieldsItem = new MenuItem { Header = "Пользовательские поля" };
                foreach (var item in listUserFields)
                {
                    GridColumn gc = GetColumn(ParameterType.UserField, item.FieldName);
                    MenuItem menuItem = new MenuItem() { Header = item.Caption, Tag = gc };
                    userFieldsItem.Items.Add(menuItem);
                }
                contextMenu.Items.Add(userFieldsItem);
            }

            // The chooser is rebuilt each time this method is called, replacing the previous one.
            this.gridColumnsChooser = new Helpers.GridColumnsChooser(this.grid, contextMenu);
        }

        /// <summary>
        /// Column chooser for a free-warehouse receipt. With isPT set, Netto and
        /// WeightWriteOff are left out of the menu.
        /// </summary>
        private void InitColumnsChooserFSReceipt(bool isPT)
        {
            // There are 22 fixed entries when isPT is false and 20 when it is true. The two
            // conditional entries drop out without changing the order of the others.
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSProcedure));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSNumDT));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSDateDT));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSGoodyNum));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSIdentifier));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.TnvedCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTransp));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTranspUnit));

            // Netto is only offered outside PT mode. Its place between QtyTranspUnit and
            // CustomsCost simply closes up otherwise.
            if (!isPT)
            {
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Netto));
            }

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.InvoiceCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyWriteOff));

            // The same flag is checked again at this point, so WeightWriteOff follows QtyWriteOff
            // only outside PT mode.
            if (!isPT)
            {
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.WeightWriteOff));
            }

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsCostWriteOff));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSDateWriteOff));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSNumStatement));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Contractor));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractName, "Номер договора"));
            // G44ContractDate keeps its enum description, while the contract number and invoice
            // fields around it get explicit headers.
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44InvoiceName, "Номер инвойса"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44InvoiceDate, "Дата инвойса"));            

            //Пользовательские поля.
            var listUserFields = Context.GetUserFields();

            // User fields go in last, after every fixed entry, whichever value isPT has.
            if (listUserFields.Count > 0)
            {
                var userFieldsItem = new MenuItem { Header = "Пользовательские поля" };
                foreach (var item in listUserFields)
                {
                    GridColumn gc = GetColumn(ParameterType.UserField, item.FieldName);
                    MenuItem menuItem = new MenuItem() { Header = item.Caption, Tag = gc };
                    userFieldsItem.Items.Add(menuItem);
                }
                contextMenu.Items.Add(userFieldsItem);
            }

            this.gridColumnsChooser = new Helpers.GridColumnsChooser(this.grid, contextMenu);
        }

        private void InitColumnsChooserFSReceipt77()
        {
            // This receipt variant has no mode switch, so net and gross weight are always offered.
            // That makes 18 top-level entries, one of them a submenu.
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSGoodyNum));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSIdentifier));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.TnvedCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTransp));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTranspUnit));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Netto));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.InvoiceCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractName));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44InvoiceName));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44InvoiceDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.PackCount));
            // Four payment parameters are grouped in a nested submenu instead of the top level.
            // CreateMenuItemByParameter only builds the item, so it can be added to a MenuItem as
            // easily as to the ContextMenu.
            var customDuty = new MenuItem() { Header = "Таможенные платежи" };
            customDuty.Items.Add(CreateMenuItemByParameter(ParameterType.Sbor));
            customDuty.Items.Add(CreateMenuItemByParameter(ParameterType.DutySum));
            customDuty.Items.Add(CreateMenuItemByParameter(ParameterType.AntidempingSum));
            customDuty.Items.Add(CreateMenuItemByParameter(ParameterType.NDSSum));
            // The payment submenu is added even if none of its four parameters has a column,
            // because its four items are created unconditionally.
            contextMenu.Items.Add(customDuty);
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.OriginCountry));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Manufacturer));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Brutto));

            //Пользовательские поля.
            var listUserFields = Context.GetUserFields();

            // The user-field submenu is appended after the payment submenu and the last three
            // fixed entries.
            if (listUserFields.Count > 0)
            {
                var userFieldsItem = new MenuItem { Header = "Пользовательские поля" };
                foreach (var item in listUserFields)
                {
                    GridColumn gc = GetColumn(ParameterType.UserField, item.FieldName);
                    MenuItem menuItem = new MenuItem() { Header = item.Caption, Tag = gc };
                    userFieldsItem.Items.Add(menuItem);
                }
                contextMenu.Items.Add(userFieldsItem);
            }

            this.gridColumnsChooser = new Helpers.GridColumnsChooser(this.grid, contextMenu);
        }

        /// <summary>
        /// Column chooser for a free-warehouse expense. With isPT set, the net and gross weight
        /// columns are left out.
        /// </summary>
        private void InitColumnsChooserFSExpense(bool isPT)
        {
            // There are 26 fixed entries with isPT set and 34 without it.
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.VinCode, "Код готовой продукции (VIN)"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSIdentifier));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSNumDT));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSGoodyNum));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ReceiptName));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyWriteOff));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.RateWriteOff));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.TnvedCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTranspUnit));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyRemainder));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyAfterWriteOff));

            // All eight net and gross weight entries are skipped together in PT mode: previous DT,
            // remainder, write-off and after write-off for each weight. The customs cost entries
            // that follow appear in both modes.
            if (!isPT)
            {
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.NettoPrevDT));
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.NettoRemainder));
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.WeightWriteOff));
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.NettoAfterWriteOff));
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.BruttoPrevDT));
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.BruttoRemainder));
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.BruttoWriteOff));
                contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.BruttoAfterWriteOff));
            }

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsCostPrevDT));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsCostRemainder));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsCostWriteOff));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.StickerNumber));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CustomsLoadingUnload));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Contractor));

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractName, "Номер договора"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44InvoiceName, "Номер инвойса"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44InvoiceDate, "Дата инвойса"));
            // FSProcedure gets an explicit header here, whereas the receipt menu lists it under
            // its enum description.
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSProcedure, "Предшествующая процедура"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ReceiptType));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.OriginCountry));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Manufacturer));


            //Пользовательские поля.
            var listUserFields = Context.GetUserFields();

            // The submenu follows the last fixed entry, Manufacturer, in both modes.
            if (listUserFields.Count > 0)
            {
                var userFieldsItem = new MenuItem { Header = "Пользовательские поля" };
                foreach (var item in listUserFields)
                {
                    GridColumn gc = GetColumn(ParameterType.UserField, item.FieldName);
                    MenuItem menuItem = new MenuItem() { Header = item.Caption, Tag = gc };
                    userFieldsItem.Items.Add(menuItem);
                }
                contextMenu.Items.Add(userFieldsItem);
            }

            this.gridColumnsChooser = new Helpers.GridColumnsChooser(this.grid, contextMenu);            
        }

        private void InitColumnsChooserCSReceipt()
        {
            // There are 19 fixed entries. Only G40NumDT has an explicit header, and the rest show
            // their enum descriptions.
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSGoodyNum));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ArticleDT));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTransp));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Brutto));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Netto));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CSLimitDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.FSIdentifier));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.PackCount));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.TnvedCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductBrand));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.QtyTranspUnit));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.PackingView));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Manufacturer));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G40NumDT, "Предшествующий документ"));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractName));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44ContractDate));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44InvoiceName));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.G44InvoiceDate));

            //Пользовательские поля.
            var listUserFields = Context.GetUserFields();

            // The user-field submenu is built the same way as in the other document types,
            // including the GetColumn lookup that throws on a field without a column.
            if (listUserFields.Count > 0)
            {
                var userFieldsItem = new MenuItem { Header = "Пользовательские поля" };
                foreach (var item in listUserFields)
                {
                    GridColumn gc = GetColumn(ParameterType.UserField, item.FieldName);
                    MenuItem menuItem = new MenuItem() { Header = item.Caption, Tag = gc };
                    userFieldsItem.Items.Add(menuItem);
                }
                contextMenu.Items.Add(userFieldsItem);
            }
            this.gridColumnsChooser = new Helpers.GridColumnsChooser(this.grid, contextMenu);
        }

        private void InitColumnsChooserMnrProductComplianceCatalog()
        {
            // This menu has ten entries and, unlike the other Init methods, no user-field submenu,
            // so GetUserFields is not called for the catalog.
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ArticleDT));

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Type));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductBrand));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.ProductModel));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Article));

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.AmountPTP));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CatalogCurrencyCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.CatalogCustomsCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.AttributeTNVED));

            contextMenu.Items.Add(CreateMenuItemByParameter(ParameterType.Comment));

            // Only the fixed catalog entries reach the chooser.
            this.gridColumnsChooser = new Helpers.GridColumnsChooser(this.grid, contextMenu);
        }

        /// <summary>
        /// Finds the grid column whose GridColumnTagObject matches the parameter; for UserField the
        /// match is by field name instead. Columns without that tag are never matched. Throws if no
        /// column matches.
        /// </summary>
        private GridColumn GetColumn(ParameterType parameterType, string userFieldName = "")
        {
            // Columns are checked in grid.Columns order and the first match is returned. If two
            // columns carry the same tag, GetColumn never returns the later one.
            foreach (var item in grid.Columns)
            {
                // A column whose Tag is not a GridColumnTagObject gives null here and is passed
                // over in both branches below.
                GridColumnTagObject tagObject = item.Tag as GridColumnTagObject;
                // For UserField the tag's ParameterType is not compared at all. Only the UserField
                // name decides, so a column with that name is returned whatever parameter type it
                // carries.
                if (parameterType == ParameterType.UserField)
                {
                    if (tagObject != null && tagObject.UserField == userFieldName)
                        return item;
                }
                else if (tagObject != null && tagObject.ParameterType == parameterType)
                {
                    return item;
                }
            }
            // The message holds only parameterType. When a user field is missing, it therefore
            // reads UserField and not the name of the field that was searched for.
            throw new Exception("Не найден столбец " + parameterType.ToString());
        }

        private MenuItem CreateMenuItemByParameter(ParameterType parameterType, string header = "")
        {
            // A parameter with no column in this view gets an entry without a column; the chooser
            // collapses such an entry, so it is left out of the menu.
            GridColumn gc = grid.Columns.FirstOrDefault(c => (c.Tag as GridColumnTagObject)?.ParameterType == parameterType);
            // An empty or omitted header falls back to the enum description, so passing "" behaves
            // the same as passing no header.
            if (string.IsNullOrEmpty(header))
            {
                header = Enumerations.GetEnumDescription(parameterType);
            }
            // The item is returned even when no column matched, unlike AddMenuItemIfColumnExists.
            // Callers always get something to add, and the number of entries does not depend on
            // which columns exist. If several columns share the parameter type, the first one in
            // grid.Columns order is used.
            return new MenuItem() { Header = header, Tag = gc };
        }

        /// <summary>
        /// Like CreateMenuItemByParameter, except that it adds the item itself and adds nothing
        /// when no column carries the tag. Taking an ItemsControl lets the target be a ContextMenu
        /// or a submenu MenuItem.
        /// </summary>
        private void AddMenuItemIfColumnExists(ItemsControl menu, ParameterType parameterType, string header = "")
        {
            var col = grid.Columns.FirstOrDefault(c =>
            {
                var obj = c.Tag as GridColumnTagObject;
                return (obj != null && parameterType == obj.ParameterType);
            });
            // Returning early leaves the menu unchanged, so this method never creates an entry
            // whose Tag is null.
            if (col is null)
                return;

            // The same header fallback applies as in CreateMenuItemByParameter: an empty header
            // becomes the enum description.
            if (string.IsNullOrEmpty(header))
            {
                header = Enumerations.GetEnumDescription(parameterType);
            }
            menu.Items.Add(new MenuItem { Header = header, Tag = col });
        }

        private List<ProductNomenclatureStatusObject> GetProductNomenclatureStatusList()
        {
            // Each call builds a new two-element list, true first and false second, so no two
            // callers share these objects.
            return new List<ProductNomenclatureStatusObject>() { new ProductNomenclatureStatusObject { Status = true }, new ProductNomenclatureStatusObject { Status = false } };
        }

        /// <summary>
        /// Returns the products that have no ParentKeyId, in the order the grid currently shows
        /// them, with any active filter ignored.
        /// </summary>
        public List<Product> GetSortedParentProducts()
        {
            List<Product> parentProductsSortedList = new List<Product>();

            // The filter is cleared for the loop so that rows it hides are still counted by
            // VisibleRowCount. With a filter showing 5 of 12 rows, for example, the loop walks all
            // 12.
            string savedFilter = grid.FilterString;
            if (!string.IsNullOrEmpty(savedFilter))
                grid.FilterString = null;

            for (int i = 0; i < grid.VisibleRowCount; i++)
            {
                // Going from visible index to row handle keeps the grid's current sort order, and
                // the row is then read through that handle.
                int rowHandle = grid.GetRowHandleByVisibleIndex(i);
                // The cast expects every visible row to be a Product.
                Product row = (Product)grid.GetRow(rowHandle);

                // Child rows, those with a ParentKeyId, are left out, and the parents keep their
                // relative order from the grid.
                if (row.ParentKeyId == null)
                    parentProductsSortedList.Add(row);
            }

            // The filter is restored only when there was one, so a grid that had no filter keeps
            // FilterString null.
            if (!string.IsNullOrEmpty(savedFilter))
                grid.FilterString = savedFilter;

            return parentProductsSortedList;
        }

        /// <summary>
        /// Binds the editor to an expression document, or detaches it when null is passed.
        /// </summary>
        public void SetExpression(IExpressionDocument expressionDocument)
        {
            // Unsubscribing from the previous document first stops it from refreshing this editor
            // after the swap. Passing the same document again unsubscribes and then resubscribes,
            // which leaves exactly one handler attached.
            if(this.expressionDocument != null)
            {
                this.expressionDocument.ExpressionListChanged -= expressionDocument_ExpressionListChanged;
            }
            this.expressionDocument = expressionDocument;
            if (this.expressionDocument != null)
            {
                this.expressionDocument.ExpressionListChanged += expressionDocument_ExpressionListChanged;
            }
        }

        private void expressionDocument_ExpressionListChanged(object sender, EventArgs e)
        {
            // Any change to the expression list redraws the column headers through RefreshHeaders.
            this.RefreshHeaders();
        }

        /// <summary>
        /// Setting the property reapplies editing rights to every column, even when the value does
        /// not change.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                // Only the columns in the grid at the moment of the set are changed. Columns added
                // later keep their own AllowEditing.
                SetReadOnlyColumns(value);
            }
        }

        private void SetReadOnlyColumns(bool value)
        {
            foreach (var item in grid.Columns)
            {
                // true gives False to each column and false gives True to each column. Clearing
                // read-only therefore also makes editable any column that was individually set not
                // to allow editing.
                item.AllowEditing = value ? DevExpress.Utils.DefaultBoolean.False : DevExpress.Utils.DefaultBoolean.True;
            }
        }

        /// <summary>
        /// Static callback for a dependency property change: sender is the editor whose value
        /// changed, and the new value becomes the grid's ItemsSource.
        /// </summary>
        private static void ProductsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var src = (VProductsEditor)sender;

            // ItemsSource is assigned before the custom-sort step, so
            // RefreshDictSourceIndexRowHandle below runs with the new source already in place.
            src.grid.ItemsSource = e.NewValue;

            // The editor listens for collection changes and refreshes here only when
            // AllowCustomsSort is set. Otherwise binding the source is all this callback does.
            if (src.AllowCustomsSort)
            {
                INotifyCollectionChanged collChanged = e.NewValue as INotifyCollectionChanged;
                // A source that does not raise CollectionChanged, such as a plain list, is still
                // bound but gets no listener. The refresh below still runs once for it.
                if (collChanged != null)
                {
                    collChanged.CollectionChanged += src.NotifyCollectionChanged_CollectionChanged;
                }
                src.RefreshDictSourceIndexRowHandle();
            }
        }

        private void NotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of collection change, whether add, remove, move, replace or reset,
            // triggers a refresh before anything else.
            this.RefreshDictSourceIndexRowHandle();

            // On Reset every product in Products raises a change notification for Position, so
            // grid cells bound to Position read their values again.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (DALRETRO.Domain.Models.Documents.Product prod in this.Products)
                {
                    prod.OnPropertyChanged("Position");
                }
            }
        }
    }
}
