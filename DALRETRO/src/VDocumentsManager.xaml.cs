using DevExpress.Xpf.Editors;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Sector.Account;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using static DALRETRO.AppServices.Context;
using System.Windows.Markup;
using System.Windows;
using DevExpress.Xpf.Grid;

namespace DALRETRO
{
    public partial class VDocumentsManager : UserControl
    {
#if false // repeat: the *Documents dependency properties stand in VDocumentsManager.DocumentLists.xaml.cs (the fuller copies, typed ObservableCollection<DocumentInfoView> as RefreshDocumentsManager assigns them, with change callbacks that fill the grids)
        /// <summary>
        /// Each document list below is exposed as a dependency property so the view can bind one
        /// tab to one view model. All of them default to null until a view model is assigned.
        /// </summary>
        public static readonly DependencyProperty SpecificDocumentsProperty = DependencyProperty.Register("SpecificDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments SpecificDocuments
        {
            get { return (VMDocuments)GetValue(SpecificDocumentsProperty); }
            set { SetValue(SpecificDocumentsProperty, value); }
        }
        public static readonly DependencyProperty FormatDTDocumentsProperty = DependencyProperty.Register("FormatDTDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments FormatDTDocuments
        {
            get { return (VMDocuments)GetValue(FormatDTDocumentsProperty); }
            set { SetValue(FormatDTDocumentsProperty, value); }
        }
        public static readonly DependencyProperty GoodsTSDocumentsProperty = DependencyProperty.Register("GoodsTSDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments GoodsTSDocuments
        {
            get { return (VMDocuments)GetValue(GoodsTSDocumentsProperty); }
            set { SetValue(GoodsTSDocumentsProperty, value); }
        }
        public static readonly DependencyProperty NomenclatureDocumentsProperty = DependencyProperty.Register("NomenclatureDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments NomenclatureDocuments
        {
            get { return (VMDocuments)GetValue(NomenclatureDocumentsProperty); }
            set { SetValue(NomenclatureDocumentsProperty, value); }
        }
        public static readonly DependencyProperty ExpressDTDocumentsProperty = DependencyProperty.Register("ExpressDTDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments ExpressDTDocuments
        {
            get { return (VMDocuments)GetValue(ExpressDTDocumentsProperty); }
            set { SetValue(ExpressDTDocumentsProperty, value); }
        }
        public static readonly DependencyProperty PurchaseInvoiceDocumentsProperty = DependencyProperty.Register("PurchaseInvoiceDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments PurchaseInvoiceDocuments
        {
            get { return (VMDocuments)GetValue(PurchaseInvoiceDocumentsProperty); }
            set { SetValue(PurchaseInvoiceDocumentsProperty, value); }
        }
        public static readonly DependencyProperty PurchaseInvoicePTDocumentsProperty = DependencyProperty.Register("PurchaseInvoicePTDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments PurchaseInvoicePTDocuments
        {
            get { return (VMDocuments)GetValue(PurchaseInvoicePTDocumentsProperty); }
            set { SetValue(PurchaseInvoicePTDocumentsProperty, value); }
        }
        public static readonly DependencyProperty ExpenseInvoiceDocumentsProperty = DependencyProperty.Register("ExpenseInvoiceDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments ExpenseInvoiceDocuments
        {
            get { return (VMDocuments)GetValue(ExpenseInvoiceDocumentsProperty); }
            set { SetValue(ExpenseInvoiceDocumentsProperty, value); }
        }
        public static readonly DependencyProperty FSReceiptDocumentsProperty = DependencyProperty.Register("FSReceiptDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments FSReceiptDocuments
        {
            get { return (VMDocuments)GetValue(FSReceiptDocumentsProperty); }
            set { SetValue(FSReceiptDocumentsProperty, value); }
        }
        public static readonly DependencyProperty FSReceipt77DocumentsProperty = DependencyProperty.Register("FSReceipt77Documents", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments FSReceipt77Documents
        {
            get { return (VMDocuments)GetValue(FSReceipt77DocumentsProperty); }
            set { SetValue(FSReceipt77DocumentsProperty, value); }
        }
        public static readonly DependencyProperty FSExpenseDocumentsProperty = DependencyProperty.Register("FSExpenseDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments FSExpenseDocuments
        {
            get { return (VMDocuments)GetValue(FSExpenseDocumentsProperty); }
            set { SetValue(FSExpenseDocumentsProperty, value); }
        }
        public static readonly DependencyProperty CSReceiptDocumentsProperty = DependencyProperty.Register("CSReceiptDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments CSReceiptDocuments
        {
            get { return (VMDocuments)GetValue(CSReceiptDocumentsProperty); }
            set { SetValue(CSReceiptDocumentsProperty, value); }
        }
        public static readonly DependencyProperty CSExpenseDocumentsProperty = DependencyProperty.Register("CSExpenseDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments CSExpenseDocuments
        {
            get { return (VMDocuments)GetValue(CSExpenseDocumentsProperty); }
            set { SetValue(CSExpenseDocumentsProperty, value); }
        }
        public static readonly DependencyProperty AllDocumentsProperty = DependencyProperty.Register("AllDocuments", typeof(VMDocuments), typeof(VDocumentsManager), new PropertyMetadata(default(VMDocuments)));
        public VMDocuments AllDocuments
        {
            get { return (VMDocuments)GetValue(AllDocumentsProperty); }
            set { SetValue(AllDocumentsProperty, value); }
        }
#endif
        public VDocumentsManager()
        {
            InitializeComponent();
            // Licence checks and the default filter state are skipped in the designer, where the
            // application context is not available. The date editors below are still reset and
            // wired in both cases.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                checkEditFilter.IsChecked = true;
                // Without the P1 feature the all-documents and specific tabs are hidden, and the
                // FormatDT tab is selected so a hidden tab is not left as the current one.
                if (!Context.AllowFeature(Feature.BaseSpecification))
                {
                    tabAllDocuments.Visibility = Visibility.Collapsed;
                    tabSpecific.Visibility = Visibility.Collapsed;
                    tabControl.SelectedItem = tabFormatDT;
                }
            }
            // The editors are cleared before their handlers are attached, so this reset does not
            // raise a refresh while the control is still being built. Attaching the handlers first
            // would fire a refresh for every cleared editor.
            eStartDateGoodsTS.EditValue = null;
            eStopDateGoodsTS.EditValue = null;
            eStartDateGoodsTS.EditValueChanged += eStartDate_EditValueChanged;
            eStopDateGoodsTS.EditValueChanged += eStopDate_EditValueChanged;
            eStartDateVskladGTD.EditValue = null;
            eStopDateVskladGTD.EditValue = null;
            eStartDateVskladGTD.EditValueChanged += eStartDateVskladGTD_EditValueChanged;
            eStopDateVskladGTD.EditValueChanged += eStopDateVskladGTD_EditValueChanged;
            eStartDateFormatDT.EditValue = null;
            eStopDateFormatDT.EditValue = null;
            eStartDateFormatDT.EditValueChanged += eStartDateFormatDT_EditValueChanged;
            eStopDateFormatDT.EditValueChanged += eStopDateFormatDT_EditValueChanged;

        }

        public DateTime StartDateFormatDT
        {
            // An empty start editor yields DateTime.MinValue, so the range is open at its lower
            // end; a chosen date is cut to midnight, e.g. 14:30 on a day becomes 00:00 of that
            // day.
            get { return eStartDateFormatDT.EditValue != null ? eStartDateFormatDT.DateTime.Date : DateTime.MinValue; } 
        }
        public DateTime StopDateFormatDT
        {
            // An empty stop editor yields DateTime.MaxValue, leaving the range open at its upper
            // end. A chosen stop date is also cut to midnight, so whether the whole stop day is
            // covered depends on how the filter compares against this value.
            get { return eStopDateFormatDT.EditValue != null ? eStopDateFormatDT.DateTime.Date : DateTime.MaxValue; }   
        }

        /// <summary>
        /// Raises DateFilterFormatDT with a null sender, so subscribers must not rely on the sender
        /// and should read StartDateFormatDT and StopDateFormatDT instead. Nothing happens when
        /// there are no subscribers.
        /// </summary>
        private void RefreshDateFilterFormatDT()
        {
            if (DateFilterFormatDT != null)
                DateFilterFormatDT(null, new EventArgs());            
        }

        /// <summary>
        /// Either FormatDT date changing only raises the date filter event; this tab's list is not
        /// reloaded here, unlike the GoodsTS and VskladGTD tabs.
        /// </summary>
        private void eStartDateFormatDT_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            RefreshDateFilterFormatDT();
        }

        private void eStopDateFormatDT_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            RefreshDateFilterFormatDT();
        }

        /// <summary>
        /// Each change of a VskladGTD date starts a refresh through RefreshVskladGTDBackground, so
        /// editing both dates starts two refreshes.
        /// </summary>
        private void eStartDateVskladGTD_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            RefreshVskladGTDBackground();
        }

        private void eStopDateVskladGTD_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            RefreshVskladGTDBackground();
        }

        /// <summary>
        /// These handlers serve the GoodsTS date editors; each edit of either date reloads the
        /// GoodsTS list once.
        /// </summary>
        private void eStartDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            RefreshGoodsTS();
        }

        private void eStopDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            RefreshGoodsTS();
        }
    }
}
