/*
 * Holds the descriptive data of a detail part registry record and serves as the attribute type of
 * DetailPartRegistry. It covers the parent link, receipt and previous declaration references, and
 * goods, country, TNVED, unit and currency codes with a rate. It also has customs procedure and
 * mode codes and contract and invoice references. Duty, antidemping and NDS each pair a free-text
 * rate of up to 300 characters with a nullable sum at two decimal places.
 */
namespace Sector.Registry.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using Sector.Registry.Data;

    public class DetailPartAttribute
    {
        /// <summary>
        /// Not nullable, so an unset parent reads as Guid.Empty.
        /// </summary>
        public System.Guid Parent { get; set; }

        public string ReceiptDT { get; set; }

        public string Product { get; set; }

        public string OriginCountry { get; set; }

        public string TNVED { get; set; }

        public string ReceiptTnved { get; set; }

        public string UnitCode { get; set; }

        public string CurencyCode { get; set; }

        /// <summary>
        /// This field is not nullable, unlike the sums below, so an unset rate reads as 0.
        /// Precision 11 with scale 4 leaves seven digits before the point.
        /// </summary>
        [DecimalPrecision(11, 4)]
        public decimal CurencyRate { get; set; }

        public string CustomsProcedure { get; set; }

        public string CustomsModeCode { get; set; }

        public bool IsRecycled { get; set; }

        public string Comment { get; set; }

        public System.Nullable<int> OrderNum { get; set; }

        [MaxLength(100)]
        public string NumPrevDT { get; set; }

        [MaxLength(50)]
        public string ProcPrevDT { get; set; }

        /// <summary>
        /// The fee and tax sums are nullable, so an absent amount stays distinct from 0.
        /// </summary>
        [DecimalPrecision(20, 2)]
        public decimal? SborPrevDT { get; set; }

        [DecimalPrecision(20, 2)]
        public decimal? Sbor { get; set; }

        [MaxLength(300)]
        public string DutyRate { get; set; }

        [DecimalPrecision(20, 2)]
        public decimal? DutySum { get; set; }

        [MaxLength(300)]
        public string AntidempingRate { get; set; }

        [DecimalPrecision(20, 2)]
        public decimal? AntidempingSum { get; set; }

        [MaxLength(300)]
        public string NDSRate { get; set; }

        [DecimalPrecision(20, 2)]
        public decimal? NDSSum { get; set; }

        [MaxLength(50)]
        public string Proc { get; set; }

        [MaxLength(500)]
        public string NumDogovor { get; set; }

        [MaxLength(500)]
        public string Contractor { get; set; }

        [MaxLength(500)]
        public string NumInvoice { get; set; }
    }
}
