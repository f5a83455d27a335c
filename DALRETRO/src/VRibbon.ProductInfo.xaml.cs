/*
 * Four ribbon click handlers on the partial VRibbon control, each launching a tool for the
 * document in the selected tab: the product-information dialog, MNR, PDR and Payments. Each
 * handler first calls SaveFocusedElement. It then checks the runtime type of tabs.SelectedItem and
 * reads the document's ID, number, caption, date and products through a branch written for that
 * tab type. Any tab type a handler does not list makes it throw an Exception instead of opening
 * anything. The handlers share no fields of their own; they read only the tabs control, Context
 * and the selected tab's document objects.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Services;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.MNR;
using DALRETRO.Payments;
using DALRETRO.ProductDocuments.Report;
using DALRETRO.ProductInformation;
using DALRETRO.Spr;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    public partial class VRibbon : UserControl
    {
        /// <summary>
        /// Opens TnvedWindow in product-info mode for the product focused in a DT or FS expense
        /// tab. Direction, date and the catalogs manager come from that tab's document, and the
        /// product's code, name and country come from the focused product.
        /// </summary>
        private void bProductInfo_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            DALRETRO.Domain.Models.Documents.Product selectedProduct;
            // Only Tnved, ProductName, Country, Direction and Date are copied from this object
            // into the dialog.
            var iData = new InputData();

            iData.AppVer = Context.GetVersion();
            iData.SpravVer = Context.GetDatabaseVersion();
            iData.AppName = Context.AppName;
            // The two-letter code is chosen only by Context.IsKeyKirgiz: "KG" when it is true,
            // "KZ" otherwise.
            iData.CodeLat2 = Context.IsKeyKirgiz ? "KG" : "KZ";

            FormatDTCatalogsManager mngr;

            // Both branches read the same kind of FormatDT data, but the FS expense tab reaches it
            // through FSExpense.FormatDt and VFormatDT instead of FormatDT and VFormatDTDocument.
            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                var vDTTabItem = (VFormatDTTabItem)tabs.SelectedItem;
                selectedProduct = vDTTabItem.VFormatDTDocument.GetFocusedProduct();
                // Export is chosen only when a regime exists and its Direction equals 2. A null
                // regime gives Import, and so does any other Direction value such as 1 or 0.
                iData.Direction = vDTTabItem.FormatDT.GtdRegime != null && vDTTabItem.FormatDT.GtdRegime.Direction == 2 ? GoodsHelpDirection.Export : GoodsHelpDirection.Import;
                // The Date property drops the time of day, so 14:30 on an event date becomes
                // midnight of that day.
                iData.Date = vDTTabItem.VFormatDTDocument.Document.DocHeader.EventDate.Date;
                // The catalogs manager supplies the tree and both code lists that the dialog is
                // built from below.
                mngr = vDTTabItem.VFormatDTDocument.formatDTCatalogsManager;
            }
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                var vFSTabItem = (VFSExpenseTabItem)tabs.SelectedItem;
                selectedProduct = vFSTabItem.VFormatDT.GetFocusedProduct();
                iData.Direction = vFSTabItem.FSExpense.FormatDt.GtdRegime != null && vFSTabItem.FSExpense.FormatDt.GtdRegime.Direction == 2 ? GoodsHelpDirection.Export : GoodsHelpDirection.Import;
                iData.Date = vFSTabItem.VFormatDT.Document.DocHeader.EventDate.Date;
                mngr = vFSTabItem.VFormatDT.formatDTCatalogsManager;
            }
            else
                throw new Exception("Неопределен тип вкладки");

            // GetFocusedProduct returns null when no row is focused. The user is warned and no
            // dialog opens.
            if (selectedProduct == null)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Выберите товар.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            iData.Tnved = selectedProduct.TnvedCode;
            iData.ProductName = selectedProduct.Name;
            iData.Country = selectedProduct.Country;

            // Every property is set before ShowDialog, because the call blocks until the dialog
            // closes and the window is modal to the host window. gridButtons is collapsed, and
            // IsShowProductInfo is set to true, for this product-info mode.
            TnvedWindow tnvedWindow = new TnvedWindow(mngr.TnvedTree, mngr.Tnved10, mngr.Tnved10All);
            tnvedWindow.Owner = WindowHelper.GetWindow(this);
            tnvedWindow.gridButtons.Visibility = Visibility.Collapsed;
            // iData.Date can be null, and the dialog then falls back to today's date.
            tnvedWindow.Date = iData.Date ?? DateTime.Today;
            tnvedWindow.TnvedForProductInfo = iData.Tnved;
            tnvedWindow.ProductNameForProductInfo = iData.ProductName;
            tnvedWindow.Country = iData.Country;
            tnvedWindow.Direction = iData.Direction;
            tnvedWindow.IsShowProductInfo = true;
            tnvedWindow.ShowDialog();
        }

        /// <summary>
        /// Gathers IMNRProduct rows from a base specification, DT or FS expense tab and passes them
        /// to MNRStarter.OpenMNR. The document itself is passed as the IRegime argument.
        /// </summary>
        private void bMNR_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            List<IMNRProduct> products = new List<IMNRProduct>();
            Guid docID;
            IRegime docRegime;
            string header, docNumber;
            DateTime docDate;
            if (tabs.SelectedItem is VSpecificationTabItem)
            {
                var vSpecTabItem = (VSpecificationTabItem)tabs.SelectedItem;
                // A specification is always sent in full, with no grouping check.
                vSpecTabItem.Specification.Items.ToList().ForEach(p => products.Add(p));
                docID = vSpecTabItem.Specification.ID;
                docRegime = vSpecTabItem.Specification;
                docNumber = vSpecTabItem.Specification.DocHeader.NumberView;
                // The specification's NumberView feeds both docNumber and the caption. For
                // example, a number view of 15 gives the caption "Базовая спецификация: 15".
                header = string.Format("Базовая спецификация: {0}", vSpecTabItem.Specification.DocHeader.NumberView);
                // The date is cut to midnight here. PDR uses today's date instead, and Payments
                // keeps the full EventDate.
                docDate = vSpecTabItem.VSpecificationDocument.Document.DocHeader.EventDate.Date;
            }
            else if (tabs.SelectedItem is VFormatDTTabItem)
            {
                var vFormatDTTabItem = (VFormatDTTabItem)tabs.SelectedItem;

                // With any other grouping type, GroupItems at positions 3, 1 and 2, one of them
                // virtual, are sent as the two real rows ordered 1 then 2 or 3. Virtual rows never
                // reach MNR.
                if (vFormatDTTabItem.FormatDT.GroupingType == FormatDTGroupType.None || vFormatDTTabItem.FormatDT.GroupingType == FormatDTGroupType.UnGroup)
                    vFormatDTTabItem.FormatDT.Items.ToList().ForEach(p => products.Add(p));
                else
                    vFormatDTTabItem.FormatDT.GroupItems.Where(p => !p.IsVirtual).OrderBy(p => p.Position).ToList().ForEach(p => products.Add(p));

                docID = vFormatDTTabItem.FormatDT.ID;
                // FormatDT itself implements IRegime, so the document and the regime are the same
                // object.
                docRegime = vFormatDTTabItem.FormatDT;
                docNumber = vFormatDTTabItem.FormatDT.DocHeader.NumberView;
                // DT and FS expense tabs produce the same caption prefix, so the caption alone
                // does not tell which tab opened MNR.
                header = string.Format("Спецификация для ДТ: {0}", vFormatDTTabItem.FormatDT.DocHeader.NumberView);
                docDate = vFormatDTTabItem.VFormatDTDocument.Document.DocHeader.EventDate.Date;
            }
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                var vfsTabItem = (VFSExpenseTabItem)tabs.SelectedItem;

                // The grouping check matches the DT branch but reads GroupingType from
                // FSExpense.FormatDt.
                if (vfsTabItem.FSExpense.FormatDt.GroupingType == FormatDTGroupType.None || vfsTabItem.FSExpense.FormatDt.GroupingType == FormatDTGroupType.UnGroup)
                    vfsTabItem.FSExpense.FormatDt.Items.ToList().ForEach(p => products.Add(p));
                else
                    vfsTabItem.FSExpense.FormatDt.GroupItems.Where(p => !p.IsVirtual).OrderBy(p => p.Position).ToList().ForEach(p => products.Add(p));

                docID = vfsTabItem.FSExpense.FormatDt.ID;
                docRegime = vfsTabItem.FSExpense.FormatDt;
                docNumber = vfsTabItem.FSExpense.FormatDt.DocHeader.NumberView;
                header = string.Format("Спецификация для ДТ: {0}", vfsTabItem.FSExpense.FormatDt.DocHeader.NumberView);
                // The date here comes from VFormatDT's document header rather than from
                // FSExpense.FormatDt.DocHeader.
                docDate = vfsTabItem.VFormatDT.Document.DocHeader.EventDate.Date;
            }
            else
                throw new Exception("Неопределен тип вкладки");

            MNRStarter.OpenMNR(WindowHelper.GetWindow(this), products, docID, header, docDate, docRegime, docNumber);
        }

        /// <summary>
        /// Opens the PDR report for any of six document tabs. It first checks, under a wait cursor,
        /// whether every product matches the catalog, and warns the user when one does not.
        /// </summary>
        private void bPDR_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            Guid docID;
            string header, docNumber;
            // Every branch puts the document's header here, and the catalog check and the report
            // both receive that header.
            DocHeader doc;

            if (tabs.SelectedItem is VSpecificationTabItem)
            {
                var vSpecTabItem = (VSpecificationTabItem)tabs.SelectedItem;
                doc = vSpecTabItem.Specification.DocHeader;
                docID = vSpecTabItem.Specification.ID;
                docNumber = vSpecTabItem.Specification.DocHeader.NumberView;
                header = string.Format("Базовая спецификация: {0}", vSpecTabItem.Specification.DocHeader.NumberView);
            }
            else if (tabs.SelectedItem is VFormatDTTabItem)
            {
                var vFormatDTTabItem = (VFormatDTTabItem)tabs.SelectedItem;
                doc = vFormatDTTabItem.FormatDT.DocHeader;
                docID = vFormatDTTabItem.FormatDT.ID;
                docNumber = vFormatDTTabItem.FormatDT.DocHeader.NumberView;
                header = string.Format("Спецификация для ДТ: {0}", vFormatDTTabItem.FormatDT.DocHeader.NumberView);
            }
            else if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                var vGoodsTSTabItem = (VGoodsTSTabItem)tabs.SelectedItem;
                doc = vGoodsTSTabItem.GoodsTS.DocHeader;
                docID = vGoodsTSTabItem.GoodsTS.ID;
                docNumber = vGoodsTSTabItem.GoodsTS.DocHeader.NumberView;
                header = string.Format("Товары Таможенного Союза: {0}", vGoodsTSTabItem.GoodsTS.DocHeader.NumberView);
            }
            else if (tabs.SelectedItem is VNomenclatureTabItem)
            {
                var vNomenclatureTS = (VNomenclatureTabItem)tabs.SelectedItem;
                doc = vNomenclatureTS.Nomenclature.DocHeader;
                docID = vNomenclatureTS.Nomenclature.ID;
                docNumber = vNomenclatureTS.Nomenclature.DocHeader.NumberView;
                header = string.Format("Обработка номенклатуры: {0}", vNomenclatureTS.Nomenclature.DocHeader.NumberView);
            }
            else if (tabs.SelectedItem is VExpressDTTabItem)
            {
                var vExpressDT = (VExpressDTTabItem)tabs.SelectedItem;
                // An express DT has no DocHeader property used here, so Header1 serves as the
                // header, the number and the caption source.
                doc = vExpressDT.ExpressDT.Header1;
                docID = vExpressDT.ExpressDT.ID;
                docNumber = vExpressDT.ExpressDT.Header1.NumberView;
                header = string.Format("Спецификация ДТЭГ: {0}", vExpressDT.ExpressDT.Header1.NumberView);
            }
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                var vFSTabItem = (VFSExpenseTabItem)tabs.SelectedItem;
                doc = vFSTabItem.FSExpense.FormatDt.DocHeader;
                docID = vFSTabItem.FSExpense.FormatDt.ID;
                docNumber = vFSTabItem.FSExpense.FormatDt.DocHeader.NumberView;
                header = string.Format("Спецификация для ДТ: {0}", vFSTabItem.FSExpense.FormatDt.DocHeader.NumberView);
            }
            else
                throw new Exception("Неопределен тип вкладки");

            // The host window is looked up once and used as the warning's owner. OpenPDR looks it
            // up again.
            var window = WindowHelper.GetWindow(this);

            // EndWaitCursor sits in the finally block so the cursor is restored even when the
            // catalog check throws. In that case the exception propagates and res is never
            // examined.
            BeginWaitCursor();
            bool res = false;

            try
            {
                // res stays false unless this call returns true, so a completed check that reports
                // a mismatch leads to the warning.
                res = Context.GetProductCatalogContext().IsAllProductsMatchesCatalog(doc);
            }
            finally
            {
                EndWaitCursor();
            }

            if (!res)
            {
                // The nested initializer sets Text on the window's existing tbMessage element
                // instead of creating a new one.
                var warningWindow = new ProductDocuments.ProductsNotEqualsCatalogsWarningWindow { Owner = window, tbMessage = { Text = "Не все товары из спецификации занесены в номенклатурный справочник. Эти товары не будут отображаться в отчете." } };

                // Only a result of false cancels. Any other dialog result continues to the report,
                // where the unmatched products are left out.
                if (warningWindow.ShowDialog() == false)
                    return;
            }

            // The report always receives today's date, whatever the document's event date is.
            PDRStarter.OpenPDR(WindowHelper.GetWindow(this), doc, docID, header, DateTime.Today, docNumber);
        }

        /// <summary>
        /// Opens Payments with the document's products, currency, date and the parameter types
        /// whose columns the user can see. A specification sends no currency and an empty parameter
        /// list. A DT or FS expense tab fills the list from the product grid's visible columns and
        /// the document's add-expense flags.
        /// </summary>
        private void bPayments_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            var products = new List<IPaymentProduct>();
            Guid docID;
            IRegime docRegime;
            string header, docNumber;
            Currency currency;
            // Today is only a default. Every branch that does not throw overwrites it with the
            // document's EventDate.
            DateTime dateEvent = DateTime.Today;
            // The list is sent empty for a specification tab.
            List<ParameterType> visibleRequiredParameters = new List<ParameterType>();

            VSpecificationTabItem specTabItem = tabs.SelectedItem as VSpecificationTabItem;
            // diff ends up holding the source document, either the Specification or the FormatDt.
            // It is passed untyped as the last argument to OpenPayments.
            object diff = null;
            if (specTabItem != null)
            {
                VSpecificationTabItem vSpecTabItem = specTabItem;
                diff = vSpecTabItem.Specification;

                vSpecTabItem.Specification.Items.ToList().ForEach(p => products.Add(p));
                docID = vSpecTabItem.Specification.ID;
                docRegime = vSpecTabItem.Specification;
                docNumber = vSpecTabItem.Specification.DocHeader.NumberView;
                header = string.Format("Базовая спецификация: {0}", vSpecTabItem.Specification.DocHeader.NumberView);
                // A specification supplies no currency, so null is passed.
                currency = null;
                // The full EventDate is kept, including its time.
                dateEvent = vSpecTabItem.VSpecificationDocument.Document.DocHeader.EventDate;
            }
            else
            {
                // Both variables stay null when the tab is neither a DT nor an FS expense tab. The
                // guard below then fails and the handler throws.
                VProductsEditor productsEditor = null;
                FormatDt formatDt = null;
                if (tabs.SelectedItem is VFormatDTTabItem)
                {
                    formatDt = ((VFormatDTTabItem)tabs.SelectedItem).FormatDT;
                    diff = formatDt;
                    productsEditor = ((VFormatDTTabItem)tabs.SelectedItem).VFormatDTDocument.vDTProductsEditor;
                }
                else if (tabs.SelectedItem is VFSExpenseTabItem)
                {
                    formatDt = ((VFSExpenseTabItem)tabs.SelectedItem).FSExpense.FormatDt;
                    diff = formatDt;
                    productsEditor = ((VFSExpenseTabItem)tabs.SelectedItem).VFormatDT.vDTProductsEditor;
                }

                if (productsEditor != null && formatDt != null)
                {
                    // A column counts only when it is visible and tagged. Any non-null Tag must be
                    // a GridColumnTagObject, because the direct cast throws otherwise. Each type
                    // is checked once, so the list has no duplicates and keeps the order of these
                    // checks. For example, visible duty and VAT columns plus VisibleAddExpenses3
                    // give the list DutyProduct, AddedValueTaxProduct, AddExpenses3.
                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.InvoicePaymentProduct))
                        visibleRequiredParameters.Add(ParameterType.InvoicePaymentProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.FreightRateProduct))
                        visibleRequiredParameters.Add(ParameterType.FreightRateProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.DutyProduct))
                        visibleRequiredParameters.Add(ParameterType.DutyProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.ExciseAmount))
                        visibleRequiredParameters.Add(ParameterType.ExciseAmount);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.AddedValueTaxProduct))
                        visibleRequiredParameters.Add(ParameterType.AddedValueTaxProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.BrokerageFeeCurrencyProduct))
                        visibleRequiredParameters.Add(ParameterType.BrokerageFeeCurrencyProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.CommissioningWithCurrencyProduct))
                        visibleRequiredParameters.Add(ParameterType.CommissioningWithCurrencyProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.WarehouseServicesPaymentProduct))
                        visibleRequiredParameters.Add(ParameterType.WarehouseServicesPaymentProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.CommissionCostProduct))
                        visibleRequiredParameters.Add(ParameterType.CommissionCostProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.AmountTradeFee))
                        visibleRequiredParameters.Add(ParameterType.AmountTradeFee);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.ProductCustomsFee))
                        visibleRequiredParameters.Add(ParameterType.ProductCustomsFee);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.CustomsFeesProduct))
                        visibleRequiredParameters.Add(ParameterType.CustomsFeesProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.ConsularCostProduct))
                        visibleRequiredParameters.Add(ParameterType.ConsularCostProduct);

                    if (productsEditor.grid.Columns.Any(a => a.Visible && a.Tag != null && ((GridColumnTagObject)a.Tag).ParameterType == ParameterType.AdvancePaymentDutyAmountProduct))
                        visibleRequiredParameters.Add(ParameterType.AdvancePaymentDutyAmountProduct);

                    // The ten additional-expense slots are decided by flags on the FormatDt, not
                    // by grid columns. They are always appended after the grid-based types.
                    if (formatDt.VisibleAddExpenses1)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses1);

                    if (formatDt.VisibleAddExpenses2)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses2);

                    if (formatDt.VisibleAddExpenses3)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses3);

                    if (formatDt.VisibleAddExpenses4)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses4);

                    if (formatDt.VisibleAddExpenses5)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses5);

                    if (formatDt.VisibleAddExpenses6)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses6);

                    if (formatDt.VisibleAddExpenses7)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses7);

                    if (formatDt.VisibleAddExpenses8)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses8);

                    if (formatDt.VisibleAddExpenses9)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses9);

                    if (formatDt.VisibleAddExpenses10)
                        visibleRequiredParameters.Add(ParameterType.AddExpenses10);

                    // With no grouping, or grouping by frequency of use, the flat item list is
                    // sent. Otherwise grouped items are sent, ordered by Position, without the
                    // virtual group rows, as in bMNR_ItemClick.
                    if (formatDt.GroupingType == FormatDTGroupType.None || formatDt.GroupingType == FormatDTGroupType.UnGroup)                    
                        formatDt.Items.ToList().ForEach(p => products.Add(p));
                    else
                        formatDt.GroupItems.Where(p => !p.IsVirtual).OrderBy(p => p.Position).ToList().ForEach(p => products.Add(p));

                    // The ID, regime, number and caption all come from the same FormatDt,
                    // whichever of the two tab types supplied it.
                    docID = formatDt.ID;
                    docRegime = formatDt;
                    docNumber = formatDt.DocHeader.NumberView;
                    header = string.Format("Спецификация для ДТ: {0}", formatDt.DocHeader.NumberView);
                    // The currency comes from the document's invoice-cost currency binding, and it
                    // is null only in the specification branch.
                    currency = formatDt.InvCostCurrencyBind;
                    dateEvent = formatDt.DocHeader.EventDate;
                }
                else
                {
                    // This is reached only when no FormatDt and product editor were found, meaning
                    // the selected tab is neither a specification, DT nor FS expense tab.
                    throw new Exception("Неопределен тип вкладки!");
                }
            }

            // Both branches end here. visibleRequiredParameters is passed as built, and it is
            // empty for a specification.
            PaymentStarter.OpenPayments(WindowHelper.GetWindow(this), products, currency, docID, header, dateEvent, docRegime, docNumber, visibleRequiredParameters, diff);
        }
    }
}
