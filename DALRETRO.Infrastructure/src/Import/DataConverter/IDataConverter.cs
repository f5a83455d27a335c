namespace DALRETRO.Infrastructure.Import.DataConverter
{
    /// <summary>
    /// Reshapes a loaded table of a known supplier layout into the import layout.
    /// </summary>
    public interface IDataConverter
    {
        /// <summary>Whether the table has this converter's layout.</summary>
        bool Match(ExDataTable dataTable);

        /// <summary>Whether everything the conversion needs is in place; messages tells the user what is missing.</summary>
        bool IsAllPreRquestsComplete(out string messages);

        ExDataTable Convert(ExDataTable dataTable);

        /// <summary>Whether the last conversion went through; message reports it.</summary>
        bool IsConvertComplete(out string message);
    }

    public interface IDataConverterFinder
    {
        IDataConverter FindMachConverter(ExDataTable dataTable);
    }
}
