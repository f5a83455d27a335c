using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO
{
    public partial class ConsignorTileViewModel
    {
        /// <summary>
        /// Throws if OriginalNames is null or empty.
        /// </summary>
        public string OriginalName => OriginalNames[0];

#if false // repeat: DisplayName and OriginalNames stand in ConsignorTileViewModel.cs (the notifying, initialised copies)
        public string DisplayName { get; set; }

        public List<string> OriginalNames { get; set; }
#endif

        /// <summary>
        /// Lists at most 20 distinct names, sorted; e.g. 23 distinct names show 20 lines plus a "3
        /// еще" line.
        /// </summary>
        public string IfMergedStringed
        {
            get
            {
                var allNames = OriginalNames.Distinct().OrderBy(x => x).ToArray();

                var names = allNames.Take(20);
                var remainderCount = allNames.Length - 20;

                return string.Join(Environment.NewLine, names) +
                       (remainderCount > 0 ? (Environment.NewLine + remainderCount + " еще") : string.Empty);
            }
        }
    }
}
