/*
 * Embeds a products editor in the specification tab and keeps it bound to the current
 * specification's items and header. Assigning Document rebinds the editor, and IsReadOnly is
 * passed straight through to it. DisableEditors and EnableEditors open and close a grid
 * data-update batch, so they are meant to be called in pairs. AddProduct and DeleteProduct change
 * Document.Items and then reset grid focus and selection, while warning navigation is handed to
 * the editor.
 */
using DevExpress.Xpf.Core;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALRETRO
{
    public partial class VSpecificationDocument : UserControl
    {
        /// <summary>
        /// Null until Document is assigned, so AddProduct and DeleteProduct need Document set
        /// first.
        /// </summary>
        private DALRETRO.Domain.Models.Documents.Specification document;
        private readonly VProductsEditor vProductsEditor;

        private bool isReadOnly = false;

        public VSpecificationDocument()
        {
            InitializeComponent();

            // The editor is built with two null arguments and switched to the specific-products
            // view before it is placed in the tab.
            vProductsEditor = new VProductsEditor(null, null);
            vProductsEditor.SetProductsEditorView(ProductsEditorView.Specific, false);
            this.tabSpecific.Content = vProductsEditor;
        }

        public DALRETRO.Domain.Models.Documents.Specification Document
        {
            get
            {
                return document;
            }
            set
            {
                // The value must be non-null, because its Items and DocHeader are read right away
                // to rebind the editor.
                document = value;

                vProductsEditor.Products = document.Items;

                this.VProductsEditor.DocHeader = document.DocHeader;
            }
        }

        public VProductsEditor VProductsEditor
        {
            get
            {
                return vProductsEditor;
            }
        }

        public void DisableEditors()
        {
            // Suspends grid refreshes until EnableEditors calls EndDataUpdate, so every call here
            // needs a matching call there.
            vProductsEditor.grid.BeginDataUpdate();
        }

        public void EnableEditors()
        {
            vProductsEditor.grid.EndDataUpdate();
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
                vProductsEditor.IsReadOnly = value;
            }
        }

        public void AddProduct()
        {
            // The collection creates the new product itself and returns it, so the grid row can be
            // located by that object.
            DALRETRO.Domain.Models.Documents.Product product = this.Document.Items.Add();

            // Clearing first, then selecting the focused row, leaves the new product as the only
            // selected row.
            vProductsEditor.grid.View.ClearSelection();
            vProductsEditor.FocusedRow = product;
            vProductsEditor.grid.View.SelectRow(vProductsEditor.grid.View.FocusedRowHandle);
            vProductsEditor.grid.Focus();
        }

        public void DeleteProduct()
        {
            Window window = WindowHelper.GetWindow(this);

            // Rows come back as plain objects and are cast to Product in the removal loop.
            List<object> rows = GridHelper.GetSelectedRows(vProductsEditor.grid);
            if (rows.Count == 0)
            {
                DXMessageBox.Show(window, "Выберите товары!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                // Пользователю предлагается удалить.
                if (DXMessageBox.Show(window, "Удалить выбранные товары?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Удаление.
                    this.Document.Items.BeginUpdate();
                    // EndUpdate sits in finally so the update batch on Items is closed even if a
                    // Remove call throws.
                    try
                    {
                        foreach (DALRETRO.Domain.Models.Documents.Product product in rows)
                        {
                            this.Document.Items.Remove(product);
                        }
                    }
                    finally
                    {
                        this.Document.Items.EndUpdate();
                    }

                    // Any open cell editor is closed after removal so it does not stay attached to
                    // a deleted row.
                    vProductsEditor.grid.View.CloseEditor();
                    vProductsEditor.grid.View.ClearSelection();
                }
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            DALRETRO.Helpers.FocusHelper.KeyDown(sender, e);
        }

        public void MoveNextWarning()
        {
            vProductsEditor.MoveToNextWarning();
        }

        public void MovePrevWarning()
        {
            vProductsEditor.MoveToPrevWarning();
        }
    }
}
