/*
 * Opens a non-modal payments window centred on the owner and hands it the document's products,
 * currency and identifying data.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Payments
{
	public class PaymentStarter
	{
		public static void OpenPayments(
			Window owner, List<IPaymentProduct> products, Currency invCostCurrency,
			Guid documentID, string documentName, DateTime date, IRegime regime, string documentNumber, List<ParameterType> addExpParameters,
			object document)
		{
			var wnd = new PaymentsWindow
			{
				Owner = owner,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
			};
			// Show returns at once, so the data is loaded after the window is visible and the
			// caller does not wait.
			wnd.Show();
			wnd.SetData(products, invCostCurrency, documentID, documentName, date, regime, documentNumber, addExpParameters, document);
		}
	}
}
