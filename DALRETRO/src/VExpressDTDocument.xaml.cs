/*
 * A WPF user control for editing an ExpressDT document, which has two headers and two product
 * lists, each shown in its own VProductsEditor on a separate tab. Assigning Document binds the
 * shared catalog manager, works out the read-only state from a locking check and a license flag,
 * sets the DataContext, and gives each header and item list to its editor. The date editor writes
 * one date into the EventDate of both headers and refuses dates after the license stop date. Add
 * and delete act on the grid of the selected tab, and DisableEditors and EnableEditors wrap bulk
 * updates of both grids as a pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Controls;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Info;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VExpressDTDocument.xaml
    /// </summary>
    public partial class VExpressDTDocument : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One catalog manager is shared by both product editors; the Document setter rebinds it to
        /// each new document.
        /// </summary>
        public readonly FormatDTCatalogsManager formatDTCatalogsManager;

        /// <summary>
        /// Edits Header1 and Items1 and is shown in the general tab through borderContentGeneral.
        /// </summary>
        public readonly VProductsEditor vProductsEditor;
        /// <summary>
        /// Edits Header2 and Items2 in borderExpressDT; warning navigation moves only through this
        /// editor.
        /// </summary>
        public readonly VProductsEditor vProductsEditor2;
        private readonly VRibbon ribbon;
        private bool isReadOnly = false;
        
        public VExpressDTDocument(VRibbon ribbon, ErrorsNavigator errorsNavigator)
        {
            InitializeComponent();

            this.ribbon = ribbon;

            formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();

            vProductsEditor = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
            borderContentGeneral.Child = vProductsEditor;

            vProductsEditor2 = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
            borderExpressDT.Child = vProductsEditor2;

            eDescription.Focus();

            // The Document setter assigns the DataContext, and this handler then loads the date
            // editor from the new document.
            this.DataContextChanged += VExpressDTDocument_DataContextChanged;
        }

        private void VExpressDTDocument_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ExpressDT)
            {
                // On load the editor shows ExpressDT.Date, while user edits are written to the
                // EventDate of Header1 and Header2.
                ExpressDT header = (ExpressDT)e.NewValue;
                SetDate(header.Date);
            }
        }

        private void SetDate(DateTime date)
        {
            // The handler is detached while EditValue is set from code, so the change does not
            // re-enter eDate_EditValueChanged and write the value back to the headers.
            this.eDate.EditValueChanged -= eDate_EditValueChanged;
            eDate.EditValue = date;
            this.eDate.EditValueChanged += eDate_EditValueChanged;
        }

        private void eDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // The cast assumes the DataContext is an ExpressDT and throws if it is not.
            ExpressDT header = (ExpressDT)DataContext;

            // A cleared date is not accepted and is reverted. The second SetDate overwrites the
            // first, so the editor ends up showing Header2.EventDate.
            if (e.NewValue == null)
            {
                SetDate(header.Header1.EventDate);
                SetDate(header.Header2.EventDate);
                return;
            }

            // A date later than the license StopDate is refused with a message and reverted the
            // same way. Any date up to and including StopDate passes through.
            if (e.NewValue is DateTime && (DateTime)e.NewValue > LicContext.LicenseData.StopDate)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this),
                 "Невозможно установить дату, больше чем дата окончания действия программы.",
                 "Внимание!",
                 MessageBoxButton.OK, MessageBoxImage.Hand);
                SetDate(header.Header1.EventDate);
                SetDate(header.Header2.EventDate);
                return;
            }
            
            // The same date goes into both headers so their event dates stay equal.
            header.Header1.EventDate = (DateTime)e.NewValue;
            header.Header2.EventDate = (DateTime)e.NewValue;
        }

        /// <summary>
        /// Suspends grid refreshes in both editors. Each call needs a matching EnableEditors, or
        /// the grids stay frozen.
        /// </summary>
        public void DisableEditors()
        {
            vProductsEditor.grid.BeginDataUpdate();
            vProductsEditor2.grid.BeginDataUpdate();
        }

        public void EnableEditors()
        {
            vProductsEditor.grid.EndDataUpdate();
            vProductsEditor2.grid.EndDataUpdate();
        }

        /// <summary>
        /// Setting this value passes it on to the date, description and waybill editors and to both
        /// product editors.
        /// </summary>
        public bool IsReadOnly {
            get => isReadOnly;
            set {
                isReadOnly = value;
                this.eDate.IsReadOnly = value;
                this.eDescription.IsReadOnly = value;
                this.eGeneralWaybill.IsReadOnly = value;

                this.vProductsEditor.IsReadOnly = value;
                this.vProductsEditor2.IsReadOnly = value;
            }
        }


        private ExpressDT document;
        public ExpressDT Document {
            get => document;
            set {
                document = value;
                // The catalog manager is bound to the document before the editors receive its
                // headers and items.
                this.formatDTCatalogsManager.BindingDocument(document);

                string lockingPost = string.Empty;
                string lockingPostChief = string.Empty;
                // The document is read-only if Header1 is locked; the locking post outputs are not
                // used here. Only an unlocked document then depends on the license: when
                // IsAllowExpressDT is false it is still read-only.
                IsReadOnly = Context.CheckIsLockingDocumet(document.Header1, out lockingPost, out lockingPostChief);
                if (IsReadOnly == false)
                {
                    IsReadOnly = !LicContext.LicenseData.IsAllowExpressDT;
                }

                // Setting the DataContext raises DataContextChanged, which fills the date editor.
                this.DataContext = document;
                this.vProductsEditor.DocHeader = document.Header1;
                // Each editor is switched to its view (ExpressDT or ExpressDT2) before its product
                // list is assigned.
                this.vProductsEditor.SetProductsEditorView(ProductsEditorView.ExpressDT, false);
                this.vProductsEditor.Products = document.Items1;
              
                this.vProductsEditor2.DocHeader = document.Header2;
                this.vProductsEditor2.SetProductsEditorView(ProductsEditorView.ExpressDT2, false);
                this.vProductsEditor2.Products = document.Items2;
               
            }
        }

        
        /// <summary>
        /// A new product goes into Items1 when the general tab is selected and into Items2
        /// otherwise.
        /// </summary>
        public void AddProduct()
        {
            Product product = null;
            if (this.tabGeneral.IsSelected)
            {
                // The filter is cleared and filtering is turned off and on again, so an earlier
                // filter cannot hide the new row.
                vProductsEditor.grid.FilterString = "";
                vProductsEditor.grid.IsFilterEnabled = false;
                vProductsEditor.grid.IsFilterEnabled = true;
                product = this.document.Items1.Add();
                // The new product becomes the focused row and the only selected row.
                vProductsEditor.grid.View.ClearSelection();
                vProductsEditor.FocusedRow = product;
                vProductsEditor.grid.View.SelectRow(vProductsEditor.grid.View.FocusedRowHandle);
            } else
            {
                vProductsEditor2.grid.FilterString = "";
                vProductsEditor2.grid.IsFilterEnabled = false;
                vProductsEditor2.grid.IsFilterEnabled = true;
                product = this.document.Items2.Add();
                vProductsEditor2.grid.View.ClearSelection();
                vProductsEditor2.FocusedRow = product;
                vProductsEditor2.grid.View.SelectRow(vProductsEditor2.grid.View.FocusedRowHandle);
            }

        }

        /// <summary>
        /// Deletes the selected rows of the visible tab's grid after the user confirms. With
        /// nothing selected it only shows a warning.
        /// </summary>
        public void DeleteProduct()
        {
            Window window = WindowHelper.GetWindow(this);
            if (this.tabGeneral.IsSelected)
            {
                List<object> list = GridHelper.GetSelectedRows(vProductsEditor.grid);
                if (list.Count == 0)
                {
                    DXMessageBox.Show(window, "Выберите товар!", "Внимание!",
                                      MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (DXMessageBox.Show(window, "Удалить выбранные товары?", "Внимание!",
                                      MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Removals are wrapped in BeginUpdate and EndUpdate, with EndUpdate in
                    // finally, so the list leaves update mode even if a Remove throws.
                    Document.Items1.BeginUpdate();
                    try
                    {
                        foreach (Product p in list)
                        {
                            this.document.Items1.Remove(p);
                        }
                    }
                    finally
                    {
                        Document.Items1.EndUpdate();
                    }
                    // After deleting, any open cell editor is closed and the selection is cleared.
                    vProductsEditor.grid.View.CloseEditor();
                    vProductsEditor.grid.View.ClearSelection();
                }
            } else
            {
                List<object> list = GridHelper.GetSelectedRows(this.vProductsEditor2.grid);
                if (list.Count == 0)
                {
                    DXMessageBox.Show(window, "Выберите товар!", "Внимание!",
                                      MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (DXMessageBox.Show(window, "Удалить выбранные товары?", "Внимание!",
                                      MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Document.Items2.BeginUpdate();
                    try
                    {
                        foreach (Product p in list)
                        {
                            this.document.Items2.Remove(p);
                        }
                    }
                    finally
                    {
                        Document.Items2.EndUpdate();
                    }
                    vProductsEditor2.grid.View.CloseEditor();
                    vProductsEditor2.grid.View.ClearSelection();
                }
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void MoveNextWarning()
        {
            vProductsEditor2.MoveToNextWarning();
        }


        public void MovePrevWarning()
        {
            vProductsEditor2.MoveToPrevWarning();
        }

        private void tabExpressDTControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            // Returns only while both editors are still unassigned.
            if (vProductsEditor == null && vProductsEditor2 == null)
            {
                return;
            }

            // The grid in the tab being left loses its selection.
            if (tabGeneral.IsSelected)
            {
                vProductsEditor2.grid.View.ClearSelection();
            }
            else
            {
                vProductsEditor.grid.View.ClearSelection();
            }
        }

        private void VExpressDTDocument_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself, so the splash screen is shown only on the first Loaded
            // event.
            this.Loaded -= VExpressDTDocument_Loaded;
            DXSplashScreen.Show<LoadingSplashScreen>();
        }
    }
}
