/*
 * Relays notification reads and updates to a NotificationDL through INotification, returning
 * results unchanged. It offers fetch by id, a filtered list, an update and a role-only list, but
 * no add or delete.
 */
using DALRETRO.Core.Repository;
using DALRETRO.Core.Entity;
using DALRETRO.DAL;
namespace DALRETRO.BAL
{
   public class NotificationBL
    {
       /// <summary>
       /// Despite its name, this holds the data-layer object, not another NotificationBL.
       /// </summary>
       INotification notificationBL;
       public NotificationBL()
        {
            notificationBL = new NotificationDL();
        }
       public Notification GetNotificationDetails(int NotificationId)
       {
           return notificationBL.GetNotificationDetails(NotificationId);
       }


       /// <summary>
       /// Filters by role as well as branch, unlike most list methods in this layer, which take
       /// only search text and branch.
       /// </summary>
       public NotificationList GetNotificationList(string SearchText, int RoleId, int BranchId)
       {
           return notificationBL.GetNotificationList(SearchText, RoleId, BranchId);
       }

       public bool UpdateNotification(Notification notification)
       {
           return notificationBL.UpdateNotification(notification);
       }


       /// <summary>
       /// Role id only, with no search text or branch, yet it returns the same NotificationList
       /// type as GetNotificationList.
       /// </summary>
       public NotificationList GetNotifications(int RoleId)
       {
           return notificationBL.GetNotifications(RoleId);
       }
    }
}
