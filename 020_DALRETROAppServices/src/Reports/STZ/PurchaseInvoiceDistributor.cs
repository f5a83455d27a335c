using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Reports.STZ
{
    /// <summary>
    /// Распределение итоговой суммы значения по строкам товаров пропорционально другому значению:
    /// итог (сумма значения по строкам) сохраняется, остаток от округления получает последняя строка
    /// с ненулевой долей
    /// </summary>
    public class PurchaseInvoiceDistributor
    {
        private readonly List<Product> products;

        public PurchaseInvoiceDistributor(IEnumerable<Product> products)
        {
            this.products = products.Where(p => !p.IsVirtual).ToList();
        }

        public void AllocateBrutto()
        {
            Allocate(ParameterType.Brutto, ParameterType.QtyTransp, 6);
        }

        public void AllocateNetto()
        {
            Allocate(ParameterType.Netto, ParameterType.QtyTransp, 6);
        }

        public void AllocateInvoiceCost()
        {
            Allocate(ParameterType.InvoiceCost, ParameterType.QtyTransp, 2);
        }

        public void AllocateCustomsCost()
        {
            Allocate(ParameterType.CustomsCost, ParameterType.QtyTransp, 2);
        }

        public void AllocateSbor()
        {
            Allocate(ParameterType.Sbor, ParameterType.QtyTransp, 2);
        }

        /// <summary>
        /// Распределить сумму значения target по строкам пропорционально значению basis с точностью precision
        /// </summary>
        public void Allocate(ParameterType target, ParameterType basis, int precision)
        {
            var total = products.Sum(p => ToDecimal(p.GetValue(target, "", true)));
            var weights = products.Select(p => ToDecimal(p.GetValue(basis, "", true))).ToList();
            var weightsSum = weights.Sum();
            if (weightsSum == 0)
                return;

            int last = weights.FindLastIndex(w => w != 0);
            decimal allocated = 0;
            for (int i = 0; i < products.Count; i++)
            {
                decimal value;
                if (i == last)
                    value = total - allocated;
                else
                    value = Math.Round(total * weights[i] / weightsSum, precision, MidpointRounding.AwayFromZero);
                allocated += value;
                products[i].SetValue(target, "", (decimal?)value);
            }
        }

        private static decimal ToDecimal(object value)
        {
            return value == null ? 0 : Convert.ToDecimal(value);
        }
    }
}
