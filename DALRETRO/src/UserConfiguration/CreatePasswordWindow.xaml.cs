/*
 * Dialog that sets a new password for the user wrapped by a UserInfo. The constructor decides
 * whether the old-password row is shown. When that row is required, the OK handler checks the old
 * password first, then checks that the new password matches its confirmation. Only after every
 * check passes does it ask the user manager to store the new password and close with DialogResult
 * true. A failed check shows a warning, focuses the field at fault and keeps the dialog open.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Helpers;

namespace DALRETRO.UserConfiguration
{
    public partial class CreatePasswordWindow
    {
        private readonly UserInfo userInfo;
        /// <summary>
        /// When false, the old-password row is hidden and the OK handler skips the old-password
        /// check entirely.
        /// </summary>
        private readonly bool isNeedOldPassword;

        public CreatePasswordWindow(UserInfo userInfo, bool isNeedOldPassword)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            this.userInfo = userInfo;
            this.isNeedOldPassword = isNeedOldPassword;
            Title = string.Format("Установка пароля для {0}", userInfo.Name);

            if (!isNeedOldPassword)
            {
                textBlockOldPassword.Visibility = Visibility.Collapsed;
                eOldPassword.Visibility = Visibility.Collapsed;
                // Focus goes to the first visible field; the return keeps the later focus call
                // from targeting the hidden old-password box.
                ePassword.Focus();
                return;
            }

            eOldPassword.Focus();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (isNeedOldPassword)
            {
                // The entered old password is hashed together with the user's ID and compared with
                // the stored User.Password value; only an exact match lets the change go on.
                var oldPasswordHash = Context.SessionManager.UserManager.GetHashMD5(userInfo.User.ID,
                    eOldPassword.Password);

                if (userInfo.User.Password != oldPasswordHash)
                {
                    DXMessageBox.Show(this, "Неправильный пароль. Попробуйте еще раз.", "Внимание!", MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    eOldPassword.Focus();

                    return;
                }
            }

            if (ePassword.Password != eConfirmation.Password)
            {
                DXMessageBox.Show(this, "Пароль и его подтверждение не совпадают. Введите их повторно.", "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eConfirmation.Focus();

                return;
            }

            // Reached only when every check has passed; an empty new password with an empty
            // confirmation is accepted, since nothing here tests for emptiness.
            Context.SessionManager.UserManager.CreatePassword(userInfo.User, ePassword.Password);

            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
