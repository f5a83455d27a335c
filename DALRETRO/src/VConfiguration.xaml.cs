using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    /// <summary>
    /// Страница настроек в главном меню: профиль, пользователи, пользовательские поля, особые
    /// процедуры, настройки ВСклад, оптимизация базы, сеть.
    /// </summary>
    public partial class VConfiguration : UserControl
    {
        private Window ownerWindow;
        private bool isBound;

        public VConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Окно-владелец диалогов страниц настроек
        /// </summary>
        public Window OwnerWindow
        {
            get => ownerWindow;
            set
            {
                ownerWindow = value;
                vProfile.OwnerWindow = value;
                vUserManager.OwnerWindow = value;
                vConfigurationUserFields.OwnerWindow = value;
            }
        }

        /// <summary>
        /// The pages read the signed-in user's settings, so they are filled when the page is first
        /// shown (after sign-in) and reloaded on every later showing.
        /// </summary>
        private void VConfiguration_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                return;

            if (!isBound)
            {
                // Both bind their change handlers and must run only once.
                vProfile.RefreshProfile();
                vSpecialProcedures.Bind();
                isBound = true;
            }
            else
            {
                vUserManager.Refresh();
            }

            vSpecialProcedures.Reload();
            vVskladSettings.Reload();
            ucProxySettings.Reload();
        }
    }
}
