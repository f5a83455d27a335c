/*
 * Declares a disposable contract for notifications, read by id or by role, with a single update
 * call.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    public interface INotification : IDisposable
    {
        Notification GetNotificationDetails(int NotificationId);
        /// <summary>
        /// Filters by search text, role and branch; the last two are both int.
        /// </summary>
        NotificationList GetNotificationList(string SearchText, int RoleId, int BranchId);
        bool UpdateNotification(Notification notification);
        /// <summary>
        /// Takes a role id only, with no branch or search text.
        /// </summary>
        NotificationList GetNotifications(int RoleId);
    }
}
