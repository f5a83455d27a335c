using System;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Registration data of a declaration read from a broker file before it is loaded: the three
    /// parts of the registry number, the correction number and the declaration's summary.
    /// </summary>
    public class DTInfo
    {
        public DTInfo()
        {
            GtdRegistryNumber1 = string.Empty;
            GtdRegistryNumber3 = string.Empty;
        }

        public string GtdRegistryNumber1 { get; set; }

        public DateTime GtdRegistryNumber2 { get; set; }

        public string GtdRegistryNumber3 { get; set; }

        public string CorrectionNumber { get; set; }

        /// <summary>
        /// 1 for an import declaration, 2 for an export one, 0 when unknown.
        /// </summary>
        public int DocumentType { get; set; }

        /// <summary>
        /// Procedure and mode, for example "ИМ-40".
        /// </summary>
        public string Proc { get; set; }

        public decimal? TotalCustomsCost { get; set; }

        public string Currency { get; set; }

        public decimal? TotalInvoiceAmount { get; set; }

        public string Comment { get; set; }

        public string Consignor { get; set; }

        public string Consignee { get; set; }
    }
}
