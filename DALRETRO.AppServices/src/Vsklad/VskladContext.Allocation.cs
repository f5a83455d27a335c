using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Allocation of the payments and the customs cost of a goods item over its positions.
    /// </summary>
    public static partial class VskladContext
    {
        /// <summary>
        /// A value of a goods item allocated over its positions, and the algorithm that chooses
        /// the base of the allocation.
        /// </summary>
        private class AllocatedField
        {
            public Func<Product, decimal?> Get;
            public Action<Product, decimal?> Set;
            public Func<Product, AllocationAlgorithm> Algorithm;
        }

        private static readonly AllocatedField[] AllocatedFields =
        {
            new AllocatedField { Get = p => p.PaymentSbor, Set = (p, v) => p.PaymentSbor = v, Algorithm = p => p.PaymentSborAllocationAlgorithm },
            new AllocatedField { Get = p => p.PaymentDuty, Set = (p, v) => p.PaymentDuty = v, Algorithm = p => p.PaymentDutyAllocationAlgorithm },
            new AllocatedField { Get = p => p.PaymentExcise, Set = (p, v) => p.PaymentExcise = v, Algorithm = p => p.PaymentExciseAllocationAlgorithm },
            new AllocatedField { Get = p => p.PaymentNDS, Set = (p, v) => p.PaymentNDS = v, Algorithm = p => p.PaymentNDSAllocationAlgorithm },
            new AllocatedField { Get = p => p.PaymentSafeDuty, Set = (p, v) => p.PaymentSafeDuty = v, Algorithm = p => p.PaymentSafeDutyAllocationAlgorithm },
            new AllocatedField { Get = p => p.PaymentAntidemping, Set = (p, v) => p.PaymentAntidemping = v, Algorithm = p => p.PaymentAntidempingAllocationAlgoritm },
            new AllocatedField { Get = p => p.PaymentSpecial, Set = (p, v) => p.PaymentSpecial = v, Algorithm = p => p.PaymentSpecialAllocationAlgorithm },
            new AllocatedField { Get = p => p.CustomsCost, Set = (p, v) => p.CustomsCost = v, Algorithm = p => p.CustomsCostAllocationAlgorithm },
        };

        /// <summary>
        /// Allocates the payments and the customs cost of each goods item over its positions in
        /// proportion to the base its algorithm chooses. Sums are rounded to two decimals and the
        /// rounding difference is placed as the mode says.
        /// </summary>
        public static void AllocatePayments(Document document, AllocateDiffMode mode)
        {
            List<Product> products = document.Products.ToList();
            ILookup<int?, Product> children = products.Where(p => p.ParentKey.HasValue).ToLookup(p => p.ParentKey);
            List<Product> dtGoods = products.Where(p => p.ProductType == VskladProductType.DTProduct || p.ProductType == VskladProductType.DTTotalProduct).ToList();
            foreach (AllocatedField field in AllocatedFields)
            {
                // "По всем товарам ДТ": the sum of the DT's goods is spread over the positions of
                // all of them by invoice cost.
                List<Product> allGoods = dtGoods.Where(g => field.Algorithm(g) == AllocationAlgorithm.CostAllProductsDT).ToList();
                List<Product> allPositions = allGoods.SelectMany(g => children[g.Key]).OrderBy(p => p.Key).ToList();
                if (allPositions.Count == 0)
                {
                    continue;
                }
                decimal? total = allGoods.Any(g => field.Get(g).HasValue) ? allGoods.Sum(field.Get) : null;
                decimal[] shares = total == null ? null : Allocate(total.Value, allPositions.Select(p => p.InvoiceCost ?? 0m).ToArray(), mode);
                for (int i = 0; i < allPositions.Count; i++)
                {
                    field.Set(allPositions[i], shares == null ? (decimal?)null : shares[i]);
                }
            }
            foreach (Product goods in products)
            {
                List<Product> positions = children[goods.Key].OrderBy(p => p.Key).ToList();
                if (positions.Count == 0)
                {
                    continue;
                }
                foreach (AllocatedField field in AllocatedFields)
                {
                    if (dtGoods.Contains(goods) && field.Algorithm(goods) == AllocationAlgorithm.CostAllProductsDT)
                    {
                        continue;
                    }
                    decimal? total = field.Get(goods);
                    if (total == null)
                    {
                        positions.ForEach(p => field.Set(p, null));
                        continue;
                    }
                    decimal[] shares = Allocate(total.Value, positions.Select(p => GetBase(p, field.Algorithm(goods))).ToArray(), mode);
                    for (int i = 0; i < positions.Count; i++)
                    {
                        field.Set(positions[i], shares[i]);
                    }
                }
            }
            document.IsCalculatedPayments = true;
            document.IsChanged = true;
        }

        /// <summary>
        /// The base of a position for an algorithm. The invoice cost is the base when no
        /// algorithm is set.
        /// </summary>
        private static decimal GetBase(Product position, AllocationAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case AllocationAlgorithm.Brutto:
                    return position.Brutto ?? 0m;
                case AllocationAlgorithm.Netto:
                    return position.Netto ?? 0m;
                case AllocationAlgorithm.Evenly:
                    return 1m;
                case AllocationAlgorithm.CustomsCost:
                case AllocationAlgorithm.AccrualBasis:
                    return position.CustomsCost ?? 0m;
                case AllocationAlgorithm.Quantity:
                    return position.GoodsQuantity ?? 0m;
                case AllocationAlgorithm.EngineVolume:
                    return position.EngineVolumeQuanity ?? 0m;
                default:
                    return position.InvoiceCost ?? 0m;
            }
        }

        /// <summary>
        /// Splits the total in proportion to the bases (evenly when they are all zero). Except in
        /// the exact mode the shares are rounded to two decimals; the difference the rounding
        /// leaves goes to the largest share, is spread a cent at a time, or stays.
        /// </summary>
        private static decimal[] Allocate(decimal total, decimal[] bases, AllocateDiffMode mode)
        {
            decimal sum = bases.Sum();
            if (sum == 0m)
            {
                bases = bases.Select(b => 1m).ToArray();
                sum = bases.Length;
            }
            decimal[] shares = bases.Select(b => total * b / sum).ToArray();
            if (mode == AllocateDiffMode.Exact)
            {
                return shares;
            }

            shares = shares.Select(s => Math.Round(s, 2, MidpointRounding.AwayFromZero)).ToArray();
            decimal difference = total - shares.Sum();
            if (difference == 0m)
            {
                return shares;
            }
            if (mode == AllocateDiffMode.ByLargerAmount)
            {
                int largest = Array.IndexOf(shares, shares.Max());
                shares[largest] += difference;
            }
            else if (mode == AllocateDiffMode.Evenly)
            {
                decimal cent = difference > 0m ? 0.01m : -0.01m;
                int cents = (int)Math.Abs(Math.Round(difference / 0.01m, MidpointRounding.AwayFromZero));
                for (int i = 0; i < cents; i++)
                {
                    shares[i % shares.Length] += cent;
                }
            }
            return shares;
        }

        /// <summary>
        /// Spreads the sum of additional expenses over the products in proportion to their invoice
        /// cost, gross weight or quantity, into the expenses column the parameter names. The
        /// rounding difference goes to the largest share.
        /// </summary>
        public static void AllocateAdditionalExpenses(List<Product> products, decimal summa,
            VskladAllocateAdditionalExpensesMode mode, VskladParameterType parameter)
        {
            if (products == null || products.Count == 0)
            {
                return;
            }
            PropertyInfo property = typeof(Product).GetProperty(parameter.ToString(), BindingFlags.Public | BindingFlags.Instance);
            if (property == null || property.PropertyType != typeof(decimal?) || !property.Name.StartsWith("AdditionalExpenses", StringComparison.Ordinal))
            {
                throw new ArgumentException("Параметр не является дополнительными расходами: " + parameter, nameof(parameter));
            }
            decimal[] bases = products.Select(p =>
                mode == VskladAllocateAdditionalExpensesMode.AllocateByWeight ? p.Brutto ?? 0m
                : mode == VskladAllocateAdditionalExpensesMode.AllocateByPieces ? p.GoodsQuantity ?? 0m
                : p.InvoiceCost ?? 0m).ToArray();
            decimal[] shares = Allocate(summa, bases, AllocateDiffMode.ByLargerAmount);
            for (int i = 0; i < products.Count; i++)
            {
                property.SetValue(products[i], (decimal?)shares[i]);
            }
        }
    }
}
