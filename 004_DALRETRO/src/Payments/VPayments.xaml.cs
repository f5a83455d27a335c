using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PaymentsServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;
using DALRETRO.Payments.Rate;

namespace DALRETRO.Payments
{
    /// <summary>
    /// Таможенные платежи по товарам документа: строка на товар и строка итогов, под таблицей —
    /// ошибки расчета. Ставку, выбор которой неоднозначен, пользователь выбирает в RateSelectWindow.
    /// </summary>
    public partial class VPayments : UserControl
    {
        private CurrencyRateConverter converter;

        public VPayments()
        {
            InitializeComponent();
        }

        public void SetData(List<IPaymentProduct> products, Currency invCostCurrency, Guid documentID, string documentName, DateTime date,
            IRegime regime, string documentNumber, List<ParameterType> addExpParameters, object document)
        {
            tbHeader.Text = $"{documentName} от {date:dd.MM.yyyy}" + (invCostCurrency == null ? string.Empty : $", валюта: {invCostCurrency.Alpha3}");

            converter?.Dispose();
            converter = new CurrencyRateConverter(date);

            // Nothing in the program supplies a transport rate or the FAC and zero-customs modes, so
            // the calculation runs without them.
            var payments = new PaymentsContext(Context.SessionManager).GetPayments(products, regime, date, documentID,
                new RateSelector(WindowHelper.GetWindow(this)), converter, transportRateUSD: 0,
                parametersForRecalculationWithValueOfZero: addExpParameters, isFAC: false, isZeroCustoms: false).ToList();

            grid.ItemsSource = payments;
            listErrors.ItemsSource = payments.SelectMany(p => p.ErrorList).Distinct().ToList();
        }

        /// <summary>
        /// Освободить библиотеку курсов валют (окно закрыто)
        /// </summary>
        public void Unload()
        {
            converter?.Dispose();
            converter = null;
        }
    }
}
