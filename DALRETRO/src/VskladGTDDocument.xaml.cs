using DevExpress.Data;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.CommonControls;
using DALRETRO.Controls;
using DALRETRO.Converters;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Helpers;
using DALRETRO.Vsklad;
using DALRETRO.Info;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VskladGTDDocument.xaml
    /// </summary>
    public partial class VskladGTDDocument : UserControl
    {
        /// <summary>
        /// Host ribbon. This control sets its buttons' enabled state, glyph and caption, and asks
        /// it to refresh the error and product counters.
        /// </summary>
        private readonly VRibbon vRibbon;
        private InvoiceCostNatCalculator invoiceCostNatCalculator;
        private SumValidator sumValidator;
        private PaymentsValidator paymentsValidator;
        public ErrorsCounter errorsCounter;
        private IsCalculatedPaymentsTracker isCalculatedPaymentsTracker;
        /// <summary>
        /// Started in OpenDocument, where the payments grid is bound to its Payments list, and
        /// stopped in CloseDocument.
        /// </summary>
        public GBCalc gbCalc;
        private OSChecker osChecker;
        private StatusDocumentCalculator statusDocumentCalculator;
        /// <summary>
        /// Created once per control, not per document. DoBinding in OpenDocument and DoBinding's
        /// undo in CloseDocument attach it to each opened document, and AllocatePayments brackets
        /// reallocation with its Begin/EndDataUpdate.
        /// </summary>
        private TotalCustomsCostCalculator totalCustomsCostCalculator = new TotalCustomsCostCalculator();
        private CostCalcDocumentStatus docStatus;

        private Product mainProduct; // Данные-заглушка для отображения и редактирования одного из свойств распределения платежей сразу для всех товаров

        /// <summary>
        /// Set while SetPaymentsAllocationForAllProducts copies values to products, so
        /// p_PropertyChanged does not rebuild mainProduct from half-updated products.
        /// </summary>
        private bool lockRefreshPaymentsAllocationForAllProducts = false;
        /// <summary>
        /// Set while RefreshPaymentsAllocationForAllProducts writes mainProduct, so those writes
        /// are not copied back to every product.
        /// </summary>
        private bool lockSetPaymentsAllocationForAllProducts = false;

        private Document document;

        /// <summary>
        /// Changed only by ExpandClick, so it reflects the last toggle rather than the nodes' real
        /// state.
        /// </summary>
        private bool isExpanded = false;
        private readonly BitmapImage imgExpand;
        private readonly BitmapImage imgCollapsed;

        private bool isReadOnly;

        public VskladGTDDocument(VRibbon vRibbon)
        {
            // The templates panel starts hidden. Both glyphs are loaded once here, so
            // RefreshExpandButton only swaps references.
            InitializeComponent();
            this.vRibbon = vRibbon;
            this.layoutManager.DockController.Hide(this.panelTemplates);
            imgExpand = new BitmapImage(new Uri(@"pack://application:,,,/DALRETRO;component/Images/expand_32x32.png"));
            imgCollapsed = new BitmapImage(new Uri(@"pack://application:,,,/DALRETRO;component/Images/collapse_32x32.png"));
        }

        /// <summary>
        /// Toggles between expanding and collapsing every node, with a wait cursor that the finally
        /// block always clears.
        /// </summary>
        public void ExpandClick()
        {
            vRibbon.BeginWaitCursor();
            try
            {
                if (isExpanded)
                {
                    vProductsTree.view.CollapseAllNodes();
                    isExpanded = false;
                }
                else
                {
                    vProductsTree.view.ExpandAllNodes();
                    isExpanded = true;
                }
                RefreshExpandButton();
            }
            finally
            {
                vRibbon.EndWaitCursor();
            }
        }

        /// <summary>
        /// The button shows the next action. While collapsed it offers the expand glyph and
        /// "Развернуть дерево". While expanded it offers the collapse glyph and "Свернуть дерево".
        /// </summary>
        public void RefreshExpandButton()
        {
            if (!isExpanded)
            {
                vRibbon.bVskladExpand.LargeGlyph = imgExpand;
                vRibbon.bVskladExpand.Content = "Развернуть дерево";
            }
            else
            {
                vRibbon.bVskladExpand.LargeGlyph = imgCollapsed;
                vRibbon.bVskladExpand.Content = "Свернуть дерево";
            }
        }

        public Document Document { get { return document; } }

        private void vProductsTree_FocusedRowChanged(object sender, EventArgs e)
        {
            RefreshSelectedProductAllocationAlgorithm();
        }

        /// <summary>
        /// Maps the focused tree row to its DT product through VskladContext.GetDTProduct and loads
        /// that product into the selected-product editor. Does nothing when no row is focused. It
        /// reads mainProduct, so it only works after OpenDocument has created it.
        /// </summary>
        private void RefreshSelectedProductAllocationAlgorithm()
        {
            Product focusedProduct = vProductsTree.FocusedProduct;
            if (focusedProduct != null)
            {
                Product dtProduct = VskladContext.GetDTProduct(document.Products, focusedProduct);
                RefreshTemplatesEditorSelectedProduct();
                vTemplatesEditorSelectedProduct.SetData(dtProduct.ProductTitle, dtProduct);
            }
        }

        /// <summary>
        /// When the shared sbor algorithm of all products is Brutto, the selected product's sbor
        /// choice is disabled. Any other value, None included, enables it.
        /// </summary>
        private void RefreshTemplatesEditorSelectedProduct()
        {
            if (mainProduct.PaymentSborAllocationAlgorithm == AllocationAlgorithm.Brutto)
            {
                vTemplatesEditorSelectedProduct.SetEnabledSbor(false);
                vTemplatesEditorSelectedProduct.RefreshSborAlgorithms(true);
            }
            else
            {
                vTemplatesEditorSelectedProduct.SetEnabledSbor(true);
                vTemplatesEditorSelectedProduct.RefreshSborAlgorithms(false);
            }
        }

        /// <summary>
        /// Copies the one allocation property named by propertyName from mainProduct to each
        /// Specification and DT product. A name that matches no case copies nothing. The lock
        /// matters here. After the first product changes, the products no longer agree, and without
        /// the lock the refresh would reset mainProduct to None before the rest were copied.
        /// </summary>
        private void SetPaymentsAllocationForAllProducts(string propertyName)
        {
            lockRefreshPaymentsAllocationForAllProducts = true;
            try
            {
                // ToList takes a snapshot. Products of other types keep their own algorithms.
                foreach (Product dtProduct in document.Products.Where(p => p.ProductType == VskladProductType.SpecificationProduct || p.ProductType == VskladProductType.DTProduct).ToList())
                {
                    switch (propertyName)
                    {
                        case "PaymentSborAllocationAlgorithm":
                        {
                            dtProduct.PaymentSborAllocationAlgorithm = mainProduct.PaymentSborAllocationAlgorithm;
                            break;
                        }
                        case "PaymentDutyAllocationAlgorithm":
                        {
                            dtProduct.PaymentDutyAllocationAlgorithm = mainProduct.PaymentDutyAllocationAlgorithm;
                            break;
                        }
                        case "PaymentExciseAllocationAlgorithm":
                        {
                            dtProduct.PaymentExciseAllocationAlgorithm = mainProduct.PaymentExciseAllocationAlgorithm;
                            break;
                        }
                        case "PaymentNDSAllocationAlgorithm":
                        {
                            dtProduct.PaymentNDSAllocationAlgorithm = mainProduct.PaymentNDSAllocationAlgorithm;
                            break;
                        }
                        case "PaymentSafeDutyAllocationAlgorithm":
                        {
                            dtProduct.PaymentSafeDutyAllocationAlgorithm = mainProduct.PaymentSafeDutyAllocationAlgorithm;
                            break;
                        }
                        case "PaymentAntidempingAllocationAlgoritm":
                        {
                            dtProduct.PaymentAntidempingAllocationAlgoritm = mainProduct.PaymentAntidempingAllocationAlgoritm;
                            break;
                        }
                        case "PaymentSpecialAllocationAlgorithm":
                        {
                            dtProduct.PaymentSpecialAllocationAlgorithm = mainProduct.PaymentSpecialAllocationAlgorithm;
                            break;
                        }
                        case "CustomsCostAllocationAlgorithm":
                        {
                            dtProduct.CustomsCostAllocationAlgorithm = mainProduct.CustomsCostAllocationAlgorithm;
                            break;
                        }
                    }
                }
            }
            finally
            {
                lockRefreshPaymentsAllocationForAllProducts = false;
            }
        }

        /// <summary>
        /// Attached to every product in OpenDocument. The names here must match the raised property
        /// names exactly, including the spelling of PaymentAntidempingAllocationAlgoritm, or a
        /// product edit will not update mainProduct.
        /// </summary>
        void p_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PaymentSborAllocationAlgorithm"
                || e.PropertyName == "PaymentDutyAllocationAlgorithm"
                || e.PropertyName == "PaymentExciseAllocationAlgorithm"
                || e.PropertyName == "PaymentNDSAllocationAlgorithm"
                || e.PropertyName == "PaymentSafeDutyAllocationAlgorithm"
                || e.PropertyName == "PaymentAntidempingAllocationAlgoritm"
                || e.PropertyName == "PaymentSpecialAllocationAlgorithm"
                || e.PropertyName == "CustomsCostAllocationAlgorithm")
            {
                if (!lockRefreshPaymentsAllocationForAllProducts)
                {
                    RefreshPaymentsAllocationForAllProducts();
                }
            }
            // An invoice cost status change on any product can switch the two ribbon invoice cost
            // buttons on or off.
            if (e.PropertyName == "InvoiceCostStatus")
            {
                CheckInvoiceCostError();
            }
        }

        /// <summary>
        /// Both buttons are enabled only when the license allows CC and at least one product has an
        /// Error invoice cost status. With no document open they stay disabled.
        /// </summary>
        public void CheckInvoiceCostError()
        {
            bool isTrial = !LicContext.LicenseData.IsAllowCC;
            bool isHasInvoiceError = document != null && document.Products.Any(p => p.InvoiceCostStatus == VskladParameterStatus.Error);
            vRibbon.bVskladInvoiceCostDT.IsEnabled = !isTrial & isHasInvoiceError;
            vRibbon.bVskladInvoiceCostSpec.IsEnabled = !isTrial & isHasInvoiceError;
        }

        private void RefreshPaymentsAllocationForAllProducts()
        {
            // mainProduct raises PropertyChanged for each assignment below. The lock makes
            // paymentsAllocationForAllProducts_PropertyChanged ignore those events.
            lockSetPaymentsAllocationForAllProducts = true;
            try
            {
                var dtProducts = document.Products.Where(p => p.ProductType == VskladProductType.SpecificationProduct || p.ProductType == VskladProductType.DTProduct).ToList();
                // For each payment kind, mainProduct gets the common value only when all Spec and
                // DT products agree; if they differ, or there are none, it shows
                // AllocationAlgorithm.None. Example: three products with ByWeight, ByWeight
                // and another method give Undefined.
                mainProduct.PaymentSborAllocationAlgorithm = dtProducts.Count > 0 && dtProducts.All(p => p.PaymentSborAllocationAlgorithm == dtProducts[0].PaymentSborAllocationAlgorithm) ? dtProducts[0].PaymentSborAllocationAlgorithm : AllocationAlgorithm.None;

                mainProduct.PaymentDutyAllocationAlgorithm = dtProducts.Count > 0 && dtProducts.All(p => p.PaymentDutyAllocationAlgorithm == dtProducts[0].PaymentDutyAllocationAlgorithm) ? dtProducts[0].PaymentDutyAllocationAlgorithm : AllocationAlgorithm.None;

                mainProduct.PaymentExciseAllocationAlgorithm = dtProducts.Count > 0 && dtProducts.All(p => p.PaymentExciseAllocationAlgorithm == dtProducts[0].PaymentExciseAllocationAlgorithm) ? dtProducts[0].PaymentExciseAllocationAlgorithm : AllocationAlgorithm.None;

                mainProduct.PaymentNDSAllocationAlgorithm = dtProducts.Count > 0 && dtProducts.All(p => p.PaymentNDSAllocationAlgorithm == dtProducts[0].PaymentNDSAllocationAlgorithm) ? dtProducts[0].PaymentNDSAllocationAlgorithm : AllocationAlgorithm.None;

                mainProduct.PaymentSafeDutyAllocationAlgorithm = dtProducts.Count > 0 && dtProducts.All(p => p.PaymentSafeDutyAllocationAlgorithm == dtProducts[0].PaymentSafeDutyAllocationAlgorithm) ? dtProducts[0].PaymentSafeDutyAllocationAlgorithm : AllocationAlgorithm.None;

                mainProduct.PaymentAntidempingAllocationAlgoritm = dtProducts.Count > 0 && dtProducts.All(p => p.PaymentAntidempingAllocationAlgoritm == dtProducts[0].PaymentAntidempingAllocationAlgoritm) ? dtProducts[0].PaymentAntidempingAllocationAlgoritm : AllocationAlgorithm.None;

                mainProduct.PaymentSpecialAllocationAlgorithm = dtProducts.Count > 0 && dtProducts.All(p => p.PaymentSpecialAllocationAlgorithm == dtProducts[0].PaymentSpecialAllocationAlgorithm) ? dtProducts[0].PaymentSpecialAllocationAlgorithm : AllocationAlgorithm.None;

                mainProduct.CustomsCostAllocationAlgorithm = dtProducts.Count > 0 && dtProducts.All(p => p.CustomsCostAllocationAlgorithm == dtProducts[0].CustomsCostAllocationAlgorithm) ? dtProducts[0].CustomsCostAllocationAlgorithm : AllocationAlgorithm.None;
            }
            finally
            {
                lockSetPaymentsAllocationForAllProducts = false;
            }
        }

        /// <summary>
        /// Handles edits made in the all-products editor, which writes to mainProduct.
        /// </summary>
        void paymentsAllocationForAllProducts_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!lockSetPaymentsAllocationForAllProducts)
            {
                // The sbor algorithm may have moved to or from Brutto, so the selected-product
                // editor's sbor state is updated before the value is copied to the products.
                RefreshTemplatesEditorSelectedProduct();
                SetPaymentsAllocationForAllProducts(e.PropertyName);
            }
        }

        /// <summary>
        /// The rounding button is the only caller here that asks for the choice of allocation mode.
        /// </summary>
        private void bRoundSum_Click(object sender, RoutedEventArgs e)
        {
            AllocatePayments(true, true);
        }

        /// <summary>
        /// Traces: (true, false) shows the dialog with the mode hidden and uses Approximated if
        /// confirmed. (true, true) shows the mode, starting at Exact, and uses whatever the user
        /// picks. (false, false) skips the dialog and uses Approximated.
        /// </summary>
        public void AllocatePayments(bool needRequest = true, bool isCheckRounded = false)
        {
            bool hasRounded = false;
            if (isCheckRounded)
            {
                hasRounded = true;
            }

            AllocateDiffMode allocateDiffMode = AllocateDiffMode.Approximated;


            if (needRequest || hasRounded)
            {

                AllocateDiffWindow w = new AllocateDiffWindow();
                w.Owner = this.GetWindow();
                w.IsVisibleAllocateDiffMode = hasRounded;
                w.AllocateDiffMode = AllocateDiffMode.Exact;
                // A false result ends the method before any product data is touched.
                if (w.ShowDialog() == false)
                {
                    return;
                }
                allocateDiffMode = hasRounded ? w.AllocateDiffMode : AllocateDiffMode.Approximated;
            }

            // Tree redraws are batched, and the validators and counter are switched off, so they
            // do not react to each product change made during reallocation.
            vProductsTree.TreeListControl.BeginDataUpdate();
            this.paymentsValidator.IsEnabled = false;
            this.errorsCounter.IsEnabled = false;
            this.sumValidator.IsEnabled = false;
            this.totalCustomsCostCalculator.BeginDataUpdate();
            try
            {
                VskladContext.AllocatePayments(this.document, allocateDiffMode);
            }
            finally
            {
                this.totalCustomsCostCalculator.EndDataUpdate();
                this.paymentsValidator.IsEnabled = true;
                this.paymentsValidator.Validate();
                this.sumValidator.IsEnabled = true;
                this.sumValidator.Validate();
                this.errorsCounter.IsEnabled = true;
                this.errorsCounter.Calc();
                vProductsTree.TreeListControl.EndDataUpdate();
            }



            // The result window shows an error when any errors remain. Otherwise it shows a
            // warning that lists which of quantity, unit code and unit name carry Warning
            // statuses, or OK when none do. For example, quantity plus unit name gives "Есть
            // разница в количестве, наименовании ед. изм. товаров."
            AllocateDiffResultWindow w2 = new AllocateDiffResultWindow();
            w2.Owner = this.GetWindow();
            if (this.errorsCounter.ErrorsCount == 0)
            {
                Metrics.Inc("cost_allocate_payments_successfully");
                List<string> diffMessage = new List<string>();
                if (this.document.Products.Any(x => x.GoodsQuantityStatus == VskladParameterStatus.Warning))
                {
                    diffMessage.Add("количестве");
                }
                if (this.document.Products.Any(x => x.UnitQualifierCodeStatus == VskladParameterStatus.Warning))
                {
                    diffMessage.Add("коде ед. изм.");
                }
                if (this.document.Products.Any(x => x.UnitQualifierNameStatus == VskladParameterStatus.Warning))
                {
                    diffMessage.Add("наименовании ед. изм.");
                }
                if (diffMessage.Count > 0)
                {
                    w2.WarningDetails = "Есть разница в " + string.Join(", ", diffMessage) + " товаров.";
                    w2.SetWarning();
                }
                else
                {
                    w2.SetOk();
                }
            }
            else
            {
                Metrics.Inc("cost_allocate_payments_invorrect");
                w2.SetError();
            }
            w2.ShowDialog();
        }

        /// <summary>
        /// Each step is guarded or works on objects that always exist, so this can be called before
        /// any document was opened.
        /// </summary>
        public void CloseDocument()
        {
            if (document != null)
            {
                document.PropertyChanged -= this.Document_PropertyChanged;
            }
            totalCustomsCostCalculator.DoUnbinding();
            if (this.gbCalc != null)
            {
                this.gbCalc.StopAvtoCalc();
            }
            if (this.statusDocumentCalculator != null)
            {
                this.statusDocumentCalculator.Free();
            }
        }

        /// <summary>
        /// Order matters. The checkers run before the error counter counts. mainProduct is created
        /// before anything that reads it. The editor's reallocation handler is attached only after
        /// all data is loaded.
        /// </summary>
        public void OpenDocument(Document document)
        {
            this.document = document;
            // Trial here means the document's BIN differs from the licensed one. This is separate
            // from the IsAllowCC test in CheckInvoiceCostError.
            bool isTrial = this.document.BIN != LicContext.LicenseData.BIN;
            this.docStatus = this.document.DocumentStatus;

            this.osChecker = new OSChecker(document);

            this.statusDocumentCalculator = new StatusDocumentCalculator(document);
            // The subscription comes before CalcStatusName, so the first status name already
            // reaches tbDocumentStatus.
            this.statusDocumentCalculator.PropertyChanged += this.StatusDocumentCalculator_PropertyChanged;
            this.statusDocumentCalculator.CalcStatusName();

            VskladContext.ValidateExistsInvoiceProducts(document);

            this.invoiceCostNatCalculator = new InvoiceCostNatCalculator(document);
            // This first Calc runs before the Begin/End handlers are attached, and before the tree
            // has data, so it does not bracket tree updates.
            this.invoiceCostNatCalculator.Calc();
            this.invoiceCostNatCalculator.BeginCalc += invoiceCostNatCalculator_BeginCalc;
            this.invoiceCostNatCalculator.EndCalc += invoiceCostNatCalculator_EndCalc;


            // Each checker validates once at open, so the error counter below starts from current
            // statuses.
            this.sumValidator = new SumValidator(document.Products);
            this.sumValidator.Validate();

            this.paymentsValidator = new PaymentsValidator(document);
            this.paymentsValidator.Validate();

            this.errorsCounter = new ErrorsCounter(document);
            this.errorsCounter.PropertyChanged += this.errorsCounter_PropertyChanged;
            this.errorsCounter.Calc();
            this.RefreshCountErrors();

            this.isCalculatedPaymentsTracker = new IsCalculatedPaymentsTracker(document);


            this.gbCalc = new GBCalc(document);
            this.gbCalc.StartAvtoCalc();
            this.gridPayments.ItemsSource = gbCalc.Payments;


            this.gridG44Docs.ItemsSource = document.G44DocList;
            this.vProductsTree.VskladGTDDocument = this;
            this.vProductsTree.SetData(document);
            this.mainProduct = new Product();
            // Detached while the editor and mainProduct are filled and reattached at the end. The
            // removal first also keeps a second OpenDocument from attaching the handler twice.
            this.vTemplatesEditorAllProducts.NeedReallocate -= this.vTemplatesEditorAllProducts_NeedReallocate;
            this.vTemplatesEditorAllProducts.SetData("Все товары", this.mainProduct);
            // This is attached before the sync at the end, but the lock in
            // RefreshPaymentsAllocationForAllProducts keeps that sync from being copied back to
            // the products.
            this.mainProduct.PropertyChanged += this.paymentsAllocationForAllProducts_PropertyChanged;
            // Must follow the creation of mainProduct, because the sbor check reads it.
            RefreshSelectedProductAllocationAlgorithm();
            foreach (Product item in document.Products)
            {
                item.PropertyChanged += this.p_PropertyChanged;
            }
            // The first sync of mainProduct from the products, so the all-products editor starts
            // with the shared values.
            this.RefreshPaymentsAllocationForAllProducts();
            this.RefreshStatusCountProducts();

            vTemplatesEditorAllProducts.NeedReallocate += vTemplatesEditorAllProducts_NeedReallocate;

            tbSpecificationNumber.Text = document.SpecificationNumber;
            // Dates are shown as dd.MM.yyyy, and a missing date leaves the box empty.
            tbSpecificationDate.Text = document.SpecificationDate.HasValue ? document.SpecificationDate.Value.ToString("dd.MM.yyyy") : "";
            // Line breaks become spaces, so a multi-line comment fits the single-line box.
            tbCommentDT.Text = document.DTComment != null ? document.DTComment.Replace("\r", " ").Replace("\n", " ") : "";
            tbExectionDate.Text = document.ExecutionDate.HasValue ? document.ExecutionDate.Value.ToString("dd.MM.yyyy") : "";
            // Joins procedure and mode with a dash, so procedure 40 and mode 00 show as 40-00.
            tbRegime.Text = string.Format("{0}-{1}", document.CustomsProcedure, document.CustomsModeCode);
            tbCurrencyCode.Text = document.ContractCurrencyCode;
            tbTotalCustCost.Text = document.TotalCustCost.HasValue ? document.TotalCustCost.Value.ToString() : "";
            tbGtdRegistryNumber.Text = document.GtdRegistryNumberStringValue;
            tbGtdRegistryNumber.ToolTip = document.GtdRegistryNumberStringValue;

            // Up to four decimals without trailing zeros: 92.123456 shows as 92.1235 and 92.5 as
            // 92.5.
            tbRateDT.Text = document.RateDT.HasValue ? document.RateDT.Value.ToString("0.####") : "";

            // Only "1" and "0" map to a label. Any other value, null included, shows blank.
            if (document.WtoSign == "1")
            {
                tbWtoSign.Text = "ВТО";
            }
            else if (document.WtoSign == "0")
            {
                tbWtoSign.Text = "ЕТТ";
            }
            else
            {
                tbWtoSign.Text = "";
            }

            eConsignor.Text = document.Consignor;
            eConsignee.Text = document.Consignee;
            eG26.Text = document.G26;

            // Two-way, so edits in the box are written back to the document's
            // ContractCurrencyRate.
            eCurrencyRate.SetBinding(VNumericEdit.NumericValueProperty, new Binding("ContractCurrencyRate") { Source = document, Mode = BindingMode.TwoWay });

            Binding b = new Binding("DocumentStatus") { Source = document, Mode = BindingMode.OneWay, Converter = new DocumentStatusToBrushConverter() };
            this.tbDocumentStatus.SetBinding(TextBlock.ForegroundProperty, b);

            RefreshAddExpensesButton();

            this.layoutManager.Visibility = Visibility.Visible;

            CheckInvoiceCostError();

            // Reset after all setup steps, so the document counts as unchanged right after
            // opening.
            document.IsChanged = false;

            eCurrencyRate.IsEnabled = !isTrial;
            bRoundSum.IsEnabled = !isTrial;

            document.PropertyChanged += this.Document_PropertyChanged;

            totalCustomsCostCalculator.DoBinding(document);
            vProductsTree.tree.FilterString = "";
            vProductsTree.tree.View.AllowEditing = !isTrial;
            // Only for document type 1 on a licensed document. It warns about missing source
            // prices, offers allocation when payments are not yet calculated, and expands the tree
            // if anything is flagged.
            if (document.DocumentType == 1 && !isTrial)
            {
                if (!document.InvoiceExists) {
                    MessageBox.Show(this.GetWindow(), "Данный отчет сформирован из декларации, в которой отсутствуют данные об исходной цене для некоторых товаров.\r\n" +
                       "Для корректного распределения платежей, эти данные необходимо внести вручную.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                if (!document.IsCalculatedPayments)
                {
                    AllocatePayments(true);
                }

                if (errorsCounter.ErrorsCount > 0 || errorsCounter.WarningCount > 0)
                {
                    // Queued at ApplicationIdle, so the tree expands after the pending loading
                    // work. isExpanded is checked when the queued action runs, not when it is
                    // queued.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => 
                    {
                        if (!isExpanded)
                        {
                            this.ExpandClick();
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Read-only mode affects only the currency rate box in this control.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
                eCurrencyRate.IsReadOnly = this.isReadOnly;
            }
        }

        /// <summary>
        /// Only StatusName changes reach the UI, and only while a status calculator exists.
        /// </summary>
        private void StatusDocumentCalculator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (statusDocumentCalculator != null && e.PropertyName == "StatusName")
            {
                tbDocumentStatus.Text = this.statusDocumentCalculator.StatusName;
            }
        }


        /// <summary>
        /// Batches tree updates for the whole of each later recalculation run.
        /// </summary>
        private void invoiceCostNatCalculator_BeginCalc(object sender, EventArgs e)
        {
            this.vProductsTree.TreeListControl.BeginDataUpdate();
        }

        private void invoiceCostNatCalculator_EndCalc(object sender, EventArgs e)
        {
            this.vProductsTree.TreeListControl.EndDataUpdate();
        }

        /// <summary>
        /// Other counter properties are ignored. Only the two counts are shown in the ribbon.
        /// </summary>
        private void errorsCounter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ErrorsCount" || e.PropertyName == "WarningCount")
            {
                this.RefreshCountErrors();
            }
        }

        private void RefreshCountErrors()
        {
            this.vRibbon.RefreshVskladCountErrors();
        }

        /// <summary>
        /// Reallocation requested by the all-products editor shows the confirm dialog with the mode
        /// hidden, so it always uses Approximated.
        /// </summary>
        private void vTemplatesEditorAllProducts_NeedReallocate(object sender, EventArgs e)
        {
            AllocatePayments(true);
        }


        private void RefreshStatusCountProducts()
        {
            this.vRibbon.RefreshVskladCountProducts();
        }


        /// <summary>
        /// Enabled state comes from VskladContext.AllowAddAdditionalExpenses for the current
        /// document.
        /// </summary>
        public void RefreshAddExpensesButton()
        {
            vRibbon.bVskladAddAdditionalExpenses.IsEnabled = VskladContext.AllowAddAdditionalExpenses(document);
        }

        /// <summary>
        /// Only TotalCustCost is mirrored after opening, using the same formatting as OpenDocument.
        /// </summary>
        private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TotalCustCost")
            {
                tbTotalCustCost.Text = document.TotalCustCost.HasValue ? document.TotalCustCost.Value.ToString() : "";
            }
        }



        private void eCurrencyRate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        /// <summary>
        /// Returns false only when errors exist and the user answers No. With no document opened
        /// yet the counter is null and this returns true.
        /// </summary>
        public bool ValidateMessageErrors()
        {
            if (errorsCounter != null && errorsCounter.ErrorsCount > 0)
            {
                if (MessageBox.Show(this.GetWindow(), "В табличной части содержатся ошибки. Это может привести к некорректной передаче данных в учетные системы. Продолжить?"
                    , "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Asks only when the document's payments are flagged as not calculated. Returns false when
        /// the user declines. It reads document, so a document must be open.
        /// </summary>
        public bool ValidatePayments()
        {
            if (!document.IsCalculatedPayments)
            {
                if (MessageBox.Show(this.GetWindow(), "Были изменены значения, влияющие на распределение платежей.\r\n" +
                        "Для перераспределения платежей, необходимо воспользоваться кнопкой \"Распределить платежи\".\r\n" +
                        "Продолжить?"
                    , "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// WPF can raise Loaded again when the control is re-attached to the tree. Detaching first
        /// limits the splash screen to the first load.
        /// </summary>
        private void VskladGTDDocument_Loaded(object sender, RoutedEventArgs e) {
            this.Loaded -= this.VskladGTDDocument_Loaded;
            DevExpress.Xpf.Core.DXSplashScreen.Show<LoadingSplashScreen>();
        }
    }
}
