namespace DALRETRO.AppServices.Vsklad.Reports
{
    /// <summary>
    /// File a warehouse report is written to.
    /// </summary>
    public enum ReportType
    {
        Excel = 0,
        Xml = 1
    }
}
