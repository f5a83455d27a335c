using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DALRETRO.AppServices;
using DALRETRO.Authorize;
using DALRETRO.Helpers;
using DALRETRO.Info;
using DALRETRO.Infrastructure.Logger;
using DALRETRO.Notifications;

namespace DALRETRO
{
    /// <summary>
    /// Запуск программы: лицензия, подключение к базе, справочники, окно входа, затем главное окно.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Язык справочников (русский)
        /// </summary>
        private static readonly Guid LanguageId = new Guid("{970D4E40-1571-436B-9FBF-6785BCBCA6F9}");

        private LoginWindow loginWindow;

        /// <summary>
        /// Главное окно программы (создаётся до входа: окно входа кладёт в его Tag итог синхронизации справочников)
        /// </summary>
        public static MainWindow RibbonWindow { get; private set; }

        /// <summary>
        /// Экземпляр программы в реестре диспетчера программ (первый аргумент командной строки)
        /// </summary>
        public static string InstanceRegistry { get; private set; }

        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                await Start(e.Args);
            }
            catch (Exception ex)
            {
                // No window is left to close, so the program ends after the error is shown.
                new ExceptionWindow(ex).ShowDialog();
                Context.Disconnect();
                Shutdown();
            }
        }

        /// <summary>
        /// Licence, database, catalogs from the database, then the main window (hidden) and the
        /// login window.
        /// </summary>
        private async Task Start(string[] args)
        {
            InstanceRegistry = args.FirstOrDefault();

            // Urls must know the build type before LicContext.Init hands them to the licence client.
            Urls.SetBuildType((int)Context.GetBuildType());
            LicContext.Init();
            try
            {
                LicContext.UpdateLicense();
            }
            catch (Exception ex)
            {
                FileLogger.GetLogger().LogException(ex, Context.GetVersion());
            }

            if (!Context.Connect(LanguageId, out var connectException))
            {
                var message = connectException == null ? "Не удалось подключиться к базе данных." : Context.JoinExceptionMessage(connectException);
                MessageBox.Show(message, Context.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }

            Domain.Mapping.AutoMapperConfig.Initialize(LanguageId);
            // The catalogs from the database are loaded before sign-in; those from the catalog image
            // come after the image is known.
            await Context.SessionManager.LoadCatalogs(false);
            if (!Context.IsCatSyncEnabled())
            {
                // Without catalog sync no image is downloaded: the image already at hand is used.
                // In catalog-sync mode the login screen does these steps after its sync.
                Cat.Desktop.SDK.Helpers.SqliteTypesInitializer.Initialize();
                CatSyncService.Ref().SetImage();
                CatalogsContainer.CreateServices(false);
                await CatalogsContainer.LoadStaticCatalogsDeferred();
            }

            RibbonWindow = new MainWindow();
            RibbonWindow.Closed += (s, a) => Shutdown();

            loginWindow = new LoginWindow();
            loginWindow.vLogin.ButtonLoginClick += VLogin_ButtonLoginClick;
            loginWindow.vLogin.ButtonActivateClick += VLogin_ButtonActivateClick;
            loginWindow.vLogin.ButtonCloseClick += VLogin_ButtonCloseClick;
            loginWindow.Closed += LoginWindow_Closed;
            loginWindow.vLogin.SetData(Context.SessionManager.UserManager.GetUsers());

            MainWindow = loginWindow;
            loginWindow.Show();
        }

        /// <summary>
        /// The login screen has checked the password and, in catalog-sync mode, synchronized and loaded
        /// the catalogs. The main window takes over.
        /// </summary>
        private void VLogin_ButtonLoginClick(object sender, EventArgs e)
        {
            RibbonWindow.Ribbon.RefreshButtonRights();
            RibbonWindow.Ribbon.UpdateUserInfo();
            LicContext.StartLicenseTimer();

            MainWindow = RibbonWindow;
            RibbonWindow.Show();

            loginWindow.Closed -= LoginWindow_Closed;
            loginWindow.Close();
            loginWindow = null;
        }

        private async void VLogin_ButtonActivateClick(object sender, EventArgs e)
        {
            var vLogin = (VLogin)sender;
            try
            {
                await Task.Run(() => LicContext.UpdateLicense());
            }
            catch (Exception ex)
            {
                MessageBox.Show(WindowHelper.GetWindow(vLogin), Context.JoinExceptionMessage(ex), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                vLogin.HideActivate();
                vLogin.RefreshLicenseInfo();
            }
        }

        private void VLogin_ButtonCloseClick(object sender, EventArgs e)
        {
            loginWindow.Close();
        }

        /// <summary>
        /// Closing the login window before sign-in ends the program.
        /// </summary>
        private void LoginWindow_Closed(object sender, EventArgs e)
        {
            Context.Disconnect();
            Shutdown();
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var window = new ExceptionWindow(e.Exception);
            var owner = WindowHelper.GetTopmostAppWindow();
            if (owner != null && owner.IsVisible && owner != window)
                window.Owner = owner;
            window.ShowDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Обработать ожидающие сообщения окна (перерисовать интерфейс во время долгой операции)
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f =>
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Показать всплывающее уведомление в правом нижнем углу экрана. Оно закрывается, когда его
        /// действие (щелчок или крестик) закрывает уведомление.
        /// </summary>
        public static void ShowNotification(Notification notification)
        {
            var window = new Window
            {
                Content = notification.DisplayPart,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            window.Loaded += (s, a) =>
            {
                var workArea = SystemParameters.WorkArea;
                window.Left = workArea.Right - window.ActualWidth - 8;
                window.Top = workArea.Bottom - window.ActualHeight - 8;
            };

            var options = notification.Options;
            var clickAction = options.NotificationClickAction;
            options.NotificationClickAction = n =>
            {
                clickAction?.Invoke(n);
                if (notification.IsClosing)
                    window.Close();
            };
            var closeAction = options.CloseClickAction;
            options.CloseClickAction = n =>
            {
                closeAction?.Invoke(n);
                if (notification.IsClosing)
                    window.Close();
            };

            window.Show();
        }
    }
}
