/*
 * Exposes the native utility library through one process-wide instance. That instance picks the
 * 32-bit or 64-bit wrapper by the process's pointer size and forwards each call to it unchanged.
 */
namespace NetUtilsInterop
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    
    public class NetUtilsLoader : IDisposable
    {        
        /// <summary>
        /// Cached instance for GetLoader, created on first access and returned from then on.
        /// </summary>
        static NetUtilsLoader Loader;
        private INetUtilsLoader nl;

        public NetUtilsLoader()
        {            
            // IntPtr.Size is 4 in a 32-bit process, so the folder is x86 there and x64 otherwise;
            // the same test picks the wrapper below.
            string libPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IntPtr.Size == 4 ? "x86" : "x64");
            // Added to the probing path before either wrapper is created, so the assembly that
            // wrapper references can be found in that folder.
            AppDomain.CurrentDomain.AppendPrivatePath(libPath);
            nl = IntPtr.Size == 4 ?
                (INetUtilsLoader)new NetUtilsLoader32() :
                (INetUtilsLoader)new NetUtilsLoader64();
        }

        public void Dispose()
        {
            // Clearing nl after disposing makes repeated Dispose calls do nothing.
            if (nl == null)
            {
                return;
            }
            nl.Dispose();
            nl = null;
        }

        public static NetUtilsLoader GetLoader
        {
            get
            {
                return Loader ?? (Loader = new NetUtilsLoader());
            }
        }

        public List<KeyInfo> GetAllKeys()
        {
            return nl.GetAllKeys();
        }        

        public uint GetStationId()
        {
            return nl.GetStationId();
        }

        public LicenseInfo Connect(int progId, uint keyId, byte[] data)
        {
            return nl.Connect(progId, keyId, data);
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
