/*
 * Shows the manufacturer catalog in a grid as a dialog where the user can add, edit and delete
 * entries, subject to license and edit checks, and confirm the focused row. The constructor
 * reloads the catalog and binds the returned collection, and add and delete then keep that
 * collection in step with the catalog. Once SetOriginalManufacturer has supplied a name, add and
 * edit can use it: the add dialog prefills the name when panelManufacturer is visible, and a
 * matching entry is selected and confirmed when panelSelectButtons is visible.
 */
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;

namespace DALRETRO.Spr
{
	/// <summary>
	/// Interaction logic for ManufacturersWindow.xaml
	/// </summary>
	public partial class ManufacturersWindow : DXWindow
	{
		/// <summary>
		/// Collection returned by the catalog and bound to the grid, so adding or removing here
		/// updates the rows shown.
		/// </summary>
		private readonly ObservableCollection<Manufacturer> list;

		public ManufacturersWindow()
		{
			InitializeComponent();
			WindowHelper.SetSmallIcon(this);

			panelManufacturer.Visibility = Visibility.Collapsed;
			panelOptions.Visibility = Visibility.Collapsed;
			panelSelectButtons.Visibility = Visibility.Collapsed;

			// Reload comes before GetManufacturers so the grid reflects the catalog's current
			// data.
			Context.SessionManager.Catalogs.ManufacturerCatalog.Reload();
			list = Context.SessionManager.Catalogs.ManufacturerCatalog.GetManufacturers();
			grid.ItemsSource = list;

			bAdd.IsEnabled = Context.AllowLic(Domain.Enum.LicItem.Spr, Domain.Enum.LicOper.Add);
            bEdit.IsEnabled = Context.AllowLic(Domain.Enum.LicItem.Spr, Domain.Enum.LicOper.Edit);
            bDelete.IsEnabled = Context.AllowLic(Domain.Enum.LicItem.Spr, Domain.Enum.LicOper.Delete);
        }

		public void Navigate(Guid id)
		{
			// An id missing from the list leaves no row focused, because FirstOrDefault returns
			// null.
			view.FocusedRow = list.FirstOrDefault(a => a.ID == id);
		}
		
		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			if (!EditSprChecker.CheckAllowEditSpr(this)) return;

			Manufacturer manufacturer = Context.SessionManager.Catalogs.ManufacturerCatalog.CreateManufacturer();
			var wind = new ManufacturerEditWindow(manufacturer)
			{
				Owner = this,
				Title = "Новый производитель"
			};
			if (panelManufacturer.Visibility == Visibility.Visible) wind.eName.Text = tbManufacturer.Text;

			if (wind.ShowDialog() == true)
			{
				// The new manufacturer joins the grid only when the edit dialog returns true.
				list.Add(manufacturer);
				view.FocusedRow = manufacturer;

				if (panelSelectButtons.Visibility == Visibility.Visible) CheckEqualManufacturer();
			}
		}

		private void bEdit_Click(object sender, RoutedEventArgs e)
		{
			if (!EditSprChecker.CheckAllowEditSpr(this)) return;

			if (SelectedManufacturer == null) return;
			var wind = new ManufacturerEditWindow(view.FocusedRow as Manufacturer)
			{
				Owner = this,
				Title = "Правка производителя"
			};
			wind.ShowDialog();

			// This runs whatever the edit dialog returned, so a cancelled edit can still
			// auto-confirm a match.
			if (panelSelectButtons.Visibility == Visibility.Visible) CheckEqualManufacturer();
		}

		private void CheckEqualManufacturer()
		{
			// Matching ignores case and surrounding spaces, e.g. " acme " equals a name or synonym
			// "ACME"; the first match in list order wins.
			string specManufacturer = runManufacturer.Text.Trim().ToUpper();
			Manufacturer equal = list.FirstOrDefault(m => m.ManufacturerName != null && m.ManufacturerName.Name != null && m.ManufacturerName.Name.Trim().ToUpper() == specManufacturer
														|| m.Synonyms != null && m.Synonyms.Any(syn => syn.ManufacturerName != null && syn.ManufacturerName.Name != null && syn.ManufacturerName.Name.Trim().ToUpper() == specManufacturer));
			if (equal != null)
			{
				view.FocusedRow = equal;
				// Confirming through bOK_Click sets DialogResult and closes this dialog with that
				// row selected.
				bOK_Click(null, null);
			}
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			if (!EditSprChecker.CheckAllowEditSpr(this)) return;

			var manufacturer = view.FocusedRow as Manufacturer;
			if (!Context.SessionManager.Catalogs.ManufacturerCatalog.AllowDelete(manufacturer))
			{
				DXMessageBox.Show(this, "Выбранного производителя невозможно удалить, т.к. он используется.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
			if (DXMessageBox.Show(this, "Вы действительно хотите удалить выбранного производителя?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// The catalog deletion comes first, then the grid row is removed.
				Context.SessionManager.Catalogs.ManufacturerCatalog.DeleteManufacturer(manufacturer);
				list.Remove(manufacturer);
			}
		}

		private void bOK_Click(object sender, RoutedEventArgs e)
		{
			if (SelectedManufacturer == null)
			{
				DXMessageBox.Show(this, "Выберите производитея.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
			// Setting DialogResult closes the window, and the caller reads the choice from
			// SelectedManufacturer.
			DialogResult = true;
		}

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		/// <summary>
		/// The text box feeds the add dialog's prefill, while the run is the text
		/// CheckEqualManufacturer compares against.
		/// </summary>
		public void SetOriginalManufacturer(string name)
		{
			tbManufacturer.Text = name;
			runManufacturer.Text = name;
		}

		public Manufacturer SelectedManufacturer
		{
			get { return view.FocusedRow as Manufacturer; }
		}

		private void DXWindow_Loaded(object sender, RoutedEventArgs e)
		{
			WindowHelper.HideMinimizeButton(this);
		}
	}
}
