namespace DALRETRO.AppServices.Vsklad.DocumentsManager
{
    /// <summary>
    /// Kinds of warehouse declaration as stored in the document's DocumentType number.
    /// </summary>
    public static class DocumentType
    {
        public const int Import = 1;
        public const int Export = 2;
    }
}
