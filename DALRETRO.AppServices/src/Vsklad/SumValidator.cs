/*
 * For each product that has positions, compares six of its values against the sums of the same
 * values over its positions and writes Valid, Error or None into the matching status of the
 * product. Positions are the products whose ParentKey equals the product's Key. The compared
 * values and their status setters come from the overridable Fields sequence, so a subclass can
 * change which values are checked. Nothing is touched while IsEnabled is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Checks that the values of the positions under a product add up to the product's value.
    /// A total that does not match is marked as an error on the product.
    /// </summary>
    public class SumValidator
    {
        /// <summary>A value, and the status where its check is marked.</summary>
        protected class SumField
        {
            /// <summary>
            /// Reads the checked value from a product; null means the value is absent.
            /// </summary>
            public Func<Product, decimal?> Value;
            public Action<Product, VskladParameterStatus> SetStatus;
        }

        private readonly ICollection<Product> products;

        public SumValidator(ICollection<Product> products)
        {
            this.products = products;
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }

        protected virtual IEnumerable<SumField> Fields
        {
            get
            {
                yield return new SumField { Value = p => p.GoodsQuantity, SetStatus = (p, s) => p.GoodsQuantityStatus = s };
                yield return new SumField { Value = p => p.Brutto, SetStatus = (p, s) => p.BruttoStatus = s };
                yield return new SumField { Value = p => p.Netto, SetStatus = (p, s) => p.NettoStatus = s };
                yield return new SumField { Value = p => p.InvoiceCost, SetStatus = (p, s) => p.InvoiceCostStatus = s };
                yield return new SumField { Value = p => p.InvoiceCostNat, SetStatus = (p, s) => p.InvoiceCostNatStatus = s };
                yield return new SumField { Value = p => p.CustomsCost, SetStatus = (p, s) => p.CustomsCostStatus = s };
            }
        }

        public void Validate()
        {
            if (!IsEnabled)
            {
                return;
            }
            // The lookup is built once, so each parent finds its positions without scanning the
            // list again; a key with no positions yields an empty sequence, and a product that is
            // itself a position is checked as a parent too if it has positions.
            ILookup<int?, Product> children = products.Where(p => p.ParentKey.HasValue).ToLookup(p => p.ParentKey);
            foreach (Product parent in products)
            {
                List<Product> positions = children[parent.Key].ToList();
                // A product without positions keeps its statuses unchanged.
                if (positions.Count == 0)
                {
                    continue;
                }
                foreach (SumField field in Fields)
                {
                    decimal? total = field.Value(parent);
                    // A missing total is not compared; its status is reset to None.
                    if (total == null)
                    {
                        field.SetStatus(parent, VskladParameterStatus.None);
                        continue;
                    }
                    // Positions lacking the value count as zero: a total of 10 with positions 4,
                    // null and 6 sums to 10 and is Valid. Decimal equality ignores scale, so 10.00
                    // matches 10, but any other difference is Error.
                    decimal sum = positions.Sum(p => field.Value(p) ?? 0m);
                    field.SetStatus(parent, sum == total.Value ? VskladParameterStatus.Valid : VskladParameterStatus.Error);
                }
            }
        }
    }
}
