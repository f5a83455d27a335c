/*
 * Common contract for the 32-bit and 64-bit wrappers, so NetUtilsLoader can call either one
 * through a single field.
 */
using System;
using System.Collections.Generic;

namespace NetUtilsInterop
{
    interface INetUtilsLoader : IDisposable
    {
        List<KeyInfo> GetAllKeys();

        uint GetStationId();

        LicenseInfo Connect(int progId, uint keyId, byte[] data);

        bool CheckData(byte[] data);

        byte[] GetHardwareInfo();

        byte[] LoadLibraryInfo(byte[] data);        
    }     
}
