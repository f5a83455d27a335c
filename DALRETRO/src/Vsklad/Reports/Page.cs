namespace DALRETRO.Vsklad.Reports {
    /// <summary>
    /// Same names and numbers as DALRETRO.Report.Page but a separate type, so converting needs a cast.
    /// </summary>
    public enum Page {
        ChoiceParameters = 1,
        OrderParameters = 2,
        SortParameters = 3,
        ReportType = 4,
        ReportInfo = 5
    }
}
