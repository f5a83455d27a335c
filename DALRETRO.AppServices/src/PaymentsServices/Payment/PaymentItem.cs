using System;
using System.Collections.Generic;
using System.ComponentModel;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.PaymentsServices.Payment
{
    /// <summary>
    /// Один платеж товара: вид, ставки-кандидаты, выбранная ставка и сумма
    /// </summary>
    public class PaymentItem : INotifyPropertyChanged
    {
        private RateInfo rate;
        private decimal cost;

        public PaymentItem(RateType rateType, List<RateInfo> rates)
        {
            RateType = rateType;
            Rates = rates ?? new List<RateInfo>();
        }

        public RateType RateType { get; }

        /// <summary>
        /// Ставки-кандидаты этого вида платежа
        /// </summary>
        public List<RateInfo> Rates { get; }

        /// <summary>
        /// Выбранная ставка (null - платеж не начисляется)
        /// </summary>
        public RateInfo Rate
        {
            get { return rate; }
            set
            {
                rate = value;
                OnPropertyChanged("Rate");
                OnPropertyChanged("RateString");
            }
        }

        public string RateString => rate?.RateString;

        /// <summary>
        /// Сумма платежа в национальной валюте
        /// </summary>
        public decimal Cost
        {
            get { return cost; }
            set
            {
                cost = value;
                OnPropertyChanged("Cost");
            }
        }

        /// <summary>
        /// Можно ли выбрать другую ставку
        /// </summary>
        public bool CanChangeRate => Rates.Count > 1;

        /// <summary>
        /// Запрос на выбор другой ставки (обрабатывает расчет платежей товара)
        /// </summary>
        public event EventHandler RateRequested;

        public void RequestRate()
        {
            RateRequested?.Invoke(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
