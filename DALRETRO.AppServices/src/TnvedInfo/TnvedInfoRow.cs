namespace DALRETRO.AppServices.TnvedInfo
{
    /// <summary>
    /// A row of the TN VED information search: a heading of the tree or a code found under it.
    /// </summary>
    public class TnvedInfoRow
    {
        public int Key { get; set; }

        public int? ParentKey { get; set; }

        public string Code { get; set; }

        public string ParentCode { get; set; }

        public string Name { get; set; }

        /// <summary>Name of the code in the TN VED tree.</summary>
        public string TreeName { get; set; }

        /// <summary>A heading that only groups the codes found under it.</summary>
        public bool IsRef { get; set; }

        /// <summary>All the codes of the heading are shown, not only those found.</summary>
        public bool ShowAll { get; set; }

        /// <summary>The code is in the list of exemptions from the WTO obligations.</summary>
        public bool IsIncludeExemptions { get; set; }
    }
}
