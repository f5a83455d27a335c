/*
 * Remain totals keyed by DetailPartDimension and holding DetailPartResources; it adds no members.
 */
namespace Sector.Registry.Models
{
    public class DetailPartRemain : RemainTotal<DetailPartDimension, DetailPartResources>
    {
    }
}
