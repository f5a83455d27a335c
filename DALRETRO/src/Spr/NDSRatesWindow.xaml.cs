/*
 * Shows the NDS rate catalog in a grid, reloading it on construction and binding its collection as
 * the grid source. Add and edit go through a dialog, and delete asks for confirmation. Each then
 * updates that same collection so the grid refreshes.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;

namespace DALRETRO.Spr {
	public partial class NDSRatesWindow : DXWindow {
		private ObservableCollection<NDSRate> list;

		public NDSRatesWindow() {
			InitializeComponent();
			WindowHelper.SetSmallIcon(this);

			Context.SessionManager.Catalogs.NDSRateCatalog.Reload();

			list = Context.SessionManager.Catalogs.NDSRateCatalog.GetTnvedRates();
			grid.ItemsSource = list;
		}
		private void DXWindow_Loaded(object sender, RoutedEventArgs e) {
			WindowHelper.HideMinimizeButton(this);
		}
		/// <summary>
		/// The new rate joins the list only when the dialog returns true; on cancel it is not
		/// added.
		/// </summary>
		private void bAdd_Click(object sender, RoutedEventArgs e) {
			NDSRate ndsRate = Context.SessionManager.Catalogs.NDSRateCatalog.CreateNDSRate();
			var window = new EditRateNDSWindow(ndsRate, true) {
				Owner = this
			};
			if (window.ShowDialog() == true) {
				list.Add(ndsRate);
				view.FocusedRow = ndsRate;
			}
		}

		private void bEdit_Click(object sender, RoutedEventArgs e) {
			NDSRate ndsRate = view.FocusedRow as NDSRate;
			if (ndsRate == null)
				return;
			// The dialog edits a copy; its values are copied back to the grid row only on OK, so
			// cancelling leaves the row as it was.
			NDSRate tempNDSRate = new NDSRate();
			tempNDSRate.Assign(ndsRate);
			var window = new EditRateNDSWindow(tempNDSRate, false) {
				Owner = this
			};
			if (window.ShowDialog() == true) {
				ndsRate.Assign(tempNDSRate);
			}
		}

		private void bDelete_Click(object sender, RoutedEventArgs e) {
			NDSRate ndsRate = view.FocusedRow as NDSRate;
			// After confirmation the rate is deleted from the catalog and then removed from the
			// bound list.
			if (DXMessageBox.Show(this, "Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
				Context.SessionManager.Catalogs.NDSRateCatalog.Delete(ndsRate);
				list.Remove(ndsRate);
			}
		}
	}
}
