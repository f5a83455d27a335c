/*
 * Plain data holders with no behaviour, grouping contract and invoice names and dates, fee, rate
 * and sum values, and per-item figures, where every date and number is nullable so a missing value
 * stays null instead of a default.
 */
using System;

namespace DALRETRO.Domain.Repository.Internal
{
    class G44Data
    {
        public string G44ContractName { get; set; }
        public DateTime? G44ContractDate { get; set; }
        public string G44InvoiceName { get; set; }
        public DateTime? G44InvoiceDate { get; set; }
    }

    /// <summary>
    /// Rates are kept as strings while the matching sums are nullable decimals, so a rate is never
    /// parsed or checked against its sum here.
    /// </summary>
    class G47Data
    {
        public decimal? Sbor { get; set; }
        public string DutyRate { get; set; }
        public decimal? DutySum { get; set; }
        public string AntidempingRate { get; set; }
        public decimal? AntidempingSum { get; set; }
        public string NDSRate { get; set; }
        public decimal? NDSSum { get; set; }
    }

    class Goody
    {
        public int? GoodyNum { get; set; }
        public string Tnved { get; set; }
        public decimal? Brutto { get; set; }
        public decimal? Netto { get; set; }
        public decimal? InvoiceCost { get; set; }
        public decimal? CustomsCost { get; set; }
    }

}
