namespace DALRETRO.Domain.Enum.Vsklad
{
    /// <summary>
    /// Kinds of warehouse declaration, as stored in the Vsklad Document's DocumentType number.
    /// </summary>
    public static class VskladDocumentType
    {
        public const int Unknown = 0;
        public const int Import = 1;
        public const int Export = 2;
        /// <summary>
        /// Built from a specification file rather than a declaration.
        /// </summary>
        public const int Purchase = 3;
    }
}
