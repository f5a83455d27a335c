/*
 * Dialog for editing the details of one product within a document. It works on a DetailsProduct
 * built from the document and the product. Paste reads a table from the clipboard, and
 * DetailsBufferWindow lets the user choose the column mapping before the rows are imported into
 * the details grid. Apply validates, then writes the details while the caller's product tree
 * suspends its updates.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Renneria;
using DALRETRO.Helpers;
using System.Windows;

namespace DALRETRO.Vsklad
{
    public partial class DetailsWindow : DXWindow
    {
        /// <summary>
        /// Holds the editable details list; the grid is bound directly to its Details collection.
        /// </summary>
        private readonly DetailsProduct detailsProduct;
        /// <summary>
        /// The owner's tree; only its data updates are suspended around applying the details.
        /// </summary>
        private readonly VProductsTree vProductsTree;

        public DetailsWindow(Document document, Product product, VProductsTree vProductsTree)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            detailsProduct = new DetailsProduct(document, product);
            grid.ItemsSource = detailsProduct.Details;
            this.vProductsTree = vProductsTree;

            txtQty.Text = product.GoodsQuantity.Value.ToString();
            txtName.Text = product.Name;
        }

        private void bPaste_Click(object sender, RoutedEventArgs e)
        {
            var table = detailsProduct.GetTableFromClipboard();
            // An empty table means nothing usable was on the clipboard, so no mapping dialog
            // opens.
            if (table.Rows.Count == 0)
            {
                DXMessageBox.Show(this, "Буфер обмена не содержит данные для вставки. Скопируйте часть таблицы из Excel.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var wnd = new DetailsBufferWindow(table);
            wnd.Owner = this;
            // Rows are imported only if the mapping dialog closes with OK, using the columns
            // chosen there.
            if (wnd.ShowDialog() == true)
            {
                // Grid updates are suspended during the import and resumed in finally, even if the
                // import throws.
                grid.BeginDataUpdate();
                try
                {
                    detailsProduct.Import(wnd.DetailColumns, table);
                }
                finally
                {
                    grid.EndDataUpdate();
                }
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bApply_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty message stops Apply before anything is written.
            var error = detailsProduct.Validate();
            if (!string.IsNullOrEmpty(error))
            {
                DXMessageBox.Show(this, error, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            vProductsTree.tree.BeginDataUpdate();
            try
            {
                detailsProduct.DoDetails();
            }
            finally
            {
                vProductsTree.tree.EndDataUpdate();
            }
            // Reached only when validation passed and DoDetails returned without throwing.
            DialogResult = true;
        }
    }
}
