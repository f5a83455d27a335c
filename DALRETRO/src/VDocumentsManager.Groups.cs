using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Vsklad.DocumentsManager;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure.Logger;

namespace DALRETRO
{
    /// <summary>
    /// The document groups above the tabs, and the GoodsTS list that this control loads itself.
    /// </summary>
    public partial class VDocumentsManager : UserControl
    {
        /// <summary>
        /// Shows the tabs of the checked group only and selects the first of them. The
        /// all-documents and specific tabs stay hidden without the base specification feature.
        /// </summary>
        private void RbGroup_Checked(object sender, RoutedEventArgs e)
        {
            // Checked is raised while InitializeComponent is still building the tabs.
            if (tabControl == null)
                return;

            bool typical = sender == rbTypicalTasks;
            bool stz = sender == rbSTZ;
            bool freeStore = sender == rbFreeStore;
            bool customStore = sender == rbCustomStore;
            bool baseSpecification = System.ComponentModel.DesignerProperties.GetIsInDesignMode(this) || Context.AllowFeature(Feature.BaseSpecification);

            SetTabVisible(tabAllDocuments, typical && baseSpecification);
            SetTabVisible(tabSpecific, typical && baseSpecification);
            SetTabVisible(tabFormatDT, typical);
            SetTabVisible(tabGoodsTS, typical);
            SetTabVisible(tabVskladGTD, typical);
            SetTabVisible(tabNomenclatures, typical);
            SetTabVisible(tabExpressDT, typical);

            SetTabVisible(tabPurchaseInvoice, stz);
            SetTabVisible(tabPurchaseInvoicePT, stz);
            SetTabVisible(tabExpenseInvoice, stz);

            SetTabVisible(tabFSReceipt, freeStore);
            SetTabVisible(tabFSReceipt77, freeStore);
            SetTabVisible(tabFSExpense, freeStore);

            SetTabVisible(tabCSReceipt, customStore);
            SetTabVisible(tabCSExpense, customStore);

            var selected = tabControl.SelectedItem as TabItem;
            if (selected == null || selected.Visibility != Visibility.Visible)
            {
                tabControl.SelectedItem = tabControl.Items.OfType<TabItem>().FirstOrDefault(t => t.Visibility == Visibility.Visible);
            }
        }

        private static void SetTabVisible(TabItem tab, bool visible)
        {
            tab.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public DateTime StartDateGoodsTS
        {
            get { return eStartDateGoodsTS.EditValue != null ? eStartDateGoodsTS.DateTime.Date : DateTime.MinValue; }
        }

        public DateTime StopDateGoodsTS
        {
            get { return eStopDateGoodsTS.EditValue != null ? eStopDateGoodsTS.DateTime.Date : DateTime.MaxValue; }
        }

        /// <summary>
        /// Reloads the GoodsTS list from the database: documents not deleted whose date lies in the
        /// chosen range, both ends included.
        /// </summary>
        public void RefreshGoodsTS()
        {
            var start = StartDateGoodsTS;
            var stop = StopDateGoodsTS;
            var goodsTSDocuments = new ObservableCollection<DocumentInfoView>();
            Context
                .AllGoodsTS(doc => doc.DocHeader.IsDeleted == false &&
                                   doc.DocHeader.EventDate >= start &&
                                   doc.DocHeader.EventDate <= stop)
                .ToList()
                .ForEach(i => goodsTSDocuments.Add(new DocumentInfoView(i)));

            GoodsTSDocuments = goodsTSDocuments;
        }

        /// <summary>
        /// Re-reads the GoodsTS list from the database, so the cost-calculation statuses written by
        /// the cost module since the list was loaded are shown.
        /// </summary>
        private void SyncGoodsTS()
        {
            RefreshGoodsTS();
        }

        /// <summary>
        /// Reloads the ready declarations of the chosen registration date range on a worker
        /// thread and puts them into the grid on the UI thread. A failed load is logged and the
        /// grid keeps its rows.
        /// </summary>
        public void RefreshVskladGTDBackground()
        {
            var start = eStartDateVskladGTD.EditValue != null ? eStartDateVskladGTD.DateTime.Date : DateTime.MinValue;
            var stop = eStopDateVskladGTD.EditValue != null ? eStopDateVskladGTD.DateTime.Date : DateTime.MaxValue;

            Task.Run(() => VskladDocumentsList.GetDocInfos(start, stop)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    FileLogger.GetLogger().LogException(t.Exception.GetBaseException(), Context.GetVersion());
                    return;
                }
                if (viewVskladGTD.Grid != null)
                    viewVskladGTD.Grid.ItemsSource = t.Result;
                RefreshVskladGTDButtons();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
