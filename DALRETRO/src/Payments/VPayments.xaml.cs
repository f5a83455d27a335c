using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PaymentsServices;
using DALRETRO.AppServices.PaymentsServices.Payment;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;
using DALRETRO.Payments.Rate;

namespace DALRETRO.Payments
{
    /// <summary>
    /// Таможенные платежи по товарам документа: строка на товар и строка итогов, под таблицей —
    /// ошибки расчета. Ставку, выбор которой неоднозначен, пользователь выбирает в RateSelectWindow
    /// (и меняет по ссылке "Изменить ставку"), способ распределения таможенного сбора по товарам —
    /// в SborAllocationModeWindow.
    /// </summary>
    public partial class VPayments : UserControl
    {
        private CurrencyRateConverter converter;
        private List<ProductPayments> rows;
        private List<string> sborErrors;
        private AllocationMode sborAllocationMode = AllocationMode.Cost;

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

            rows = payments.OfType<ProductPayments>().ToList();
            sborErrors = payments.Single(p => p.IsTotal).ErrorList.Except(rows.SelectMany(r => r.ErrorList)).ToList();
            // Строку пересчитывает ProductPayments, подписанный раньше; здесь обновляются итог и таблица
            foreach (var item in rows.SelectMany(r => r.Items))
                item.RateRequested += (sender, e) => ShowPayments();
            ShowPayments();
        }

        private void ShowPayments()
        {
            var total = new TotalProductPayments(rows);
            total.ErrorList.AddRange(sborErrors);
            grid.ItemsSource = rows.Cast<BaseProductPayments>().Concat(new[] { total }).ToList();
            listErrors.ItemsSource = total.ErrorList.Distinct().ToList();
        }

        private void Sbor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var window = new SborAllocationModeWindow { Owner = WindowHelper.GetWindow(this), AllocationMode = sborAllocationMode };
            if (window.ShowDialog() != true)
                return;
            sborAllocationMode = window.AllocationMode;
            PaymentsContext.AllocateSbor(rows, rows.Sum(r => r.SborCost), sborAllocationMode);
            ShowPayments();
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
