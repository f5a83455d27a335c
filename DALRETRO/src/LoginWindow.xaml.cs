using System.Windows;

namespace DALRETRO
{
    /// <summary>
    /// Окно входа: содержит экран VLogin, пока пользователь не вошёл
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            Title = AppServices.Context.AppName;
        }
    }
}
