/*
 * Declares a disposable contract for login validation, login-id uniqueness and recording user
 * activity.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;

    public interface IUser : IDisposable
    {
        #region User
        /// <summary>
        /// Takes a LoginCredential and returns one, so any result the implementation sets comes
        /// back in the returned object.
        /// </summary>
        LoginCredential ValidateUser(LoginCredential _loginCredential);
        bool IsUniqueLoginID(string Username, int UserID);
        bool AddUserActivity(UserActivity userActivity);
        #endregion
    }
}
