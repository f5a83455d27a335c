namespace DALRETRO.Infrastructure.Import
{
    public partial class ExDataColumn
    {
        /// <summary>The parameter the column is imported into; null for a column not assigned.</summary>
        public ParameterInfo ParameterInfo { get; set; }
    }
}
