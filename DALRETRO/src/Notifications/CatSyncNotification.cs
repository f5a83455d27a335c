/*
 * Toast notification for a synchronization result that also carries an optional failure type;
 * display, commands and closing are inherited from Notification unchanged.
 */
using Cat.Desktop.SDK.Services;

using ToastNotifications.Core;

namespace DALRETRO.Notifications
{
    /// <summary>
    /// Уведомление о результате синхронизации.
    /// </summary>
    public class CatSyncNotification : Notification
    {
        public CatSyncNotification(string message,
            string caption,
            UpdateFailureType? type,
            MessageOptions options) :
            base(message, caption, options)
        {
            FailureType = type;
        }

        /// <summary>
        /// Тип ошибки.
        /// </summary>
        public UpdateFailureType? FailureType { get;}
    }
}
