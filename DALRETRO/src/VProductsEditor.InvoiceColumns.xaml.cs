/*
 * Builds the editor grid's columns for one of four product layouts, one layout per method. Each
 * method appends columns in display order, mostly through CreateColumn with a ParameterType and
 * sometimes with a caption of its own, then adds one hidden column bound to the IsWarning field.
 * Each method ends by calling SetReadOnlyColumns(isReadOnly). Nothing here clears grid.Columns, so
 * each call adds to whatever columns the grid already holds. The methods share the grid and the
 * isReadOnly field, and none of them calls another.
 */
using System.Windows;
using System.Windows.Controls;


using System.Windows.Markup;
using System.Windows.Threading;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;

using DALRETRO.AppServices;

using DALRETRO.Domain.Enum;

namespace DALRETRO
{
    public partial class VProductsEditor {
        /// <summary>
        /// Lays out 39 parameter columns and then the hidden warning column, 40 in all. After the
        /// general fields come nine metal groups, from gold to iridium, and each group has three
        /// columns in a fixed order: weight, basic, specific. That gives 27 columns, and shifting
        /// any one line breaks the pattern for the metals after it.
        /// </summary>
        private void CreateExpressDT2Columns()
        {
            // Only this column gets a caption argument in this layout. Every other call here takes
            // whatever CreateColumn gives when no caption is passed.
            grid.Columns.Add(CreateColumn(ParameterType.IndividualInvoice, "Инд. наклданая"));
            // TnvedCode here and TnvdCode three lines below are separate ParameterType members, so
            // each gets a column of its own.
            grid.Columns.Add(CreateColumn(ParameterType.TnvedCode));
            grid.Columns.Add(CreateColumn(ParameterType.Name));
            grid.Columns.Add(CreateColumn(ParameterType.QtyTransp));
            grid.Columns.Add(CreateColumn(ParameterType.TnvdCode));
            grid.Columns.Add(CreateColumn(ParameterType.Price));
            grid.Columns.Add(CreateColumn(ParameterType.Cost));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCostCurrency));
            grid.Columns.Add(CreateColumn(ParameterType.Brutto));
            grid.Columns.Add(CreateColumn(ParameterType.Netto));
            grid.Columns.Add(CreateColumn(ParameterType.TotalJunkWeigth));
            // From here on every three lines are one metal's weight, basic and specific columns.
            // Adding a metal means adding all three together to keep that rhythm.
            grid.Columns.Add(CreateColumn(ParameterType.GoldWeigth));
            grid.Columns.Add(CreateColumn(ParameterType.BasicGold));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificGold));
            grid.Columns.Add(CreateColumn(ParameterType.SilverWeigth));
            grid.Columns.Add(CreateColumn(ParameterType.BasicSilver));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificSilver));
            grid.Columns.Add(CreateColumn(ParameterType.PlatinaWeigth));
            grid.Columns.Add(CreateColumn(ParameterType.BasicPlatina));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificPlatina));
            grid.Columns.Add(CreateColumn(ParameterType.PalladiumWeigth));
            grid.Columns.Add(CreateColumn(ParameterType.BasicPalladium));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificPalladium));
            grid.Columns.Add(CreateColumn(ParameterType.AlloyWeigth));
            grid.Columns.Add(CreateColumn(ParameterType.BasicAlloy));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificAlloy));
            grid.Columns.Add(CreateColumn(ParameterType.GaryWeigth));
            grid.Columns.Add(CreateColumn(ParameterType.BasicGary));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificGary));
            grid.Columns.Add(CreateColumn(ParameterType.FineWeigth));
            grid.Columns.Add(CreateColumn(ParameterType.BasicFine));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificFine));
            grid.Columns.Add(CreateColumn(ParameterType.RhodiumWeigth));
            grid.Columns.Add(CreateColumn(ParameterType.BasicRhodium));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificRhodium));
            grid.Columns.Add(CreateColumn(ParameterType.IridiumWeigth));
            grid.Columns.Add(CreateColumn(ParameterType.BasicIridium));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificIridium));
            // Last visible column; the hidden warning column must follow it so that it stays at
            // the end of the column set.
            grid.Columns.Add(CreateColumn(ParameterType.GCAdmissionsCode));
            // This column is built by hand rather than through CreateColumn because no
            // ParameterType stands for it. Its FieldName ties it to each row's IsWarning value
            // while it stays out of sight. Turning off ShowInColumnChooser keeps a user from
            // bringing it back through the column chooser. It also has Visible set to false.
            var clmIsWarning = new GridColumn();
            clmIsWarning.Name = "clmIsWarning";
            clmIsWarning.FieldName = "IsWarning";
            clmIsWarning.ShowInColumnChooser = false;
            grid.Columns.Add(clmIsWarning);
            clmIsWarning.Visible = false;
            // Runs only after every column, the hidden one included, is in the grid, so the
            // isReadOnly setting is applied over the full set that this layout built.
            SetReadOnlyColumns(isReadOnly);
        }
        /// <summary>
        /// Lays out 26 parameter columns and then the hidden warning column. This is the only
        /// layout with no caption arguments at all, so every header comes from CreateColumn's own
        /// choice for the parameter.
        /// </summary>
        private void CreatePurchaseInvoiceColumns()
        {
            grid.Columns.Add(CreateColumn(ParameterType.GTDNumber));
            grid.Columns.Add(CreateColumn(ParameterType.GTDGoodsNumber));
            grid.Columns.Add(CreateColumn(ParameterType.DocOrder));
            grid.Columns.Add(CreateColumn(ParameterType.TnvedCode));
            grid.Columns.Add(CreateColumn(ParameterType.Name));
            grid.Columns.Add(CreateColumn(ParameterType.Position));
            grid.Columns.Add(CreateColumn(ParameterType.QtyTransp));
            grid.Columns.Add(CreateColumn(ParameterType.QtyTranspUnit));
            grid.Columns.Add(CreateColumn(ParameterType.Netto));
            grid.Columns.Add(CreateColumn(ParameterType.Brutto));
            grid.Columns.Add(CreateColumn(ParameterType.OriginCountry));
            grid.Columns.Add(CreateColumn(ParameterType.DocumentType));
            grid.Columns.Add(CreateColumn(ParameterType.DocumentName));
            grid.Columns.Add(CreateColumn(ParameterType.DocumentNumber));
            // Price comes before TnvdCode and Cost here. The express layout puts TnvdCode before
            // Price, so each layout sets its own column order.
            grid.Columns.Add(CreateColumn(ParameterType.Price));
            grid.Columns.Add(CreateColumn(ParameterType.TnvdCode));
            grid.Columns.Add(CreateColumn(ParameterType.Cost));
            grid.Columns.Add(CreateColumn(ParameterType.CustomsCost));
            grid.Columns.Add(CreateColumn(ParameterType.G44ContractName));
            grid.Columns.Add(CreateColumn(ParameterType.G44ContractDate));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceNumber));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceDate));
            grid.Columns.Add(CreateColumn(ParameterType.Rate));
            grid.Columns.Add(CreateColumn(ParameterType.Sample));
            grid.Columns.Add(CreateColumn(ParameterType.ChemicalComposition));
            grid.Columns.Add(CreateColumn(ParameterType.Manufacturer));
            // Same hidden IsWarning column as in the other layouts, again added last and kept out
            // of the column chooser.
            var clmIsWarning = new GridColumn();
            clmIsWarning.Name = "clmIsWarning";
            clmIsWarning.FieldName = "IsWarning";
            clmIsWarning.ShowInColumnChooser = false;
            grid.Columns.Add(clmIsWarning);
            clmIsWarning.Visible = false;
            SetReadOnlyColumns(isReadOnly);
        }
        /// <summary>
        /// Lays out 24 parameter columns and then the hidden warning column. Five of them pass a
        /// caption of their own: quantity, unit, contract name, invoice number and invoice date.
        /// The layout ends with four precursor columns.
        /// </summary>
        private void CreatePurchaseInvoicePTColumns()
        {
            grid.Columns.Add(CreateColumn(ParameterType.Position));
            grid.Columns.Add(CreateColumn(ParameterType.Name));
            grid.Columns.Add(CreateColumn(ParameterType.TnvedCode));
            // The captions passed in this layout apply only here. The same parameters keep their
            // default or other captions in the other layouts.
            grid.Columns.Add(CreateColumn(ParameterType.QtyTransp, "Количество"));
            grid.Columns.Add(CreateColumn(ParameterType.QtyTranspUnit, "Ед. измерения"));
            grid.Columns.Add(CreateColumn(ParameterType.Contractor));
            grid.Columns.Add(CreateColumn(ParameterType.G44ContractName, "Номер договора"));
            grid.Columns.Add(CreateColumn(ParameterType.G44ContractDate));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceNumber, "Номер инвойса"));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceDate, "Дата инвойса"));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCost));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCostCurrency));
            grid.Columns.Add(CreateColumn(ParameterType.CustomsCost));
            grid.Columns.Add(CreateColumn(ParameterType.Cost));
            grid.Columns.Add(CreateColumn(ParameterType.Currency));
            grid.Columns.Add(CreateColumn(ParameterType.CostInDollar));
            grid.Columns.Add(CreateColumn(ParameterType.Rate));
            grid.Columns.Add(CreateColumn(ParameterType.Sample));
            grid.Columns.Add(CreateColumn(ParameterType.ChemicalComposition));
            grid.Columns.Add(CreateColumn(ParameterType.Manufacturer));
            // Precursor, BasicPrecursor, SpecificPrecursor and PrecursorCode form one block, and
            // the expense layout repeats it at its end in the same order.
            grid.Columns.Add(CreateColumn(ParameterType.Precursor));
            grid.Columns.Add(CreateColumn(ParameterType.BasicPrecursor));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificPrecursor));
            grid.Columns.Add(CreateColumn(ParameterType.PrecursorCode));
            // Hidden IsWarning column, set up the same way as in the other layouts.
            var clmIsWarning = new GridColumn();
            clmIsWarning.Name = "clmIsWarning";
            clmIsWarning.FieldName = "IsWarning";
            clmIsWarning.ShowInColumnChooser = false;
            grid.Columns.Add(clmIsWarning);
            clmIsWarning.Visible = false;
            SetReadOnlyColumns(isReadOnly);
        }
        /// <summary>
        /// Lays out 35 parameter columns and then the hidden warning column. Most fields come in
        /// groups: a base parameter followed by its Real and sometimes Operational variant. For
        /// example, Cost, RealCost and OperationalCost sit next to each other, and so do the three
        /// CostInDollar columns.
        /// </summary>
        private void CreateExpenseInvoiceColumns()
        {
            grid.Columns.Add(CreateColumn(ParameterType.Position));
            grid.Columns.Add(CreateColumn(ParameterType.Name));
            // Only this layout puts the unit column before the quantity column. The purchase
            // layouts add QtyTransp first.
            grid.Columns.Add(CreateColumn(ParameterType.QtyTranspUnit, "Ед. изм."));
            // The caption here differs from the one the precursor purchase layout gives the same
            // QtyTransp parameter. Captions are set per layout, not per parameter.
            grid.Columns.Add(CreateColumn(ParameterType.QtyTransp, "Количество прихода по анализу"));
            grid.Columns.Add(CreateColumn(ParameterType.Contractor));
            // IdentityNumber, RealQuantity and OperationalQuantity appear only in this layout.
            grid.Columns.Add(CreateColumn(ParameterType.IdentityNumber));
            grid.Columns.Add(CreateColumn(ParameterType.RealQuantity));
            grid.Columns.Add(CreateColumn(ParameterType.OperationalQuantity));
            grid.Columns.Add(CreateColumn(ParameterType.GTDGoodsNumber));
            grid.Columns.Add(CreateColumn(ParameterType.DocOrder));
            // The TnvedCode column gets a caption of its own in this layout only.
            grid.Columns.Add(CreateColumn(ParameterType.TnvedCode, "Код ТНВЭД товара в ДТ по приходу"));
            grid.Columns.Add(CreateColumn(ParameterType.Cost));
            grid.Columns.Add(CreateColumn(ParameterType.RealCost));
            grid.Columns.Add(CreateColumn(ParameterType.OperationalCost));
            // Passes a caption of its own for the currency column. The express and precursor
            // purchase layouts add the same parameter without one.
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCostCurrency, "Валюта"));
            grid.Columns.Add(CreateColumn(ParameterType.CostInDollar));
            grid.Columns.Add(CreateColumn(ParameterType.RealCostInDollar));
            grid.Columns.Add(CreateColumn(ParameterType.OperationalCostInDollar));
            // Only the price formation date has a Real variant here, with no Operational one. The
            // country of origin below has both a Real and an Operational column.
            grid.Columns.Add(CreateColumn(ParameterType.DateOfPriceFormation));
            grid.Columns.Add(CreateColumn(ParameterType.RealDateOfPriceFormation));
            grid.Columns.Add(CreateColumn(ParameterType.RealCountryOrigin));
            grid.Columns.Add(CreateColumn(ParameterType.OperationalCountryOrigin));
            grid.Columns.Add(CreateColumn(ParameterType.Rate));
            grid.Columns.Add(CreateColumn(ParameterType.RealRate));
            grid.Columns.Add(CreateColumn(ParameterType.Sample));
            grid.Columns.Add(CreateColumn(ParameterType.RealSample));
            grid.Columns.Add(CreateColumn(ParameterType.ChemicalComposition));
            grid.Columns.Add(CreateColumn(ParameterType.RealChemicalComposition));
            grid.Columns.Add(CreateColumn(ParameterType.Manufacturer));
            grid.Columns.Add(CreateColumn(ParameterType.RealManufacturer));
            // ProductBrand appears only in this layout, placed between the manufacturer pair and
            // the precursor block.
            grid.Columns.Add(CreateColumn(ParameterType.ProductBrand));
            grid.Columns.Add(CreateColumn(ParameterType.Precursor));
            grid.Columns.Add(CreateColumn(ParameterType.BasicPrecursor));
            grid.Columns.Add(CreateColumn(ParameterType.SpecificPrecursor));
            grid.Columns.Add(CreateColumn(ParameterType.PrecursorCode));
            // Hidden IsWarning column again, added after the last visible column.
            var clmIsWarning = new GridColumn();
            clmIsWarning.Name = "clmIsWarning";
            clmIsWarning.FieldName = "IsWarning";
            clmIsWarning.ShowInColumnChooser = false;
            grid.Columns.Add(clmIsWarning);
            clmIsWarning.Visible = false;
            // As in the other layouts, this runs once every column of the layout exists.
            SetReadOnlyColumns(isReadOnly);
        }
    }
}
