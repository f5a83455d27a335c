namespace DALRETRO.Infrastructure.Import.Validators
{
    /// <summary>
    /// The checking of unit-of-measure cells of an import.
    /// </summary>
    public static class UnitValidator
    {
        /// <summary>
        /// Whether units of the 1C catalogue are accepted beside the main catalogue (see
        /// <see cref="UnitLookup"/>); the import window sets it for the documents kept in 1C units.
        /// </summary>
        public static bool Allow1C { get; set; }
    }
}
