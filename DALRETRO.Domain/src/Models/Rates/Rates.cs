using System;

namespace DALRETRO.Domain.Models.Rates
{
    /// <summary>
    /// Customs duty rate of a TN VED group (table Rates): an ad valorem part in percent, a
    /// specific part per TaxBase units of TaxUnitID in TaxCurrencyID, and a second specific part.
    /// TaxSign tells how the parts combine; TaxesCalc is the calculation kind.
    /// </summary>
    public class Rates : EntityBase
    {
        public string GroupeCode { get; set; }
        public string Comment { get; set; }
        public decimal? TaxAdvalor { get; set; }
        public decimal? TaxSpecific { get; set; }
        public decimal? TaxBase { get; set; }
        public Guid? TaxUnitID { get; set; }
        public Guid? TaxCurrencyID { get; set; }
        public byte TaxSign { get; set; }
        public bool HasException { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? BeginDate { get; set; }
        public bool? TaxEmpty { get; set; }
        public string RateDetail { get; set; }
        public short? RateID { get; set; }
        public Guid? PPID { get; set; }
        public Guid? IDPPBegins { get; set; }
        public Guid? IDPPEnds { get; set; }
        public bool? ArhSign { get; set; }
        public bool? IgnoreSign { get; set; }
        public decimal? TaxAdvalor2 { get; set; }
        public decimal? TaxSpecific2 { get; set; }
        public decimal? TaxBase2 { get; set; }
        public Guid? TaxUnitID2 { get; set; }
        public Guid? TaxCurrencyID2 { get; set; }
        public byte? TaxSign2 { get; set; }
        public byte? TaxesCalc { get; set; }
        public string CData { get; set; }
    }
}
