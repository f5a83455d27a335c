using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.Vsklad.Reports
{
    /// <summary>
    /// A column of a warehouse report: the product parameter, its title and its place in the
    /// sort.
    /// </summary>
    public class ParameterInfo
    {
        public VskladParameterType Parameter { get; set; }

        public string Name { get; set; }

        /// <summary>Name of the user field when <see cref="Parameter"/> is a user field.</summary>
        public string UserField { get; set; }

        public int? SortIndex { get; set; }

        public SortOrder SortOrder { get; set; }

        public ParameterInfo Clone()
        {
            return (ParameterInfo)MemberwiseClone();
        }
    }
}
