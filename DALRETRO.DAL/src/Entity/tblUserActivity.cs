/*
 * One login attempt per row: the user, the login date, whether it succeeded and when the row was
 * inserted.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblUserActivity
    {
        public int UserActivityId { get; set; }
        public int UserId { get; set; }
        public System.DateTime LoginDate { get; set; }
        public bool IsSuccessful { get; set; }
        public System.DateTime InsertedDateTime { get; set; }
    }
}
