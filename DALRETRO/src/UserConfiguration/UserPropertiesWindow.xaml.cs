/*
 * Edits one user's name, role, disabled flag and IsAllowEditSpr flag in a modal dialog. The
 * constructor fills the controls from the given UserInfo, loads the role list and works out once
 * whether this user is an admin and the only active admin. The OK handler checks the input in
 * order, stopping at the first failure with a warning and focus on the offending control. When
 * every check passes it saves through UserManager.UpdateUser and sets DialogResult to true.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;
using DALRETRO.Domain.Models.Authorize;
using static DALRETRO.AppServices.Context;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace DALRETRO.UserConfiguration
    {
    public partial class UserPropertiesWindow : DXWindow
        {
        /// <summary>
        /// Worked out once when the window opens, so a change in other admins while it is open is
        /// not seen.
        /// </summary>
        readonly bool isLastAdmin;
        readonly bool isAdmin;
        readonly List<Role> roles;
        readonly UserInfo userInfo;

        public UserPropertiesWindow(UserInfo userInfo)
            {
            InitializeComponent();

            WindowHelper.SetSmallIcon(this);

            this.userInfo = userInfo;

            isAdmin = userInfo.User.IsAdmin();

            // Must come after userInfo is assigned, because IsThisLastAdmin reads userInfo.User.
            isLastAdmin = IsThisLastAdmin();

            Title = $"Свойства: {userInfo.Name}";
            textBlockUserName.Text = userInfo.Name;
            eName.Text = userInfo.Name;

            chkIsAllowEditSpr.IsChecked = userInfo.User.IsAllowEditSpr;

            roles = SessionManager.UserManager.GetRoles();

            eRole.ItemsSource = roles;
            // Matches by ID so the selected item is an instance from the freshly loaded roles
            // list; the user must have at least one role link, or First throws.
            eRole.SelectedItem = roles.FirstOrDefault(r => r.ID.Equals(userInfo.User.RoleLinks.First().Role.ID));

            chkDisableUser.IsChecked = userInfo.IsDisabled;

            eName.Focus();
            }

        /// <summary>
        /// With two or more active admins the answer is false; otherwise it expects exactly one and
        /// compares it with this user, since Single throws on an empty list.
        /// </summary>
        bool IsThisLastAdmin()
            {
            var admins = SessionManager.UserManager.GetAllActiveAdmins();
            if (admins.Count > 1) return false;
            return admins.Single() == userInfo.User;
            }

        void bOK_Click(object sender, RoutedEventArgs e)
            {
            // Name checks run only when the name changed, so an unchanged name is not reported as
            // a duplicate of the user itself.
            if (eName.Text!=textBlockUserName.Text)
                {
                if (eName.Text == null || eName.Text.Trim().Length == 0)
                    {
                    DXMessageBox.Show(this, "Введите имя пользователя.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    eName.Focus();
                    return;
                    }
                if (SessionManager.UserManager.IsUserExists(eName.Text.Trim()))
                    {
                    DXMessageBox.Show(this, "Пользователь с таким именем уже существует.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    eName.Focus();
                    return;
                    }
                }

            if (eRole.SelectedItem == null)
                {
                DXMessageBox.Show(this, "Выберите роль.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eRole.Focus();
                return;
                }

            // Stops the only active admin from being moved to a non-admin role.
            if (isAdmin && !((Role)eRole.SelectedItem).IsAdmin() && isLastAdmin)
                {
                DXMessageBox.Show(this, "Невозможно сменить роль, т.к. в системе должен быть хотя бы один пользователь с ролью администратора.",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eRole.Focus();
                return;
                }

            if (isAdmin)
                {
                // Stops the only active admin from being disabled; non-admins skip this check.
                if (chkDisableUser.IsChecked == true && isLastAdmin)
                    {
                    DXMessageBox.Show(this, "Невозможно заблокировать пользователя, т.к. в системе должен быть хотя бы один доступный " +
                        "пользователь с ролью администратора.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    chkDisableUser.Focus();
                    return;
                    }
                }

            // The name is trimmed before saving, matching the trimmed value used in the existence
            // check.
            SessionManager.UserManager.UpdateUser(
                userInfo.User,
                eName.Text.Trim(),
                (Role)eRole.SelectedItem,
                chkDisableUser.IsChecked == true,
                chkIsAllowEditSpr.IsChecked == true);

            DialogResult = true;
            }

        /// <summary>
        /// Filters all users rather than only active ones, unlike the list used by IsThisLastAdmin.
        /// </summary>
        public List<User> GetAdmins()
            {
            return SessionManager.UserManager
                .GetAllUsers()
                .Where(e => e.IsAdmin())
                .ToList();
            }

        void bCancel_Click(object sender, RoutedEventArgs e)
            {
            DialogResult = false;
            }
        }
    }
