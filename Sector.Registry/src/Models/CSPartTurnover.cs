/*
 * Turnover totals keyed by CSPartDimension and holding CSPartResources; it adds no members.
 */
namespace Sector.Registry.Models
{
    public class CSPartTurnover : TurnoverTotal<CSPartDimension, CSPartResources>
    {
    }
}
