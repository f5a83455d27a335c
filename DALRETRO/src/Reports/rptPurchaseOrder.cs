using CrystalDecisions.CrystalReports.Engine;

namespace DALRETRO.Reports
{
    /// <summary>
    /// The Crystal report that CachedrptPurchaseOrder creates. Its layout file (rptPurchaseOrder.rpt) is
    /// not part of the sources, so the report has no layout of its own.
    /// </summary>
    public class rptPurchaseOrder : ReportDocument
    {
    }
}
