/*
 * Shows the current user's name and first role, binds the embedded settings view and opens a
 * dialog for setting the user's password.
 */
using DevExpress.Xpf.Core;
using static DALRETRO.AppServices.Context;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.UserConfiguration
    {
    public partial class VProfile : UserControl
        {
        public Window OwnerWindow;
        public VProfile()
            {
            InitializeComponent();
            }

        public void RefreshProfile()
            {
            runUserName.Text = CurrentUser.Name;
            runUserRole.Text = CurrentUser.RoleLinks.First().Role.Name;
            vUserSettings.Bind();
            // OwnerWindow is copied at refresh time, so it should be set before RefreshProfile is
            // called.
            vUserSettings.OwnerWindow = OwnerWindow;
            }

        private void bCreatePassword_Click(object sender, RoutedEventArgs e)
            {
            var wnd = new CreatePasswordWindow(new UserInfo(CurrentUser), true)
                {
                Owner = OwnerWindow
                };
            // The success message appears only when the password dialog returns true.
            if (wnd.ShowDialog() == true)
                DXMessageBox.Show(OwnerWindow, "Пароль установлен успешно!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
