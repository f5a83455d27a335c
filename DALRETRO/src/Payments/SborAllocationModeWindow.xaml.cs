/*
 * A dialog in which the user picks an allocation mode from a group of radio buttons. The
 * AllocationMode property maps the buttons to a mode and back. OK will not close the dialog while
 * no button is checked, so a caller reading the property after a true result gets a mode other
 * than None.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;

namespace DALRETRO.Payments
{
	/// <summary>
	/// Interaction logic for SborAllocationModeWindow.xaml
	/// </summary>
	public partial class SborAllocationModeWindow : DXWindow
	{
		public SborAllocationModeWindow()
		{
			InitializeComponent();
			this.SetSmallIcon();
		}

		private void DXWindow_Loaded(object sender, RoutedEventArgs e)
		{
			rbEvenly.Focus();
		}

		public AppServices.PaymentsServices.Payment.AllocationMode AllocationMode
		{
			get
			{
				// The buttons are tested in a fixed order and the first checked one wins; None is
				// returned when no button is checked.
				if (rbEvenly.IsChecked == true)
					return AppServices.PaymentsServices.Payment.AllocationMode.Evenly;
				if (rbCost.IsChecked == true)
					return AppServices.PaymentsServices.Payment.AllocationMode.Cost;
				if (rbBrutto.IsChecked == true)
					return AppServices.PaymentsServices.Payment.AllocationMode.Brutto;
				if (rbNetto.IsChecked == true)
					return AppServices.PaymentsServices.Payment.AllocationMode.Netto;
				if (rbQuantity.IsChecked == true)
					return AppServices.PaymentsServices.Payment.AllocationMode.Quantity;
				return AppServices.PaymentsServices.Payment.AllocationMode.None;
			}
			set
			{
				// None, or any value not listed below, matches no case, so the buttons keep their
				// current check state.
				switch (value)
				{
					case AppServices.PaymentsServices.Payment.AllocationMode.Evenly:
						rbEvenly.IsChecked = true;
						break;
					case AppServices.PaymentsServices.Payment.AllocationMode.Cost:
						rbCost.IsChecked = true;
						break;
					case AppServices.PaymentsServices.Payment.AllocationMode.Brutto:
						rbBrutto.IsChecked = true;
						break;
					case AppServices.PaymentsServices.Payment.AllocationMode.Netto:
						rbNetto.IsChecked = true;
						break;
					case AppServices.PaymentsServices.Payment.AllocationMode.Quantity:
						rbQuantity.IsChecked = true;
						break;
				}
			}
		}

		private void bOK_Click(object sender, RoutedEventArgs e)
		{
			if (AllocationMode == AppServices.PaymentsServices.Payment.AllocationMode.None)
			{
				DXMessageBox.Show(this, "Выберите алгоритм распределения таможенного сбора.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			// Setting DialogResult closes a window opened with ShowDialog and hands the value back
			// to the caller.
			DialogResult = true;
		}

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
	}
}
