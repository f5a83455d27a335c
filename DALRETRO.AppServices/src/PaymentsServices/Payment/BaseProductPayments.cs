using System.Collections.Generic;

namespace DALRETRO.AppServices.PaymentsServices.Payment
{
    /// <summary>
    /// Строка расчета платежей: товар или итог по документу
    /// </summary>
    public abstract class BaseProductPayments
    {
        protected BaseProductPayments()
        {
            ErrorList = new List<string>();
        }

        /// <summary>
        /// Строка итогов
        /// </summary>
        public abstract bool IsTotal { get; }

        /// <summary>
        /// Таможенная стоимость, в национальной валюте
        /// </summary>
        public decimal CustomsCost { get; protected set; }

        public decimal DutyCost { get; protected set; }
        public decimal ExciseCost { get; protected set; }
        public decimal SafeDutyCost { get; protected set; }
        public decimal AntidempingCost { get; protected set; }
        public decimal SpecialCost { get; protected set; }
        public decimal NDSCost { get; protected set; }

        /// <summary>
        /// Таможенный сбор: у товара - его доля в сборе документа
        /// </summary>
        public decimal SborCost { get; protected internal set; }

        /// <summary>
        /// Сумма платежей
        /// </summary>
        public decimal PaymentsCost => DutyCost + ExciseCost + SafeDutyCost + AntidempingCost + SpecialCost + NDSCost + SborCost;

        /// <summary>
        /// Таможенная стоимость вместе с платежами
        /// </summary>
        public decimal TotalCost => CustomsCost + PaymentsCost;

        public List<string> ErrorList { get; }
    }

    /// <summary>
    /// Итог по товарам документа
    /// </summary>
    public class TotalProductPayments : BaseProductPayments
    {
        public TotalProductPayments(IEnumerable<BaseProductPayments> rows)
        {
            foreach (var row in rows)
            {
                CustomsCost += row.CustomsCost;
                DutyCost += row.DutyCost;
                ExciseCost += row.ExciseCost;
                SafeDutyCost += row.SafeDutyCost;
                AntidempingCost += row.AntidempingCost;
                SpecialCost += row.SpecialCost;
                NDSCost += row.NDSCost;
                SborCost += row.SborCost;
                ErrorList.AddRange(row.ErrorList);
            }
        }

        public override bool IsTotal => true;
    }
}
