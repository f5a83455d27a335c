/*
 * Catalog window for EnsTruIdentifier records. The constructor reloads the catalog, and Loaded
 * fetches its collection, binds the grid to it and focuses any preset SelectedItem. Import, add,
 * edit and delete all start with the same edit permission check. Each then persists through
 * EnsTruIdentifierCatalog and updates the bound collection so the grid follows. OK returns the
 * focused row through SelectedItem.
 */
using DALRETRO.Import;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using DevExpress.Xpf.Grid;

namespace DALRETRO.Spr
{
	/// <summary>
	/// Interaction logic for EnsTruIdentifierWindow.xaml
	/// </summary>
	public partial class EnsTruIdentifierWindow : DevExpress.Xpf.Core.DXWindow
	{
		/// <summary>
		/// Assigned in DXWindow_Loaded; the button handlers that add to, remove from or import into
		/// it rely on that having run.
		/// </summary>
		ICollection<Domain.Models.Catalogs.EnsTruIdentifier> list;

		public EnsTruIdentifierWindow ()
		{
			InitializeComponent ();
			AppServices.Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.Reload ();
			panelSelectButtons.Visibility = Visibility.Collapsed;
		}

		public Domain.Models.Catalogs.EnsTruIdentifier SelectedItem { get; set; }

		private void bImport_Click(object sender, RoutedEventArgs e)
		{
			if (!EditSprChecker.CheckAllowEditSpr(Helpers.WindowHelper.GetWindow(this))) {
				return;
			}

			// Grid refreshes are suspended while the import changes the list; the finally block
			// reloads the catalog and resumes the grid even if the import throws.
			grid.BeginDataUpdate ();
			try {
				var window = new ImportWindow (list, null, null, VRibbon.ExpressDTTab.Other)
				{
					Owner = Helpers.WindowHelper.GetWindow(this)
				};
				window.ShowDialog ();

				// The post-import processing and result window run only when the import window
				// reports a count of zero or more.
				if (window.AddedEnsTruIdentifiersCount > -1 )
				{
					List<AppServices.ImportEnsTruIdentifierInfo> errorList = null;
					try {
						Mouse.OverrideCursor = Cursors.Wait;

						// The list returned here becomes the grid source of the result window
						// shown below.
						errorList = AppServices.Context.DoAfterImportEnsTru(list);
					} finally {
						Mouse.OverrideCursor = Cursors.Arrow;
					}

					var sameEnsTruNamesWindow = new EnsTruIdentifierImportInfoWindow (errorList);
					sameEnsTruNamesWindow.Owner = Helpers.WindowHelper.GetWindow(this);
					sameEnsTruNamesWindow.ShowDialog ();
				}
			} finally {
				AppServices.Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.Reload ();
				this.grid.EndDataUpdate ();
			}
		}

		private void bAdd_Click (object sender, RoutedEventArgs e)
		{
			if (!EditSprChecker.CheckAllowEditSpr(Helpers.WindowHelper.GetWindow(this))) {
				return;
			}

			// The new item is saved, added to the list and focused only when the dialog returns
			// true.
			var item = AppServices.Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.CreateEnsTruIdentifier ();

			var window = new EditEnsTruIdentifierWindow(item, true) {
				Owner = this
			};

			if (window.ShowDialog () == true) {
				AppServices.Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.Save (item);
				list.Add (item);
				view.FocusedRow = item;
			}
		}

		private void bEdit_Click (object sender, RoutedEventArgs e)
		{
			if (!EditSprChecker.CheckAllowEditSpr(Helpers.WindowHelper.GetWindow(this))) {
				return;
			}

			var original = view.FocusedRow as Domain.Models.Catalogs.EnsTruIdentifier;
			if (original == null) {
				return;
			}
			// The dialog edits a copy filled by Assign, so Cancel leaves the grid row unchanged;
			// the original takes the values only after the copy is saved.
			var item = AppServices.Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.CreateEnsTruIdentifier ();
			item.Assign (original);
			var window = new EditEnsTruIdentifierWindow(item, false) {
				Owner = this
			};

			if (window.ShowDialog () == true) {
				AppServices.Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.Save (item);
				original.Assign (item);
			}
		}

		private void bDelete_Click (object sender, RoutedEventArgs e)
		{
			if (!EditSprChecker.CheckAllowEditSpr(Helpers.WindowHelper.GetWindow(this))) {
				return;
			}

			var item = view.FocusedRow as Domain.Models.Catalogs.EnsTruIdentifier;
			// Deletion from the catalog and from the bound list happens only after a Yes answer.
			if(DevExpress.Xpf.Core.DXMessageBox.Show(this, "Вы действительно хотите удалить идентификатор?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
				AppServices.Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.Delete(item);
				list.Remove(item);
			}
		}
		
		private void DXWindow_Loaded (object sender, RoutedEventArgs e)
		{
			Helpers.WindowHelper.HideMinimizeButton (this);
			// The collection is fetched here, after the constructor's Reload, and the grid is
			// bound to this same instance so Add and Remove show up in it.
			this.list = AppServices.Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.GetEnsTruIdentifiers ();
			this.grid.ItemsSource = list;
			if (this.SelectedItem != null) {
				grid.View.FocusedRow = this.SelectedItem;
			}
		}

		private void bOK_Click (object sender, System.Windows.RoutedEventArgs e)
		{
			// With no focused row the window stays open and DialogResult is not set.
			this.SelectedItem = view.FocusedRow as Domain.Models.Catalogs.EnsTruIdentifier;
			if (this.SelectedItem != null) {
				DialogResult = true;
			}
		}

		private void bCancel_Click (object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = false;
		}
	}
}
