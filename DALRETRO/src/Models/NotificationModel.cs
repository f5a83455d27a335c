/*
 * Describes one notification: its type, an optional target role, the subject and message, who
 * generated it and when, and whether it was read, when, and by whom. No validation attributes are
 * applied.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;


namespace DALRETRO.Models
{
    public class NotificationModel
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

        //Auto 
        public string StatusClass { get; set; }
    }
}
