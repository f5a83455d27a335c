// Stand-in for NetUtils.KeyInfo of the maker's native 32-bit key library (written from its callers).
namespace NetUtils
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
