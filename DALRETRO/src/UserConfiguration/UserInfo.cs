/*
 * Wraps a domain User as a display row, copying its name, first role name and active flag, and
 * choosing an icon path from the disabled state.
 */
using System.Linq;
using DALRETRO.Domain.Models.Authorize;

namespace DALRETRO.UserConfiguration
{
    public class UserInfo
    {
        public UserInfo(User user)
        {
            Name = user.Name;
            // Only the first role link is shown; First throws InvalidOperationException if the
            // user has no role links.
            Role = user.RoleLinks.First().Role.Name;
            IsDisabled = user.IsActive == false;
            User = user;
        }


        public string Name { get; set; }
        public string Role { get; set; }
        public bool IsDisabled { get; set; }
        public User User { get; set; }

		public string ImageSource
        {
            get
            {
                string image;

                if (IsDisabled)
                    image = @"..\Images\user_disabled_16x16.png";
                else
                    image = @"..\Images\user_16x16.png";

                return image;
            }
        }
    }
}
