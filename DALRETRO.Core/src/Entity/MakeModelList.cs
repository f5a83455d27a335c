using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    /// <summary>
    /// Wrapper that carries a list of make models as one object.
    /// </summary>
    public class MakeModelList
    {
        public IList<MakeModel> MakeModelLists { get; set; }
    }
}
