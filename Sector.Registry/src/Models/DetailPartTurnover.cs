/*
 * Turnover totals keyed by DetailPartDimension and holding DetailPartResources; it adds no
 * members.
 */
namespace Sector.Registry.Models
{
    public class DetailPartTurnover : TurnoverTotal<DetailPartDimension, DetailPartResources>
    {
    }
}
