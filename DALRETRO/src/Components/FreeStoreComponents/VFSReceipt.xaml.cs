/*
 * A WPF user control that edits a free-store receipt: a header with date, store and other fields,
 * plus a product grid hosted in a VProductsEditor. Setting Document binds the catalogs manager,
 * decides the read-only state and shows one of two header panels and grid views according to
 * ReceiptType. The constructor subscribes to store-catalog, identifier-catalog and
 * special-procedure events, which refresh the store lists and identifier checks. Unsubscribe
 * detaches those handlers. The date editors write back to the document header and reject dates
 * past the license stop date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.CommonControls;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Info;

namespace DALRETRO.Components.FreeStoreComponents
{
	/// <summary>
	/// Логика взаимодействия для VFSReceipt.xaml
	/// </summary>
	public partial class VFSReceipt : UserControl
	{
		private readonly VRibbon ribbon;
		private readonly ErrorsNavigator errorsNavigator;
		public readonly FormatDTCatalogsManager formatDTCatalogsManager;
		public readonly VProductsEditor vProductsEditor;

		private FSReceipt document;
		private bool isReadOnly;

		public VFSReceipt(VRibbon ribbon, ErrorsNavigator errorsNavigator)
		{
			InitializeComponent();
			this.ribbon = ribbon;
			this.errorsNavigator = errorsNavigator;

			// The store catalog is reloaded before the combo lists are built, and its Reloaded
			// handler is attached only at the end of the constructor.
			Context.SessionManager.Catalogs.FreeStores.Reload();
			ReloadFreeStores();

			formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();
			eCurrencyContract.ItemsSource = this.formatDTCatalogsManager.Currencies;

			vProductsEditor = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
			borderContent.Child = vProductsEditor;

			// When an FSReceipt becomes the data context, the date editors are filled from its
			// header without triggering their change handler.
			DataContextChanged += VPurchaseInvoiceDocument_DataContextChanged;

			// These session-wide objects hold references to this control through the handlers
			// until Unsubscribe removes them.
			Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged += SpecialProcedures_PropertyChanged;
			Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.Reloaded += EnsTruIdentifierCatalog_Reloaded;
			Context.SessionManager.Catalogs.FreeStores.Reloaded += FreeStores_Reloaded;
		}

		void EnsTruIdentifierCatalog_Reloaded(object sender, EventArgs e)
		{
			ReloadEnsTruCatalog();
		}

		/// <summary>
		/// Removes exactly the three handlers attached in the constructor, so it should be called
		/// when the control is discarded.
		/// </summary>
		public void Unsubscribe()
		{
			Context.SessionManager.Catalogs.FreeStores.Reloaded -= FreeStores_Reloaded;
			Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.Reloaded -= EnsTruIdentifierCatalog_Reloaded;
			Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged -= SpecialProcedures_PropertyChanged;
		}

		private void FreeStores_Reloaded(object sender, EventArgs e)
		{
			ReloadFreeStores();
		}

		/// <summary>
		/// Any special-procedure setting change refreshes the stores and identifier checks. The
		/// fill-identifiers button is enabled unless the control is read-only, and it is visible
		/// only when its setting is on.
		/// </summary>
		private void SpecialProcedures_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ReloadFreeStores();
			ReloadEnsTruCatalog();
			this.ribbon.bFillIdentifiers.IsEnabled = !this.IsReadOnly;
			this.ribbon.bFillIdentifiers.IsVisible = Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptEnableFillIdentificatorsSTZ;
		}

		/// <summary>
		/// If other stores are allowed, all stores are listed. Otherwise only the current store is
		/// listed when one is set, and an empty list is used when it is not, so no store can be
		/// picked.
		/// </summary>
		private void ReloadFreeStores()
		{
			ObservableCollection<FreeStore> freeStores = Context.SessionManager.Catalogs.FreeStores.GetFreeStores();
			Guid? currentStoreID = Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore;
			if (Context.SessionManager.UserSettingsManager.SpecialProcedures.AllowCreateDocsOtherStores)
			{
				eFreeStore.ItemsSource = freeStores.ToList();
			}
			else if (currentStoreID.HasValue)
			{
				eFreeStore.ItemsSource = freeStores.Where(a => a.ID == currentStoreID.Value).ToList();
			}
			else
			{
				eFreeStore.ItemsSource = new List<FreeStore>();
			}

			// Both header panels share the same list instance.
			eFreeStore77.ItemsSource = eFreeStore.ItemsSource;
		}

		/// <summary>
		/// Sets the identifier-check flag for the current receipt kind, then raises the identifier
		/// change inside update brackets so the error list and grid refresh once.
		/// </summary>
		private void ReloadEnsTruCatalog()
		{
			if (IsReceipt77)
			{
				this.errorsNavigator.AllowFSIdentifierReceipt77 = Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptCheckIdentifierByEnsTruCatalog;
			}
			else
			{
				this.errorsNavigator.AllowFSIdentifierReceipt = Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptCheckIdentifierByEnsTruCatalog;
			}
			errorsNavigator.BeginUpdate();
			// The grid may be null here, hence the null-conditional calls.
			vProductsEditor.grid?.BeginDataUpdate();
			Document.InvokeFSIdentfierPropertyChange();
			errorsNavigator.EndUpdate();
			vProductsEditor.grid?.EndDataUpdate();
		}


		private void VPurchaseInvoiceDocument_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is FSReceipt doc)
			{
				SetDate(doc.DocHeader.EventDate);
			}
		}

		/// <summary>
		/// The change handlers are detached while writing so that a programmatic value is neither
		/// re-validated nor written back to the header. eRegNum2 also shows the date and shares the
		/// handler.
		/// </summary>
		private void SetDate(DateTime date)
		{
			eDate.EditValueChanged -= eDate_EditValueChanged;
			eRegNum2.EditValueChanged -= eDate_EditValueChanged;

			eDate.EditValue = date;
			eRegNum2.EditValue = date;

			eDate.EditValueChanged += eDate_EditValueChanged;
			eRegNum2.EditValueChanged += eDate_EditValueChanged;
		}

		/// <summary>
		/// A cleared value restores the header date. A DateTime after the license StopDate shows a
		/// warning and restores the header date. Any other DateTime is stored. Non-DateTime values
		/// are ignored.
		/// </summary>
		private void eDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			var doc = (FSReceipt)DataContext;
			if (e.NewValue == null)
			{
				SetDate(doc.DocHeader.EventDate);
				return;
			}
			if (e.NewValue is DateTime)
			{
				if ((DateTime)e.NewValue > LicContext.LicenseData.StopDate)
				{
					DXMessageBox.Show(this.GetWindow(), "Невозможно установить дату, больше чем дата окончания действия программы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
					SetDate(doc.DocHeader.EventDate);
					return;
				}
				doc.DocHeader.EventDate = (DateTime)e.NewValue;
			}
		}

		public FSReceipt Document
		{
			get { return document; }
			set
			{
				document = value;

				formatDTCatalogsManager.BindingDocument(document);

				string message;
				string userName;
				// The document is read-only when another user holds a lock on it or when IsHeld is
				// true.
				IsReadOnly = Context.CheckIsLockingDocumet(document.DocHeader, out message, out userName) || document.IsHeld == true;
				DataContext = document;
				vProductsEditor.DocHeader = document.DocHeader;
				gridDocParamsFSReceipt.Visibility = Visibility.Collapsed;
				gridDocParamsFSReceipt77.Visibility = Visibility.Collapsed;
				// A null or 0 ReceiptType gives the standard panel, with the PT view when IsPT is
				// true. Any other value gives the 77 panel, with copy/paste disabled.
				if ((document.ReceiptType == null) || (document.ReceiptType == 0))
				{
					gridDocParamsFSReceipt.Visibility = Visibility.Visible;

					if (document.IsPT == true)
						vProductsEditor.SetProductsEditorView(ProductsEditorView.FSReceiptPT, false);
					else
						vProductsEditor.SetProductsEditorView(ProductsEditorView.FSReceipt, false);

					vProductsEditor.AllowCopyPaste = true;
				}
				else
				{
					gridDocParamsFSReceipt77.Visibility = Visibility.Visible;
					vProductsEditor.SetProductsEditorView(ProductsEditorView.FSReceipt77, true);
					vProductsEditor.AllowCopyPaste = false;
				}
				// Products are assigned only after the grid view has been chosen.
				vProductsEditor.Products = document.Items;
			}
		}

		private void ClassKeyDown(object sender, KeyEventArgs e)
		{
			FocusHelper.KeyDown(sender, e);
		}

		/// <summary>
		/// DisableEditors and EnableEditors open and close a grid data update, so calls must be
		/// paired.
		/// </summary>
		public void DisableEditors()
		{
			vProductsEditor.grid.BeginDataUpdate();
		}

		public void EnableEditors()
		{
			vProductsEditor.grid.EndDataUpdate();
		}

		/// <summary>
		/// Pushes the flag to every header editor of both panels and to the product editor; the
		/// ribbon button is not updated here.
		/// </summary>
		public bool IsReadOnly
		{
			get { return isReadOnly; }
			set
			{
				isReadOnly = value;

				eDate.IsReadOnly = value;
				eComment.IsReadOnly = value;
				eFreeStore.IsReadOnly = value;
				eRegNum1.IsReadOnly = value;
				eRegNum2.IsReadOnly = value;
				eRegNum3.IsReadOnly = value;
				eProcedure.IsReadOnly = value;
				eFreeStore77.IsReadOnly = value;
				eComment77.IsReadOnly = value;
				eContractor.IsReadOnly = value;
				eCurrencyContract.IsReadOnly = value;
				vProductsEditor.IsReadOnly = value;
			}
		}

		/// <summary>
		/// True only when ReceiptType is exactly 1. A null document or a null type gives false.
		/// </summary>
		public bool IsReceipt77
		{
			get
			{
				if (document != null)
				{
					if (document.ReceiptType != null)
						return document.ReceiptType.Value == 1;
					return false;
				}
				return false;
			}
		}

		/// <summary>
		/// Adding rows is blocked for type-77 receipts. The filter is cleared and toggled off and
		/// on so that the new row is not hidden, then the new row is focused and selected.
		/// </summary>
		public void AddProduct()
		{
			if (IsReceipt77)
				return;
			this.vProductsEditor.grid.FilterString = "";
			this.vProductsEditor.grid.IsFilterEnabled = false;
			this.vProductsEditor.grid.IsFilterEnabled = true;
			Product product = this.document.Items.Add();
			this.vProductsEditor.grid.View.ClearSelection();
			this.vProductsEditor.FocusedRow = product;
			((TableView)this.vProductsEditor.grid.View).SelectRow(this.vProductsEditor.grid.View.FocusedRowHandle);
		}

		/// <summary>
		/// Deleting is also blocked for type-77 receipts. An empty selection only shows a warning.
		/// </summary>
		public void DeleteProduct()
		{
			if (IsReceipt77)
				return;
			Window window = this.GetWindow();
			List<object> selectedRows = this.vProductsEditor.grid.GetSelectedRows();
			if (selectedRows.Count == 0)
			{
				DXMessageBox.Show(window, "Выберите товар!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			if (DXMessageBox.Show(window, "Удалить выбранные товары?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// Removals run inside BeginUpdate/EndUpdate, and finally guarantees EndUpdate even
				// if Remove throws.
				this.Document.Items.BeginUpdate();
				try
				{
					// Each selected row object is cast to Product.
					foreach (Product product in selectedRows)
					{
						this.document.Items.Remove(product);
					}
				}
				finally
				{
					this.Document.Items.EndUpdate();
				}
				// The open cell editor is closed and the selection cleared after the rows are
				// gone.
				this.vProductsEditor.grid.View.CloseEditor();
				((TableView)this.vProductsEditor.grid.View).ClearSelection();
			}
		}


		public void MoveNextWarning()
		{
			vProductsEditor.MoveToNextWarning();
		}

		public void MovePrevWarning()
		{
			vProductsEditor.MoveToPrevWarning();
		}

		private void VFSReceipt_Loaded(object sender, RoutedEventArgs e)
		{
			// The handler detaches itself, so the splash screen appears only on the first load.
			Loaded -= VFSReceipt_Loaded;
			DXSplashScreen.Show<Controls.LoadingSplashScreen>();
		}
	}
}
