/*
 * Dialog that adds or edits an NDSRate. The rate object becomes the DataContext, and OK reads
 * TnvedCode from that object rather than from the text box. The browse button loads three
 * TnvedTree lists for today's date into a TnvedWindow and writes the picked code back into the
 * rate. OK checks that the code is filled in and unique, saves the rate through NDSRateCatalog and
 * only then closes with true.
 */
using DALRETRO.CommonControls;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace DALRETRO.Spr {
	/// <summary>
	/// Interaction logic for EditRateNDSWindow.xaml
	/// </summary>
	public partial class EditRateNDSWindow : DevExpress.Xpf.Core.DXWindow {
		private readonly string originalTnvedCode;
		private readonly Domain.Models.Catalogs.NDSRate ndsRate;
		private readonly bool isNew;

		public EditRateNDSWindow (Domain.Models.Catalogs.NDSRate ndsRate, bool isNew) {
			InitializeComponent ();
			DALRETRO.Helpers.WindowHelper.SetSmallIcon (this);
			if (isNew) {
				this.Title = "Добавление";
			} else {
				this.Title = "Правка";
			}
			this.ndsRate = ndsRate;
			// The code as it was on opening lets OK skip the uniqueness query when an existing
			// rate keeps its code.
			this.originalTnvedCode = ndsRate.TnvedCode;
			this.isNew = isNew;
			this.DataContext = ndsRate;
		}

		private void eTnved_PreviewTextInput (object sender, TextCompositionEventArgs e)
		{
			// Only the first character of each text input is checked, so typing "7" is accepted
			// and typing "a" is discarded.
			if (e.Text.Length > 0 && !Char.IsDigit (e.Text[0])) {
				e.Handled = true;
			}
		}

		private void bTnved_Click (object sender, RoutedEventArgs e)
		{
			// The wait cursor covers loading the three lists, and the finally block restores the
			// arrow even if loading throws.
			this.Cursor = Cursors.Wait;
			TnvedWindow window;
			try {
				DateTime currentDate = DateTime.Today;
				var tnvedTreeCatalog = AppServices.Context.SessionManager.Catalogs.TnvedTree;
				// All three lists are taken for the same date, today, so they describe one
				// consistent state of the catalog.
				var tnvedTrees = new ObservableCollection<Domain.Models.Catalogs.TnvedTree> (tnvedTreeCatalog.GetAllOrdered (currentDate));
				var tnvedTree10 = new ObservableCollection<Domain.Models.Catalogs.TnvedTree> (tnvedTreeCatalog.GetAll10Ordered (currentDate));
				var tnvedTree10Before = new ObservableCollection<Domain.Models.Catalogs.TnvedTree> (tnvedTreeCatalog.GetAll10Before (currentDate));

				window = new TnvedWindow(tnvedTrees, tnvedTree10, tnvedTree10Before) {
					Owner = Helpers.WindowHelper.GetWindow (this)
				};

                // The current code is preselected only when the field holds non-blank text.
                if (eTnved.Text != null && eTnved.Text.Trim ().Length > 0) {
					window.SelectedTnvedCode = eTnved.Text;
				}
			} finally {
				this.Cursor = Cursors.Arrow;
			}
			// A confirmed pick replaces the rate's code and moves focus to the rate input.
			if (window.ShowDialog () == true) {
				this.ndsRate.TnvedCode = window.SelectedTnvedCode;
				this.eRate.Focus ();
			}
		}

		private void bOK_Click (object sender, RoutedEventArgs e)
		{
			// A null or whitespace-only code is rejected before any catalog query.
			if (this.ndsRate.TnvedCode == null || this.ndsRate.TnvedCode.Trim ().Length == 0) {
				DevExpress.Xpf.Core.DXMessageBox.Show(this, "Заполните код ТН ВЭД.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				this.eTnved.Focus ();
				return;
			}

			// A new rate is always checked for uniqueness; an existing one is checked only when
			// its code differs from originalTnvedCode.
			if (this.isNew) {
				if (!AppServices.Context.SessionManager.Catalogs.NDSRateCatalog.IsUniqueCode (this.ndsRate.TnvedCode)) {
					DevExpress.Xpf.Core.DXMessageBox.Show(this, "Выбранный код ТН ВЭД уже содержится в справочнике.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					this.eTnved.Focus ();
					return;
				}
			} else {
				if (this.ndsRate.TnvedCode != this.originalTnvedCode) {
					if (!AppServices.Context.SessionManager.Catalogs.NDSRateCatalog.IsUniqueCode (this.ndsRate.TnvedCode)) {
						DevExpress.Xpf.Core.DXMessageBox.Show(this, "Выбранный код ТН ВЭД уже содержится в справочнике.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
						this.eTnved.Focus ();
						return;
					}
				}
			}

			// The rate is saved here, before DialogResult is set, so the caller receives an
			// already persisted object.
			AppServices.Context.SessionManager.Catalogs.NDSRateCatalog.Save (this.ndsRate);
			this.DialogResult = true;
		}

		private void bCancel_Click (object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
	}
}
