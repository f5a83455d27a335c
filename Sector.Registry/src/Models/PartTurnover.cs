namespace Sector.Registry.Models
{
    /// <summary>
    /// Monthly turnovers for PartRegistry rows, with the same key and resources.
    /// </summary>
    public class PartTurnover : TurnoverTotal<PartDimension, PartResources>
    {
    }
}
