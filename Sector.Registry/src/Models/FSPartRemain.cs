namespace Sector.Registry.Models
{
    /// <summary>
    /// Monthly remains for FSPartRegistry rows, with the same key and resources.
    /// </summary>
    public class FSPartRemain : RemainTotal<FSPartDimension, FSPartResources>
    {
    }
}
