namespace DALRETRO.Core.Common
{
    /// <summary>
    /// Kinds of notification, stored in tblNotification.NotificationTypeId (rows of
    /// tblNotificationType). Booking approvals are written with type 1 and vehicle returns with
    /// type 2.
    /// </summary>
    public enum NotificationType
    {
        Notification = 1
    }
}
