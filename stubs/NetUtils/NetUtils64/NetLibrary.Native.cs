// Stand-in for the members of NetUtils64.NetLibrary that reach the native key library (C++/CLI);
// the native core is not available, so no key is found, no hardware is read and no licence is given.
using System.Collections.Generic;
using System.Reflection;

namespace NetUtils64
{
    public unsafe partial class NetLibrary
    {
        /// <summary>
        /// No native state is made: m_main stays null and the key list is empty.
        /// </summary>
        public NetLibrary(Assembly assembly)
        {
            m_keys = new List<KeyInfo>();
        }

        public List<KeyInfo> GetAllKeys()
        {
            return m_keys;
        }

        /// <summary>
        /// No licence is obtained; always null.
        /// </summary>
        public LicenseInfo Connect(int progId, uint keyId, byte[] data)
        {
            return null;
        }

        public bool CheckData(byte[] data)
        {
            return false;
        }

        public byte[] GetHardwareInfo()
        {
            return new byte[0];
        }

        /// <summary>
        /// No licence data is loaded; always null.
        /// </summary>
        public byte[] LoadLibraryInfo(byte[] data)
        {
            return null;
        }
    }
}
