namespace Sector.Registry.Models
{
    /// <summary>
    /// General registry of parts (Registries.Parts).
    /// </summary>
    public class PartRegistry : Registry<PartDimension, PartResources, PartAttribute>
    {
    }
}
