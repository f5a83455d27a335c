// Stand-in for CrystalDecisions.Shared.ExportOptions (Crystal Reports runtime); the project only
// names the type (as the anchor of a toolbox bitmap).
namespace CrystalDecisions.Shared
{
    public class ExportOptions
    {
    }
}
