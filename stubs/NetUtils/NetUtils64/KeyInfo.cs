// Stand-in for NetUtils64.KeyInfo of the maker's NetUtils64 key library (written from its callers).
namespace NetUtils64
{
    /// <summary>
    /// A key the library found: its id, workplace number and type (2 hardware key, 3 this computer).
    /// </summary>
    public class KeyInfo
    {
        public uint KeyId { get; set; }

        public uint Workplace { get; set; }

        public int KeyType { get; set; }
    }
}
