/*
 * Hosts the payments view in a window. Data arriving through SetData goes straight on to the
 * vPayments view, and closing the window tells that view to unload.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using DevExpress.Xpf.Core;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;

namespace DALRETRO.Payments
{
	/// <summary>
	/// Interaction logic for PaymentsWindow.xaml
	/// </summary>
	public partial class PaymentsWindow : DXWindow
	{
		public PaymentsWindow()
		{
			InitializeComponent();
			this.SetSmallIcon();
		}

		public void SetData(List<IPaymentProduct> products, Currency invCostCurrency, Guid documentID, string documentName, DateTime date, IRegime regime, string documentNumber, List<ParameterType> addExpParameters, object document)
		{
			vPayments.SetData(products, invCostCurrency, documentID, documentName, date, regime, documentNumber, addExpParameters, document);
		}

		private void PaymentsWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			this.HideMinimizeButton();
		}

		private void DXWindow_Closed(object sender, EventArgs e)
		{
			// Closed fires once the window is gone, so the view is unloaded only at the end of the
			// window's life.
			vPayments.Unload();
		}
	}
}
