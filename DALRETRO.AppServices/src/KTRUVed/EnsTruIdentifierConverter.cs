namespace DALRETRO.AppServices.KTRUVed
{
    /// <summary>
    /// Converter of imported rows into identifiers of the ENS TRU classifier (KTRU). The import
    /// window holds one; no member of it is called.
    /// </summary>
    public class EnsTruIdentifierConverter
    {
    }
}
