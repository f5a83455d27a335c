/*
 * Finds the updater's install directory in the local-machine registry, trying the 64-bit view
 * before the 32-bit one, so that derived connectors can locate plugin files there.
 */
using System;
using Microsoft.Win32;

namespace UpdaterExtension
{
    public class ConnectorBase : IDisposable
    {
        private RegistryKey sectorKey;

        protected string GetProgramPath(string basePath)//basePath = AppDomain.CurrentDomain.BaseDirectory
        {
            return GetUpdaterPath();
        }

        private string GetUpdaterPath()
        {
            sectorKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            sectorKey = sectorKey.OpenSubKey(@"Software\Sector\Utils\Updater");
            if (sectorKey == null)
            {
                sectorKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                sectorKey = sectorKey.OpenSubKey(@"Software\Sector\Utils\Updater");
            }
            if (sectorKey == null)
                throw new Exception("Система обновления не установлена.");

            // The cast yields null if InstallDir is missing, and throws if the value is not a
            // string.
            var path = (string) sectorKey.GetValue("InstallDir");
            return path;
        }

        /// <summary>
        /// Does nothing here; derived classes override it to release what they hold.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
