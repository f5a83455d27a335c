namespace DALRETRO.AppServices
{
    /// <summary>
    /// An ENS TRU identifier whose name another identifier of the catalog also has, as reported
    /// after an import.
    /// </summary>
    public class ImportEnsTruIdentifierInfo
    {
        public string Identifier { get; set; }

        public string Name { get; set; }
    }
}
