using System.Collections.Generic;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;

namespace DALRETRO.AppServices.PaymentsServices.Payment
{
    /// <summary>
    /// Выбор одной ставки, когда на товар приходится несколько ставок одного вида платежа
    /// </summary>
    public interface IRateSelector
    {
        /// <summary>
        /// Выбрать ставку из списка; false - выбор отменен
        /// </summary>
        bool SelectOneRate(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate, out RateInfo selectedrate);

        /// <summary>
        /// Нужен ли для выбора диалог с пользователем
        /// </summary>
        bool NeedInteractive(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate);

        /// <summary>
        /// Забыть запомненные выборы
        /// </summary>
        void ClearSaved();
    }
}
