using System.Collections.Generic;

namespace DALRETRO.AppServices.TnvedInfo.VtoExemptions
{
    /// <summary>
    /// A code of the list of exemptions from the WTO obligations.
    /// </summary>
    public class VtoExemptionsRow
    {
        public string Code { get; set; }

        public string ParentCode { get; set; }

        public string Name { get; set; }

        /// <summary>Link to the government resolution that sets the exemption.</summary>
        public string GovermentResolutionsUrl { get; set; }
    }

    /// <summary>
    /// A group of codes of a section of the exemptions list.
    /// </summary>
    public class VtoGroup
    {
        public string Code { get; set; }

        public string Hint { get; set; }
    }

    /// <summary>
    /// A section of the exemptions list with its groups of codes.
    /// </summary>
    public class VtoSection
    {
        public VtoSection()
        {
            Groups = new List<VtoGroup>();
        }

        public string Name { get; set; }

        public int TotalCodes { get; set; }

        public List<VtoGroup> Groups { get; set; }
    }
}
