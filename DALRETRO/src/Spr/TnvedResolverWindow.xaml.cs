/*
 * Asks how a TNVED code should be applied to a given number of products and reports the choice
 * through TnvedResolverResult. The result starts as Cancel, so closing the window without a button
 * leaves Cancel. Each of the three buttons stores its own value and sets DialogResult to true.
 */
using DALRETRO.Core;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;
using System.Windows;
using System.Windows.Controls;
using DALRETRO.CommonControls;

namespace DALRETRO.Spr
{
  public partial class TnvedResolverWindow : DevExpress.Xpf.Core.DXWindow
  {
    public TnvedResolverWindow(int countProducts)
    {
      this.InitializeComponent();
      this.TnvedResolverResult = TnvedResolverResult.Cancel;
      txtCount.Text = countProducts.ToString();
      // GetDeclension picks one of the three word forms to match the count.
      txtProduct.Text = StringHelper.GetDeclension(countProducts, "товаров", "товара", "товаров");
    }

    public TnvedResolverResult TnvedResolverResult { get; set; }

    private void DXWindow_Loaded(object sender, RoutedEventArgs e)
    {
      WindowHelper.SetSmallIcon(this);

    }

    private void btnApplyEmptyTnved_Click(object sender, RoutedEventArgs e)
    {
      // DialogResult is set after the result property, so the caller can read the choice once
      // ShowDialog returns.
      this.TnvedResolverResult = TnvedResolverResult.ApplyEmptyTnved;
      this.DialogResult = true;
    }

    private void btnApplyRewrite_Click(object sender, RoutedEventArgs e)
    {
      this.TnvedResolverResult = TnvedResolverResult.ApplyRewrite;
      this.DialogResult = true;
    }

    private void btnApplyCurrent_Click(object sender, RoutedEventArgs e)
    {
      this.TnvedResolverResult = TnvedResolverResult.ApplyCurrent;
      this.DialogResult = true;
    }

  }
}
