/*
 * Holds the descriptive, non-summed fields of a CS part registry record: receipt and expense
 * procedures, dates, declaration and order numbers, and trade data. It serves as the attribute
 * type of CSPartRegistry. MaxLength caps most strings. The dates and Guid fields are nullable, so
 * any of them can be left unset.
 */
namespace Sector.Registry.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class CSPartAttribute
    {
        [MaxLength(10)]
        public string ReceiptProcedure { get; set; }

        /// <summary>
        /// Unlike the other strings here, Name has no MaxLength, so no length cap is declared for
        /// it.
        /// </summary>
        public string Name { get; set; }

        [MaxLength(500)]
        public string Storage { get; set; }

        public System.DateTime? ReceiptDate { get; set; }

        public System.DateTime? LimitDate { get; set; }

        public System.DateTime? ExpenseDate { get; set; }

        [MaxLength(100)]
        public string ExpenseNumDT { get; set; }

        [MaxLength(10)]
        public string ExpenseProcedure { get; set; }

        [MaxLength(100)]
        public string OrderNumber { get; set; }

        [MaxLength(500)]
        public string ConteinerNumber { get; set; }

        [MaxLength(500)]
        public string IdentifierG31 { get; set; }

        [MaxLength(10)]
        public string TnvedCode { get; set; }

        /// <summary>
        /// Currency, quantity unit, packing view and origin country are kept as nullable Guids, so
        /// none of them is required.
        /// </summary>
        public Guid? CurrencyId { get; set; }

        [MaxLength(150)]
        public string Consignor { get; set; }

        [MaxLength(50)]
        public string Brand { get; set; }

        public Guid? QtyUnitId { get; set; }

        public Guid? PackingViewId { get; set; }

        [MaxLength(150)]
        public string Manufacturer { get; set; }

        [MaxLength(100)]
        public string PreviousReceiptNumDt { get; set; }

        public Guid? OriginCountryId { get; set; }

        [MaxLength(255)]
        public string RegNoOis { get; set; }

        [MaxLength(255)]
        public string MnrAstana { get; set; }
    }
}
