using CrystalDecisions.CrystalReports.Engine;

namespace DALRETRO.Reports
{
    /// <summary>
    /// The Crystal report that CachedrptVehicleMission creates. Its layout file (rptVehicleMission.rpt) is
    /// not part of the sources, so the report has no layout of its own.
    /// </summary>
    public class rptVehicleMission : ReportDocument
    {
    }
}
