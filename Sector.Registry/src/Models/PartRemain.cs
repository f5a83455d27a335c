namespace Sector.Registry.Models
{
    /// <summary>
    /// Monthly remains for PartRegistry rows, with the same key and resources.
    /// </summary>
    public class PartRemain : RemainTotal<PartDimension, PartResources>
    {
    }
}
