namespace DALRETRO.AppServices.MNRServices
{
    /// <summary>
    /// A row of the permits (MNR) report: a product and one measure of non-tariff regulation
    /// that applies to its TN VED code.
    /// </summary>
    public class MNRProductResult
    {
        public int? Position { get; set; }

        public string TnvedCode { get; set; }

        public string Name { get; set; }

        public string Article { get; set; }

        public string ArticleDT { get; set; }

        public string Brand { get; set; }

        public string Model { get; set; }

        public string Manufacturer { get; set; }

        /// <summary>Short name of the measure.</summary>
        public string CodeMera { get; set; }

        /// <summary>Name of the measure.</summary>
        public string RestrictiveMera { get; set; }

        /// <summary>The normative act that sets the measure.</summary>
        public string Resolution { get; set; }

        public string Comment { get; set; }

        public string GroupCodeMeraValue => CodeMera + " - " + RestrictiveMera;

        public string GroupProductValue => string.Format("Товар {0} ({1}) - {2}", Position, TnvedCode, Name);
    }
}
