/*
 * Dialog where the user chooses which products get detailed, starting from a map of each product
 * to its list of related products. The grid shows a flattened product list built from that map,
 * and every product in it is watched for changes of FSDetailEnabled so the "all" checkbox always
 * reflects whether every detailable key product is enabled. Toggling the "all" checkbox writes
 * FSDetailEnabled on each key product that allows detailing, with change notifications muted
 * during the loop. OK is accepted only when at least one key product is enabled, and the property
 * handlers are detached again when the window unloads.
 */
namespace DALRETRO
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Domain.Models.Documents;

    using DALRETRO.AppServices.FSRegistry;
    using DALRETRO.Domain.Models;

    using Helpers;

    /// <summary>
    /// Interaction logic for FSProductsDetailsWindow.xaml
    /// </summary>
    public partial class FSProductsDetailsWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FSProductsDetailsWindow"/> class.
        /// </summary>
        public FSProductsDetailsWindow(
            Dictionary<Product, List<Product>> dictDetails,
            int countMinusRemainsProducts,
            int countAllowDetailsProducts,
            int countNotAllowDetailsProducts)
        {
            this.InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            this.dictDetails = dictDetails;

            this.detailProductsForView = FSRegistryContext.GetDetailsProductsForView(dictDetails);
            this.grid.ItemsSource = this.detailProductsForView;

            this.txtCountMinusRemainsProducts.Text = countMinusRemainsProducts.ToString();
            this.txtCountAllowDetailsProducts.Text = countAllowDetailsProducts.ToString();
            this.txtCountNotAllowDetailsProducts.Text = countNotAllowDetailsProducts.ToString();
            // The notice about products that cannot be detailed appears only when that count is
            // above zero.
            this.txtNotAllowDetailsProducts.Visibility = countNotAllowDetailsProducts > 0
                                                             ? Visibility.Visible 
                                                             : Visibility.Collapsed;

            // Expands every node so nested detail rows are visible without clicking.
            this.view.ExpandAllNodes();

            foreach (Product product in this.detailProductsForView)
            {
                product.PropertyChanged += this.P_PropertyChanged;
            }

            // Sets the initial state of the "all" checkbox from the products as passed in.
            this.RefreshChkOnOffAll();
        }

        private readonly Dictionary<Product, List<Product>> dictDetails;
        private readonly List<Product> detailProductsForView;

        /// <summary>
        /// Cleared while the "all" checkbox writes to many products, so P_PropertyChanged does not
        /// recompute the checkbox after each single write.
        /// </summary>
        private bool isEnabledPropertyChanged = true;

        #region Event Handlers

        /// <summary>
        /// Serves both Checked and Unchecked; the new value comes from IsChecked, and products with
        /// AllowFSDetailProduct false are left unchanged.
        /// </summary>
        private void ChkOnOffAll_Checked(object sender, RoutedEventArgs e)
        {
            this.isEnabledPropertyChanged = false;
            try
            {
                foreach (var pair in this.dictDetails)
                {
                    if (pair.Key.AllowFSDetailProduct)
                    {
                        pair.Key.FSDetailEnabled = this.chkOnOffAll.IsChecked == true;
                    }
                }
            }
            finally
            {
                this.isEnabledPropertyChanged = true;
            }
        }

        private void P_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.isEnabledPropertyChanged == false)
            {
                return;
            }

            if (e.PropertyName == "FSDetailEnabled")
            {
                this.RefreshChkOnOffAll();
            }
        }

        private void RefreshChkOnOffAll()
        {
            // The handlers are detached while IsChecked is set from code, otherwise this sync
            // would fire ChkOnOffAll_Checked and overwrite every product's flag.
            this.chkOnOffAll.Checked -= this.ChkOnOffAll_Checked;
            this.chkOnOffAll.Unchecked -= this.ChkOnOffAll_Checked;
            this.chkOnOffAll.IsChecked = this.IsAllEnabledDetail();
            this.chkOnOffAll.Checked += this.ChkOnOffAll_Checked;
            this.chkOnOffAll.Unchecked += this.ChkOnOffAll_Checked;
        }

        /// <summary>
        /// Only key products that allow detailing count; with none of them, or an empty map, the
        /// result is true and the checkbox shows checked.
        /// </summary>
        private bool IsAllEnabledDetail()
        {
            foreach (var pair in this.dictDetails)
            {
                if (pair.Key.AllowFSDetailProduct)
                {
                    if (pair.Key.FSDetailEnabled == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Checks every key product, including ones that do not allow detailing, for at least
            // one enabled flag.
            if (!this.dictDetails.Keys.Any(a => a.FSDetailEnabled))
            {
                MessageBox.Show(this, "Необходимо включить товары для детализации.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            this.DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.grid.Focus();
            this.view.Focus();
        }

        private void DXWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the handlers added in the constructor so the products no longer reference
            // this window.
            foreach (Product product in this.detailProductsForView)
            {
                product.PropertyChanged -= this.P_PropertyChanged;
            }
        }

        #endregion

    }
}
