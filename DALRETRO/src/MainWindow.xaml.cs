/*
 * Main ribbon window that hosts a VRibbon as its content and starts background catalog sync once
 * loaded. On closing, it first asks each open tab to close and cancels the close while any tabs
 * remain. With no tabs left, it refuses to close during a catalog sync and otherwise disconnects
 * the session. The first activation starts the activation program for unregistered demo licenses
 * and shows any catalog sync failure the login screen left in Tag.
 */
using DevExpress.Xpf.Ribbon;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace DALRETRO
{
    public partial class MainWindow : DXRibbonWindow
    {
        private readonly VRibbon vRibbon;
        /// <summary>
        /// Set on the first Activated event, so the activation checks run only once per window.
        /// </summary>
        private bool isActivated;

        public VRibbon Ribbon
        {
            get => vRibbon;
        }
     
        public MainWindow()
        {
            Helpers.WindowHelper.SetSmallIcon(this);
            this.Closing += Window_Closing_1;
            this.Activated += DXRibbonWindow_Activated;
           
            SetDefaultTitle();
            vRibbon = new VRibbon
            {
                vConfiguration = { OwnerWindow = this },
                vDictionaries = { OwnerWindow = this }
            };
            this.Navigate(vRibbon);
            this.Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (AppServices.Context.IsCatSyncEnabled())
            {
                CatSyncService.Ref().StartBackgroundSyncTimer();
            }
        }

        public void SetDefaultTitle()
        {
            // Debug builds also show the active storage backend: Sqlite when catalog sync is
            // enabled, otherwise Sql Server.
            if (AppServices.Context.GetBuildType() == Common.BuildType.Debug)
            {
                Title = $"{AppServices.Context.AppName} ({(AppServices.Context.IsCatSyncEnabled() ? "Sqlite" : "Sql Server")}, версия: {AppServices.Context.GetVersion()})";
            }
            else
            {
                Title = $"{AppServices.Context.AppName} (версия: {AppServices.Context.GetVersion()})";
            }
        }

        public void Navigate(object content)
        {
            Content = content;
        }

        /// <summary>
        /// Open tabs are closed from last to first, and each is selected first so the user sees
        /// which one is asking. The loop stops at the first tab that refuses. This close is always
        /// cancelled, so the window closes only on a later attempt with no tabs left.
        /// </summary>
        private void Window_Closing_1(object sender, CancelEventArgs e)
        {
            if (this.Ribbon != null && this.Ribbon.tabs.Items.Count > 0)
            {
                for (int i = this.Ribbon.tabs.Items.Count - 1; i >= 0; i--)
                {
                    var tab = this.Ribbon.tabs.Items[i] as VBaseTabItem;
                    this.Ribbon.tabs.SelectedItem = tab;
                    if (tab != null && !tab.CloseTab())
                    {
                        break;
                    }
                }
                e.Cancel = true;
            }
            else
            {
                if (AppServices.Context.SessionManager.IsConnected)
                {
                    if (AppServices.Context.IsCatSyncEnabled())
                    {
                        // Closing during a catalog sync is refused; otherwise the sync service is
                        // destroyed before the session disconnects.
                        if (AppServices.Context.SessionManager.IsCatalogsUpdating)
                        {
                            MessageBox.Show(this, "Пожалуйста дождитесь завершения синхронизации справочников.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            CatSyncService.Ref().Destroy();
                        }
                    }
                }

                AppServices.Context.Disconnect();
            }
        }

        private void DXRibbonWindow_Activated(object sender, EventArgs e)
        {
            if (isActivated)
            {
                return;
            }
            isActivated = true;
            // A demo license with an empty BIN starts the activation program.
            if (Info.LicContext.LicenseData.LicenseType == Sector.Account.LicenseType.Demo && string.IsNullOrEmpty(Info.LicContext.LicenseData.BIN))
            {
                ActivationProgram.ActivationProgramWindow.Start();
            }

            // Tag holds the catalog sync result written by the login screen; it is shown once and
            // then cleared.
            if (this.Tag != null)
            {
                if (this.Tag is Cat.Desktop.SDK.Services.UpdateFailureType updateFailureType)
                {
                    CatSyncService.Ref().ShowNotification(updateFailureType);
                    this.Tag = null;
                }
            }
        }

        public void SetWaitCursor()
        {
            Cursor = Cursors.Wait;
            Helpers.ThreadUtils.ProcessMessage();
        }

        public void SetNormalCursor()
        {
            Cursor = Cursors.Arrow;
        }
    }
}
