// Stand-in for CrystalDecisions.Shared.ExportFormatType (Crystal Reports runtime).
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        PortableDocFormat
    }
}
