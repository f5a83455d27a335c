using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;

namespace DALRETRO
{
    public partial class VRibbon
    {
        /// <summary>
        /// The ribbon creates this button with this handler, but nothing in the repository says
        /// which report it builds, so it tells the user the report is not available.
        /// </summary>
        private void BReportQUALANOR_ItemClick(object sender, ItemClickEventArgs e)
        {
            DXMessageBox.Show(Helpers.WindowHelper.GetWindow(this), "Отчет недоступен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
