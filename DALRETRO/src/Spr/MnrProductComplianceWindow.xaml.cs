/*
 * Edits a product compliance catalog in an embedded products editor, loading the catalog on
 * construction and saving it on request or on close. One errors navigator is shared by the editor
 * and the import window. Changes to its WarningsCount drive the warnings counter in the ribbon.
 * Ribbon buttons and keyboard shortcuts both lead to AddRecord, DeleteRecord and save, and to the
 * editor's copy, cut, paste and clear operations.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;

namespace DALRETRO.Spr {
	public partial class MnrProductComplianceWindow : DXWindow {
		/// <summary>
		/// Shared with the editor and the import window; this window listens to its PropertyChanged
		/// until it is unloaded.
		/// </summary>
		private readonly ErrorsNavigator errorsNavigator;

		public readonly FormatDTCatalogsManager formatDTCatalogsManager;

		public readonly VProductsEditor vProductsEditor;

		public readonly MnrProductComplianceCatalog document;

		public MnrProductComplianceWindow() {
			InitializeComponent();

			document = Context.LoadMnrProductComplianceCatalog();
			errorsNavigator = new ErrorsNavigator {AllowMnrProductComplicance = true};
			errorsNavigator.PropertyChanged += ErrorsNavigator_PropertyChanged;

			formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();
			vProductsEditor = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
			borderContent.Child = vProductsEditor;

			formatDTCatalogsManager.BindingDocument(document);

			vProductsEditor.DocHeader = document.DocHeader;
			vProductsEditor.SetProductsEditorView(ProductsEditorView.MnrProductComplianceCatalog, false);
			vProductsEditor.AllowCopyPaste = true;

			vProductsEditor.Products = document.Items;

			errorsNavigator.SetProducts(document.DocHeader.Products as ObservableCollection<Product>);

			// Detaching on unload stops the navigator's event from keeping a reference to this
			// window.
			this.Unloaded += (s, e) => {
				errorsNavigator.PropertyChanged -= ErrorsNavigator_PropertyChanged;
			};
		}

		private void ErrorsNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == nameof(ErrorsNavigator.WarningsCount))
				RefreshWarnings();
		}

		private void bAddRecord_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e) {
			AddRecord();
		}

		private void bDeleteRecord_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e) {
			DeleteRecord();
		}

		private void bImport_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e) {
			var window = new Import.ImportWindow(document, formatDTCatalogsManager, errorsNavigator, VRibbon.ExpressDTTab.Other) {
				Owner = this
			};
			window.ShowDialog();
		}

		/// <summary>
		/// Prompts only when the header state is not Unchanged. Answering No closes without saving,
		/// and the dialog gives no way to cancel the close.
		/// </summary>
		private void DXWindow_Closing(object sender, CancelEventArgs e) {
			if (document.DocHeader.State != DALRETRO.Domain.Models.PersistentState.Unchanged)
				if (DXMessageBox.Show(this, "Хотите сохранить изменения?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
					Context.SaveMnrProductComplianceCatalog(document);
				}
		}

		public void AddRecord() {
			// The filter is cleared so that it cannot hide the new row, which is then focused and
			// selected below.
			vProductsEditor.grid.FilterString = "";
			vProductsEditor.grid.IsFilterEnabled = false;
			vProductsEditor.grid.IsFilterEnabled = true;
			Product product = document.Items.Add();
			// Selection is cleared first so that only the new row ends up selected.
			vProductsEditor.grid.View.ClearSelection();
			vProductsEditor.FocusedRow = product;
			vProductsEditor.grid.View.SelectRow(vProductsEditor.grid.View.FocusedRowHandle);
		}

		public void DeleteRecord() {
			var list = GridHelper.GetSelectedRows(vProductsEditor.grid);
			if (list.Count == 0) {
				DXMessageBox.Show(this, "Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
			if (DXMessageBox.Show(this, "Удалить выбранные записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
				// Both the items and the navigator are put into update mode for the whole batch,
				// and the finally block ends it even if a removal throws.
				document.Items.BeginUpdate();
				errorsNavigator.BeginUpdate();
				try {
					foreach (var item in list) {
						document.Items.Remove((Product)item);
					}
				} finally {
					document.Items.EndUpdate();
					errorsNavigator.EndUpdate();
				}
				vProductsEditor.grid.View.CloseEditor();
				vProductsEditor.grid.View.ClearSelection();
			}
		}

		public TextBlock tbWarningsCount { get; set; }

		/// <summary>
		/// The ribbon's text block is captured when it loads; until then RefreshWarnings does
		/// nothing.
		/// </summary>
		private void tbWarningsCount_Loaded(object sender, RoutedEventArgs e) {
			tbWarningsCount = (TextBlock)sender;
			RefreshWarnings();
		}

		private void bMovePrevWarning_Click(object sender, RoutedEventArgs e) {
			vProductsEditor.MoveToPrevWarning();
		}

		private void bMoveNextWarning_Click(object sender, RoutedEventArgs e) {
			vProductsEditor.MoveToNextWarning();
		}

		/// <summary>
		/// While the window is still being built, the ribbon and the text block may be null.
		/// </summary>
		private void RefreshWarnings() {
			if (ribbon != null && tbWarningsCount != null) {
				tbWarningsCount.Text = errorsNavigator.WarningsCount.ToString();
			}
		}

		private CheckBox chkFilterWarnings;
		/// <summary>
		/// Handlers are detached before being attached, so repeated Loaded events do not subscribe
		/// the same handler twice.
		/// </summary>
		private void chkFilterWarnings_Loaded(object sender, RoutedEventArgs e) {
			chkFilterWarnings = sender as CheckBox;
			if (chkFilterWarnings != null) {
				chkFilterWarnings.Checked -= chkFilterWarnings_Checked;
				chkFilterWarnings.Unchecked -= chkFilterWarnings_Unchecked;

				chkFilterWarnings.Checked += chkFilterWarnings_Checked;
				chkFilterWarnings.Unchecked += chkFilterWarnings_Unchecked;
			}
		}

		private void chkFilterWarnings_Unchecked(object sender, RoutedEventArgs e) {
			errorsNavigator.IsFiltered = false;
			vProductsEditor.UpdateFilterWarnings();
		}

		private void chkFilterWarnings_Checked(object sender, RoutedEventArgs e) {
			errorsNavigator.IsFiltered = true;
			vProductsEditor.UpdateFilterWarnings();
		}

		#region KeyboardActions
		private bool isReadOnly;

		/// <summary>
		/// Ctrl+N adds and Ctrl+Delete deletes selected records. Ctrl+S saves. Ctrl+C or
		/// Ctrl+Insert copies, Ctrl+X or Shift+Delete cuts, and Ctrl+V or Shift+Insert pastes.
		/// Delete with any other modifiers clears the selected cells. Each matched branch except
		/// add and save returns, so those keys never reach the base handler, even when the editor
		/// declines the action.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e) {
			if (!isReadOnly && e.Key == Key.N && e.KeyboardDevice.Modifiers == ModifierKeys.Control) {
				bAddRecord_ItemClick(null, null);
			}
			if (!isReadOnly && e.Key == Key.Delete && e.KeyboardDevice.Modifiers == ModifierKeys.Control) {
				bDeleteRecord_ItemClick(null, null);
				e.Handled = true;
				return;
			}
			if (!isReadOnly && e.Key == Key.S && e.KeyboardDevice.Modifiers == ModifierKeys.Control) {
				Context.SaveMnrProductComplianceCatalog(document);
			}

			//CopyAction
			if (e.Key == Key.C && e.KeyboardDevice.Modifiers == ModifierKeys.Control
				|| e.Key == Key.Insert && e.KeyboardDevice.Modifiers == ModifierKeys.Control) {
				// Copy works whatever isReadOnly is, but only when the grid view has keyboard
				// focus, no cell editor is open and the view is a TableView; products take
				// precedence over parameters.
				var editor = vProductsEditor;
				if (editor?.grid.View.IsKeyboardFocusWithin == true && editor.grid.View.ActiveEditor == null && editor.grid.View is TableView) {
					if (editor.AllowCopyProducts()) {
						editor.CopyProducts();
						e.Handled = true;
					}
					else if (editor.AllowCopyParameters()) {
						editor.CopyParameters();
						e.Handled = true;
					}
				}
				return;
			}
			//CutAction
			if (!isReadOnly
				&& (e.Key == Key.X && e.KeyboardDevice.Modifiers == ModifierKeys.Control
				|| e.Key == Key.Delete && e.KeyboardDevice.Modifiers == ModifierKeys.Shift)) {
				var editor = vProductsEditor;
				// Unlike copy, cut does not require the view to be a TableView.
				if (editor?.grid.View.IsKeyboardFocusWithin == true && editor.grid.View.ActiveEditor == null) {
					if (editor.AllowCopyProducts()) {
						editor.CutProducts();
						e.Handled = true;
					}
					else if (editor.AllowCopyParameters()) {
						editor.CutParameters();
						e.Handled = true;
					}
				}
				return;
			}
			//PasteAction
			if (!isReadOnly
				&& (e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control
				|| e.Key == Key.Insert && e.KeyboardDevice.Modifiers == ModifierKeys.Shift)) {
				var editor = vProductsEditor;
				if (editor?.grid.View.IsKeyboardFocusWithin == true && editor.grid.View.ActiveEditor == null) {
					if (editor.AllowPasteProducts()) {
						editor.PasteProducts();
						e.Handled = true;
					}
					else if (editor.AllowPasteParameters()) {
						editor.PasteParameters();
						e.Handled = true;
					}
				}
				return;
			}
			//DeleteCellsAction
			if (!isReadOnly && e.Key == Key.Delete) {
				var editor = vProductsEditor;
				if (editor?.grid.View.IsKeyboardFocusWithin == true && editor.grid.View.ActiveEditor == null) {
					editor.ClearSelectedCells();
					e.Handled = true;
				}
				return;
			}
			base.OnPreviewKeyDown(e);
		}
		#endregion

		private void bSave_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e) {
			Context.SaveMnrProductComplianceCatalog(document);
		}
	}
}
