/*
 * Notification aimed at a role, with type, subject, message, read state and who created and read
 * it.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblNotification
    {
        public int NotificationId { get; set; }
        public int NotificationTypeId { get; set; }
        /// <summary>
        /// NotificationForRoleId is nullable, so a notification may name no role.
        /// </summary>
        public Nullable<int> NotificationForRoleId { get; set; }
        public string NotificationSubject { get; set; }
        public string NotificationMessage { get; set; }
        /// <summary>
        /// Nothing here sets IsRead, ReaderUserId and ReadDateTime together.
        /// </summary>
        public bool IsRead { get; set; }
        public Nullable<int> GeneratorUserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> ReaderUserId { get; set; }
        public Nullable<System.DateTime> ReadDateTime { get; set; }
        public int BranchId { get; set; }
    
        public virtual tblNotificationType tblNotificationType { get; set; }
    }
}
