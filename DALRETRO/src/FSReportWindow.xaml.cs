/*
 * Shows a dialog where the user picks a period, a store and any number of FS reports shown as
 * generated checkboxes, then exposes these through public properties for the caller. The
 * constructor builds one checkbox per available report, encoding the report's enum value in its
 * Name and its store type in its Tag; SelectedReports decodes the checked boxes back into enum
 * values. Choosing a store enables only the checkboxes whose store type matches, while five
 * buyer-sales reports are left as they are. bOK_Click fills in a default start date and requires
 * an end date, at least one report and a store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Core;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.Reports.FS;
using DALRETRO.Core;
using static DALRETRO.Domain.Enumerations;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;

namespace DALRETRO
{
	/// <summary>
	/// Окно настройки параметров отчетов
	/// </summary>
	public partial class FSReportWindow
	{
		#region Конструкторы и обработчики событий

        /// <summary>
        /// FillReportItems runs before FillFreeStoreItems so innerStack exists before any store
        /// selection reaches cbFreeStore_SelectionChanged, which walks it.
        /// </summary>
        public FSReportWindow(List<FSReportSelectItem> avaReports)
		{
			this.InitializeComponent();
			WindowHelper.SetSmallIcon(this);

			// An emptied date editor yields DateTime.MinValue, which bOK_Click reads as no date.
			this.eBeginDate.NullValue = DateTime.MinValue;
			this.eBeginDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,
									   new System.Windows.Data.Binding("BeginDate") { Source = this });
			this.eEndDate.NullValue = DateTime.MinValue;
			this.eEndDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,
									 new System.Windows.Data.Binding("EndDate") { Source = this });

            // Stacks the generated report checkboxes vertically in sp and hides cbSimple.
            this.sp.Orientation = System.Windows.Controls.Orientation.Vertical;
            this.cbSimple.Visibility = System.Windows.Visibility.Collapsed;

            this.FillReportItems(avaReports);
            this.FillFreeStoreItems();
		}

        /// <summary>
        /// Fills the single store combo and preselects the user's current store; SingleOrDefault
        /// gives null when no store has that ID and throws if several do.
        /// </summary>
        private void FillFreeStoreItems()
        {
            var stores = SessionManager.Catalogs.FreeStores.GetFreeStores();

            this.cbFreeStore.ItemsSource = stores;

            var currentFreeStoreID = SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore;
            if (currentFreeStoreID != null)
            {
                var store = stores.SingleOrDefault(e => e.ID == currentFreeStoreID);
                this.cbFreeStore.SelectedItem = store;
            }
        }

        /// <summary>
        /// Creates one checkbox per report in the given order and records each in innerStack, which
        /// SelectedReports and the store handler iterate instead of sp's children.
        /// </summary>
        private void FillReportItems(List<FSReportSelectItem> avaReports)
        {
            innerStack = new List<System.Windows.Controls.CheckBox>();

            foreach (var reportitem in avaReports)
            {
                // Example: a report whose ReportType has value 5 gets Name cb5, which
                // SelectedReports turns back into 5. Content holds the display name that the store
                // handler compares with enum descriptions, and Tag holds the store type, which may
                // be null.
                var cb = new System.Windows.Controls.CheckBox
                {
                    Name = "cb" + ((int)reportitem.ReportType).ToString(),
                    Content = reportitem.Name.ToString(),
                    IsChecked = reportitem.IsCheckedByDefault,
                    Tag = reportitem.FreeStoreType
                };

                this.sp.Children.Add(cb);
                innerStack.Add(cb);
            }
        }

        private List<System.Windows.Controls.CheckBox> innerStack
        { get; set; }

		#endregion

		#region Свойства

		/// <summary>
		/// Выбранная начальная дата
		/// </summary>
		public DateTime BeginDate { get; set; }
		/// <summary>
		/// Выбранная конечная дата
		/// </summary>
		public DateTime EndDate { get; set; }

		/// <summary>
		/// Теущий выбранный склад
		/// </summary>
		public FreeStore SelectedStore
		{
			get
			{
				return this.cbFreeStore.SelectedItem as FreeStore;
			}
		}

		/// <summary>
		/// Перечень выбранных для построения отчетов
		/// </summary>
        public List<FSReportEnum> SelectedReports
		{
			get
            {
                // Rebuilt on every read, in checkbox order.
                var selectedReports = new List<FSReportEnum>();
                foreach (var item in innerStack)
                {
                    if (item.IsChecked == true)
                    {
                        // Removes the cb prefix and parses the rest; for cb12 this yields 12, cast
                        // to FSReportEnum.
                        var enumvalue = item.Name.Replace("cb", "");
                        var enumitem = (FSReportEnum)Int32.Parse(enumvalue);
                        selectedReports.Add(enumitem);
                    }
                }
                return selectedReports;
			}
		}        

        public object StoreName
        {
            get
            {
                var selectedStore = SelectedStore;
                if (selectedStore != null)
                    return selectedStore.Name ?? string.Empty;
                return string.Empty;
            }
        }

        /// <summary>
        /// Maps the selected store's type to a label: SS and STZ each have one, while any other
        /// type or no store gives an empty string.
        /// </summary>
        public object StoreType
        {
            get
            {
                if (SelectedStore?.FreeStoreType == FreeStoreType.SS)
                    return "свободный_склад";
                else if (SelectedStore?.FreeStoreType == FreeStoreType.STZ)
                    return "СТЗ";
                return string.Empty;
            }
        }

		#endregion

		#region Обработчики событий

		/// <summary>
		/// Checks run in order, and the first failure warns and returns with the dialog still open.
		/// </summary>
		private void bOK_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// An empty start date is replaced with a fixed early date, so only the end date is
			// mandatory.
			if (this.BeginDate == DateTime.MinValue)
			{
                this.BeginDate = new DateTime(2010, 1, 1);
			}
			if (this.EndDate == DateTime.MinValue)
			{
				DXMessageBox.Show(this, "Введите дату окончания периода.", "Внимание!",
								   System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
				this.eEndDate.Focus();
				return;
			}
            if (this.SelectedReports.Count == 0)
            {
                DXMessageBox.Show(this, "Выберите отчет.", "Внимание!", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Exclamation);
                return;
            }
            if (this.SelectedStore == null)
            {
                DXMessageBox.Show(this, "Выберите склад.", "Внимание!", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Exclamation);
                return;
            }

			this.DialogResult = true;
		}

		private void bCancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void ClassKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			FocusHelper.KeyDown(sender, e);
		}

		private void DXWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			this.eBeginDate.Focus();
		}

        /// <summary>
        /// Adjusts the report checkboxes to the chosen store's type; a cleared selection changes
        /// nothing.
        /// </summary>
        private void cbFreeStore_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            FreeStore currentStore = ((System.Windows.Controls.ComboBox)sender).SelectedItem as FreeStore;

            if (currentStore == null)
            {
                return;
            }

            foreach (var inner in innerStack)
            {
                // Checkboxes with a null Tag are left untouched.
                if (inner.Tag != null)
                {
                    var tag = (FreeStoreType)inner.Tag;

                    // These five buyer-sales reports stay enabled and keep their check state
                    // whatever the store type; the match is by display text, so it holds only when
                    // the report name equals the enum description.
                    if ((string)inner.Content == FSReportEnum.SalesBuyersPerPeriodByStore.GetEnumDescription()
                        || (string)inner.Content == FSReportEnum.SalesBuyersPerPeriodByBuyer.GetEnumDescription()
                        || (string)inner.Content == FSReportEnum.SalesBuyersPerPeriodByProducts.GetEnumDescription()
                        || (string)inner.Content == FSReportEnum.SalesBuyersPerPeriodByStoreWithDetail.GetEnumDescription()
                        || (string)inner.Content == FSReportEnum.SalesBuyersPerPeriodByBuyerWithDetail.GetEnumDescription())
                    {
                        continue;
                    }

                    // A report for another store type is unchecked and disabled, so it cannot
                    // reach SelectedReports.
                    if (tag != currentStore.FreeStoreType)
                    {
                        inner.IsChecked = false;
                        inner.IsEnabled = false;
                    }
                    else
                    {
                        // For an SS store only the Sales report is checked automatically, while
                        // for STZ every matching report is checked; other matching reports keep
                        // their state and are simply enabled.
                        if (tag == FreeStoreType.SS && currentStore.FreeStoreType == FreeStoreType.SS
                            && (string)inner.Content == FSReportEnum.Sales.GetEnumDescription())
                        {
                            inner.IsChecked = true;
                        }
                        else if (tag == FreeStoreType.STZ && currentStore.FreeStoreType == FreeStoreType.STZ)
                        {
                            inner.IsChecked = true;
                        }

                        inner.IsEnabled = true;
                    }
                }
            }
        }

		#endregion
	}
}
