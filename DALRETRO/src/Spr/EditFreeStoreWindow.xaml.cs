/*
 * Dialog that edits a FreeStore object handed in by the caller. The constructor copies its code,
 * order number, name and type into the inputs and asks the FreeStores catalog whether the code may
 * still be changed. OK trims and validates the inputs in a fixed order, checks code uniqueness
 * last, and only then writes the values back into the same object; this window never saves it.
 * Cancel leaves the object untouched, and Loaded chooses the first focused field from the code
 * field's enabled state.
 */
using DALRETRO.CommonControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALRETRO.Spr
{
	/// <summary>
	/// Interaction logic for EditFreeStoreWindow.xaml
	/// </summary>
	public partial class EditFreeStoreWindow
	{
		private readonly bool isNew;
		private readonly DALRETRO.Domain.Models.Catalogs.FreeStore freeStore;

	    private List<FreeStoreTypeItem> freeStoreTypesList;

		public EditFreeStoreWindow (DALRETRO.Domain.Models.Catalogs.FreeStore freeStore, bool isNew)
		{
			InitializeComponent ();
		    this.freeStore = freeStore;
            this.isNew = isNew;
            DALRETRO.Helpers.WindowHelper.SetSmallIcon(this);

			Title = isNew ? "Новый склад" : "Правка склада";
			eCode.Text = freeStore.Code;
		    eOrderNumber.Text = freeStore.OrderNumber;
			eName.Text = freeStore.Name;

            var freeStoreTypes = GetFreeStoreTypes();
		    cbFreeStoreType.ItemsSource = freeStoreTypes;
		    // FirstOrDefault returns null when no item's Type matches, which leaves the combo box
		    // with no selection.
		    cbFreeStoreType.SelectedItem = freeStoreTypes.FirstOrDefault(t => t.Type == freeStore.FreeStoreType);
		    // Whether this field is enabled also decides, in DXWindow_Loaded, which field gets
		    // focus and whether a warning is shown.
		    eCode.IsEnabled = AppServices.Context.SessionManager.Catalogs.FreeStores.AllowEditCode(freeStore);
		}

		private void bOK_Click (object sender, System.Windows.RoutedEventArgs e)
		{
		    // Null text becomes an empty string so the checks below never throw, and trimming
		    // makes a whitespace-only entry count as empty.
		    var code = eCode.Text == null ? "" : eCode.Text.Trim ();
		    var name = eName.Text == null ? "" : eName.Text.Trim ();
		    var orderNumber = eOrderNumber.Text == null ? "" : eOrderNumber.Text.Trim ();
		    var freeStoreType = cbFreeStoreType.SelectedItem as FreeStoreTypeItem;

			if (string.IsNullOrEmpty (code)) {
				DevExpress.Xpf.Core.DXMessageBox.Show (this, "Введите код склада.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				eCode.Focus ();
				return;
			}

		    // The limit applies to the trimmed text, so "  ABC  " counts as 3 characters.
		    if (code.Length > 17) {
		        DevExpress.Xpf.Core.DXMessageBox.Show (this, "Код склада не может превышать 17 символов.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
		        eCode.Focus ();
		        return;
		    }

		    if (orderNumber.Length > 1000) {
		        DevExpress.Xpf.Core.DXMessageBox.Show(this, "Номер приказа не может превышать 1000 символов.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
		        eOrderNumber.Focus();
		        return;
		    }

			if (string.IsNullOrEmpty (name)) {
				DevExpress.Xpf.Core.DXMessageBox.Show (this, "Введите наименование Свободного склада.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				eName.Focus ();
				return;
			}

			if (name.Length > 150) {
				DevExpress.Xpf.Core.DXMessageBox.Show (this, "Наименование склада не может превышать 150 символов.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				eName.Focus ();
				return;
			}

			// An existing store that keeps its own code skips the catalog query, so it is never
			// reported as a duplicate of itself.
			if ((isNew || code != freeStore.Code) && !AppServices.Context.SessionManager.Catalogs.FreeStores.IsUniqueCode (code)) {
				DevExpress.Xpf.Core.DXMessageBox.Show (this, "Код склада уже содержится в перечне.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				eCode.Focus ();
				return;
			}

			// The object is changed only after every check has passed, so a rejected OK or a
			// Cancel leaves it as it was.
			freeStore.Code = code;
            freeStore.OrderNumber = orderNumber;
			freeStore.Name = name;
		    // With no type selected the byte stored is 0; otherwise it is the selected enum value
		    // cast to byte.
		    freeStore.FreeStoreTypeByte = freeStoreType == null ? (byte?)0 : (byte)freeStoreType.Type;
			DialogResult = true;
		}

		private void bCancel_Click (object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void DXWindow_Loaded (object sender, System.Windows.RoutedEventArgs e)
		{
			// An editable code field gets focus; a locked one sends focus to the name and explains
			// why the code cannot be changed.
			if (eCode.IsEnabled) {
				eCode.Focus ();
				return;
			}

			eName.Focus ();
			DevExpress.Xpf.Core.DXMessageBox.Show (this, "Код склада редактировать нельзя, т.к. он используется в проведенных документах.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}

		/// <summary>
		/// The list is built on the first call and cached in freeStoreTypesList, so later calls
		/// return the same item instances.
		/// </summary>
		private List<FreeStoreTypeItem> GetFreeStoreTypes()
		{
		    return freeStoreTypesList ?? (freeStoreTypesList = new List<FreeStoreTypeItem>
		    {
		        new FreeStoreTypeItem
		        {
		            Type = Domain.Models.Catalogs.FreeStoreType.SS,
		            Display = "СС",
		            ToolTip = "Свободный склад"
		        },
		        new FreeStoreTypeItem
		        {
		            Type = Domain.Models.Catalogs.FreeStoreType.STZ,
		            Display = "СТЗ",
		            ToolTip = "Свободная таможенная зона"
		        },
		        new FreeStoreTypeItem
		        {
		            Type = Domain.Models.Catalogs.FreeStoreType.TS,
		            Display = "ТС",
		            ToolTip = "Таможенный склад"
		        }
		    });
		}
    }

    /// <summary>
    /// Pairs one FreeStoreType value with the short text and tooltip that the type combo box uses
    /// for it.
    /// </summary>
    public class FreeStoreTypeItem
	{
	    public Domain.Models.Catalogs.FreeStoreType Type { get; set; }

	    public string Display { get; set; }

        public string ToolTip { get; set; }
    }
}
