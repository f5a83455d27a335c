/*
 * Generic User repository plus GetAllUsers, which returns a List, not IQueryable.
 */
using DALRETRO.Domain.Models.Authorize;
using System.Collections.Generic;

namespace DALRETRO.Domain.Repository
{
    public interface IUserRepository : IGenericRepository<User>
    {
        List<User> GetAllUsers();
    }
}
