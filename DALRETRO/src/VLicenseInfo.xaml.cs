/*
 * Shows license information with an update button and links to activation and payment. When a
 * workplace type is set, the update button disables both controls, starts an animation and runs
 * the license update on a background thread. However that thread ends, it posts back to the UI
 * dispatcher to stop the animation, re-enable the controls and refresh the ribbon's license info,
 * and a failure also shows an error box. With no workplace type set, the button opens activation
 * instead.
 */
namespace DALRETRO
{
    using DALRETRO.ActivationProgram;
    using DALRETRO.AppServices;
    using DALRETRO.Info;
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    public partial class VLicenseInfo : UserControl
    {
        private readonly BeginStoryboard beginStoryboardUpdateLicense;

        public VLicenseInfo()
        {
            this.InitializeComponent();
            // FindResource throws if the storyboard resource is missing, so the control's
            // resources must define it.
            this.beginStoryboardUpdateLicense = (BeginStoryboard) base.FindResource("beginStoryboardUpdateLicense");
        }

        private void BUpdate_Click(object sender, EventArgs e)
        {
            // An undefined workplace type means there is nothing to renew yet, so activation is
            // started instead of an update.
            if (LicContext.LicenseData.WorkplaceType == Sector.Account.WorkplaceType.Undefined)
            {
                this.LinkActivate_MouseLeftButtonDown(null, null);
            }
            else
            {
                this.bUpdate.IsEnabled = false;
                this.linkActivate.IsEnabled = false;
                this.beginStoryboardUpdateLicense.Storyboard.Begin(this.bUpdate, true);
                this.bUpdate.ToolTip = "Выполняется проверка продления лицензии";
                // A background thread does not keep the process alive if the application exits
                // while the update is still running.
                Thread thread = new Thread(new ThreadStart(this.UpdateLicenseThreadPoint)) {
                    IsBackground = true
                };
                thread.Start();
            }
        }

        private void LinkActivate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            App.RibbonWindow.Ribbon.CloseLicenseInfo();
            ActivationProgramWindow.Start();
        }

        private void LinkPay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            App.RibbonWindow.Ribbon.CloseLicenseInfo();
            Process.Start("http://www.vendor.example/helppage/contract/par/Product/par_id/10");
        }

        private void UpdateLicenseThreadPoint()
        {
            try
            {
                LicContext.UpdateLicense();
                // The worker thread may not touch WPF elements, so the UI restore is posted to the
                // dispatcher; both outcomes restore the same state.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    this.beginStoryboardUpdateLicense.Storyboard.Stop(this.bUpdate);
                    this.bUpdate.IsEnabled = true;
                    this.linkActivate.IsEnabled = true;
                    this.bUpdate.ToolTip = "Проверить продление лицензии";
                    App.RibbonWindow.Ribbon.RefreshLicenseInfo();
                }));
            }
            catch (Exception exception)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    this.beginStoryboardUpdateLicense.Storyboard.Stop(this.bUpdate);
                    this.bUpdate.IsEnabled = true;
                    this.linkActivate.IsEnabled = true;
                    this.bUpdate.ToolTip = "Проверить продление лицензии";
                    App.RibbonWindow.Ribbon.RefreshLicenseInfo();
                    // The exception is captured by the lambda and formatted on the UI thread
                    // before it is shown.
                    string str = Context.JoinExceptionMessage(exception);
                    MessageBox.Show(App.RibbonWindow, str, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }));
            }
        }
    }
}
