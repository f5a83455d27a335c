/*
 * Holds a program user's name, password hash and two flags, and works out administrator status
 * from the roles linked to the user. Each setter raises PropertyChanged only when the value
 * actually changes. Roles are reached through RoleLinks, the user's side of the relation that
 * RoleLinkMap configures.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DALRETRO.Domain.Models.Authorize
{
    /// <summary>
    /// Program user. The password is stored as the MD5 hash built by UserManager.GetHashMD5.
    /// </summary>
    public class User : EntityBase
    {
        private string name;
        private string password;
        private bool isActive;
        private bool isAllowEditSpr;

        public User()
        {
            // The collection starts empty, so a new user has no roles and IsAdmin returns false
            // until links are added.
            RoleLinks = new ObservableCollection<RoleLink>();
        }

        public string Name
        {
            get { return name; }
            set
            {
                // The equality check keeps PropertyChanged from firing when the same name is
                // assigned again; the other setters follow the same rule.
                if (name == value) return;
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
                if (password == value) return;
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive == value) return;
                isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// The user may edit the catalogs.
        /// </summary>
        public bool IsAllowEditSpr
        {
            get { return isAllowEditSpr; }
            set
            {
                if (isAllowEditSpr == value) return;
                isAllowEditSpr = value;
                OnPropertyChanged(nameof(IsAllowEditSpr));
            }
        }

        public virtual ICollection<RoleLink> RoleLinks { get; set; }

        /// <summary>
        /// True when any of the user's roles is the administrator role.
        /// </summary>
        public bool IsAdmin()
        {
            // Links whose Role is null or not loaded are skipped, so a user holding only such
            // links counts as non-admin; a null RoleLinks also gives false.
            return RoleLinks != null && RoleLinks.Any(link => link.Role != null && link.Role.IsAdmin());
        }
    }
}
