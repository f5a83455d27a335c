using Sector.Registry.Models;

namespace DALRETRO.Domain.ViewModels.Registry
{
    /// <summary>
    /// One batch of the part registry offered for selection: its key (receipt document, number,
    /// position, identifier), what remains of it and the attributes of the receipt.
    /// </summary>
    public class RegistryGroupItem
    {
        public PartDimension RegistryKey { get; set; }

        public PartResources Remain { get; set; }

        public PartAttribute Attributes { get; set; }
    }
}
