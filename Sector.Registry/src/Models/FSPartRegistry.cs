namespace Sector.Registry.Models
{
    /// <summary>
    /// Registry of goods in free storage (Registries.FSParts).
    /// </summary>
    public class FSPartRegistry : Registry<FSPartDimension, FSPartResources, FSPartAttribute>
    {
    }
}
