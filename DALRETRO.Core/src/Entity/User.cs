/*
 * Defines the user account record and four smaller shapes around sign-in. LoginCredential holds
 * the name and password with branch, role, employee, employee type, user id and image. The other
 * three are a username with its last login time, a forgot-password request by name and email, and
 * one logged login attempt.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class User
    {
        public int UserId { get; set; }
        public int EmployeeId { get; set; }
        public int RoleId { get; set; }
        public int BranchId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// IsLoginActive is a second flag kept apart from IsActive, and this class does not tie the
        /// two together.
        /// </summary>
        public Boolean IsLoginActive { get; set; }
        public DateTime InsertedDateTime { get; set; }
        public Nullable<DateTime> UpdateDateTime { get; set; }
    }
    public class LoginCredential
    {
        public int BranchId { get; set; }
        public int RoleId { get; set; }
        public int EmployeeId { get; set; }
        public int EmployeeTypeId { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserImage { get; set; }
    }
    public class UserDetail
    {
        public string Username { get; set; }
        /// <summary>
        /// LastLoginDateTime is a string here, while UserActivity keeps its LoginDate as a
        /// DateTime.
        /// </summary>
        public string LastLoginDateTime { get; set; }
    }
    public class ForgotCredential
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string EmailId { get; set; }
    }
    public class UserActivity
    {
        public int UserActivityId { get; set; }
        public int UserId { get; set; }
        public DateTime LoginDate { get; set; }
        /// <summary>
        /// IsSuccessful records whether this logged attempt succeeded, so failed attempts are
        /// stored as rows too.
        /// </summary>
        public bool IsSuccessful { get; set; }
        public DateTime InsertedDateTime { get; set; }
    }
}
