/*
 * Notification-type lookup with an id, a name and the notifications of that type. The set starts
 * empty in the constructor.
 */
namespace DALRETRO.DAL.Entity
{
    using System.Collections.Generic;
    
    public class tblNotificationType
    {
        public tblNotificationType()
        {
            this.tblNotifications = new HashSet<tblNotification>();
        }
    
        public int NotificationTypeId { get; set; }
        public string NotificationTypeName { get; set; }
    
        public virtual ICollection<tblNotification> tblNotifications { get; set; }
    }
}
