/*
 * Code behind for a resource dictionary of row templates. A mouse press on a rate text block asks
 * the payment item bound to its Tag for a rate.
 */
using System.Windows;
using System.Windows.Controls;
using DALRETRO.AppServices.PaymentsServices;
using Payment = DALRETRO.AppServices.PaymentsServices.Payment;

namespace DALRETRO.Payments
{
	public partial class RowTemplateTemplates : ResourceDictionary
	{
		public RowTemplateTemplates()
		{
			InitializeComponent();
		}

		private void RateChange_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
		    var tb = sender as TextBlock;
		    if (tb != null)
			{
				var paymentItem = tb.Tag as Payment.PaymentItem;
				if (paymentItem != null)paymentItem.RequestRate();
			}
		}
	}
}
