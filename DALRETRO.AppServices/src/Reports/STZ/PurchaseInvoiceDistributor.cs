/*
 * Splits a value of each parent product over its child products, in proportion to another value of
 * the children, and writes the results into the products in place. Parent links go from
 * ParentKeyId to KeyId among the non-virtual products kept at construction. Allocate starts at
 * every root and AllocateToChildren recurses downward. Each child's share is set before its own
 * children are processed, so grandchildren split the share just written. The named methods all use
 * QtyTransp as the basis, rounding weights to 6 decimals and costs to 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Reports.STZ
{
    /// <summary>
    /// Распределение значения каждой родительской строки (товар ДТ, итоговый товар) по её дочерним строкам
    /// пропорционально другому значению: сумма по дочерним строкам совпадает со значением родителя,
    /// остаток от округления получает первая дочерняя строка
    /// </summary>
    public class PurchaseInvoiceDistributor
    {
        private readonly List<Product> products;

        public PurchaseInvoiceDistributor(IEnumerable<Product> products)
        {
            // Virtual products take no part at all. A product whose parent is virtual therefore
            // counts as a root.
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
        /// Распределить значение target каждой родительской строки по её дочерним строкам пропорционально
        /// значению basis с точностью precision; родитель обрабатывается раньше своих потомков
        /// </summary>
        public void Allocate(ParameterType target, ParameterType basis, int precision)
        {
            // Keys of the kept products only; a ParentKeyId that points outside this set counts as
            // no parent.
            var keys = new HashSet<Guid>(products.Where(p => p.KeyId.HasValue).Select(p => p.KeyId.Value));
            // A root is a product with no parent or with a parent missing from the list.
            foreach (var root in products.Where(p => !p.ParentKeyId.HasValue || !keys.Contains(p.ParentKeyId.Value)).ToList())
                AllocateToChildren(root, target, basis, precision);
        }

        private void AllocateToChildren(Product parent, ParameterType target, ParameterType basis, int precision)
        {
            // Without a KeyId no product can point to this one, so there is nothing to split.
            if (!parent.KeyId.HasValue)
                return;
            // Children keep list order, which decides which child is first and takes the rounding
            // remainder.
            var children = products.Where(p => p.ParentKeyId == parent.KeyId).ToList();
            if (children.Count == 0)
                return;

            // A null parent value or null child weight counts as 0.
            var total = ToDecimal(parent.GetValue(target, "", true));
            var weights = children.Select(p => ToDecimal(p.GetValue(basis, "", true))).ToList();
            var weightsSum = weights.Sum();

            var values = new decimal[children.Count];
            decimal allocated = 0;
            for (int i = 0; i < children.Count; i++)
            {
                // Example: total 100.00 over weights 1, 1, 1 at precision 2 gives 33.33 each, so
                // 99.99 is allocated. If all weights are zero, every child gets 0 before the
                // correction.
                values[i] = weightsSum == 0 ? 0 : Math.Round(total * weights[i] / weightsSum, precision, MidpointRounding.AwayFromZero);
                allocated += values[i];
            }
            // The first child absorbs the difference: 33.34 in the example above. When all weights
            // are zero, the first child gets the whole total.
            values[0] += total - allocated;

            for (int i = 0; i < children.Count; i++)
            {
                // The child's value is written before recursing, because its own children split
                // this new value.
                children[i].SetValue(target, "", (decimal?)values[i]);
                AllocateToChildren(children[i], target, basis, precision);
            }
        }

        private static decimal ToDecimal(object value)
        {
            // Convert.ToDecimal throws for a value that cannot be converted.
            return value == null ? 0 : Convert.ToDecimal(value);
        }
    }
}
