/*
 * A digit-only text editor of at most ten characters that keeps a ProductCatalog's TnvedTree in
 * step with its TnvedCode. When TnvedCode changes, the code is looked up in the session catalog
 * and the code is normalised to the entry's own Code. If the code is unknown, the picker dialog
 * opens so the user can choose an entry. SetParameters supplies the catalog collections for that
 * dialog, and the tooltip shows the selected entry's name.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Input;
using DALRETRO.Domain.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using DALRETRO.Domain.Models.Catalogs;
using System.Security.Policy;
using DevExpress.Xpf.Editors;
using DALRETRO.Spr;
using DALRETRO.AppServices;

namespace DALRETRO.CommonControls
{
	using ProductCatalog = DALRETRO.Domain.Models.Catalogs.ProductCatalog;
	public class VProductCatalogTnvedEdit :
		TextEdit
	{
		/// <summary>
		/// These collections are passed to TnvedWindow and are null until SetParameters is called.
		/// </summary>
		ObservableCollection<TnvedTree> tnved10;
		ObservableCollection<TnvedTree> tnvedTree;
		ObservableCollection<TnvedTree> tnved10All;
		Window ownerWindow;
		public static readonly DependencyProperty ProductProperty = DependencyProperty.Register(
			"Product",
			typeof(ProductCatalog),
			typeof(VProductCatalogTnvedEdit),
			new FrameworkPropertyMetadata(
				new PropertyChangedCallback(ProductProperty_Chnaged)));
		private bool isDisableProductPropertyChanged;
		public VProductCatalogTnvedEdit()
		{
			ValidateOnTextInput = false;
			ValidateOnEnterKeyPressed = false;
			MaxLength = 10;
			this.PreviewTextInput += VTnvedEdit_PreviewTextInput;
		}

		/// <summary>
		/// Only the first character of each input is checked, and non-digits are dropped.
		/// </summary>
		private void VTnvedEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (e.Text.Length > 0 && !Char.IsDigit(e.Text[0]))
			{
				e.Handled = true;
			}
		}

		public void OpenTnvedSpr()
		{
			if (Product != null)
			{
				Cursor = Cursors.Wait;
				var window = new TnvedWindow(tnvedTree, tnved10, tnved10All);
				// The dialog preselects the product's current code.
				window.SelectedTnvedCode = Product.TnvedCode;
				Cursor = Cursors.Arrow;

				if (window.ShowDialog() == true)
				{
					// The guard keeps the TnvedCode handler from re-resolving these writes; with
					// no selection, TnvedCode is kept and only TnvedTree is cleared.
					isDisableProductPropertyChanged = true;

					if (window.SelectedTnved != null)
					{
						Product.TnvedCode = window.SelectedTnved.Code;
					}

					Product.TnvedTree = window.SelectedTnved;
					isDisableProductPropertyChanged = false;
					MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				}

			}
		}

		public void SetParameters(ObservableCollection<TnvedTree> tnved10, ObservableCollection<TnvedTree> tnvedTree,
				ObservableCollection<TnvedTree> tnved10All, Window ownerWindow)
		{
			this.tnved10 = tnved10;
			this.tnvedTree = tnvedTree;
			this.tnved10All = tnved10All;
			this.ownerWindow = ownerWindow;
		}

		

		private static void ProductProperty_Chnaged(
			DependencyObject sender,
			DependencyPropertyChangedEventArgs e)
		{
			VProductCatalogTnvedEdit edit = (VProductCatalogTnvedEdit)sender;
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

		/// <summary>
		/// Detaches the handler from the current product without changing Product, because the
		/// change callback runs only when Product is reassigned.
		/// </summary>
		public void UnlinkPropertyChanged()
		{
			if (Product != null)
			{
				Product.PropertyChanged -= VTnvedEdit_PropertyChanged;
			}
		}

		void VTnvedEdit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "TnvedCode" && Product != null && !isDisableProductPropertyChanged)
			{
				// A null, empty or whitespace code gives null without a catalog lookup.
				TnvedTree tnved = Product.TnvedCode == null || Product.TnvedCode.Trim().Length == 0 ? null :
					AppServices.Context.SessionManager.Catalogs.TnvedTree.GetByCode(Product.TnvedCode);
				isDisableProductPropertyChanged = true;
				if (tnved != null)
				{
					// Writing back the entry's own Code stores the catalog form; the guard flag
					// stops this write from re-entering this branch.
					Product.TnvedCode = tnved.Code;
				}

				Product.TnvedTree = tnved;
				isDisableProductPropertyChanged = false;

				// For an unknown non-blank code, for example "1234" with no entry, the picker is
				// queued with Dispatcher.BeginInvoke. It therefore opens after the current change
				// notification finishes, preselected with that code.
				if (Product.TnvedTree == null && Product.TnvedCode != null && Product.TnvedCode.Trim().Length > 0)
				{
					Dispatcher.BeginInvoke(new Action(() =>
					{
						OpenTnvedSpr();
					}), null);
				}
			}
			else if (e.PropertyName == "TnvedID" || e.PropertyName == "TnvedTree")
			{

				UpdateToolTip();
			}
		}

		private void UpdateToolTip()
		{
			if (Product != null)
			{
				ToolTip = Product.TnvedTree == null ? null : Product.TnvedTree.Name;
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
