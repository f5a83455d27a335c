/*
 * Code-behind for a WPF view that pairs a grid of accompanying documents with a grid of products
 * and links or unlinks documents to the selected products. The constructor loads the document
 * collection from the PD context and wires the radio buttons; UserControl_Loaded then builds the
 * attached-documents list and the product list. The radio buttons pick where products come from
 * (the product catalog, a specification set by SetData, or either one filtered by the selected
 * documents or by having no documents), and RefreshProducts rebuilds the product grid for that
 * choice. Linking is done by dragging documents onto the attached-documents list, by the link
 * button or by F3. Unlinking is done from that list's context menu or by dragging items out of it.
 * After each link or unlink, the per-product document counts are recomputed and the product
 * selection is restored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Data.Async.Helpers;
using DevExpress.Data.Linq;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.DataSources;
using DevExpress.Xpf.Core.ServerMode;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.DragDrop;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PDServices;
using DALRETRO.CommonControls;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Helpers;
using DALRETRO.Import;
using Document = DALRETRO.Domain.Models.Document.Document;

namespace DALRETRO.ProductDocuments {
	using ProductCatalog = DALRETRO.Domain.Models.Catalogs.ProductCatalog;
	public partial class VProductDocuments : UserControl {
		#region Constructors

		public VProductDocuments() {
			InitializeComponent();
			// The designer stops here, so the contexts and the documents field stay null at design
			// time; FillLinkDocuments guards against that null.
			if(DesignerProperties.GetIsInDesignMode(this)) return;

			pdContext = Context.GetPDContext();
			productCatalogContext = Context.GetProductCatalogContext();

			// Items added to or removed from attachedDocuments appear in the list box at once,
			// because it is an ObservableCollection.
			lbeAttachedDocuments.ItemsSource = attachedDocuments;

			comboStatus.ItemsSource = GetStatusList();
			comboIconType.ItemsSource = GetIconTypeList();

			// The same collection backs the document grid, DoEdit, the delete handler and the
			// import window, so changes made through it show in the grid.
			documents = pdContext.GetDocuments();
			gridDocuments.ItemsSource = documents;

			UpdateAllDocuments();

			txtDocsAddedTitle.Visibility = Visibility.Hidden;
			txtDocsAdded.Visibility = Visibility.Hidden;

			// Columns are created in code so that user-defined fields from Context.GetUserFields
			// can be added after the fixed ones.
			this.CreateProductColumns();

			vTip.Visibility = Visibility.Hidden;

			// These handlers do nothing until isLoadedControl becomes true in UserControl_Loaded,
			// so setting IsChecked earlier (for example from SetData) only records the mode.
			rbProductCatalogs.Checked += this.rbProductCatalogs_Checked;
			rbProductsSpecification.Checked += this.rbProductsSpecification_Checked;
			rbProductsSpecificationSelectedDocument.Checked += this.rbProductsSpecificationSelectedDocument_OnChecked;
			rbProductsSpecificationWODocument.Checked += this.rbProductsSpecificationWODocument_Checked;

			// Add, edit and delete are each enabled by license. The handlers still check
			// CheckAllowEditSpr each time they run.
			bAddDocument.IsEnabled = Context.AllowLic(LicItem.DocumentsCatalog, LicOper.Add);
			bEditDocument.IsEnabled = Context.AllowLic(LicItem.DocumentsCatalog, LicOper.Edit);
			bDeleteDocument.IsEnabled = Context.AllowLic(LicItem.DocumentsCatalog, LicOper.Delete);
		}

		#endregion

		#region Other Methods

		/// <summary>
		/// Display list for the status combo: one entry per DocumentStatus value, each with a
		/// Russian caption.
		/// </summary>
		private List<DocumentStatusObject> GetStatusList() {
			List<DocumentStatusObject> statusList = new List<DocumentStatusObject> {
				new DocumentStatusObject { Status = DocumentStatus.Actual, Name = "Действующий" },
				new DocumentStatusObject { Status = DocumentStatus.Warning, Name = "Предупреждение" },
				new DocumentStatusObject { Status = DocumentStatus.Error, Name = "Просроченный документ" }
			};

			return statusList;
		}

		/// <summary>
		/// Items for the icon-type combo, one for each of the five icon types, with no captions.
		/// </summary>
		private List<DocumentIconTypeObject> GetIconTypeList() {
			List<DocumentIconTypeObject> iconTypeList = new List<DocumentIconTypeObject> {
				new DocumentIconTypeObject { DocumentIconType = DocumentIconType.IconType1 },
				new DocumentIconTypeObject { DocumentIconType = DocumentIconType.IconType2 },
				new DocumentIconTypeObject { DocumentIconType = DocumentIconType.IconType3 },
				new DocumentIconTypeObject { DocumentIconType = DocumentIconType.IconType4 },
				new DocumentIconTypeObject { DocumentIconType = DocumentIconType.IconType5 }
			};

			return iconTypeList;
		}

		/// <summary>
		/// A non-null header switches the view to specification mode: the specification radio is
		/// shown, selected and captioned with the header's number. With null, the radio stays
		/// collapsed and catalog mode is selected.
		/// </summary>
		public void SetData(DocHeader docheader) {
			header = docheader;
			rbProductsSpecification.Visibility = Visibility.Collapsed;
			if(docheader != null) {
				rbProductsSpecification.Visibility = Visibility.Visible;
				rbProductsSpecification.IsChecked = true;
				rbProductsSpecification.Content = string.Format("из спецификации №{0}", docheader.NumberView);
			} else rbProductCatalogs.IsChecked = true;
		}

		/// <summary>
		/// Non-generic overload. With useFeedback it binds the grid to an instant-feedback source
		/// keyed by ID, which loads rows asynchronously; otherwise it binds the query directly.
		/// </summary>
		private void ShowProducts(IQueryable products, bool useFeedback = true) {
			entityInstantFeedbackDataSource = new EntityInstantFeedbackDataSource {
				KeyExpression = "ID",
				QueryableSource = products
			};

			if(useFeedback) {
				gridProducts.ItemsSource = entityInstantFeedbackDataSource.Data;
			} else {
				gridProducts.ItemsSource = products;
			}

			this.RefreshCountRows();
		}

		/// <summary>
		/// Overload for catalog queries: the query is run at once and the grid gets a plain list,
		/// so rows are real ProductCatalog objects and not async proxies.
		/// </summary>
		private void ShowProducts(IQueryable<ProductCatalog> products, bool useFeedback = true) {
			List<ProductCatalog> productCatalogsList = products.ToList();
			gridProducts.ItemsSource = productCatalogsList;

			this.RefreshCountRows();
		}

		/// <summary>
		/// The count shows the grid's visible rows after filtering. It is also refreshed from
		/// gridProducts_PropertyChanged whenever VisibleRowCount changes.
		/// </summary>
		private void RefreshCountRows() {
			tbCountProducts.Text = gridProducts.VisibleRowCount.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Opens the modal editor. On cancel nothing changes. On OK a new document is added to the
		/// shared collection, and the edited row is selected and focused.
		/// </summary>
		private void DoEdit(Document doc, bool isNew) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;

			Window window = new DocumentEditWindow(doc);
			window.Owner = WindowHelper.GetWindow(this);
			if(window.ShowDialog() != true) return;
			if(isNew) documents.Add(doc);
			// The row handle is found from the document's position in a list snapshot of the
			// collection, which matches the grid's list-source index.
			int listIndex = documents.ToList().IndexOf(doc);
			int rowHandle = gridDocuments.GetRowHandleByListIndex(listIndex);
			viewDocuments.ClearSelection();
			viewDocuments.SelectRow(rowHandle);
			viewDocuments.FocusedRow = doc;
		}

		/// <summary>
		/// Starts a new document pre-filled from the auto-filter row, so values typed there become
		/// initial values. For example, a Number filter of "12" gives doc.Number = "12".
		/// </summary>
		private void bAddDocument_Click(object sender, RoutedEventArgs e) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;

			Document doc = new Document();
			if(clmCodeDocument.AutoFilterValue != null) {
				// The document code and the country are looked up by exact match on the filter
				// text. If nothing matches, that field is left unset.
				DocumentCode dc = Context.SessionManager.Catalogs.DocumentCodeCatalog.GetAllOrdered()
					.FirstOrDefault(a => a.Code == (string)clmCodeDocument.AutoFilterValue);
				if(dc != null) doc.DocumentCode = dc;
			}

			if(clmNumber.AutoFilterValue != null) doc.Number = (string)clmNumber.AutoFilterValue;
			if(clmName.AutoFilterValue != null) doc.Name = (string)clmName.AutoFilterValue;
			// The date filters are cast directly to DateTime, so these casts rely on the column
			// filter holding a DateTime value.
			if(clmDate.AutoFilterValue != null) doc.Date = (DateTime)clmDate.AutoFilterValue;
			if(clmStartDate.AutoFilterValue != null) doc.StartDate = (DateTime)clmStartDate.AutoFilterValue;
			if(clmStopDate.AutoFilterValue != null) doc.StopDate = (DateTime)clmStopDate.AutoFilterValue;
			if(clmComment.AutoFilterValue != null) doc.Comment = (string)clmComment.AutoFilterValue;
			if(clmCountryCode.AutoFilterValue != null) {
				Country country = Context.SessionManager.Catalogs.Country.GetAllOrdered()
					.FirstOrDefault(a => a.Alpha2 == (string)clmCountryCode.AutoFilterValue);
				if(country != null) doc.IssueCountry = country;
			}

			this.DoEdit(doc, true);
			// The count is refreshed even when the editor was cancelled.
			UpdateAllDocuments();
		}

		private void bEditDocument_Click(object sender, RoutedEventArgs e) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;

			// Editing acts on the focused row, not on the whole selection.
			Document doc = viewDocuments.FocusedRow as Document;
			if(doc == null) {
				DXMessageBox.Show(this, "Выберите документ.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			this.DoEdit(doc, false);
		}

		private void bDeleteDocument_Click(object sender, RoutedEventArgs e) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;

			SelectedRowsCollection rows = viewDocuments.SelectedRows;
			if(rows == null || rows.Count == 0) {
				DXMessageBox.Show(this, "Выберите документы, который хотите удалить.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			// One attached document among the selection is enough to switch to the confirmation
			// text that also mentions unlinking from products.
			bool isLinked = rows.Any(t => pdContext.IsAttachedDocument((Document)t));

			string message = rows.Count > 1 ? "Вы действительно хотите удалить выбранные документы?" : "Вы действительно хотите удалить выбранный документ?";
			if(isLinked) {
				message = rows.Count > 1 ? "Документы привязаны к товарам НС. \"Отвязать\" от всех товаров и удалить документы?" :
					"Документ привязан к товарам НС. \"Отвязать\" от всех товаров и удалить документ?";
			}

			if(DXMessageBox.Show(this, message, "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
				// BeginDataUpdate/EndDataUpdate batch the removals so the grid redraws once. The
				// finally block ends the update even if deletion throws.
				gridDocuments.BeginDataUpdate();
				try {
					List<Document> docForDelete = rows.Cast<Document>().ToList();

					pdContext.DeleteDocuments(docForDelete);

					foreach(Document t in docForDelete) {
						documents.Remove(t);
					}
				} finally {
					gridDocuments.EndDataUpdate();
				}

				// Deleted documents may have been in the attached list, so that list is rebuilt
				// from the selected products.
				this.FillLinkDocuments();
				UpdateAllDocuments();
			}
		}

		/// <summary>
		/// Wraps each dragged Document in a DragAndDropDocument, the same item type the
		/// attached-documents list holds, so the drop target receives items it can use.
		/// </summary>
		private void GridDragDropManager_StartDrag(object sender, GridStartDragEventArgs e) {
			if(e.Manager.DraggingRows == null) return;


			// The rows are copied before the clear; otherwise the originals would be lost.
			List<object> listForDrag = new List<object>(e.Manager.DraggingRows.Cast<object>());
			e.Manager.DraggingRows.Clear();
			foreach(Document item in listForDrag) {
				e.Manager.DraggingRows.Add(new DragAndDropDocument() { Document = item });
			}
		}

		/// <summary>
		/// When the list-box drag manager reports AllowDeleted, the rows it is dragging are
		/// unlinked from the selected products.
		/// </summary>
		protected override void OnPreviewMouseUp(MouseButtonEventArgs e) {
			base.OnPreviewMouseUp(e);

			if(this.listBoxDragDropManager.AllowDeleted()) {
				if(this.listBoxDragDropManager.DraggingRows == null || this.listBoxDragDropManager.DraggingRows.Count == 0) return;

				// The manager's rows are copied into a separate list before the list is passed to
				// DoUnlinkDocuments.
				List<DragAndDropDocument> list = new List<DragAndDropDocument>();
				foreach(DragAndDropDocument item in this.listBoxDragDropManager.DraggingRows) {
					list.Add(item);
				}

				DoUnlinkDocuments(list);
			}
		}

		/// <summary>
		/// Keeps the list-box drag manager's data area updated while the pointer moves during a
		/// drag it allows to delete.
		/// </summary>
		protected override void OnPreviewMouseMove(MouseEventArgs e) {
			base.OnPreviewMouseMove(e);

			if(this.listBoxDragDropManager.AllowDeleted()) {
				this.listBoxDragDropManager.SetDataArea();
			}
		}

		/// <summary>
		/// Unlinks every document selected in the attached list from the currently selected
		/// products.
		/// </summary>
		private void menuItemUnlinkDocuments_Click(object sender, RoutedEventArgs e) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;

			List<DragAndDropDocument> list = new List<DragAndDropDocument>();
			foreach(DragAndDropDocument item in lbeAttachedDocuments.SelectedItems) {
				list.Add(item);
			}
			DoUnlinkDocuments(list);
		}

		/// <summary>
		/// The unlink item is enabled only when at least one attached document is selected.
		/// </summary>
		private void contextMenuAttachedDocuments_Opened(object sender, RoutedEventArgs e) {
			menuItemUnlinkDocuments.IsEnabled = lbeAttachedDocuments.SelectedItems != null && lbeAttachedDocuments.SelectedItems.Count > 0;
		}

		private void gridDocuments_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			// Double-clicks on the filter row or auto-filter row are ignored, so typing a filter
			// there does not open the editor.
			TableViewHitInfo hitInfo = viewDocuments.CalcHitInfo(e.OriginalSource as DependencyObject);
			if(hitInfo == null || hitInfo.HitTest == TableViewHitTest.FilterRow || hitInfo.HitTest == TableViewHitTest.AutoFilterRow) return;

			Document doc = gridDocuments.GetRow(hitInfo.RowHandle) as Document;
			if(doc == null) return;

			// The edit handler uses the focused row; the check above only makes sure the click
			// landed on a document row.
			bEditDocument_Click(null, null);
		}

		private void lbeAttachedDocuments_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			// Editing from the attached list reuses DoEdit as an existing document. DoEdit
			// performs the permission check.
			if(!(this.lbeAttachedDocuments.SelectedItem is DragAndDropDocument firstItem) || firstItem.Document == null) return;

			DoEdit(firstItem.Document, false);
		}

		/// <summary>
		/// Each document-code editor gets the ordered code catalog when it loads.
		/// </summary>
		private void VDocumentCodeEdit_Loaded(object sender, RoutedEventArgs e) {
			((VDocumentCodeEdit)sender).ItemsSource = DALRETRO.AppServices.Context.SessionManager.Catalogs.DocumentCodeCatalog.GetAllOrdered();
		}

		private void menuItemAddDocument_Click(object sender, RoutedEventArgs e) {
			bAddDocument_Click(null, null);
		}

		private void menuItemEditDocument_Click(object sender, RoutedEventArgs e) {
			bEditDocument_Click(null, null);
		}

		private void menuItemChangeDocumentCode_Click(object sender, RoutedEventArgs e) {
			bChangeDocumentCode_Click(null, null);
		}

		private void menuItemDeleteDocument_Click(object sender, RoutedEventArgs e) {
			bDeleteDocument_Click(null, null);
		}

		/// <summary>
		/// Edit and delete are available only when a document row is focused. The other items are
		/// not changed here.
		/// </summary>
		private void contextMenuGridDocuments_Loaded(object sender, RoutedEventArgs e) {
			menuItemEditDocument.IsEnabled = viewDocuments.FocusedRow != null;
			menuItemDeleteDocument.IsEnabled = viewDocuments.FocusedRow != null;
		}

		/// <summary>
		/// The selection handler is attached only after the attached list is built, and
		/// isLoadedControl is set last, after the first RefreshProducts. This way the radio
		/// handlers start refreshing only once the initial load is done.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			this.RefreshSelectedCountRows();
			this.FillLinkDocuments();
			viewDocuments.SelectionChanged += viewDocuments_SelectionChanged;

			RefreshProducts();
			isLoadedControl = true;
		}

		/// <summary>
		/// Only the "by selected document" mode depends on which documents are selected, so other
		/// modes skip the reload.
		/// </summary>
		private void viewDocuments_SelectionChanged(object sender, GridSelectionChangedEventArgs e) {
			if(rbProductsSpecificationSelectedDocument.IsChecked == true) RefreshProducts();
		}


		#endregion

		#region Product Methods

		/// <summary>
		/// Builds a product column with list-style filter popups and immediate filtering. Text
		/// columns also filter with Contains. Any ParameterType not listed here throws.
		/// </summary>
		private static GridColumn CreateColumn(ParameterType parameterType) {
			GridColumn gridColumn = new GridColumn();
			gridColumn.FilterPopupMode = FilterPopupMode.List;
			gridColumn.ImmediateUpdateAutoFilter = true;
			gridColumn.ImmediateUpdateColumnFilter = true;

			switch(parameterType) {
				case ParameterType.Position:
					gridColumn.FieldName = "Position";
					gridColumn.Width = 100;
					gridColumn.Name = "clmPosition";
					break;
				case ParameterType.Article:
					gridColumn.FieldName = "Article";
					gridColumn.Width = 180;
					gridColumn.Name = "clmArticle";
					gridColumn.AutoFilterCondition = AutoFilterCondition.Contains;
					break;
				case ParameterType.Manufacturer:
					gridColumn.FieldName = "Manufacturer";
					gridColumn.Width = 120;
					gridColumn.Name = "clmManufacturer";
					gridColumn.AutoFilterCondition = AutoFilterCondition.Contains;
					break;
				case ParameterType.ProductModel:
					gridColumn.FieldName = "Model";
					gridColumn.Width = 120;
					gridColumn.Name = "clmModel";
					gridColumn.AutoFilterCondition = AutoFilterCondition.Contains;
					break;
				case ParameterType.ProductBrand:
					gridColumn.FieldName = "Brand";
					gridColumn.Width = 120;
					gridColumn.Name = "clmBrand";
					gridColumn.AutoFilterCondition = AutoFilterCondition.Contains;
					break;
				case ParameterType.Name:
					gridColumn.FieldName = "Name";
					gridColumn.Width = 250;
					gridColumn.Name = "clmName";
					gridColumn.AutoFilterCondition = AutoFilterCondition.Contains;
					break;
				case ParameterType.TnvedCode:
					gridColumn.FieldName = "TnvedCode";
					gridColumn.Width = 90;
					gridColumn.Name = "clmTnvedCode";
					break;
				case ParameterType.DopCode:
					gridColumn.FieldName = "DopCode";
					gridColumn.Width = 70;
					gridColumn.Name = "clmDopCode";
					break;
				case ParameterType.GoodyName:
					gridColumn.FieldName = "GoodyName";
					gridColumn.Width = 250;
					gridColumn.Name = "clmGoodyName";
					gridColumn.AutoFilterCondition = AutoFilterCondition.Contains;
					break;
				case ParameterType.OriginCountry:
					gridColumn.FieldName = "OriginCountry";
					gridColumn.Width = 250;
					gridColumn.Name = "OriginCountry";
					gridColumn.AutoFilterCondition = AutoFilterCondition.Contains;
					break;
				default:
					throw new Exception("Неопределен тип параметра.");
			}

			// The header text comes from the enum value's description.
			gridColumn.Header = Domain.Enumerations.GetEnumDescription(parameterType);

			return gridColumn;
		}

		/// <summary>
		/// Column order here is the left-to-right order in the grid: fixed columns first, then user
		/// fields, then the computed count.
		/// </summary>
		private void CreateProductColumns() {
			//столбцы иерархии документов
			gridProducts.Columns.Add(CreateColumn(ParameterType.Position));
			gridProducts.Columns.Add(CreateColumn(ParameterType.Name));
			gridProducts.Columns.Add(CreateColumn(ParameterType.GoodyName));
			gridProducts.Columns.Add(CreateColumn(ParameterType.Article));

			//столбцы каталога
			gridProducts.Columns.Add(CreateColumn(ParameterType.TnvedCode));
			gridProducts.Columns.Add(CreateColumn(ParameterType.Manufacturer));
			gridProducts.Columns.Add(CreateColumn(ParameterType.OriginCountry));
			gridProducts.Columns.Add(CreateColumn(ParameterType.ProductBrand));

			// Each user field binds via the path UserFieldsObject.<FieldName>. Bool fields get a
			// check editor and DateTime fields a date editor; other types use the default editor.
			foreach(UserFieldSettings userField in Context.GetUserFields()) {
				GridColumn column = new GridColumn {
					FieldName = "UserFieldsObject." + userField.FieldName,
					Name = "clm" + userField.FieldName,
					Header = userField.Caption,
					Width = 120,
					AllowAutoFilter = false
				};
				column.FilterPopupMode = FilterPopupMode.List;
				column.ImmediateUpdateAutoFilter = true;
				column.ImmediateUpdateColumnFilter = true;
				if(userField.FieldType == UserColumnType.Bool) column.EditSettings = new CheckEditSettings();
				else if(userField.FieldType == UserColumnType.DateTime) column.EditSettings = new DateEditSettings();
				gridProducts.Columns.Add(column);
			}

			//расчетные столбцы
			GridColumn countDocsColumn = new GridColumn() {
				UnboundType = DevExpress.Data.UnboundColumnType.Integer,
				FieldName = "CountDocs",
				Header = "Кол-во документов",
				Width = 120,
				ReadOnly = true,
				AllowColumnFiltering = DefaultBoolean.True,
				ShowInColumnChooser = true,
				AllowAutoFilter = true
			};
			// CountDocs is unbound; its value per row comes from
			// GridProducts_CustomUnboundColumnData.
			gridProducts.Columns.Add(countDocsColumn);
		}

		/// <summary>
		/// Collects the selected product rows. In instant-feedback mode a row can be a thread-safe
		/// proxy, unwrapped through OriginalRow, or a NotLoadedObject, which is skipped.
		/// </summary>
		private List<IProductDocs> GetSelectedProducts() {
			List<IProductDocs> products = new List<IProductDocs>();
			int[] indexes = this.viewProducts.GetSelectedRowHandles();
			foreach(int handle in indexes) {
				// The callback given to GetRow unwraps a delivered row in the same way as the code
				// after it.
				object row = this.gridProducts.DataController.GetRow(handle, (a) => {
					if(a is ReadonlyThreadSafeProxyForObjectFromAnotherThread) {
						ReadonlyThreadSafeProxyForObjectFromAnotherThread b = (ReadonlyThreadSafeProxyForObjectFromAnotherThread)a;
						products.Add(b.OriginalRow as IProductDocs);
					} else products.Add(a as IProductDocs);
				});

				if(row is DevExpress.Data.NotLoadedObject) continue;
				if(row is ReadonlyThreadSafeProxyForObjectFromAnotherThread) {
					ReadonlyThreadSafeProxyForObjectFromAnotherThread proxyRow = (ReadonlyThreadSafeProxyForObjectFromAnotherThread)row;
					products.Add(proxyRow.OriginalRow as IProductDocs);
				} else products.Add(row as IProductDocs);
			}

			// In specification mode with a specification radio selected, the rows are
			// specification products. Each is mapped by ID to its catalog reference, skipping
			// those without one and removing duplicates. For example, two specification rows
			// pointing to the same catalog item yield one entry.
			if(this.header != null && this.rbProductCatalogs.IsChecked == false) {
				List<IProductDocs> newProducts = new List<IProductDocs>();
				foreach(IProductDocs pc in products) {
					Product product = this.header.Products.FirstOrDefault(p => p.ID == pc.ID);
					if(product != null && product.ProductCatalogRef != null && !newProducts.Contains(product.ProductCatalogRef)) newProducts.Add(product.ProductCatalogRef);
				}

				return newProducts;
			}

			return products;
		}

		/// <summary>
		/// The text blocks are null-checked before use. The title text is fixed whatever the
		/// selection.
		/// </summary>
		private void RefreshSelectedCountRows() {
			int selectedCount = viewProducts.GetSelectedRowHandles().Length;
			if(tbCountSelectedProducts != null) tbCountSelectedProducts.Text = selectedCount.ToString(CultureInfo.InvariantCulture);
			if(tbAttachedDocumentTitle != null) {
				tbAttachedDocumentTitle.Text = "Привязанные к идентификатору производителя документы";
			}
		}

		/// <summary>
		/// Changing the product selection updates the selected count and rebuilds the attached
		/// documents for the new selection.
		/// </summary>
		private void viewProducts_SelectionChanged(object sender, GridSelectionChangedEventArgs e) {
			this.RefreshSelectedCountRows();
			this.FillLinkDocuments();
		}

		/// <summary>
		/// Without edit permission the dragged rows are cleared and the event is handled, so
		/// nothing is added to the list.
		/// </summary>
		private void listBoxDragDropManager_Drop(object sender, ListBoxDropEventArgs e) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) {
				e.DraggedRows.Clear();
				e.Handled = true;
				return;
			}

			if(e.DraggedRows != null) {
				List<IProductDocs> selectedProducts = this.GetSelectedProducts();
				if(selectedProducts.Count == 0) {
					DXMessageBox.Show(WindowHelper.GetWindow(this), "Необходимо выделить товары, к которым хотите привязать документы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
					e.DraggedRows.Clear();
					e.Handled = true;
					return;
				}

				// The documents are collected before pruning, so every dragged document is linked
				// even if it is already shown.
				List<Document> documents = new List<Document>();
				foreach(DragAndDropDocument item in e.DraggedRows) {
					documents.Add(item.Document);
				}

				// Dragged rows already present in attachedDocuments are removed so the list gets
				// no duplicates. The loop runs backwards so RemoveAt does not shift indexes still
				// to be visited. For example, dragging A and B with A already attached links both
				// but drops only B.
				for(int i = e.DraggedRows.Count - 1; i >= 0; i--) {
					if(this.attachedDocuments.Any(a => a.Document == ((DragAndDropDocument)e.DraggedRows[i]).Document)) e.DraggedRows.RemoveAt(i);
				}

				DoLinkDocuments(documents, selectedProducts);
			}
		}

		/// <summary>
		/// Replaces the attached list with the documents that pdContext reports for the selected
		/// products' IDs, drawn from the loaded documents collection.
		/// </summary>
		private void FillLinkDocuments() {
			if(this.documents == null) return;
			List<IProductDocs> products = this.GetSelectedProducts();
			List<Document> attachedDocs = this.pdContext.GetDocumentsByProducts(products.Select(a => a.ID).ToList(), this.documents, true);
			this.attachedDocuments.Clear();
			foreach(Document item in attachedDocs) {
				DragAndDropDocument newItem = new DragAndDropDocument() { Document = item };
				this.attachedDocuments.Add(newItem);
			}
		}

		/// <summary>
		/// Sets IsChanged, links through pdContext, then recomputes the per-product counts and
		/// redraws the product rows so CountDocs shows the new values.
		/// </summary>
		private void DoLinkDocuments(List<Document> documents, List<IProductDocs> selectedProducts) {
			IsChanged = true;

			List<Guid> selectedProductIds = selectedProducts.Select(a => a.ID).ToList();
			pdContext.DoLinkDocumentsToProducts(documents, selectedProductIds);

			this.productCatalogContext.UpdateCountDocsOnProducts();
			this.RefreshSelectedProductRows();
		}

		/// <summary>
		/// Unlinks against the current product selection, so the same documents stay linked to
		/// products that are not selected.
		/// </summary>
		private void DoUnlinkDocuments(List<DragAndDropDocument> list) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;

			IsChanged = true;
			List<Document> documents = list.Select(d => d.Document).ToList();
			List<IProductDocs> selectedProducts = this.GetSelectedProducts();
			List<Guid> selectedProductIds = selectedProducts.Select(a => a.ID).ToList();
			this.pdContext.DoUnlinkDocuments(documents, selectedProductIds);

			this.productCatalogContext.UpdateCountDocsOnProducts();
			this.RefreshSelectedProductRows();

			// The items are removed from attachedDocuments directly instead of being rebuilt
			// through FillLinkDocuments.
			foreach(DragAndDropDocument item in list) {
				attachedDocuments.Remove(item);
			}

			// In "by selected document" mode, the product list is reloaded only if an unlinked
			// document is among the selected documents, since only then can the filtered product
			// set change.
			if(rbProductsSpecificationSelectedDocument.IsChecked == true) {
				if(GetSelectedDocuments().Join(documents, sd => sd.ID, d => d.ID, (sd, d) => sd).Any()) {
					RefreshProducts();
				}
			}
		}

		/// <summary>
		/// The selection handler is detached so that reselecting rows does not rebuild the attached
		/// list on every row. It is reattached in finally even if the refresh throws.
		/// </summary>
		private void RefreshSelectedProductRows() {
			this.viewProducts.SelectionChanged -= this.viewProducts_SelectionChanged;
			try {
				// Row handles are saved before RefreshData and selected again afterwards, inside
				// BeginSelection/EndSelection, so the change is applied as one batch.
				int[] indexes = this.viewProducts.GetSelectedRowHandles();
				this.gridProducts.RefreshData();
				this.viewProducts.BeginSelection();
				foreach(int i in indexes) {
					this.viewProducts.SelectRow(i);
				}
			} finally {
				this.viewProducts.EndSelection();
				this.viewProducts.SelectionChanged += this.viewProducts_SelectionChanged;
			}
		}

		private List<Document> GetSelectedDocuments() {
			return viewDocuments.SelectedRows.Cast<Document>().ToList();
		}

		/// <summary>
		/// A header set through SetData means specification mode; null means catalog mode.
		/// </summary>
		private bool IsLoadBasedOnSpecification() {
			return header != null;
		}

		/// <summary>
		/// Rebuilds the product grid for the current radio choice, showing a wait cursor that the
		/// finally block always resets.
		/// </summary>
		private void RefreshProducts() {
			Cursor = Cursors.Wait;

			try {
				gridProducts.FilterString = ""; //чтобы внутренние запросы к gridProducts.DataController.GetUniqueColumnValues() вернули все значения, а не только отфильтрованные
				productCatalogContext.UpdateCountDocsOnProducts();

				IQueryable<ProductCatalog> products;
				if(!this.IsLoadBasedOnSpecification()) {
					// Without a specification this radio is not a valid choice, so it throws.
					if(this.rbProductsSpecification.IsChecked == true) throw new Exception("Справочник Сопроводительные документы открыт в режиме справочника!");
					if(this.rbProductsSpecificationWODocument.IsChecked == true) {
						products = this.productCatalogContext.GetProductsFromCatalogWODocuments(this.header);
						ShowProducts(products, true);
						return;
					}
					if(this.rbProductsSpecificationSelectedDocument.IsChecked == true) {
						List<Document> documents = this.GetSelectedDocuments();
						products = this.productCatalogContext.GetProductsFromCatalog(this.header, documents);
						ShowProducts(products, true);
						return;
					}

					// Plain catalog mode: rows load synchronously and the Position column, which
					// only applies to specifications, is hidden.
					products = productCatalogContext.GetProductsFromCatalog(null, null);
					ShowProducts(products, false);

					GridColumn firstColumn = this.gridProducts.Columns.FirstOrDefault(c => c.Name == "clmPosition");
					if(firstColumn != null) firstColumn.Visible = false;
					return;

				}
				// In specification mode, Position is shown and sorted ascending for every
				// specification radio, and hidden when the catalog radio is selected.
				GridColumn column = this.gridProducts.Columns.FirstOrDefault(c => c.Name == "clmPosition");
				if(column != null) {
					if(this.rbProductCatalogs.IsChecked == false) {
						column.Visible = true;
						column.SortOrder = ColumnSortOrder.Ascending;
					} else column.Visible = false;
				}

				// Each specification radio first picks catalog products, then turns them into that
				// specification's product rows through GetSpecificationProductsByProductsCatalog.
				if(this.rbProductsSpecificationSelectedDocument.IsChecked == true) {
					List<Document> documents = this.GetSelectedDocuments();
					products = this.productCatalogContext.GetProductsFromCatalog(this.header, documents);
					ShowProducts(this.productCatalogContext.GetSpecificationProductsByProductsCatalog(this.header, products), false);
				} else if(this.rbProductsSpecificationWODocument.IsChecked == true) {
					products = this.productCatalogContext.GetProductsFromCatalogWODocuments(this.header);
					ShowProducts(this.productCatalogContext.GetSpecificationProductsByProductsCatalog(this.header, products), false);
				} else if(this.rbProductsSpecification.IsChecked == true) {
					products = this.productCatalogContext.GetProductsFromCatalog(this.header, null);
					ShowProducts(this.productCatalogContext.GetSpecificationProductsByProductsCatalog(this.header, products), false);
				} else {
					// Catalog radio within a specification: a leftover Position filter is cleared
					// because the column is hidden.
					if(column != null) column.AutoFilterValue = null;

					products = this.productCatalogContext.GetProductsFromCatalog(this.header, null);
					ShowProducts(products);
				}

			} finally {
				Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Keeps the product count label in step with filtering and data loads.
		/// </summary>
		private void gridProducts_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(e.PropertyName == "VisibleRowCount") this.RefreshCountRows();
		}

		/// <summary>
		/// Links the documents selected in the document grid to the selected products. Both
		/// selections must be non-empty, otherwise a warning is shown and nothing changes.
		/// </summary>
		private void bLinkDocuments_Click(object sender, RoutedEventArgs e) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;

			List<IProductDocs> selectedProducts = this.GetSelectedProducts();
			List<Document> selectedDocuments = this.GetSelectedDocuments();

			Window w = WindowHelper.GetWindow(this);
			if(selectedProducts.Count == 0) {
				DXMessageBox.Show(w, "Для привязки документов необходимо выделить товары.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
			if(selectedDocuments.Count == 0) {
				DXMessageBox.Show(w, "Необходимо выбрать документы, которые хотите привязать к выделенным товарам.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			this.DoLinkDocuments(selectedDocuments, selectedProducts);
			// Only documents not already in the attached list are added. For example, with A
			// already attached, linking A and B adds only B.
			foreach(Document item in selectedDocuments) {
				if(attachedDocuments.All(a => a.Document != item)) attachedDocuments.Add(new DragAndDropDocument() { Document = item });
			}
		}

		/// <summary>
		/// F3 runs the link action and is marked handled. Other keys go to the base handler.
		/// </summary>
		protected override void OnPreviewKeyUp(KeyEventArgs e) {
			if(e.Key == Key.F3) {
				if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;
				this.bLinkDocuments_Click(null, null);
				e.Handled = true;
				return;
			}
			base.OnPreviewKeyUp(e);
		}


		#endregion

		#region Doc Methods

		/// <summary>
		/// Closing the tip hides the filter tip through Context.
		/// </summary>
		private void VTip_CloseTip(object sender, EventArgs e) {
			Context.HideFilterTip();
		}

		private void gridDocuments_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
			//нумерация строк
			if(e.Column.FieldName == "RowNumber") {
				// The row number is the visible index plus one, so numbering follows the current
				// sort and filter; the first visible row gets 1.
				e.Value = this.gridDocuments.GetRowVisibleIndexByHandle(this.gridDocuments.GetRowHandleByListIndex(e.ListSourceRowIndex)) + 1;
			}

			//расчет дат
			if(e.Column.FieldName == "Status") {
				// The status is computed only when the grid asks for data for a real list row with
				// a valid handle. It comes from the document and the user setting for how many
				// days ahead to warn before expiry.
				if(e.IsGetData && e.ListSourceRowIndex > -1) {
					int rowHandle = gridDocuments.GetRowHandleByListIndex(e.ListSourceRowIndex);
					if(gridDocuments.IsValidRowHandle(rowHandle)) {
						DocumentStatus status = ((Document)this.gridDocuments.GetRow(rowHandle)).GetDocumentStatus(Context.SessionManager.UserSettingsManager.DocumentsSettings.NoticeExpirationDocumentsInDays);
						e.Value = status;
					}
				}
			}
		}

		#endregion

		#region User Methods

		/// <summary>
		/// All four radio handlers reload products only after the control has loaded.
		/// </summary>
		private void rbProductCatalogs_Checked(object sender, RoutedEventArgs e) {
			if(this.isLoadedControl) this.RefreshProducts();
		}

		private void rbProductsSpecification_Checked(object sender, RoutedEventArgs e) {
			if(this.isLoadedControl) this.RefreshProducts();
		}

		private void rbProductsSpecificationSelectedDocument_OnChecked(object sender, RoutedEventArgs e) {
			if(this.isLoadedControl) this.RefreshProducts();
		}

		private void rbProductsSpecificationWODocument_Checked(object sender, RoutedEventArgs e) {
			if(this.isLoadedControl) this.RefreshProducts();
		}

		private void bImportDocuments_Click(object sender, RoutedEventArgs e) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;

			// The data update stays open while the import dialog works on the shared documents
			// collection, and finally closes it and recounts.
			gridDocuments.BeginDataUpdate();
			try {
				ImportWindow w = new ImportWindow(documents, null, null, VRibbon.ExpressDTTab.Other) { Owner = WindowHelper.GetWindow(this) };
				w.ShowDialog();

				// A count above -1 is shown even when it is 0; at -1 the counters stay hidden.
				if(w.AddedPresentedDocumentsCount > -1) {
					txtDocsAddedTitle.Visibility = Visibility.Visible;
					txtDocsAdded.Visibility = Visibility.Visible;
					txtDocsAdded.Text = w.AddedPresentedDocumentsCount.ToString();
				}
			}
			finally
			{
				gridDocuments.EndDataUpdate();
				UpdateAllDocuments();
			}
		}

		/// <summary>
		/// Opens a dialog to change the code of every selected document. Afterwards, the first of
		/// them is reselected and focused.
		/// </summary>
		private void bChangeDocumentCode_Click(object sender, RoutedEventArgs e) {
			if(!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this))) return;

			SelectedRowsCollection rows = viewDocuments.SelectedRows;
			if(rows == null || rows.Count == 0) {
				DXMessageBox.Show(this, "Выберите документы, для которых нужно изменить код.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			try {
				List<Document> docs = rows.Cast<Document>().ToList();
				Window window = new ChangeDocumentCodeWindow(docs);
				window.Owner = WindowHelper.GetWindow(this);
				// A cancelled dialog returns from inside try: the finally still refreshes the
				// grid, but FillLinkDocuments and the recount after it do not run.
				if(window.ShowDialog() != true) return;

				int listIndex = documents.ToList().IndexOf(docs[0]);
				int rowHandle = gridDocuments.GetRowHandleByListIndex(listIndex);
				viewDocuments.ClearSelection();
				viewDocuments.SelectRow(rowHandle);
				viewDocuments.FocusedRow = docs[0];

				//чтобы сразу виделись изменения документов среди товаров
			} finally {
				gridDocuments.RefreshData();
			}
			this.FillLinkDocuments();
			UpdateAllDocuments();
		}

		private void gridDocuments_FilterChanged(object sender, RoutedEventArgs e) {
			UpdateAllDocuments();
		}

		/// <summary>
		/// Shows the number of document data rows visible in the grid, recalculated after filters,
		/// edits, deletes and imports.
		/// </summary>
		private void UpdateAllDocuments() {
			txtDocsCount.Text = GetRowCount(gridDocuments).ToString();
		}

		/// <summary>
		/// Walks visible rows and counts only data rows, skipping group rows. For example, two
		/// expanded groups holding three rows give VisibleRowCount 5 and a count of 3.
		/// </summary>
		private int GetRowCount(GridControl grid) {
			int count = 0;
			for(int ind = 0; ind < grid.VisibleRowCount; ind++) {
				int handle = grid.GetRowHandleByVisibleIndex(ind);
				bool isGroupRow = grid.IsGroupRowHandle(handle);
				if(!isGroupRow) count++;
			}

			return count;
		}

		private void viewProducts_ShowFilterPopup(object sender, FilterPopupEventArgs e)
		{
			// For that field on an instant-feedback source, the current filter string is kept, the
			// auto-filter value is set to "1", the column filter is cleared and the saved string
			// is put back.
			if(e.Column.FieldName == "CountDocuments" && this.gridProducts.ItemsSource is EntityInstantFeedbackSource)
			{
				string filter = this.gridProducts.FilterString;
				e.Column.AutoFilterValue = "1";
				this.gridProducts.ClearColumnFilter(e.Column);
				this.gridProducts.FilterString = filter;
				return;
			}

			// Instant-feedback sources keep the default popup; the custom list below is built only
			// for in-memory data.
			if(this.gridProducts.ItemsSource is EntityInstantFeedbackSource) return;

			//Сохраним свойства выделения
			ObservableCollection<object> items = new ObservableCollection<object>();
			foreach(object item in e.ComboBoxEdit.SelectedItems) {
				items.Add(item);
			}

			//Значения без учетов условий фильтра в других полях (т.к. текущее значение фильтра может отсутствовать в условии для других фильтров, тогда значения фильтра этого поля мы не увидим)
			string currentFilter = this.gridProducts.FilterString;
			this.gridProducts.ClearColumnFilter(e.Column);
			object[] uniquesVals = this.gridProducts.DataController.GetUniqueColumnValues(e.Column.FieldName, -1, false, false, null);
			this.gridProducts.FilterString = currentFilter;

			if(uniquesVals == null) return;

			// The list starts with an entry for empty values (EditValue ""). Bools are shown as
			// Yes/No in Russian, and values that display as empty are skipped so the empty entry
			// appears only once. For example, {true, false} gives the empty entry, Yes and No.
			List<CustomComboBoxItem> ComboboxItemSource = new List<CustomComboBoxItem>();
			ComboboxItemSource.Add(new CustomComboBoxItem() { DisplayValue = "<Пусто>", EditValue = ""});
			foreach(object val in uniquesVals) {
				CustomComboBoxItem Item = new CustomComboBoxItem();
				if(val is bool) {
					Item.DisplayValue = (bool)val ? "Да" : "Нет";
				} else {
					Item.DisplayValue = val.ToString();
				}
				Item.EditValue = val;
				if((string)Item.DisplayValue != "") ComboboxItemSource.Add(Item);
			}

			e.ComboBoxEdit.ItemsSource = ComboboxItemSource;
			e.ComboBoxEdit.SelectedItems.Clear();
			foreach(object item in items) {
				e.ComboBoxEdit.SelectedItems.Add(item);
			}
			// Setting Handled makes the grid use this list in place of its default one.
			e.Handled = true;
		}

		/// <summary>
		/// When a filter built from the empty entry contains In (''), it is rewritten to in ('',
		/// ?), adding a second operand to the list. The isFilterChanging flag stops the
		/// FilterString assignment from re-entering this handler.
		/// </summary>
		private void gridProducts_FilterChanged(object sender, RoutedEventArgs e)
		{
			if(this.isFilterChanging) return;
			this.isFilterChanging = true;
			try
			{
				string text = this.gridProducts.FilterString;
				if(text != null)
				{
					text = text.Replace("In ('')", "in ('', ?)");
					if(this.gridProducts.FilterString != text) this.gridProducts.FilterString = text;
				}
			}
			finally
			{
				this.isFilterChanging = false;
			}
		}

		/// <summary>
		/// Fills CountDocs for a product row: async proxies are unwrapped, rows not yet loaded or
		/// not products get 0, and other rows get the count from productCatalogContext.
		/// </summary>
		private void GridProducts_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if(e.Column.FieldName == "CountDocs")
			{
				//расчет документов товаров
				if(e.IsGetData && e.ListSourceRowIndex > -1)
				{
					int rowHandle = gridProducts.GetRowHandleByListIndex(e.ListSourceRowIndex);
					if(gridProducts.IsValidRowHandle(rowHandle))
					{
						IProductDocs product = null;
						object row = this.gridProducts.DataController.GetRow(rowHandle, (a) =>
						{
							if(a is ReadonlyThreadSafeProxyForObjectFromAnotherThread)
							{
								ReadonlyThreadSafeProxyForObjectFromAnotherThread b = (ReadonlyThreadSafeProxyForObjectFromAnotherThread)a;
								product = b.OriginalRow as IProductDocs;
							}
							else product = a as IProductDocs;
						});

						if(!(row is NotLoadedObject))
						{
							if(row is ReadonlyThreadSafeProxyForObjectFromAnotherThread)
							{
								ReadonlyThreadSafeProxyForObjectFromAnotherThread proxyRow = (ReadonlyThreadSafeProxyForObjectFromAnotherThread)row;
								product = proxyRow.OriginalRow as IProductDocs;
							}
							else product = row as IProductDocs;
						}

						if(product == null)
						{
							e.Value = 0;
							return;
						}

						Guid productId = product.ID;

						//для привязанных к спецификации используется ID привязанного товара из справочника товаров
						if(product is Product specProduct)
						{
							if(specProduct.ProductCatalogRef != null) productId = specProduct.ProductCatalogRef.ID;
						}

						e.Value = this.productCatalogContext.GetDocsCountByProductId(productId);
					}
				}
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Items shown in the attached-documents list box, rebuilt by FillLinkDocuments and changed
		/// by link, unlink and drop.
		/// </summary>
		private readonly ObservableCollection<DragAndDropDocument> attachedDocuments = new ObservableCollection<DragAndDropDocument>();
		private readonly PDContext pdContext;
		private readonly ProductCatalogContext productCatalogContext;
		/// <summary>
		/// The documents loaded in the constructor, shared by the document grid and the import
		/// window.
		/// </summary>
		private readonly ICollection<Document> documents;
		private EntityInstantFeedbackDataSource entityInstantFeedbackDataSource;
		/// <summary>
		/// Specification header from SetData; null keeps the view in catalog mode.
		/// </summary>
		private DocHeader header;
		/// <summary>
		/// False until UserControl_Loaded finishes its first product load; the radio handlers check
		/// it.
		/// </summary>
		private bool isLoadedControl;
		/// <summary>
		/// Set while gridProducts_FilterChanged rewrites the filter, to stop recursion.
		/// </summary>
		private bool isFilterChanging;

		#endregion

		#region Properties

		/// <summary>
		/// Set to true by link and unlink. This class never resets it.
		/// </summary>
		public bool IsChanged { get; set; }

		#endregion
	}
}
