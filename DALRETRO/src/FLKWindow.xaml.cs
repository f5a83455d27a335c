/*
 * A dialog whose data context is a list of check items. Proceed is enabled only when no item has
 * the error type, so warnings alone still let the user continue. Proceed closes with true and
 * Cancel with false.
 */
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DALRETRO.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для FLKWindow.xaml
    /// </summary>
    public partial class FLKWindow : DevExpress.Xpf.Core.DXWindow
    {
        public FLKWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            this.DataContextChanged += (s, e) =>
            {
                var list = e.NewValue as List<FlkItem>;
                // A data context that is null or not a List<FlkItem> disables Proceed, while an
                // empty list enables it.
                bProceed.IsEnabled = list == null ? false : list.Where(a => a.ErrorType == FlkErrorTypes.Erorr).Count() == 0;
            };
        }

        private void bProceed_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void bCancel_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
