using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.DataSets
{
    /// <summary>
    /// A column of the products grid to export: the parameter (or user field) and its title.
    /// </summary>
    public class ExportColumnInfo
    {
        public ParameterType ParameterType { get; set; }

        /// <summary>Name of the user field when the column shows one.</summary>
        public string UserField { get; set; }

        public string Title { get; set; }
    }
}
