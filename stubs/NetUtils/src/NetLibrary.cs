// Stand-in for NetUtils.NetLibrary of the maker's native 32-bit key library (written from its callers).
// It is a device library: the stand-in finds no key, reads no hardware and gives no licence.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NetUtils
{
    public class NetLibrary : IDisposable
    {
        public NetLibrary(Assembly assembly)
        {
        }

        /// <summary>
        /// No key is found.
        /// </summary>
        public List<KeyInfo> GetAllKeys()
        {
            return new List<KeyInfo>();
        }

        /// <summary>
        /// No station id is read; always 0.
        /// </summary>
        public uint GetStatinId()
        {
            return 0;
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

        public void Dispose()
        {
        }
    }
}
