namespace DALRETRO.Domain.Models.Catalogs
{
    /// <summary>
    /// Типы единиц измерения
    /// </summary>
    public enum UnitTypeEnum
    {
        /// <summary>
        /// Ед. изм. страны изготовления
        /// </summary>
        Origin,

        /// <summary>
        /// Ед. изм. страны ЕАЭС
        /// </summary>
        EEC
    }
}
