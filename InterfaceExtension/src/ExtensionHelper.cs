/*
 * Hosts update-check extensions in a separate application domain rooted at the given folder and
 * relays their download progress to its own subscribers. Call Unload last, because it discards
 * that domain.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace InterfaceExtension
{
    public class ExtensionHelper: MarshalByRefObject
    {
        private readonly string path;
        private AppDomain domain;
        
        public event DownloadProgressHandle DownloadProgressEvent;

        public ExtensionHelper(string path)
        {
            this.path = path;
            var setup = new AppDomainSetup
            {
                ApplicationBase = path
            };
            domain = AppDomain.CreateDomain("Extension domain", null, setup);
        }

        public void Unload()
        {
            AppDomain.Unload(domain);
            domain = null;
            GC.Collect(GC.MaxGeneration);
        }

        private T GetExtension<T>(string fileName) where T: class
        {
            var type = typeof(T);
            var assemblyName = AssemblyName.GetAssemblyName(Path.Combine(path, fileName));
            var assembly = Assembly.Load(File.ReadAllBytes(Path.Combine(path, fileName)));
            // The file's bytes are loaded into the current domain only to search its types; the
            // first type assignable to T wins, and null is returned if none is.
            var classType = assembly.GetTypes().FirstOrDefault(type.IsAssignableFrom);
            if (classType == null) return null;
            // The instance is built inside the separate domain from full names, and the caller
            // receives a proxy cast to T.
            var extension = domain.CreateInstanceAndUnwrap(assembly.FullName, classType.FullName) as T;
            return extension;
        }

        public ICheckUpdateExtension CheckUpdateExtension()
        {
            var extension = GetExtension<ICheckUpdateExtension>(@"Common.dll");
            // Since this helper derives from MarshalByRefObject, the extension in the other domain
            // can call back into it across the boundary.
            extension.DownloadProgressEvent += DownloadProgressHandle;
            return extension;
        }

        public void DownloadProgressHandle(int Progress, string Caption)
        {
            DownloadProgressEvent?.Invoke(Progress, Caption);
        }
    }
}
