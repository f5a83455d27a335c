/*
 * Hosts one nomenclature document for editing: a date editor, a description editor and a products
 * editor grid placed inside borderContent. Assigning Document binds the catalog manager to it and
 * works out read-only from the document lock and the licence. It then sets DataContext, which
 * fills the date editor, and hands the header and items to the products editor. Edits to the date
 * are written back to the header's EventDate. A cleared date, or one past the licence stop date,
 * is rolled back. Add, delete, warning navigation and the DisableEditors/EnableEditors bracket all
 * act on the products editor's grid and require Document to be assigned first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Controls;
using DALRETRO.Info;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VNomenclatureDocument.xaml
    /// </summary>
    public partial class VNomenclatureDocument : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Created per control by Context and shared with the products editor; the Document setter
        /// binds it, and the owning tab unbinds it when the tab is deleted.
        /// </summary>
        public readonly FormatDTCatalogsManager formatDTCatalogsManager;
        public readonly VProductsEditor vProductsEditor;
        private readonly VRibbon ribbon;
        private bool isReadOnly;
        /// <summary>
        /// Null until Document is assigned; AddProduct and DeleteProduct read Items from it.
        /// </summary>
        private Nomenclature document;

        /// <summary>
        /// The products editor receives the same catalog manager and errors navigator, so warnings
        /// it raises reach whoever owns the navigator.
        /// </summary>
        public VNomenclatureDocument(VRibbon ribbon, ErrorsNavigator errorsNavigator)
        {
            InitializeComponent();
            this.ribbon = ribbon;
            this.formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();
            this.vProductsEditor = new VProductsEditor(this.formatDTCatalogsManager, errorsNavigator);
            this.borderContent.Child = this.vProductsEditor;
            this.eDescription.Focus();

            // The Document setter assigns DataContext, so this handler runs once per assigned
            // document.
            DataContextChanged += VNomenclatureDocument_DataContextChanged;
        }

        private void VNomenclatureDocument_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext or one of another type leaves the date editor as it was.
            if(e.NewValue is Nomenclature)
            {
                Nomenclature document = (Nomenclature)e.NewValue;
                SetDate(document.Date);
            }
        }

        /// <summary>
        /// The handler is detached while writing, otherwise the programmatic value would run
        /// eDate_EditValueChanged and be written back to the header, or start another rollback.
        /// </summary>
        private void SetDate(DateTime date)
        {
            this.eDate.EditValueChanged -= new EditValueChangedEventHandler(eDate_EditValueChanged);
            this.eDate.EditValue = date;
            this.eDate.EditValueChanged += new EditValueChangedEventHandler(eDate_EditValueChanged);
        }

        /// <summary>
        /// A null value restores the header's EventDate. A DateTime later than LicenseData.StopDate
        /// shows a message and restores it too. Anything else is stored in DocHeader.EventDate, so
        /// a rejected pick never reaches the document.
        /// </summary>
        private void eDate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Assumes DataContext is a Nomenclature; the cast throws otherwise.
            var dt = (Nomenclature)this.DataContext;
            if(e.NewValue == null)
            {
                this.SetDate(dt.DocHeader.EventDate);
                return;
            }

            if(e.NewValue is DateTime && (DateTime)e.NewValue > LicContext.LicenseData.StopDate)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Невозможно установить дату, больше чем дата окончания действия программы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.SetDate(dt.DocHeader.EventDate);
                return;
            }
            dt.DocHeader.EventDate = (DateTime)e.NewValue;
        }

        /// <summary>
        /// Must be paired with EnableEditors; the tab item calls the two around saving, with
        /// EnableEditors in a finally block.
        /// </summary>
        public void DisableEditors()
        {
            this.vProductsEditor.grid.BeginDataUpdate();
        }

        public void EnableEditors()
        {
            this.vProductsEditor.grid.EndDataUpdate();
        }

        /// <summary>
        /// Pushes the flag to the date, description and products editors but raises no
        /// PropertyChanged.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
                this.eDate.IsReadOnly = value;
                this.eDescription.IsReadOnly = value;
                this.vProductsEditor.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Order matters. The catalog manager is bound first. The lock check sets read-only, and
        /// only an unlocked document then gets the IsAllowDALRETRO check. DataContext fills the
        /// date editor. The products editor gets its header and view before its products. The value
        /// must not be null, since DocHeader is read at once.
        /// </summary>
        public Nomenclature Document
        {
            get
            {
                return this.document;
            }
            set
            {
                this.document = value;
                this.formatDTCatalogsManager.BindingDocument(this.document);
                string lockUserName, lockUser;
                this.IsReadOnly = Context.CheckIsLockingDocumet(this.document.DocHeader, out lockUserName, out lockUser);
                if (!this.IsReadOnly)
                {
                    this.IsReadOnly = !LicContext.LicenseData.IsAllowDALRETRO;
                }

                this.DataContext = this.document;

                this.vProductsEditor.DocHeader = this.document.DocHeader;
                this.vProductsEditor.SetProductsEditorView(ProductsEditorView.Nomenclature, false);
                this.vProductsEditor.Products = this.document.Items;
            }
        }

        /// <summary>
        /// Clearing FilterString and turning filtering off and on again keeps an active filter from
        /// hiding the new row. Selection is then cleared so that only the focused new row ends up
        /// selected.
        /// </summary>
        public void AddProduct()
        {
            this.vProductsEditor.grid.FilterString = "";
            this.vProductsEditor.grid.IsFilterEnabled = false;
            this.vProductsEditor.grid.IsFilterEnabled = true;
            var item = this.document.Items.Add();
            this.vProductsEditor.grid.View.ClearSelection();
            this.vProductsEditor.FocusedRow = item;
            this.vProductsEditor.grid.View.SelectRow(vProductsEditor.grid.View.FocusedRowHandle);
        }

        /// <summary>
        /// With nothing selected it only warns. Otherwise it asks for confirmation and removes the
        /// rows inside BeginUpdate/EndUpdate. The finally block closes the batch even if a removal
        /// throws, and the open cell editor and selection are then cleared.
        /// </summary>
        public void DeleteProduct()
        {
            var owner = WindowHelper.GetWindow(this);
            var selectedItems = GridHelper.GetSelectedRows(this.vProductsEditor.grid);
            if (selectedItems.Count == 0)
            {
                DXMessageBox.Show(owner, "Выберите товар!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (DXMessageBox.Show(owner, "Удалить выбранные товары?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.Document.Items.BeginUpdate();
                try
                {
                    foreach (var item in selectedItems)
                    {
                        this.document.Items.Remove((Product)item);
                    }
                }
                finally
                {
                    this.Document.Items.EndUpdate();
                }
                this.vProductsEditor.grid.View.CloseEditor();
                this.vProductsEditor.grid.View.ClearSelection();
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Warning navigation is delegated to the products editor, which holds the shared errors
        /// navigator.
        /// </summary>
        public void MoveNextWarning()
        {
            this.vProductsEditor.MoveToNextWarning();
        }

        public void MovePrevWarning()
        {
            this.vProductsEditor.MoveToPrevWarning();
        }

        /// <summary>
        /// The handler detaches itself, so the splash screen appears only on the first Loaded. The
        /// tab item's Nomenclature setter closes it at application idle.
        /// </summary>
        private void VNomenclatureDocument_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= VNomenclatureDocument_Loaded;
            DevExpress.Xpf.Core.DXSplashScreen.Show<DALRETRO.Controls.LoadingSplashScreen>();
        }
    }
}
