/*
 * Builds the product grid's columns for four document layouts: FS receipt, the receipt set listed
 * in DtMergeFields.FSReceipt77Columns, FS expense and CS receipt. Each method only appends to
 * grid.Columns, so the order of the Add calls sets the order of the columns in the collection.
 * CreateColumn makes almost every column from a ParameterType, an optional title and an optional
 * cell template key. Each layout ends with a hidden column bound to the row's IsWarning property,
 * and then calls SetReadOnlyColumns with the isReadOnly field. The FS receipt and FS expense
 * methods take isPT, which leaves out their weight columns and, for the receipt, the currency
 * column.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Import.DtMerge;
using DALRETRO.Domain.Enum;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor : UserControl
    {
        /// <summary>
        /// With isPT false this adds 25 columns: 24 from CreateColumn plus the warning column. With
        /// isPT true it adds 22, because Netto, InvoiceCostCurrency and WeightWriteOff are skipped.
        /// FSIdentifier is the only column in this layout that gets a cell template key.
        /// </summary>
        private void CreateFSReceiptColumns(bool isPT)
        {
            grid.Columns.Add(CreateColumn(ParameterType.FSProcedure, "", "")); // 188
            grid.Columns.Add(CreateColumn(ParameterType.FSNumDT, "", "")); // 189
            grid.Columns.Add(CreateColumn(ParameterType.FSDateDT, "", "")); // 190
            grid.Columns.Add(CreateColumn(ParameterType.FSGoodyNum, "", "")); // 191
            grid.Columns.Add(CreateColumn(ParameterType.FSIdentifier, "", "fsIdentifierTemplate")); // 192
            grid.Columns.Add(CreateColumn(ParameterType.TnvedCode, "", "")); // 2
            grid.Columns.Add(CreateColumn(ParameterType.Name, "", "")); // 1
            grid.Columns.Add(CreateColumn(ParameterType.QtyTransp, "", "")); // 8
            grid.Columns.Add(CreateColumn(ParameterType.QtyTranspUnit, "", "")); // 9
            // With isPT set, the net weight, invoice cost currency and net weight write-off
            // columns are left out.
            if (!isPT)
            {
                grid.Columns.Add(CreateColumn(ParameterType.Netto, "", "")); // 10
            }
            grid.Columns.Add(CreateColumn(ParameterType.CustomsCost, "", "")); // 110
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCost, "", "")); // 6
            if (!isPT)
            {
                grid.Columns.Add(CreateColumn(ParameterType.InvoiceCostCurrency, "", "")); // 7
            }
            grid.Columns.Add(CreateColumn(ParameterType.IsEquipment, "", "")); // 194
            grid.Columns.Add(CreateColumn(ParameterType.QtyWriteOff, "", "")); // 119
            if (!isPT)
            {
                grid.Columns.Add(CreateColumn(ParameterType.WeightWriteOff, "", "")); // 128
            }
            grid.Columns.Add(CreateColumn(ParameterType.CustomsCostWriteOff, "", "")); // 125
            grid.Columns.Add(CreateColumn(ParameterType.FSDateWriteOff, "", "")); // 203
            grid.Columns.Add(CreateColumn(ParameterType.FSNumStatement, "", "")); // 264
            // The Contractor column and the four G44 contract and invoice columns are created and
            // added but hidden. Unlike the warning column, they are not taken out of the column
            // chooser here. Of the five, only the contract number, invoice number and invoice date
            // calls pass their own titles.
            var containerDescriptionsCol = CreateColumn(ParameterType.Contractor, "", "");
            containerDescriptionsCol.Visible = false;
            grid.Columns.Add(containerDescriptionsCol);                                             // 118
            var contractNumberCol = CreateColumn(ParameterType.G44ContractName, "Номер договора", "");
            contractNumberCol.Visible = false;
            grid.Columns.Add(contractNumberCol);                                                    // 111
            var contractDateCol = CreateColumn(ParameterType.G44ContractDate, "", "");
            contractDateCol.Visible = false;
            grid.Columns.Add(contractDateCol);                                                      // 112
            var invoiceNumberCol = CreateColumn(ParameterType.G44InvoiceName, "Номер инвойса", "");
            invoiceNumberCol.Visible = false;
            grid.Columns.Add(invoiceNumberCol);                                                     // 113
            var invoiceDateCol = CreateColumn(ParameterType.G44InvoiceDate, "Дата инвойса", "");
            invoiceDateCol.Visible = false;
            grid.Columns.Add(invoiceDateCol);                                                       // 114

            // The warning column is built directly rather than through CreateColumn. nameof ties
            // its FieldName to the IsWarning property of FSReceiptItemViewModelBase, so renaming
            // that property is caught by the compiler instead of leaving an unbound column.
            // ShowInColumnChooser false keeps users from showing it again through the chooser.
            GridColumn viewClmWarning = new GridColumn()
            {
                Name = "clmIsWarning",
                FieldName = nameof(FSReceiptItemViewModelBase.IsWarning),
                ShowInColumnChooser = false
            };
            grid.Columns.Add(viewClmWarning);                                               // service column
            viewClmWarning.Visible = false;

            // SetReadOnlyColumns runs after every Add. That way the full column set, including the
            // hidden and warning columns, already exists when it applies isReadOnly.
            SetReadOnlyColumns(isReadOnly);
        }

        /// <summary>
        /// Titles, template keys and order come entirely from DtMergeFields.FSReceipt77Columns, and
        /// there is no isPT switch. If that list is empty, only the warning column is added.
        /// </summary>
        private void CreateFSReceipt77Columns()
        {
            foreach (var fsReceipt77Column in DtMergeFields.FSReceipt77Columns)
            {
                grid.Columns.Add(CreateColumn(fsReceipt77Column.ParameterType, fsReceipt77Column.Title, fsReceipt77Column.Template));
            }

            // The field name comes from FSReceiptItemViewModelBase, the same as in
            // CreateFSReceiptColumns, and the column name clmIsWarning is the same in all four
            // layouts.
            GridColumn viewClmWarning = new GridColumn()
            {
                Name = "clmIsWarning",
                FieldName = nameof(FSReceiptItemViewModelBase.IsWarning),
                ShowInColumnChooser = false
            };
            grid.Columns.Add(viewClmWarning);                                               // service column
            viewClmWarning.Visible = false;

            SetReadOnlyColumns(isReadOnly);
        }

        /// <summary>
        /// Builds the free-zone write-off layout. With isPT set, the block of net and gross
        /// weight columns (previous DT, remainder, write-off, after write-off) is skipped, and the later
        /// columns move left to fill the gap.
        /// </summary>
        private void CreateFSExpenseColumns(bool isPT)
        {
            // With isPT false this adds 41 columns: 40 from CreateColumn plus the warning column.
            // With isPT true it adds 33, because the eight-column weight block is skipped. Here
            // FSIdentifier, FSNumDT and FSGoodyNum all get template keys, whereas the FS receipt
            // layout gives one only to FSIdentifier.
            grid.Columns.Add(CreateColumn(ParameterType.VinCode, "Код готовой продукции (Идентификатор/VIN)", "")); // 41
            grid.Columns.Add(CreateColumn(ParameterType.FSIdentifier, "", "fsIdentifierTemplate")); // 192
            grid.Columns.Add(CreateColumn(ParameterType.FSNumDT, "", "fsNumDTTemplate")); // 189
            grid.Columns.Add(CreateColumn(ParameterType.FSGoodyNum, "", "fsGoodyNumBtnTemplate")); // 191
            grid.Columns.Add(CreateColumn(ParameterType.Name, "", "")); // 1
            grid.Columns.Add(CreateColumn(ParameterType.ReceiptName, "", "")); // 241
            grid.Columns.Add(CreateColumn(ParameterType.QtyWriteOff, "", "")); // 119
            grid.Columns.Add(CreateColumn(ParameterType.RateWriteOff, "", "")); // 193
            grid.Columns.Add(CreateColumn(ParameterType.TnvedCode, "", "")); // 2
            grid.Columns.Add(CreateColumn(ParameterType.QtyTranspUnit, "", "")); // 9
            grid.Columns.Add(CreateColumn(ParameterType.QtyRemainder, "", "")); // 195
            // Each after-write-off column (quantity here, then net weight, gross weight and
            // customs cost further down) gets a cell style looked up by key in the grid's
            // resources. FindResource throws if the key is missing. The as cast leaves CellStyle
            // null if the resource found is not a Style.
            var netWeightAfterWriteOffCol = CreateColumn(ParameterType.QtyAfterWriteOff, "", "");
            netWeightAfterWriteOffCol.CellStyle = grid.FindResource("csQtyAfterWriteOffCellStyle") as Style;
            grid.Columns.Add(netWeightAfterWriteOffCol); // 196
            // Every column in this block is a net or gross weight column, so they are all added or
            // all skipped together.
            if (!isPT)
            {
                grid.Columns.Add(CreateColumn(ParameterType.NettoPrevDT, "", "")); // 201
                grid.Columns.Add(CreateColumn(ParameterType.NettoRemainder, "", "")); // 197
                grid.Columns.Add(CreateColumn(ParameterType.WeightWriteOff, "", "")); // 128
                // costForOthersCol holds the NettoAfterWriteOff column, and
                // autoCalcCustomSumSborCol below holds BruttoAfterWriteOff. Go by the
                // ParameterType, not by the variable name.
                var costForOthersCol = CreateColumn(ParameterType.NettoAfterWriteOff, "", "");
                costForOthersCol.CellStyle = grid.FindResource("csNettoAfterWriteOffCellStyle") as Style;
                grid.Columns.Add(costForOthersCol); // 198
                grid.Columns.Add(CreateColumn(ParameterType.BruttoPrevDT, "", "")); //306
                grid.Columns.Add(CreateColumn(ParameterType.BruttoRemainder, "", "")); // 233
                grid.Columns.Add(CreateColumn(ParameterType.BruttoWriteOff, "", "")); // 134
                var autoCalcCustomSumSborCol = CreateColumn(ParameterType.BruttoAfterWriteOff, "", "");
                autoCalcCustomSumSborCol.CellStyle = grid.FindResource("csBruttoAfterWriteOffCellStyle") as Style;
                grid.Columns.Add(autoCalcCustomSumSborCol); // 235
            }
            // These customs cost and invoice columns sit outside the isPT block.
            // InvoiceCostCurrency therefore stays in this layout under isPT, although the FS
            // receipt layout drops it.
            grid.Columns.Add(CreateColumn(ParameterType.CustomsCostPrevDT, "", "")); // 202
            grid.Columns.Add(CreateColumn(ParameterType.CustomsCostRemainder, "", "")); // 199
            grid.Columns.Add(CreateColumn(ParameterType.CustomsCostWriteOff, "", "")); // 125
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCost, "", "")); // 6
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCostCurrency, "", "")); // 7
            // Its style key has an fs prefix that the other three after-write-off style keys lack.
            // The resource must exist under exactly this key.
            var customsCostAfterWriteOffCol = CreateColumn(ParameterType.CustomsCostAfterWriteOff, "", "");
            customsCostAfterWriteOffCol.CellStyle = grid.FindResource("fsCustomsCostAfterWriteOffCellStyle") as Style;
            grid.Columns.Add(customsCostAfterWriteOffCol); // 200
            grid.Columns.Add(CreateColumn(ParameterType.CalcInG47, "", "")); //232
            // These are the same five hidden Contractor and G44 columns as in the FS receipt
            // layout, with the same titles and in the same order.
            var containerDescriptionsCol = CreateColumn(ParameterType.Contractor, "", "");
            containerDescriptionsCol.Visible = false;
            grid.Columns.Add(containerDescriptionsCol);                                             // 118
            var contractNumberCol = CreateColumn(ParameterType.G44ContractName, "Номер договора", "");
            contractNumberCol.Visible = false;
            grid.Columns.Add(contractNumberCol);                                                    // 111
            var contractDateCol = CreateColumn(ParameterType.G44ContractDate, "", "");
            contractDateCol.Visible = false;
            grid.Columns.Add(contractDateCol);                                                      // 112
            var invoiceNumberCol = CreateColumn(ParameterType.G44InvoiceName, "Номер инвойса", "");
            invoiceNumberCol.Visible = false;
            grid.Columns.Add(invoiceNumberCol);                                                     // 113
            var invoiceDateCol = CreateColumn(ParameterType.G44InvoiceDate, "Дата инвойса", "");
            invoiceDateCol.Visible = false;
            grid.Columns.Add(invoiceDateCol);                                                       // 114


            // FSProcedure comes first in the FS receipt layout but near the end here. It gets its
            // own title and a fixed width of 135, which is the only explicit width set in this
            // file.
            var predDocCol = CreateColumn(ParameterType.FSProcedure, "Предшествующая процедура", "");
            predDocCol.Width = 135;
            grid.Columns.Add(predDocCol);                                                       // 188

            grid.Columns.Add(CreateColumn(ParameterType.ReceiptType, "", ""));   // 284

            // Four more hidden columns follow. Their variable names do not match their content:
            // invoiceLoadNumCol, dtPosNumberCol, dtNumberCol and dtDateCol hold the Sbor, DutySum,
            // AntidempingSum and NDSSum columns.
            var invoiceLoadNumCol = CreateColumn(ParameterType.Sbor, "", "");
            invoiceLoadNumCol.Visible = false;
            grid.Columns.Add(invoiceLoadNumCol);                                            // 115
            var dtPosNumberCol = CreateColumn(ParameterType.DutySum, "", "");
            dtPosNumberCol.Visible = false;
            grid.Columns.Add(dtPosNumberCol);                                               // 136
            var dtNumberCol = CreateColumn(ParameterType.AntidempingSum, "", "");
            dtNumberCol.Visible = false;
            grid.Columns.Add(dtNumberCol);                                                  // 138
            var dtDateCol = CreateColumn(ParameterType.NDSSum, "", "");
            dtDateCol.Visible = false;
            grid.Columns.Add(dtDateCol);                                                    // 140

            grid.Columns.Add(CreateColumn(ParameterType.OriginCountry, "", ""));                    // 5
            grid.Columns.Add(CreateColumn(ParameterType.Manufacturer, "", ""));                    // 25

            // The field name is taken from FSExpenseItemViewModelBase rather than the receipt base
            // class. The column still carries the shared name clmIsWarning.
            GridColumn viewClmWarning = new GridColumn()
            {
                Name = "clmIsWarning",
                FieldName = nameof(FSExpenseItemViewModelBase.IsWarning),
                ShowInColumnChooser = false
            };
            grid.Columns.Add(viewClmWarning);                                               // service column
            viewClmWarning.Visible = false;

            SetReadOnlyColumns(isReadOnly);
        }

        /// <summary>
        /// This adds 24 columns: 23 visible ones from CreateColumn plus the warning column, with no
        /// isPT switch and no template keys, not even for FSIdentifier. The G44 contract and
        /// invoice columns are visible here, each with its own title, while both FS layouts hide
        /// them.
        /// </summary>
        private void CreateCSReceiptColumns()
        {
            grid.Columns.Add(CreateColumn(ParameterType.FSGoodyNum, "", "")); // 191
            grid.Columns.Add(CreateColumn(ParameterType.ArticleDT, "", "")); // 54
            grid.Columns.Add(CreateColumn(ParameterType.Name, "", "")); // 1
            grid.Columns.Add(CreateColumn(ParameterType.QtyTransp, "", "")); // 8
            grid.Columns.Add(CreateColumn(ParameterType.Brutto, "", "")); // 12
            grid.Columns.Add(CreateColumn(ParameterType.Netto, "", "")); // 10
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCost, "", "")); // 6
            grid.Columns.Add(CreateColumn(ParameterType.CSLimitDate, "", "")); // 267
            grid.Columns.Add(CreateColumn(ParameterType.FSIdentifier, "", "")); // 192
            grid.Columns.Add(CreateColumn(ParameterType.PackCount, "", "")); // 15
            grid.Columns.Add(CreateColumn(ParameterType.TnvedCode, "", "")); // 2
            grid.Columns.Add(CreateColumn(ParameterType.ProductBrand, "", "")); // 27
            grid.Columns.Add(CreateColumn(ParameterType.QtyTranspUnit, "", "")); // 9
            grid.Columns.Add(CreateColumn(ParameterType.PackingView, "", "")); // 17
            grid.Columns.Add(CreateColumn(ParameterType.Manufacturer, "", "")); // 25
            // G40NumDT is titled "Предшествующий документ" here. In the FS expense layout,
            // FSProcedure gets the similar title "Предшествующая процедура".
            grid.Columns.Add(CreateColumn(ParameterType.G40NumDT, "Предшествующий документ", "")); // 159
            grid.Columns.Add(CreateColumn(ParameterType.G44ContractName, "Номер договора", "")); // 111
            grid.Columns.Add(CreateColumn(ParameterType.G44ContractDate, "Дата договора", "")); // 112
            grid.Columns.Add(CreateColumn(ParameterType.G44InvoiceName, "Номер инвойса", "")); // 113
            grid.Columns.Add(CreateColumn(ParameterType.G44InvoiceDate, "Дата инвойса", "")); // 114
            grid.Columns.Add(CreateColumn(ParameterType.OriginCountry, "", "")); // 5
            grid.Columns.Add(CreateColumn(ParameterType.RegNoOIS, "", "")); // 94
            grid.Columns.Add(CreateColumn(ParameterType.MnrAstana, "Код МНР (через запятую)", "")); // 133

            // Here the IsWarning name is taken from CSReceiptItemViewModel itself rather than from
            // a base class as in the other layouts.
            GridColumn viewClmWarning = new GridColumn()
            {
                Name = "clmIsWarning",
                FieldName = nameof(CSReceiptItemViewModel.IsWarning),
                ShowInColumnChooser = false
            };
            grid.Columns.Add(viewClmWarning);                                               // service column
            viewClmWarning.Visible = false;

            // As in the other layouts, read-only handling runs last, once all 24 columns are in
            // place.
            SetReadOnlyColumns(isReadOnly);
        }
    }
}
