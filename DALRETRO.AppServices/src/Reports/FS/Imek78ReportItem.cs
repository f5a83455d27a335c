namespace DALRETRO.AppServices.Reports.FS
{
    /// <summary>
    /// A line of the IM/EK-78 report: a party of the registry written off within the period.
    /// </summary>
    public class Imek78ReportItem
    {
        public string DT { get; set; }

        public int GoodyNum { get; set; }

        public string Identifier { get; set; }

        public string Tnved { get; set; }

        /// <summary>
        /// Quantity of the party in the store at the start of the period.
        /// </summary>
        public decimal CountOnStart { get; set; }

        /// <summary>
        /// Quantity of the party received into the store.
        /// </summary>
        public decimal Count { get; set; }
    }
}
