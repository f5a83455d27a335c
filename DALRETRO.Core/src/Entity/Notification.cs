/*
 * Holds one notification for a branch: its type id, an optional target role, a subject and
 * message, and a read flag. It also records the users who created and read it, with the matching
 * times.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Notification
    {
        public int NotificationId { get; set; }
        public int NotificationTypeId { get; set; }
        public Nullable<int> NotificationForRoleId { get; set; }
        public string NotificationSubject { get; set; }
        public string NotificationMessage { get; set; }
        public bool IsRead { get; set; }
        public Nullable<int> GeneratorUserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> ReaderUserId { get; set; }
        public Nullable<System.DateTime> ReadDateTime { get; set; }
        public int BranchId { get; set; }
    }
}
