/*
 * Dialog that collects a new user's name, role and password and validates them before closing.
 * Roles are fetched from the user manager once, at construction, and fill the role list. The OK
 * handler checks, in order, for a non-blank name, a name not already taken, a selected role, and a
 * password equal to its confirmation. The first failure shows a warning, focuses that field and
 * keeps the dialog open. No user is created here; success only sets DialogResult to true.
 */
using System.Collections.Generic;
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Helpers;

namespace DALRETRO.UserConfiguration
{
    public partial class CreateUserWindow
    {
        private readonly List<Role> roles;

        public CreateUserWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            roles = Context.SessionManager.UserManager.GetRoles();
            eRole.ItemsSource = roles;
            eName.Focus();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // The null test runs first so Trim is never called on null; a name made only of spaces
            // counts as empty.
            if (eName.Text == null || eName.Text.Trim().Length == 0)
            {
                DXMessageBox.Show(this, "Введите имя пользователя.", "Внимание!", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                eName.Focus();

                return;
            }

            // The trimmed name is passed, so leading or trailing spaces are not part of the
            // existence lookup.
            if (Context.SessionManager.UserManager.IsUserExists(eName.Text.Trim()))
            {
                DXMessageBox.Show(this, "Пользователь с таким именем уже существует.", "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eName.Focus();

                return;
            }

            if (eRole.SelectedItem == null)
            {
                DXMessageBox.Show(this, "Выберите роль.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eRole.Focus();

                return;
            }

            // Blank passwords are allowed as long as both fields are blank.
            if (ePassword.Password != eConfirmation.Password)
            {
                DXMessageBox.Show(this, "Пароль и его подтверждение не совпадают. Введите их повторно.", "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eConfirmation.Focus();

                return;
            }

            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
