namespace DALRETRO.AppServices.Renneria.Reports
{
    /// <summary>
    /// Pages of the report master of the warehouse reports, with the numbers of the program's
    /// other report masters.
    /// </summary>
    public enum Page
    {
        ChoiceParameters = 1,
        OrderParameters = 2,
        SortParameters = 3,
        ReportType = 4,
        ReportInfo = 5
    }
}
