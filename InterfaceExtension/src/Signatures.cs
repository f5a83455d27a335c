/*
 * Defines the progress callback signature and the contract for an update-check extension, which
 * ExtensionHelper instantiates in another domain.
 */
using System;

namespace InterfaceExtension
{
    public delegate void DownloadProgressHandle(int Progress, string Caption);

    /// <summary>
    /// Расширение для модуля проверки обновлений
    /// </summary>
    public interface ICheckUpdateExtension
    {
        event DownloadProgressHandle DownloadProgressEvent;
        bool IsAvailableUpdates();
        void DownloadUpdates();
        void HelloWorld(String message);
    }

}
