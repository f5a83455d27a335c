/*
 * Loads every user with their role links and the role behind each link in one eager query, sorts
 * the users by name, and marks every loaded user, link and role as Unchanged before returning
 * them.
 */
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace DALRETRO.Domain.Repository.Internal
{
    public class UserRepository : GenericRepository<User>, IUserRepository
    {
        public UserRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<User> GetAllUsers()
        {
            // The typed Include loads RoleLinks and the string path also pulls in each link's
            // Role, so the loops below do not trigger further loads.
            var users = GetAll().Include(d => d.RoleLinks).Include("RoleLinks.Role").OrderBy(d => d.Name).ToList();
            foreach (var user in users)
            {
                foreach (var roleLink in user.RoleLinks)
                {
                    // Role is read without a null check, so this expects every loaded link to have
                    // a role.
                    roleLink.Role.State = PersistentState.Unchanged;
                    roleLink.State = PersistentState.Unchanged;
                }
                user.State = PersistentState.Unchanged;
            }
            return users;
        }
    }
}
