namespace DALRETRO.Domain.Models.Catalogs
{
    /// <summary>
    /// The category of a unit of the EEC catalogue (<see cref="UnitEEC.CategoryId"/>).
    /// </summary>
    public enum UnitCategoryEnun
    {
        /// <summary>Units of weight.</summary>
        Weight = 2
    }
}
