namespace Sector.Registry.Models
{
    /// <summary>
    /// Monthly turnovers for FSPartRegistry rows, with the same key and resources.
    /// </summary>
    public class FSPartTurnover : TurnoverTotal<FSPartDimension, FSPartResources>
    {
    }
}
