/*
 * Contract for a product line used in payment and customs-cost calculations. Identity and
 * classification (ID, commodity code, position, name, country) are read-only, while currency,
 * units, quantities, weights, invoice cost and many amounts are settable. Numeric values are
 * nullable, so an absent amount is distinct from zero. KeyId and ParentKeyId link generated
 * products back to their source product.
 */
using System;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain
{
    public interface IPaymentProduct
    {
        Guid ID { get;}
        
        string TnvedCode { get; }
        /// <summary>
        /// Position is a nullable int, so a product may have no position.
        /// </summary>
        int? Position { get; }
        string Name { get; }
        
        Country Country { get; }

        /// <summary>
        /// Currency and unit are settable catalog references, so a calculation may reassign them on
        /// the product.
        /// </summary>
        Currency InvCurrency { get; set; }
        Unit Unit { get; set; }
        decimal? QtyTransp { get; set; }
        decimal? Netto { get; set; }
        decimal? Brutto { get; set; }

        Unit TnvedUnit { get; set; }
        
        decimal? InvoiceCost { get; set; }

        /// <summary>
        /// Two physical quantities, each with its own unit, so PhysicalQty1 pairs with
        /// PhysicalQtyUnit1 and PhysicalQty2 with PhysicalQtyUnit2.
        /// </summary>
        decimal? PhysicalQty1 { get; set; }
        decimal? PhysicalQty2 { get; set; }
        Unit PhysicalQtyUnit1 { get; set; }
        Unit PhysicalQtyUnit2 { get; set; }

        /// <summary>
        /// G13a through G23 are settable nullable decimals, so implementers store the values and
        /// callers must handle null.
        /// </summary>
        decimal? G13a { get; set; }
        decimal? G13b { get; set; }
        decimal? G14a { get; set; }
        decimal? G14b { get; set; }
        decimal? G14v { get; set; }
        decimal? G14g { get; set; }
        decimal? G15 { get; set; }
        decimal? G16 { get; set; }
        decimal? G17 { get; set; }
        decimal? G18 { get; set; }
        decimal? G19 { get; set; }
        decimal? G21 { get; set; }
        decimal? G22 { get; set; }
        decimal? G23 { get; set; }
        string TariffRateAttribute { get; set; }
        bool? MadeInKaz { get; set; }
        /// <summary>
        /// IsVirtual is a plain read-only bool, so it always has a value, unlike the nullable flag
        /// MadeInKaz.
        /// </summary>
        bool IsVirtual { get; }
        
        /// <summary>
        /// ID, по которой сопоставляются сгенеренные товары (при расчете таможенной стоимости)
        /// </summary>
        Guid? KeyId { get; }
        
        /// <summary>
        /// Id исходного товара, 
        /// по которой сопоставляются сгенеренные товары (при расчете таможенной стоимости)
        /// </summary>
        Guid? ParentKeyId { get; }
        
        /// <summary>
        /// Акциз
        /// </summary>
        decimal? AddExpenses1 { get; set; }
        
        /// <summary>
        /// НДС
        /// </summary>
        decimal? AddExpenses2 { get; set; }
        
        /// <summary>
        /// Услуги таможенного представителя
        /// (использовалась для перевозчика)
        /// </summary>
        decimal? AddExpenses3 { get; set; }
        
        /// <summary>
        /// Экологический сбор
        /// </summary>
        decimal? AddExpenses4 { get; set; }
        
        /// <summary>
        /// AddExpenses5 to AddExpenses10 are nullable decimals like 1 to 4 but carry no
        /// descriptions, so use them by name only.
        /// </summary>
        decimal? AddExpenses5 { get; set; }
        decimal? AddExpenses6 { get; set; }
        decimal? AddExpenses7 { get; set; }
        decimal? AddExpenses8 { get; set; }
        decimal? AddExpenses9 { get; set; }
        decimal? AddExpenses10 { get; set; }
    }
}
