/*
 * A digit-only text editor of at most four characters that keeps a ProductCatalog's TnvedDopCode
 * object in step with its DopCode. Assigning Product moves a PropertyChanged subscription from the
 * old product to the new one. A DopCode change is then resolved against today's additional codes
 * for the product's TnvedTree entry, and OpenSpr lets the user pick one of those codes in a dialog
 * instead. The isDisableProductPropertyChanged flag marks writes the control makes itself, and the
 * tooltip shows the current TnvedDopCode name.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Spr;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;

namespace DALRETRO.CommonControls
{
	using ProductCatalog = DALRETRO.Domain.Models.Catalogs.ProductCatalog;
	public class VProductCatalogDopCodeEdit : TextEdit
	{
		/// <summary>
		/// Owner for the picker dialog and the message box; it stays null until SetParameters runs.
		/// </summary>
		private Window ownerWindow;
		public static readonly DependencyProperty ProductProperty = DependencyProperty.Register(
			"Product",
			typeof(ProductCatalog),
			typeof(VProductCatalogDopCodeEdit),
			new FrameworkPropertyMetadata(
				new PropertyChangedCallback(ProductProperty_Chnaged)));
		/// <summary>
		/// Set while this control writes TnvedDopCode, so the DopCode lookup branch of the handler
		/// is skipped; the tooltip refresh still runs for those writes.
		/// </summary>
		private bool isDisableProductPropertyChanged;
		public VProductCatalogDopCodeEdit()
		{
			ValidateOnTextInput = false;
			ValidateOnEnterKeyPressed = false;
			MaxLength = 4;
			this.PreviewTextInput += VTnvedDopCodeEdit_PreviewTextInput;
		}

		private void VTnvedDopCodeEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Only the first character of each input chunk is tested, and a non-digit is swallowed
			// by marking the event handled: "a" is dropped, "7" passes.
			if (e.Text.Length > 0 && !Char.IsDigit(e.Text[0]))
			{
				e.Handled = true;
			}
		}

		public void OpenSpr()
		{
			if (Product != null)
			{
				Cursor = Cursors.Wait;

				List<TnvedDopCode> _tnvedDopCodes = null;

				// The codes come from the TnvedTree entry found by the product's TnvedCode,
				// filtered to those valid today; an empty code or an unknown entry leaves the list
				// null.
				if (!string.IsNullOrEmpty(Product.TnvedCode))
				{
					TnvedTree _tnved = AppServices.Context.SessionManager.Catalogs.TnvedTree.GetByCode(Product.TnvedCode);
					if (_tnved != null)
					{
						_tnvedDopCodes = _tnved.GetDopCodes(DateTime.Today);
					}
				}

				if (_tnvedDopCodes == null || _tnvedDopCodes.Count == 0)
				{
					// The cursor is restored before the modal box opens, so it does not stay in
					// the wait state while the box is shown.
					Cursor = Cursors.Arrow;
					DXMessageBox.Show(ownerWindow,
						$"Дополнительные коды не найдены!",
						"Внимание!",
							MessageBoxButton.OK,
							MessageBoxImage.Asterisk);
					return;
				}

				TnvedDopCodesWindow window = new TnvedDopCodesWindow(_tnvedDopCodes);

				window.Owner = ownerWindow;
				window.SelectedTnvedDopCode = Product.TnvedDopCode;

				Cursor = Cursors.Arrow;

				if (window.ShowDialog() == true)
				{
					// The guard stops this write from triggering the DopCode lookup; focus then
					// moves on to the next control.
					isDisableProductPropertyChanged = true;
					Product.TnvedDopCode = window.SelectedTnvedDopCode;
					isDisableProductPropertyChanged = false;
					MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				}
			}
		}

		

		public void SetParameters(Window ownerWindow)
		{
			this.ownerWindow = ownerWindow;
		}

		

		private static void ProductProperty_Chnaged(
			DependencyObject sender,
			DependencyPropertyChangedEventArgs e)
		{
			VProductCatalogDopCodeEdit edit = (VProductCatalogDopCodeEdit)sender;
			// Unsubscribing from the old product keeps a replaced product from still driving this
			// editor.
			if (e.OldValue is ProductCatalog)
			{
				((ProductCatalog)e.OldValue).PropertyChanged -= edit.VTnvedEdit_PropertyChanged;
			}

			if (e.NewValue is ProductCatalog)
			{
				((ProductCatalog)e.NewValue).PropertyChanged += edit.VTnvedEdit_PropertyChanged;
			}
			edit.UpdateToolTip();
		}

		void VTnvedEdit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "DopCode" && Product != null && !isDisableProductPropertyChanged)
			{
				if (!string.IsNullOrEmpty(Product.TnvedCode))
				{
					TnvedTree tnved = AppServices.Context.SessionManager.Catalogs.TnvedTree.GetByCode(Product.TnvedCode);
					if (tnved != null)
					{
						// The result may be null when no code matches; it is stored anyway, under
						// the guard flag.
						TnvedDopCode dopCode = tnved.FindDopCode(DateTime.Today, Product.DopCode);
						isDisableProductPropertyChanged = true;
						Product.TnvedDopCode = dopCode;
						isDisableProductPropertyChanged = false;
					}
				}
			}
			else if (e.PropertyName == "DopCodeID" || e.PropertyName == "TnvedDopCode")
			{
				UpdateToolTip();
			}
		}

		private void UpdateToolTip()
		{
			if (Product != null)
			{
				ToolTip = Product.TnvedDopCode == null ? null : Product.TnvedDopCode.Name;
			}
			else
			{
				ToolTip = null;
			}
		}

		public ProductCatalog Product
		{
			get => GetValue(ProductProperty) as ProductCatalog;
			set
			{
				SetValue(ProductProperty, value);
			}
		}
	}
}
