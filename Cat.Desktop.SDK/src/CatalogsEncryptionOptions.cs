/*
 * Carries encryption Key and IV strings, plus a constant configuration key string.
 */
namespace Cat.Desktop.SDK
{
    public class CatalogsEncryptionOptions
    {
        public const string ConfigurationKey = "Catalogs:Encryption";

        public string Key { get; set; }

        public string IV { get; set; }
    }
}
