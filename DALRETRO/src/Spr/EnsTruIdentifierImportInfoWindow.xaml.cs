/*
 * Shows the import result list passed to the constructor in a grid; OK only closes the window.
 */
using System.Collections.Generic;

namespace DALRETRO.Spr
{
	/// <summary>
	/// Interaction logic for EnsTruIdentifierImportInfoWindow.xaml
	/// </summary>
	public partial class EnsTruIdentifierImportInfoWindow : DevExpress.Xpf.Core.DXWindow
	{
		public EnsTruIdentifierImportInfoWindow (List<AppServices.ImportEnsTruIdentifierInfo> list)
		{
			InitializeComponent ();
			this.grid.ItemsSource = list;
		}

		private void bOK_Click (object sender, System.Windows.RoutedEventArgs e)
		{
			this.Close ();
		}
	}
}
