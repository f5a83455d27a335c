/*
 * Populates the editor's DevExpress grid with one column per ParameterType and leaves a fixed set
 * of 38 columns visible in a fixed order, with every other column hidden. Columns are first built
 * through the class's CreateColumn helper, and a few get a cell template or cell style from the
 * grid's resources. Then all are appended, numbered by insertion order, hidden, and the 38 held in
 * local variables are switched back on. A hidden IsWarning column is appended last, and the
 * editor's isReadOnly flag is passed to SetReadOnlyColumns, all between BeginInit and EndInit on
 * the grid.
 */
namespace DALRETRO
{
    using System.Windows;
    using System.Windows.Controls;

    using AutoMapper;

    using DevExpress.Xpf.Grid;

    using GongSolutions.Wpf.DragDrop;

    using DALRETRO.Domain;
    using DALRETRO.Domain.Enum;

    public partial class VProductsEditor : UserControl
    {
        /// <summary>
        /// Nothing here clears grid.Columns, so any columns already in the grid are kept. They are
        /// renumbered together with the new ones by the VisibleIndex loop and hidden by the
        /// hide-all loop, and a second call would append a second full set. Every resource key
        /// looked up with FindResource must be reachable from the grid, because
        /// FrameworkElement.FindResource throws when a key is not found. The casts to DataTemplate
        /// and Style throw if the resource has another type.
        /// </summary>
        private void CreateCSExpenseColumns()
        {
            // BeginInit puts the grid into its initialization state so the many column additions
            // and property changes below are processed together when EndInit is reached. The
            // try/finally pairs the two calls so an exception here cannot leave the grid in that
            // state.
            this.grid.BeginInit();
            try
            {
                // Columns that end up visible are created into locals first, so they can be given
                // templates or styles and later be switched back on after the hide-all loop. The
                // creation order here does not set the display order; that comes from the order of
                // the Columns.Add calls further down.
                var clmDriverCertificate = this.CreateColumn(ParameterType.DriverCertificate, "", "");
                var clmDriverCertificateDate = this.CreateColumn(ParameterType.DriverCertificateDate, "", "");
                var clmCustomsProcedureCode = this.CreateColumn(ParameterType.Procedure, "", "");
                var clmDisclaimerCode = this.CreateColumn(ParameterType.DisclaimerCode, "", "");
                // This is the only CreateColumn call in the method with a non-empty second
                // argument; every other call passes two empty strings, so whatever CreateColumn
                // does with that argument, this column is the one case that differs.
                var clmOperationType_Code = this.CreateColumn(ParameterType.MnrAstana, "Код МНР (через запятую)", "");
                var clmTradingCountry = this.CreateColumn(ParameterType.TradingCountry, "", "");
                var clmProductSku_ProductType = this.CreateColumn(ParameterType.ProductSku_ProductType, "", "");
                var clmProductSku_ProductQuality = this.CreateColumn(ParameterType.ProductSku_ProductQuality, "", "");
                var clmProductSku_ProductAlcoholicType = this.CreateColumn(ParameterType.ProductSku_ProductAlcoholic, "", "");
                var clmProductSku_Manufacturer = this.CreateColumn(ParameterType.Manufacturer, "", "");
                var clmProductSku_PackingTypeEnum = this.CreateColumn(ParameterType.ProductSku_PackingType, "", "");
                var clmProductSub_Qty = this.CreateColumn(ParameterType.QtyTransp, "", "");
                var clmProductSub_Article = CreateColumn(ParameterType.Article, "", "");
                // The article column takes the articleDTTemplate resource as its cell template.
                // The lookup runs on this.grid, so the key must be in the grid's resources or an
                // ancestor's, or FindResource throws here.
                clmProductSub_Article.CellTemplate = (DataTemplate)this.grid.FindResource("articleDTTemplate");
                var clmProductSub_Outline_Length = CreateColumn(ParameterType.ProductSub_Outline_Length, "", "");
                var clmProductSub_Outline_Height = CreateColumn(ParameterType.ProductSub_Outline_Height, "", "");
                var clmOperationDateTime = CreateColumn(ParameterType.OperationDateTime, "", "");
                var clmDocNumber = CreateColumn(ParameterType.DocNumber, "", "");
                var clmDocPostedDateTime_G40NumDTTemplateColumn = CreateColumn(ParameterType.DocPostedDateTime, "", "");
                // Same pattern for the document posting date column, which takes the
                // g40NumDTTemplate resource as its cell template.
                clmDocPostedDateTime_G40NumDTTemplateColumn.CellTemplate = (DataTemplate)this.grid.FindResource("g40NumDTTemplate");
                var clmDocType = CreateColumn(ParameterType.DocType, "", "");
                var clmProductSub_OperationAttribute = CreateColumn(ParameterType.ProductSub_OperationAttribute, "", "");
                var clmProductSub_StockRecordNumber = CreateColumn(ParameterType.ProductSub_StockRecordNumber, "", "");
                var clmProductSub_StockRecordSum = CreateColumn(ParameterType.ProductSub_StockRecordSum, "", "");
                var clmProductSub_StockRecordSumCurrency = CreateColumn(ParameterType.ProductSub_StockRecordSumCurrency, "", "");
                var clmDeclarationBaseFormGUIDEGAIS = CreateColumn(ParameterType.DeclarationBaseFormGUIDEGAIS, "", "");
                var clmWriteOffStatusEGAIS = CreateColumn(ParameterType.WriteOffStatusEGAIS, "", "");
                var clmWriteOffEGAISID = CreateColumn(ParameterType.WriteOffEGAISID, "", "");
                var clmWriteOffCurrencyName = CreateColumn(ParameterType.WriteOffCurrencyName, "", "");
                var clmWriteOffQty = CreateColumn(ParameterType.QtyWriteOff, "", "");
                var clmQtyAfterWriteOff = CreateColumn(ParameterType.QtyAfterWriteOff, "", "");
                // The four AfterWriteOff columns for quantity, netto, brutto and invoice cost get
                // a CellStyle from the grid resources instead of a template. Each key is looked up
                // separately, so a missing one stops the method at that lookup, and the finally
                // block still runs EndInit.
                clmQtyAfterWriteOff.CellStyle = (Style)this.grid.FindResource("csQtyAfterWriteOffCellStyle");
                var clmWriteOffNetto = CreateColumn(ParameterType.WeightWriteOff, "", "");
                var clmNettoAfterWriteOff = CreateColumn(ParameterType.NettoAfterWriteOff, "", "");
                clmNettoAfterWriteOff.CellStyle = (Style)this.grid.FindResource("csNettoAfterWriteOffCellStyle");
                var clmWriteOffBrutto = CreateColumn(ParameterType.BruttoWriteOff, "", "");
                var clmBruttoAfterWriteOff = CreateColumn(ParameterType.BruttoAfterWriteOff, "", "");
                clmBruttoAfterWriteOff.CellStyle = (Style)this.grid.FindResource("csBruttoAfterWriteOffCellStyle");
                var clmWriteOffInvoiceCost = CreateColumn(ParameterType.WriteOffInvoiceCost, "", "");
                var clmInvoiceCostAfterWriteOff = CreateColumn(ParameterType.InvoiceCostAfterWriteOff, "", "");
                clmInvoiceCostAfterWriteOff.CellStyle = (Style)this.grid.FindResource("csInvoiceCostAfterWriteOffCellStyle");
                var clmAllVAT = CreateColumn(ParameterType.AllVAT, "", "");
                var clmProductSub_WriteOffSum = CreateColumn(ParameterType.ProductSub_WriteOffSum, "", "");
                var clmProductSub_WriteOffCurrency = CreateColumn(ParameterType.ProductSub_WriteOffCurrency, "", "");

                // Insertion order fixes the display order, because the numbering loop below sets
                // VisibleIndex from each column's position in grid.Columns. With an empty grid,
                // clmDriverCertificate gets 0, clmDriverCertificateDate gets 1, and so on up to
                // clmProductSub_WriteOffCurrency at 37.
                this.grid.Columns.Add(clmDriverCertificate);
                this.grid.Columns.Add(clmDriverCertificateDate);
                this.grid.Columns.Add(clmCustomsProcedureCode);
                this.grid.Columns.Add(clmDisclaimerCode);
                this.grid.Columns.Add(clmOperationType_Code);
                this.grid.Columns.Add(clmTradingCountry);
                this.grid.Columns.Add(clmProductSku_ProductType);
                this.grid.Columns.Add(clmProductSku_ProductQuality);
                this.grid.Columns.Add(clmProductSku_ProductAlcoholicType);
                this.grid.Columns.Add(clmProductSku_Manufacturer);
                this.grid.Columns.Add(clmProductSku_PackingTypeEnum);
                this.grid.Columns.Add(clmProductSub_Qty);
                this.grid.Columns.Add(clmProductSub_Article);
                this.grid.Columns.Add(clmProductSub_Outline_Length);
                this.grid.Columns.Add(clmProductSub_Outline_Height);
                this.grid.Columns.Add(clmDocNumber);
                this.grid.Columns.Add(clmDocPostedDateTime_G40NumDTTemplateColumn);
                this.grid.Columns.Add(clmDocType);
                // OperationDateTime was created sixteenth (index 15 in creation order), but it is
                // added after DocNumber, DocPostedDateTime and DocType. With an empty grid it
                // therefore lands at index 18 rather than 15. To move a column, move its
                // Columns.Add line, not its CreateColumn line.
                this.grid.Columns.Add(clmOperationDateTime);
                this.grid.Columns.Add(clmProductSub_OperationAttribute);
                this.grid.Columns.Add(clmProductSub_StockRecordNumber);
                this.grid.Columns.Add(clmProductSub_StockRecordSum);
                this.grid.Columns.Add(clmProductSub_StockRecordSumCurrency);
                this.grid.Columns.Add(clmDeclarationBaseFormGUIDEGAIS);
                this.grid.Columns.Add(clmWriteOffStatusEGAIS);
                this.grid.Columns.Add(clmWriteOffEGAISID);
                this.grid.Columns.Add(clmWriteOffCurrencyName);
                this.grid.Columns.Add(clmWriteOffQty);
                this.grid.Columns.Add(clmQtyAfterWriteOff);
                this.grid.Columns.Add(clmWriteOffNetto);
                this.grid.Columns.Add(clmNettoAfterWriteOff);
                this.grid.Columns.Add(clmWriteOffBrutto);
                this.grid.Columns.Add(clmBruttoAfterWriteOff);
                this.grid.Columns.Add(clmWriteOffInvoiceCost);
                this.grid.Columns.Add(clmInvoiceCostAfterWriteOff);
                this.grid.Columns.Add(clmAllVAT);
                this.grid.Columns.Add(clmProductSub_WriteOffSum);
                this.grid.Columns.Add(clmProductSub_WriteOffCurrency);

                // From here on, columns are created and added in one step with no local reference,
                // so nothing below switches them on individually and they stay hidden after the
                // hide-all loop. Their position in this sequence still sets their index, starting
                // at 38 on an empty grid.
                this.grid.Columns.Add(CreateColumn(ParameterType.DocId, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsOfficeCode, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.DocGuid, "", ""));

                #region сумки
                // The bag quantity column sits alone in its region; like its neighbours, it is
                // added without a local and remains hidden by default.
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductPart_BagQty, "", ""));
                #endregion
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsOfficeName, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Name, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSku_Description, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSku_Barcode, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductBrand, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSku_AlcoholicStrength, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSku_Volume, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.OriginCountry, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_TransportPackageQty, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Netto, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Brutto, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_ItemNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.InvoiceCost, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.InvoiceCostCurrency, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.TnvedCode, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_Description, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductCreateEGAISDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_Volume, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.PackCount, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.PackingView, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_StorageLocation, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_BatchNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ReleaseDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_ExpirationDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.SerialNum, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_Comment, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsPostQty, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsPostNetto, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsPostBrutto, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsPostCost, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsPostCurrencyName, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsRecycledPostQty, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsRecycledPostNetto, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsRecycledPostBrutto, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsRecycledPostCost, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsRecycledPostCurrencyName, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ReceiptQty, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ReceiptTotalNetto, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ReceiptTotalBrutto, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ReceiptInvoiceCost, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ReceiptCurrencyName, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ReceiptDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CSLimitDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.StorageStartDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.StorageDays, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_Remark, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_StockRecordDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_StockRecordSheet, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffDocNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffDocDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffDocType, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffCustomsProcedureCode, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffTradingCountry, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffDeclarant, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.DocCustomsOfficeCode, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.DocDeclarant, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.DocRecipient, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.DocSender, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.DocCarrier, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.DocComment, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffAlcStrength, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffVolume, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffPureAlcohol, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.AlcStrengthAfterWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.VolumeAfterWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.PureAlcoholAfterWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffAlcCode, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffFormANumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffFormBNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffTTNNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffTTNDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductFormANumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductFormBNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductTTNNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductTTNDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductAlcCode, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductBottlingDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductEGAISStatus, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductEGAISComment, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_Marking, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_MarkingQty, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ExciseSeries, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_ExciseStampNumbers, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_ExciseStampQty, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_CertificateNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_CertificateDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_LicenseNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_LicenseDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_PermitNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_PermitDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.CustomsCost, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_CustomsValueCurrency, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductSub_StatisticalValue, "", ""));
                #region Доп формулы 1-10
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula1, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula2, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula3, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula4, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula5, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula6, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula7, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula8, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula9, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula10, "", ""));
                #endregion
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffReason, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffComment, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffUser, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.WriteOffCreateDate, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.ProductPart_BagNumber, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.DocPostedDateTimeLocal, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_NettoBeforeWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_AlcStrengthBeforeWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_VolumeBeforeWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_PureAlcoholBeforeWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_QtyAfterWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_NettoAfterWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_AlcStrengthAfterWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_VolumeAfterWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_PureAlcoholAfterWriteOff, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_BottlingDateInWeeks, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_DocPostedDateTimeLocal, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_BottlesInUpakovka, "", ""));                
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_DaysFromPosted, "", ""));
                this.grid.Columns.Add(CreateColumn(ParameterType.Formula_DaysFromPostedLocal, "", ""));

                // These six go through the class's AddColumn helper instead of grid.Columns.Add.
                // They are numbered and hidden by the loops below only if AddColumn has put them
                // into grid.Columns by the time those loops run.
                AddColumn(ParameterType.Formula_ListOfAdditiveEANs);
                AddColumn(ParameterType.Formula_ListOfGTINs);
                AddColumn(ParameterType.Formula_CountOfWriteOffParticipation);
                AddColumn(ParameterType.Formula_CountOfWriteOffInterraptions);
                AddColumn(ParameterType.Formula_DocPostedDateTime_Introduced);
                AddColumn(ParameterType.Formula_DocPostedDateTimeLocal_Introduced);

                // Numbers every column 0, 1, 2, and so on in collection order, including any
                // columns already in the grid before this method ran. For example, when the grid
                // started empty, the 38 named columns take 0 to 37, and DocId, CustomsOfficeCode
                // and DocGuid take 38, 39 and 40.
                int ncol = 0;
                foreach (var item in grid.Columns)
                {
                    item.VisibleIndex = ncol;
                    ncol++;
                }
                // Hides every column present at this point, the named ones included, so the
                // default view shows only the columns switched back on below. A column added to
                // the grid after this loop is not touched by it.
                foreach (var item in this.grid.Columns)
                {
                    item.Visible = false;
                }
                // Exactly these 38 locals are made visible again, and they match the 38 columns
                // added in the first block of Columns.Add calls, so the default view shows that
                // block in its insertion order. A new column meant to be visible by default needs
                // a local, a place in that block, and a line here.
                clmDriverCertificate.Visible = true;
                clmDriverCertificateDate.Visible = true;
                clmCustomsProcedureCode.Visible = true;
                clmDisclaimerCode.Visible = true;
                clmOperationType_Code.Visible = true;
                clmTradingCountry.Visible = true;
                clmProductSku_ProductType.Visible = true;
                clmProductSku_ProductQuality.Visible = true;
                clmProductSku_ProductAlcoholicType.Visible = true;
                clmProductSku_Manufacturer.Visible = true;
                clmProductSku_PackingTypeEnum.Visible = true;
                clmProductSub_Qty.Visible = true;
                clmProductSub_Article.Visible = true;
                clmProductSub_Outline_Length.Visible = true;
                clmProductSub_Outline_Height.Visible = true;
                clmDocNumber.Visible = true;
                clmDocPostedDateTime_G40NumDTTemplateColumn.Visible = true;
                clmDocType.Visible = true;
                clmOperationDateTime.Visible = true;
                clmProductSub_OperationAttribute.Visible = true;
                clmProductSub_StockRecordNumber.Visible = true;
                clmProductSub_StockRecordSum.Visible = true;
                clmProductSub_StockRecordSumCurrency.Visible = true;
                clmDeclarationBaseFormGUIDEGAIS.Visible = true;
                clmWriteOffStatusEGAIS.Visible = true;
                clmWriteOffEGAISID.Visible = true;
                clmWriteOffCurrencyName.Visible = true;
                clmWriteOffQty.Visible = true;
                clmQtyAfterWriteOff.Visible = true;
                clmWriteOffNetto.Visible = true;
                clmNettoAfterWriteOff.Visible = true;
                clmWriteOffBrutto.Visible = true;
                clmBruttoAfterWriteOff.Visible = true;
                clmWriteOffInvoiceCost.Visible = true;
                clmInvoiceCostAfterWriteOff.Visible = true;
                clmAllVAT.Visible = true;
                clmProductSub_WriteOffSum.Visible = true;
                clmProductSub_WriteOffCurrency.Visible = true;

                // The IsWarning column is built directly as a GridColumn rather than through
                // CreateColumn. It is added after both loops, so it gets no VisibleIndex from the
                // numbering loop and is not covered by the hide-all loop, which is why its
                // visibility is set explicitly below.
                var issues = new GridColumn();
                issues.Name = "clmIsWarning";
                issues.FieldName = "IsWarning";
                // With ShowInColumnChooser off, a user cannot bring this column into view from the
                // grid's column chooser. The column binds the rows' IsWarning field into the grid
                // while staying out of the layout.
                issues.ShowInColumnChooser = false;
                this.grid.Columns.Add(issues);
                issues.Visible = false;

                // Called last, once every column, the IsWarning one included, is in grid.Columns,
                // and it receives the editor's current isReadOnly flag. A column added after this
                // call would not be passed through it in this method.
                this.SetReadOnlyColumns(this.isReadOnly);
            }
            finally
            {
                // Runs even when a FindResource lookup or cast above throws, so the grid always
                // leaves initialization, and the exception still reaches the caller. All those
                // lookups come before the first Columns.Add, so such a failure leaves the grid
                // without any of the new columns.
                this.grid.EndInit();
            }
        }
    }
}
