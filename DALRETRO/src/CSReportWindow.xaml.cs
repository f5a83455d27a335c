/*
 * Shows a dialog for choosing one CS report by the index of cbReports and entering its parameters,
 * then exposes the choices through public properties for the caller to read after the dialog
 * closes. That index drives everything: which parameter grid is visible, which store combo
 * SelectedStore reads, which report SelectedReports returns and which fields bOK_Click demands.
 * Date and article editors are bound to this window's own properties, with DateTime.MinValue
 * standing for an empty date. Store lists come from the session catalog, and the user's current
 * store is preselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Core;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.Reports.CS;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;

namespace DALRETRO
{
	public partial class CSReportWindow
	{
		#region Конструкторы и обработчики событий

        /// <summary>
        /// Binds the editors, preselects a report, syncs the visible grid and loads the stores, in
        /// that order.
        /// </summary>
        public CSReportWindow(List<CSReportSelectItem> avaReports, bool showExpiringWithinMonthReport)
		{
			this.InitializeComponent();
			WindowHelper.SetSmallIcon(this);

			// An emptied date editor writes DateTime.MinValue into the bound property, which
			// bOK_Click treats as a missing date.
			this.eBeginDate.NullValue = DateTime.MinValue;
			this.eBeginDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,
									   new System.Windows.Data.Binding("BeginDate") { Source = this });
			this.eEndDate.NullValue = DateTime.MinValue;
			this.eEndDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,
									 new System.Windows.Data.Binding("EndDate") { Source = this });
			this.eRemainDate.NullValue = DateTime.MinValue;
			this.eRemainDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,
									new System.Windows.Data.Binding("RemainDate") { Source = this });
			// Article has no null value mapping, so it stays null until the user types into the
			// editor.
			this.eArticle.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,
									 new System.Windows.Data.Binding("Article") { Source = this });
            this.eExpiringProductsDate.NullValue = DateTime.MinValue;
            this.eExpiringProductsDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,
                                     new System.Windows.Data.Binding("ExpiringWithinMonthProductReportDate") { Source = this });

            // Index 2 is set before the handler is attached, so this change does not reach the
            // handler; the direct call below applies it.
            if (showExpiringWithinMonthReport)
            {
                this.cbReports.SelectedIndex = 2;
            }

            this.cbReports.SelectionChanged += cbReports_SelectionChanged;
            // Called directly with null arguments to show the grid for the initial selection; the
            // handler ignores both arguments.
            this.cbReports_SelectionChanged(null, null);
            // Detaches the handler when the window unloads.
            this.Unloaded += (s, e) => { this.cbReports.SelectionChanged -= cbReports_SelectionChanged; };

            this.FillFreeStoreItems();
        }

        /// <summary>
        /// Reloads the store catalog, then hands the same list to all three store combos and
        /// preselects the user's current store in each.
        /// </summary>
        private void FillFreeStoreItems()
        {
            SessionManager.Catalogs.FreeStores.Reload();

            var stores = SessionManager.Catalogs.FreeStores.GetFreeStores();

            this.cbFreeStore.ItemsSource = stores;
            this.cbRemainFreeStore.ItemsSource = stores;
            this.cbExpiringWithinMonthFreeStore.ItemsSource = stores;

            var currentFreeStoreID = SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore;
            if (currentFreeStoreID != null)
            {
                // SingleOrDefault yields null when no store has that ID, leaving the combos
                // unselected, and throws if two stores share the ID.
                var store = stores.SingleOrDefault(e => e.ID == currentFreeStoreID);
                this.cbFreeStore.SelectedItem = store;
                this.cbRemainFreeStore.SelectedItem = store;
                this.cbExpiringWithinMonthFreeStore.SelectedItem = store;
            }
        }

		#endregion

		#region Свойства

		public DateTime BeginDate { get; set; }
		public DateTime EndDate { get; set; }
		public DateTime RemainDate { get; set; }
        public DateTime ExpiringWithinMonthProductReportDate { get; set; }
		public string Article { get; set; }

		/// <summary>
		/// Reads the store combo that belongs to the selected report; any other index, such as -1
		/// with nothing selected, gives null.
		/// </summary>
		public FreeStore SelectedStore
		{
			get
			{
				if (this.cbReports.SelectedIndex == 0)
					return this.cbFreeStore.SelectedItem as FreeStore;
				else if (this.cbReports.SelectedIndex == 1)
					return this.cbRemainFreeStore.SelectedItem as FreeStore;
				else if (this.cbReports.SelectedIndex == 2)
                    return this.cbExpiringWithinMonthFreeStore.SelectedItem as FreeStore;

				return null;
			}
		}

		/// <summary>
		/// Builds a fresh list holding at most one report, the one matching cbReports' index, or an
		/// empty list for any other index.
		/// </summary>
		public List<CSReportEnum> SelectedReports
		{
			get
			{
				var selectedReports = new List<CSReportEnum>();
				if (this.cbReports.SelectedIndex == 0)
					selectedReports.Add(CSReportEnum.CSOrderReport);
				else if (this.cbReports.SelectedIndex == 1)
					selectedReports.Add(CSReportEnum.CSRemainsReport);
				else if (this.cbReports.SelectedIndex == 2)
					selectedReports.Add(CSReportEnum.CSExpiringWithinMonthProductReport);                

				return selectedReports;
			}
		}

        /// <summary>
        /// Returns the selected store's name, or an empty string when no store is chosen or its
        /// name is null.
        /// </summary>
        public object StoreName
        {
            get {
                var selectedStore = SelectedStore;
                if (selectedStore != null)
                    return selectedStore.Name ?? string.Empty;
                return string.Empty;
            }
        }

		#endregion

		#region Обработчики событий

		/// <summary>
		/// Validates only the fields the selected report uses; the first failing check warns,
		/// focuses the editor where there is one and returns without setting DialogResult, so the
		/// dialog stays open.
		/// </summary>
		private void bOK_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.cbReports.SelectedIndex == 0)
			{
				if (this.BeginDate == DateTime.MinValue)
				{
					DXMessageBox.Show(this, "Введите дату начала периода.", "Внимание!",
									  System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
					this.eBeginDate.Focus();
					return;
				}
				if (this.EndDate == DateTime.MinValue)
				{
					DXMessageBox.Show(this, "Введите дату окончания периода.", "Внимание!",
									   System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
					this.eEndDate.Focus();
					return;
				}
				// The store check has no editor to focus, so it only warns.
				if (this.SelectedStore == null)
				{
					DXMessageBox.Show(this, "Выберете склад.", "Внимание!", System.Windows.MessageBoxButton.OK, 
                        System.Windows.MessageBoxImage.Exclamation);
					return;
				}
			}
			else if (this.cbReports.SelectedIndex == 1)
			{
				if (this.RemainDate == DateTime.MinValue)
				{
					DXMessageBox.Show(this, "Введите дату.", "Внимание!",
									  System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
					this.eRemainDate.Focus();
					return;
				}
				if (this.SelectedStore == null)
				{
					DXMessageBox.Show(this, "Выберете склад.", "Внимание!",
									  System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
					return;
				}
			}
            else if (this.cbReports.SelectedIndex == 2)
            {
                if (ExpiringWithinMonthProductReportDate == DateTime.MinValue)
                {
                    DXMessageBox.Show(this, "Введите дату.", "Внимание!",
                                      System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    this.eExpiringProductsDate.Focus();
                    return;
                }
                if (this.SelectedStore == null)
                {
                    DXMessageBox.Show(this, "Выберете склад.", "Внимание!",
                                      System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    return;
                }
            }

			// Reached only when every check for the chosen report passed, or when the index
			// matches none of the three branches.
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
		/// Collapses all three grids first, then shows just the one for the selected index, so at
		/// most one grid is visible at a time.
		/// </summary>
		private void cbReports_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			this.gridOrderReport.Visibility = System.Windows.Visibility.Collapsed;
			this.gridRemainsReport.Visibility = System.Windows.Visibility.Collapsed;
			this.gridExpiringWithinMonthProductReport.Visibility = System.Windows.Visibility.Collapsed;

			if (this.cbReports.SelectedIndex == 0)
				this.gridOrderReport.Visibility = System.Windows.Visibility.Visible;
			else if (this.cbReports.SelectedIndex == 1)
				this.gridRemainsReport.Visibility = System.Windows.Visibility.Visible;
			else if (this.cbReports.SelectedIndex == 2)
				this.gridExpiringWithinMonthProductReport.Visibility = System.Windows.Visibility.Visible;
		}

		#endregion
	}
}
