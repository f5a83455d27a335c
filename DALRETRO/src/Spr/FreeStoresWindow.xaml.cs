/*
 * Lists the free-store catalog in a grid and lets the user add, edit and delete entries through
 * dialogs. The catalog is reloaded on construction and its collection is bound straight to the
 * grid. Each change is written through the catalog first and then mirrored into that same
 * collection, which keeps the grid in step without a reload.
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
	public partial class FreeStoresWindow : DXWindow {
		private readonly ObservableCollection<FreeStore> list;

		public FreeStoresWindow() {
			InitializeComponent();
			WindowHelper.SetSmallIcon(this);

			Context.SessionManager.Catalogs.FreeStores.Reload();

			list = Context.SessionManager.Catalogs.FreeStores.GetFreeStores();
			grid.ItemsSource = list;
		}

		private void DXWindow_Loaded(object sender, RoutedEventArgs e) {
			WindowHelper.HideMinimizeButton(this);
		}

		/// <summary>
		/// A new entry is saved and added to the list only when the dialog returns true; on cancel
		/// it is simply dropped.
		/// </summary>
		private void bAdd_Click(object sender, RoutedEventArgs e) {
			FreeStore fStore = Context.SessionManager.Catalogs.FreeStores.CreateFreeStore();
			var window = new EditFreeStoreWindow(fStore, true) {
				Owner = this
			};
			if (window.ShowDialog() == true) {
				Context.SessionManager.Catalogs.FreeStores.Save(fStore);
				list.Add(fStore);
				view.FocusedRow = fStore;
			}
		}

		private void bEdit_Click(object sender, RoutedEventArgs e) {
			FreeStore fStore = view.FocusedRow as FreeStore;
			if (fStore == null)
				return;
			// The dialog edits a copy, so cancelling leaves the grid row untouched; only after a
			// confirmed save are the values copied back onto the row.
			FreeStore tempFStore = new FreeStore();
			tempFStore.Assign(fStore);

			var window = new EditFreeStoreWindow(tempFStore, false) {
				Owner = this
			};
			if (window.ShowDialog() == true) {
				Context.SessionManager.Catalogs.FreeStores.Save(tempFStore);
				fStore.Assign(tempFStore);
			}
		}

		private void bDelete_Click(object sender, RoutedEventArgs e) {
			var fs = view.FocusedRow as FreeStore;
			// A store that is still in use is refused with a warning before the user is asked to
			// confirm the delete.
			if (!Context.SessionManager.Catalogs.FreeStores.AllowDelete(fs)) {
				DXMessageBox.Show(this, "Невозможно удалить склад, т.к. он используется.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
			if (DXMessageBox.Show(this, "Вы действительно хотите удалить склад?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
				Context.SessionManager.Catalogs.FreeStores.Delete(fs);
				list.Remove(fs);
			}
		}
	}
}
