using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Work on an open warehouse declaration: the additional expense columns and the commands
    /// that carry values between declaration lines and specification lines.
    /// </summary>
    public static partial class VskladContext
    {
        /// <summary>
        /// The ten additional expense columns in the order they are offered.
        /// </summary>
        private static readonly VskladParameterType[] AdditionalExpensesParameters =
        {
            VskladParameterType.AdditionalExpenses,
            VskladParameterType.AdditionalExpenses1,
            VskladParameterType.AdditionalExpenses2,
            VskladParameterType.AdditionalExpenses3,
            VskladParameterType.AdditionalExpenses4,
            VskladParameterType.AdditionalExpenses5,
            VskladParameterType.AdditionalExpenses6,
            VskladParameterType.AdditionalExpenses7,
            VskladParameterType.AdditionalExpenses8,
            VskladParameterType.AdditionalExpenses9,
        };

        /// <summary>
        /// Marks whether every declaration line has its invoice cost.
        /// </summary>
        public static void ValidateExistsInvoiceProducts(Document document)
        {
            document.InvoiceExists = document.Products
                .Where(p => p.ProductType == VskladProductType.DTProduct || p.ProductType == VskladProductType.DTTotalProduct)
                .All(p => p.InvoiceCost.HasValue);
        }

        /// <summary>
        /// An additional expense column can be added while one of the ten is still hidden.
        /// </summary>
        public static bool AllowAddAdditionalExpenses(Document document)
        {
            return document != null && GetFreeAdditionalExpensesParameter(document).HasValue;
        }

        /// <summary>
        /// The first additional expense column not shown yet; null when all are in use.
        /// </summary>
        public static VskladParameterType? GetFreeAdditionalExpensesParameter(Document document)
        {
            foreach (VskladParameterType parameter in AdditionalExpensesParameters)
            {
                if (!GetVisibleAdditionalExpenses(document, parameter))
                {
                    return parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Name proposed for a new additional expense column: the label of the free column.
        /// </summary>
        public static string GetDefaultNameForAddExpenses(Document document)
        {
            VskladParameterType? parameter = GetFreeAdditionalExpensesParameter(document);
            return parameter.HasValue ? parameter.Value.GetEnumDescription() : string.Empty;
        }

        /// <summary>
        /// Name of the product property that holds the column's values ("AdditionalExpenses3").
        /// </summary>
        public static string GetAdditionalExpensesPropertyName(VskladParameterType parameter)
        {
            int index = Array.IndexOf(AdditionalExpensesParameters, parameter);
            if (index < 0)
            {
                throw new ArgumentException(string.Format("Параметр {0} не является дополнительным расходом.", parameter));
            }
            return "AdditionalExpenses" + (index == 0 ? "" : index.ToString());
        }

        /// <summary>
        /// Name of the document property that holds the column's title ("TitleAddExpenses3").
        /// </summary>
        public static string GetAdditionalExpensesPropertyTitle(VskladParameterType parameter)
        {
            return "Title" + GetAdditionalExpensesPropertyName(parameter).Replace("AdditionalExpenses", "AddExpenses");
        }

        /// <summary>
        /// The column whose product property has this name.
        /// </summary>
        public static VskladParameterType GetParameterByAdditionalExpensesName(string propertyName)
        {
            return AdditionalExpensesParameters.First(p => GetAdditionalExpensesPropertyName(p) == propertyName);
        }

        public static string GetAdditionalExpensesName(Document document, VskladParameterType parameter)
        {
            return (string)typeof(Document).GetProperty(GetAdditionalExpensesPropertyTitle(parameter)).GetValue(document, null);
        }

        public static void SetAdditionalExpensesName(Document document, VskladParameterType parameter, string name)
        {
            typeof(Document).GetProperty(GetAdditionalExpensesPropertyTitle(parameter)).SetValue(document, name, null);
        }

        private static bool GetVisibleAdditionalExpenses(Document document, VskladParameterType parameter)
        {
            string name = GetAdditionalExpensesPropertyTitle(parameter).Replace("Title", "Visible");
            return (bool)typeof(Document).GetProperty(name).GetValue(document, null);
        }

        public static void SetVisibleAdditionalExpenses(Document document, VskladParameterType parameter, bool visible)
        {
            string name = GetAdditionalExpensesPropertyTitle(parameter).Replace("Title", "Visible");
            typeof(Document).GetProperty(name).SetValue(document, visible, null);
        }

        /// <summary>
        /// Specification lines directly or indirectly under a declaration line.
        /// </summary>
        private static List<Product> GetSpecificationProducts(Document document, Product dtProduct)
        {
            return document.Products
                .Where(p => p.ProductType == VskladProductType.SpecificationProduct
                    && GetDTProduct(document.Products, p) == dtProduct)
                .ToList();
        }

        private static IEnumerable<Product> GetDTProducts(Document document)
        {
            return document.Products
                .Where(p => p.ProductType == VskladProductType.DTProduct || p.ProductType == VskladProductType.DTTotalProduct)
                .ToList();
        }

        /// <summary>
        /// Takes the invoice cost of each declaration line as given and spreads it over its
        /// specification lines in proportion to their own invoice cost (by quantity when they
        /// have none); the last line takes the rounding difference.
        /// </summary>
        public static void ApplyInvoiceCostDT(Document document)
        {
            foreach (Product dtProduct in GetDTProducts(document))
            {
                List<Product> specs = GetSpecificationProducts(document, dtProduct);
                if (specs.Count == 0 || !dtProduct.InvoiceCost.HasValue)
                {
                    continue;
                }
                decimal total = dtProduct.InvoiceCost.Value;
                decimal baseSum = specs.Sum(p => p.InvoiceCost ?? 0m);
                Func<Product, decimal> weight = p => p.InvoiceCost ?? 0m;
                if (baseSum == 0m)
                {
                    baseSum = specs.Sum(p => p.GoodsQuantity ?? 0m);
                    weight = p => p.GoodsQuantity ?? 0m;
                }
                if (baseSum == 0m)
                {
                    continue;
                }
                decimal rest = total;
                for (int i = 0; i < specs.Count; i++)
                {
                    decimal value = i == specs.Count - 1
                        ? rest
                        : Math.Round(total * weight(specs[i]) / baseSum, 2, MidpointRounding.AwayFromZero);
                    specs[i].InvoiceCost = value;
                    rest -= value;
                }
            }
        }

        /// <summary>
        /// Sets the invoice cost of each declaration line to the sum of its specification lines.
        /// </summary>
        public static void ApplyInvoiceCostSpec(Document document)
        {
            foreach (Product dtProduct in GetDTProducts(document))
            {
                List<Product> specs = GetSpecificationProducts(document, dtProduct);
                if (specs.Count == 0)
                {
                    continue;
                }
                dtProduct.InvoiceCost = specs.Sum(p => p.InvoiceCost ?? 0m);
            }
        }

        /// <summary>
        /// Replaces the quantity of every line that has a net weight by that weight in
        /// kilograms.
        /// </summary>
        public static void ApplyCostKG(Document document)
        {
            foreach (Product product in document.Products.Where(p => p.Netto.HasValue))
            {
                product.GoodsQuantity = product.Netto;
                product.UnitQualifierCode = "166";
                product.UnitQualifierName = "кг";
            }
        }

        /// <summary>
        /// Gives every specification line the unit of measure of its declaration line.
        /// </summary>
        public static void ApplyUnitsDT(Document document)
        {
            foreach (Product dtProduct in GetDTProducts(document))
            {
                foreach (Product spec in GetSpecificationProducts(document, dtProduct))
                {
                    spec.UnitQualifierCode = dtProduct.UnitQualifierCode;
                    spec.UnitQualifierName = dtProduct.UnitQualifierName;
                    spec.UnitQualifierFullName = dtProduct.UnitQualifierFullName;
                }
            }
        }

        /// <summary>
        /// Invoice cost of each line from its customs cost at the contract currency rate.
        /// Returns false, changing nothing, when the rate or a customs cost is missing.
        /// </summary>
        public static bool CalcInvoiceCostFromCustomsCost(Document document)
        {
            decimal? rate = document.ContractCurrencyRate;
            List<Product> products = document.Products.ToList();
            if (!rate.HasValue || rate.Value == 0m || products.Any(p => !p.CustomsCost.HasValue))
            {
                return false;
            }
            foreach (Product product in products)
            {
                product.InvoiceCostNat = product.CustomsCost;
                product.InvoiceCost = Math.Round(product.CustomsCost.Value / rate.Value, 2, MidpointRounding.AwayFromZero);
            }
            return true;
        }
    }
}
