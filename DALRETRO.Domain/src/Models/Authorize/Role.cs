using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DALRETRO.Domain.Models.Authorize
{
    /// <summary>
    /// User role; the administrator role manages users.
    /// </summary>
    public class Role : EntityBase
    {
        public Role()
        {
            RoleLinks = new ObservableCollection<RoleLink>();
        }

        public string Name { get; set; }

        /// <summary>
        /// The role gives administrator rights.
        /// </summary>
        public bool IsAdministrator { get; set; }

        public virtual ICollection<RoleLink> RoleLinks { get; set; }

        public bool IsAdmin()
        {
            return IsAdministrator;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
