/*
 * Window with no behaviour beyond loading its XAML layout in the constructor on the DevExpress
 * window base.
 */
namespace DALRETRO
{
    using System.Windows;
    using System.Windows.Controls;
    using DevExpress.Xpf.Core;

    /// <summary>
    /// Interaction logic for ExceptionLicense.xaml.
    /// </summary>
    public partial class ExceptionLicense : DXWindow
    {
        public ExceptionLicense()
            => this.InitializeComponent();
    }
}
