/*
 * Adds footer totals to the editor's DevExpress grid, choosing which product columns are summed
 * from the editor's current view mode. CreateTotalSumary reads the productsEditorView field and
 * appends GridSummaryItem entries to grid.TotalSummary, each one a Sum with its own display
 * format. The GoodsTS view gets a short set of cost, quantity and weight totals, and the
 * Nomenclature view gets none. Every other view gets a long set covering quantities, packs, the
 * G-named columns, write-off, after-write-off and PrevDT figures. Items are added without clearing
 * grid.TotalSummary first, so any summaries already present stay in place.
 */
using AutoMapper;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using DM = DALRETRO.Domain.Models.Documents;
using DALRETRO.Infrastructure;
using Sector.Registry;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    public partial class VProductsEditor : UserControl
    {
        #region methods

        /// <summary>
        /// Builds the total row by branching once on productsEditorView and adding one summary item
        /// per summed column. FieldName is taken with nameof on DM.Product, so renaming a Product
        /// property changes the string here too. The grid shows each total under the column whose
        /// FieldName matches. All items use SummaryItemType.Sum, so each total is the plain sum of
        /// that field over the grid's rows.
        /// </summary>
        private void CreateTotalSumary()
        {
            // GoodsTS is tested before the Nomenclature exclusion, so a GoodsTS view gets only
            // this short set and never the long one below.
            if (productsEditorView == ProductsEditorView.GoodsTS)
            {
                // Money totals use "0.00", which always shows two decimals and rounds the rest; a
                // sum of 1234.5 shows as "1234.50", and 10.005 shows as "10.01".
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.InvoiceCost), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                // "0.######" shows up to six decimals and drops trailing zeros; a sum of 12.5
                // shows as "12.5", 3.0 as "3", and 0.1234567 rounds to "0.123457".
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.QtyTransp), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.Netto), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.Brutto), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                // InvoiceCostNat and PaymentNDS are totalled only in the GoodsTS set and are
                // absent from the longer set below.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.InvoiceCostNat), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.PaymentNDS), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                // CostPriceWithNDS and CostPriceWithoutNDS are the last two GoodsTS totals, and
                // only this branch adds them.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.CostPriceWithNDS), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.CostPriceWithoutNDS), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
            }
            else if (productsEditorView != ProductsEditorView.Nomenclature)
            {
                // Every view except GoodsTS and Nomenclature reaches this branch; Nomenclature
                // matches neither condition, so it gets no total items from this method. The first
                // two items repeat the GoodsTS formats for InvoiceCost and QtyTransp.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.InvoiceCost), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.QtyTransp), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                // PhysicalQty1, PhysicalQty2, Netto, NettoWp and Brutto are weight or quantity
                // fields summed with up to six decimals, like QtyTransp.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.PhysicalQty1), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.PhysicalQty2), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.Netto), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.NettoWp), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.Brutto), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                // Pack counts use "0", so the total shows as a whole number; a summed 3.6 would
                // display as "4".
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.PackCount), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.PackCountPart), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.IndivPackCount), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0" });
                // All the G-named columns from G13a to G23 are summed and shown with two decimals,
                // the same format as the money fields.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G13a), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G13b), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G14a), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G14b), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G14v), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G14g), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G15), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G16), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G17), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G18), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G19), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G21), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G22), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.G23), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                // PalleteQuantity is another whole-number total using "0", like the pack counts.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.PalleteQuantity), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0" });
                // CustomsCost and Sbor are two-decimal money totals.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.CustomsCost), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.Sbor), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                // The write-off group starts here: QtyWriteOff and RateWriteOff use six-decimal
                // formatting, while the price and customs-cost items that follow use two decimals.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.QtyWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.RateWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                // TotalInvoicePrice and ReceiptTotalCustomsCost are money totals;
                // ReceiptTotalBrutto and ReceiptTotalNetto, further on, are weights and keep six
                // decimals.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.TotalInvoicePrice), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.ReceiptTotalCustomsCost), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.PriceWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.CustomsCostWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                // The receipt weight totals and the write-off weights (WeightWriteOff,
                // BruttoWriteOff) follow the six-decimal format used for Netto and Brutto.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.ReceiptTotalBrutto), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.ReceiptTotalNetto), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.WeightWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.BruttoWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                // DutySum, AntidempingSum and NDSSum are summed money amounts with two decimals.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.DutySum), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.AntidempingSum), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.NDSSum), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                // The after-write-off totals follow the same rule as the rest: quantity and
                // weights at up to six decimals, customs cost at two.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.QtyAfterWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.NettoAfterWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.BruttoAfterWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.CustomsCostAfterWriteOff), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
                // The PrevDT totals are the last items added. Each field name appears only once in
                // this branch, so each column gets at most one total from this method.
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.NettoPrevDT), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.BruttoPrevDT), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.######" });
                grid.TotalSummary.Add(new GridSummaryItem { FieldName = nameof(DM.Product.CustomsCostPrevDT), SummaryType = DevExpress.Data.SummaryItemType.Sum, DisplayFormat = "0.00" });
            }
        }

        #endregion
    }
}
