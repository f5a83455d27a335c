/*
 * Forwards login validation, login-id uniqueness and activity logging to a UserDL through IUser,
 * returning each result unchanged.
 */
using DALRETRO.Core.Repository;
using DALRETRO.Core.Entity;
using DALRETRO.DAL;

namespace DALRETRO.BAL
{
    public class UserBL
    {
        IUser user;
        public UserBL()
        {
            user = new UserDL();
        }
        /// <summary>
        /// Returns a LoginCredential rather than a bool, so the caller reads the outcome from the
        /// returned object.
        /// </summary>
        public LoginCredential ValidateUser(LoginCredential _loginCredential)
        {
            return user.ValidateUser(_loginCredential);
        }
        /// <summary>
        /// Takes no branch id, unlike the uniqueness checks of the other classes here.
        /// </summary>
        public bool IsUniqueLoginID(string Username,int UserID)
        {
            return user.IsUniqueLoginID(Username,UserID);
        }
        public bool AddUserActivity(UserActivity userActivity)
        {
            return user.AddUserActivity(userActivity);
        }
    }
}
