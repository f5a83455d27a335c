namespace DALRETRO.AppServices.Import.Marking
{
    /// <summary>
    /// A line of a file of marking codes: its seven columns as they stand in the file.
    /// </summary>
    public class MarkingCode
    {
        public MarkingCode(string[] columns)
        {
            Columns = columns;
        }

        public string[] Columns { get; private set; }
    }
}
