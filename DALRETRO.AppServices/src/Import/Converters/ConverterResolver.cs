namespace DALRETRO.AppServices.Import.Converters
{
    /// <summary>
    /// Finds the converter bound to an import schema's tag.
    /// </summary>
    public static class ConverterResolver
    {
        /// <summary>
        /// The converter of the tag, or null when the tag has none. The customer-specific
        /// converters the schemas name ("dorlaza", "globalink2") are not part of this code base,
        /// so no tag has one here.
        /// </summary>
        public static IConverter GetConverter(string tag)
        {
            return null;
        }
    }
}
