/*
 * Registry specialised to CS part dimensions, resources and attributes; it adds no members.
 */
namespace Sector.Registry.Models
{
    using Sector.Registry.Data;

    public class CSPartRegistry : Registry<CSPartDimension, CSPartResources, CSPartAttribute>
    {
    }
}
