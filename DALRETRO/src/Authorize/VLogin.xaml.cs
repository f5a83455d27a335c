/*
 * Shows the login screen: the user picks an account, enters a password and can check the license
 * for renewal, and the control raises events for its host to act on. SetData fills the user list,
 * picks a default user and refreshes the license panel. The login handler runs license and
 * cloud-connection checks and verifies the password. When catalog sync is enabled, it waits for or
 * performs a catalog sync before raising ButtonLoginClick. The sync wait uses one
 * TaskCompletionSource, created by WaitForOtherApp and completed with true or false by the sync
 * and pipe event handlers.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Helpers;
using DALRETRO.Infrastructure.Logger;
using DALRETRO.Info;
using DALRETRO.Properties;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DALRETRO.Authorize
{
    public partial class VLogin : UserControl
    {
        /// <summary>
        /// Red is used for the "no license" text and for a stop date that has run out in
        /// RefreshLicenseInfo.
        /// </summary>
        private readonly SolidColorBrush redBrush;
        /// <summary>
        /// Spinning animation on the license button image; it is kept in a field so HideActivate
        /// can stop the storyboard that bUpdateLicense_Click starts.
        /// </summary>
        private readonly BeginStoryboard beginStoryboardUpdateLicense;

        public VLogin()
        {
            InitializeComponent();

            // FindResource throws if the key is not found, so the XAML must define a
            // BeginStoryboard under this key.
            beginStoryboardUpdateLicense = (BeginStoryboard)FindResource("beginStoryboardUpdateLicense");

            bUpdateLicense.Visibility = Visibility.Visible;
            redBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFB3535");
        }

        /// <summary>
        /// Binds the user list and selects the last logged-in user, unless that user is missing or
        /// is an admin; then the first non-admin user is taken, or none if there is no such user.
        /// With a null list nothing is selected.
        /// </summary>
        public void SetData(List<User> pusers)
        {
            comboUsers.ItemsSource = pusers;
            if (pusers != null)
            {
                var user = pusers.FirstOrDefault(u => u.ID == Settings.Default.LastUserID);
                if (user == null || user.IsAdmin())
                {
                    user = pusers.FirstOrDefault(u => !u.IsAdmin());
                }
                comboUsers.SelectedItem = user;
            }
            RefreshLicenseInfo();
            // Focus goes to the user list if no user is selected, otherwise to the password box.
            if (SelectedUser == null)
            {
                this.comboUsers.Focus();
            }
            else
            {
                this.ePassword.Focus();
            }
        }

        public User SelectedUser
        {
            get { return comboUsers.SelectedItem as User; }
        }

        public string Password
        {
            get { return ePassword.Password; }
        }

        public event EventHandler ButtonLoginClick;
        public event EventHandler ButtonActivateClick;
        public event EventHandler ButtonCloseClick;

        /// <summary>
        /// Runs the license and network checks, then the password check, then the optional catalog
        /// sync, and finally raises ButtonLoginClick. Each failed check shows a warning and returns
        /// before the event is raised. The password box's Return key also calls this handler with
        /// null arguments, which it does not use.
        /// </summary>
        private async void bLogin_Click(object sender, RoutedEventArgs e)
        {
            if (SessionManager.IsCloudDb)
            {
                var cloudDbOption = LicContext.LicenseData.Options
                    .FirstOrDefault(x => x.IsCloudDB);

                if (cloudDbOption == null)
                {
                    MessageBox.Show(WindowHelper.GetWindow(this), "Нет лицензии на облачную базу данных.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The cloud license counts as expired on its AdvanceDate itself: an AdvanceDate
                // equal to today is rejected.
                if (cloudDbOption.AdvanceDate <= DateTime.Today)
                {
                    MessageBox.Show(WindowHelper.GetWindow(this), "Лицензия на облачную базу данных истекла.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (LicContext.LicenseData.IsAllowCloudNetworkEnsure)
                {
                    var cloudDbDataSource = new SqlConnectionStringBuilder(SessionManager.ConnectionString).DataSource;
                    // A quick probe with a 3000 ms timeout runs first. LicContext is asked to
                    // restore network access only if the probe fails, and login stops only when
                    // both fail.
                    if (!SessionManager.IsRemoteSqlServerAccessible(cloudDbDataSource, timeoutMs: 3000) && !LicContext.EnsureCloudDbNetworkAccessible())
                    {
                        MessageBox.Show(WindowHelper.GetWindow(this), $"Не удалось подключиться к облачной базе данных. Пожалуйста, попробуйте позже или напишите в WhatsApp технической поддержки:\r\n+7 (700) 555-01-01", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }
            else
            {
                // The connection string is lowercased and searched for any of these fixed host
                // strings. A match in a session that is not flagged as cloud DB shows a warning,
                // and after a fixed cutoff date it also shuts the application down.
                var addressExample = new string[] { "203.0.113.19", "203.0.113.71", "clouddb.example" };
                var connectionStr = AppServices.Context.SessionManager.Connection.ConnectionString.ToLower();
                if (addressExample.Any(x => connectionStr.Contains(x)))
                {
                    Window win = new WarningWindow(
                        "Истекает период использования облачной базы",
                        "Ваши программы перестанут работать 24 апреля.\r\n" +
                        "Чтобы этого не произошло, следует приобрести лицензию «Облачная база данных».\r\n\r\n" +
                        "Просим позвонить или написать в WhatsApp руководителю технической поддержки Ивану Петрову на номер +7 (700) 555-02-02 – он поможет с лицензией и настройкой облачной базы.");
                    win.Owner = WindowHelper.GetWindow(this);
                    win.ShowDialog();
                    // The comparison uses DateTime.Now, so the shutdown applies from midnight of
                    // the cutoff day and happens after the dialog is closed.
                    if (new DateTime(2024, 4, 24) <= DateTime.Now)
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                }
            }

            // With no subscriber, a click does nothing beyond the checks above.
            if (this.ButtonLoginClick != null)
            {
                if (this.SelectedUser != null)
                {
                    // The user is saved before the password check, so a failed login still changes
                    // which user is selected next time.
                    Settings.Default.LastUserID = SelectedUser.ID;
                    Settings.Default.Save();
                }
                if (SelectedUser == null)
                {
                    DXMessageBox.Show(this, "Выберите пользователя!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (!AppServices.Context.Login(SelectedUser.Name, Password))
                {
                    DXMessageBox.Show(this, "Введен неправильный пароль.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    // During catalog sync the inputs are disabled and the sync panel is shown.
                    // IsCatalogsUpdating makes the main window refuse to close until the finally
                    // block clears it.
                    if (AppServices.Context.IsCatSyncEnabled())
                    {
                        comboUsers.IsEnabled = false;
                        bUpdateLicense.IsEnabled = false;
                        ePassword.IsEnabled = false;
                        bLogin.IsEnabled = false;

                        CatSyncService.Ref().Initialize();
                        spCatSync.Visibility = Visibility.Visible;

                        AppServices.Context.SessionManager.IsCatalogsUpdating = true;

                        Cat.Desktop.SDK.Helpers.SqliteTypesInitializer.Initialize();

                        try
                        {
                            // The handlers are subscribed before the external-sync check, so
                            // progress and completion from another running app reach this panel.
                            CatSyncService.Ref().SyncStepChanged += OnSyncStepChanged;
                            CatSyncService.Ref().SyncCompleted += OnSyncCompleted;

                            // If another app is already syncing, this one waits on its pipe. True
                            // means that sync finished and only SetImage is needed. False means
                            // the pipe was lost or the wait failed, so this app runs Maintain
                            // itself with the progress handlers detached.
                            var (isExternalSyncRunning, isDifferentStructVersionAlreadyRunning) = await CatSyncService.Ref().IsExternalSyncRunning();
                            if (isExternalSyncRunning)
                            {
                                var result = await WaitForOtherApp();
                                if (result)
                                {
                                    CatSyncService.Ref().SetImage();
                                }
                                else
                                {
                                    App.RibbonWindow.Tag = await Task.Run(() => CatSyncService.Ref().Maintain(false));
                                    CatSyncService.Ref().SyncStepChanged -= OnSyncStepChanged;
                                    CatSyncService.Ref().SyncCompleted -= OnSyncCompleted;
                                }
                            }
                            else
                            {
                                // Maintain runs off the UI thread. Its result is stored in the
                                // ribbon window Tag, read below, and shown as a notification when
                                // the main window is first activated.
                                App.RibbonWindow.Tag = await Task.Run(() => CatSyncService.Ref().Maintain(isDifferentStructVersionAlreadyRunning));
                            }
                        }
                        catch (Exception ex)
                        {
                            FileLogger.GetLogger().LogException(ex, Context.GetVersion());
                        }
                        finally
                        {
                            AppServices.Context.SessionManager.IsCatalogsUpdating = false;
                            CatSyncService.Ref().SyncStepChanged -= OnSyncStepChanged;
                            CatSyncService.Ref().SyncCompleted -= OnSyncCompleted;
                        }

                        // Catalog services are created and static catalogs loaded only when the
                        // stored result is not critical. A critical result skips both, but the
                        // login event is still raised.
                        if (!CatSyncService.Ref().IsCriticalAfterMaintain(App.RibbonWindow.Tag as Cat.Desktop.SDK.Services.UpdateFailureType?))
                        {
                            CatalogsContainer.CreateServices(false);
                            await Task.Run(() => CatalogsContainer.LoadStaticCatalogsDeferred());
                        }
                    }

                    if (SessionManager.IsCloudDb && LicContext.LicenseData.IsAllowCloudNetworkEnsure)
                    {
                        NetworkMonitorService.Instance.Start();
                    }

                    this.ButtonLoginClick(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Tab or Return moves to the password box; with Shift held, either key moves back to the
        /// login button. Marking the key handled stops the default focus move.
        /// </summary>
        private void comboUsers_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                {
                    bLogin.Focus();
                }
                else
                {
                    this.ePassword.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Return submits the login directly. Shift+Tab goes back to the user list, and a plain Tab
        /// is consumed without moving focus.
        /// </summary>
        private void ePassword_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                bLogin_Click(null, null);
            }
            else
            if (e.Key == Key.Tab)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                {
                    comboUsers.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tab wraps to the user list and Shift+Tab returns to the password box, which closes the
        /// focus loop with the other two key handlers.
        /// </summary>
        private void bLogin_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                {
                    this.ePassword.Focus();
                }
                else
                {
                    this.comboUsers.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// A demo license hides the stop date, the renewal button and the workplace count. Other
        /// licenses show the stop date in white while DaysLeft is positive, and in red at zero or
        /// below. The options list is bound in both cases.
        /// </summary>
        public void RefreshLicenseInfo()
        {
            txtLicenseInfo.Visibility = Visibility.Visible;
            bUpdateLicense.Visibility = Visibility.Visible;
            if (LicContext.LicenseData.LicenseType == Sector.Account.LicenseType.Demo)
            {
                txtLicenseInfo.Visibility = Visibility.Hidden;
                bUpdateLicense.Visibility = Visibility.Hidden;
                LicenseInfo.Text = "Нет лицензии";
                LicenseInfo.Foreground = redBrush;
                txtWorkplaceInfo.Visibility = Visibility.Hidden;
            }
            else
            {
                LicenseInfo.Text = LicContext.LicenseData.DisplayStopDate.ToShortDateString();
                LicenseInfo.Foreground = LicContext.LicenseData.DaysLeft > 0 ? Brushes.White : redBrush;
                txtWorkplaceInfo.Visibility = Visibility.Visible;
                // Invariant culture keeps the workplace number free of locale-specific formatting.
                Workplace.Text = LicContext.LicenseData.Workplace.ToString(CultureInfo.InvariantCulture);
            }

            options.ItemsSource = LicContext.LicenseData.Options;
        }

        /// <summary>
        /// Reverses the state set by bUpdateLicense_Click: it stops the animation, restores the
        /// tooltip and re-enables both buttons.
        /// </summary>
        public void HideActivate()
        {
            beginStoryboardUpdateLicense.Storyboard.Stop(imgUpdateLicense);

            bUpdateLicense.IsEnabled = true;
            bUpdateLicense.ToolTip = "Проверить продление лицензии";

            bLogin.IsEnabled = true;
        }

        private void bUpdateLicense_Click(object sender, RoutedEventArgs e)
        {
            bLogin.IsEnabled = false;

            bUpdateLicense.IsEnabled = false;

            // Passing true starts the storyboard as controllable, which is what lets HideActivate
            // stop it later with the same element.
            beginStoryboardUpdateLicense.Storyboard.Begin((FrameworkElement)this.imgUpdateLicense, true);

            bUpdateLicense.ToolTip = "Выполняется проверка продления лицензии";

            // The license check itself is left to the ButtonActivateClick subscriber. The buttons
            // stay disabled until HideActivate is called.
            if (this.ButtonActivateClick != null)
            {
                this.ButtonActivateClick(this, new EventArgs());
            }
        }

        /// <summary>
        /// Only the left mouse button raises ButtonCloseClick.
        /// </summary>
        private void Border_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (this.ButtonCloseClick != null)
                {
                    this.ButtonCloseClick(this, new EventArgs());
                }
            }
        }

        #region Cat.Sync Event Handlers

        /// <summary>
        /// This field is non-null only while WaitForOtherApp is waiting. The handlers complete it
        /// through ?., so events that arrive after the wait do nothing.
        /// </summary>
        private TaskCompletionSource<bool> _syncCompletionSource;

        /// <summary>
        /// Ожидание закрытия другого приложения, использующего Cat.Sync
        /// </summary>
        private async Task<bool> WaitForOtherApp()
        {
            // The wait completes with true when the other app's sync reaches 100 % or reports
            // completion, and with false when the pipe disconnects. The first result wins, because
            // every handler uses TrySetResult.
            _syncCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                CatSyncService.Ref().PipeDisconnected += OnPipeDisconnected;

                return await _syncCompletionSource.Task;
            }
            catch (Exception ex)
            {
                FileLogger.GetLogger().LogException(ex, Context.GetVersion());
                return false;
            }
            finally
            {
                CatSyncService.Ref().PipeDisconnected -= OnPipeDisconnected;
                // Clearing the field in finally means later sync or pipe events find no pending
                // wait.
                _syncCompletionSource = null;
            }
        }

        private async void OnSyncStepChanged(object sender, SyncStepChangedEventArgs e)
        {
            // Dispatcher.Invoke makes the controls update on the UI thread, whichever thread
            // raises the event.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                catSyncStep.Text = e.Step;
                catSyncProgressBar.Value = e.Progress;
            }));

            // At 100 % the wait is released only after a 100 ms delay, which gives the final step
            // time to be displayed.
            if (e.Progress == 100)
            {
                await Task.Delay(100);
                _syncCompletionSource?.TrySetResult(true);
            }
        }

        /// <summary>
        /// Completes any pending wait and records the result in the ribbon window Tag, where the
        /// login handler and MainWindow activation read it.
        /// </summary>
        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            _syncCompletionSource?.TrySetResult(true);

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                App.RibbonWindow.Tag = e.UpdateFailureType;
            }));
        }

        private void OnPipeDisconnected(object sender, EventArgs e)
        {
            // Losing the pipe to the other app ends the wait with false, which makes the login
            // handler run Maintain itself.
            _syncCompletionSource?.TrySetResult(false);
        }

        #endregion
    }
}
