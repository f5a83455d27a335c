/*
 * Registry specialised to detail part dimensions, resources and attributes; it adds no members.
 */
namespace Sector.Registry.Models
{
    using Sector.Registry.Data;

    public class DetailPartRegistry : Registry<DetailPartDimension, DetailPartResources, DetailPartAttribute>
    {
    }
}
