/*
 * Serves 64-bit processes the same way, on top of NetUtils64.NetLibrary. Calls pass through one
 * library instance created from this assembly. Keys and licenses come back as copies in the shared
 * KeyInfo and LicenseInfo types, so both wrappers return the same types.
 */
namespace NetUtilsInterop
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    internal class NetUtilsLoader64 : INetUtilsLoader
    {
        private NetUtils64.NetLibrary nl;

        public NetUtilsLoader64()
        {
            nl = new NetUtils64.NetLibrary(Assembly.GetAssembly(typeof(NetUtilsLoader64)));
        }

        public void Dispose()
        {
            // Setting nl to null after disposing makes later Dispose calls return at once.
            if (nl == null)
            {
                return;
            }
            nl.Dispose();
            nl = null;
        }

        public List<KeyInfo> GetAllKeys()
        {
            var keys = nl.GetAllKeys();
            // Each library key becomes a new KeyInfo with the same id, workplace and type,
            // collected into a fresh list.
            return keys.Select(key => new KeyInfo { KeyId = key.KeyId, Workplace = key.Workplace, KeyType = key.KeyType }).ToList();
        }        

        public uint GetStationId()
        {
            return nl.GetStatinId();
        }

        public LicenseInfo Connect(int progId, uint keyId, byte[] data)
        {
            var lic = nl.Connect(progId, keyId, data);
            
            // Null from the library stays null; a license is copied field by field into a new
            // LicenseInfo.
            if (lic != null)
            {
                return new LicenseInfo { ProgId = lic.ProgId, Id = lic.Id, 
                    Workplace = lic.Workplace,  LicenseType = lic.LicenseType, 
                    LicenseDate=lic.LicenseDate };
            }
            return null;
        }
        
        public bool CheckData(byte[] data)
        {
            return nl.CheckData(data);
        }

        public byte[] GetHardwareInfo()
        {
            return nl.GetHardwareInfo();
        }

        public byte[] LoadLibraryInfo(byte[] data)
        {
            return nl.LoadLibraryInfo(data);
        }
    }
}
