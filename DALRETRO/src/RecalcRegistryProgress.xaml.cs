/*
 * A window shows the progress of a registry recalculation by mirroring a shared RegistryProgress
 * object, and it cancels the work through a CancellationTokenSource. Each ProgressChanged event is
 * marshaled with the synchronous Dispatcher.Invoke at ApplicationIdle priority, so the raising
 * thread waits until the UI has been updated. Both the Cancel button and closing the window ask
 * for confirmation first. isCancel records that cancellation has already happened, so a later
 * close is not questioned again.
 */
using System.Windows;
using System.ComponentModel;
using Sector.Registry.Models;
using System.Threading;
using DALRETRO.Helpers;

namespace DALRETRO
{
    public partial class RecalcRegistryProgress
    {
        private readonly CancellationTokenSource cancelTokenSource;
        private readonly RegistryProgress registryProgress;
        public bool isCancel;

        public RecalcRegistryProgress(CancellationTokenSource cancelTokenSource, RegistryProgress registryProgress)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            this.cancelTokenSource = cancelTokenSource;
            this.registryProgress = registryProgress;
            registryProgress.ProgressChanged += RegistryProgress_ProgressChanged;
        }

        private void RegistryProgress_ProgressChanged(object sender, System.EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new System.Action(() =>
            {
                progress.Value = registryProgress.Percent;
                // The label is reassigned only when the state text actually changed.
                if (txtProgress.Text != registryProgress.State)
                {
                    txtProgress.Text = registryProgress.State;
                }
            }));
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // After a Yes, the window closes itself. Close raises Closing, which passes straight
            // through because isCancel is already set.
            if (CancelRecalRequst())
                CancelRecal(true);
        }

        private void DXWindow_Closing(object sender, CancelEventArgs e)
        {
            if (isCancel)
                return;

            if (CancelRecalRequst())
            {
                CancelRecal(false);
                return;
            }
            // Answering No to the close prompt keeps the window open and the recalculation
            // running.
            e.Cancel = true;
        }

        private bool CancelRecalRequst()
        {
            var res = MessageBox.Show(this, "Вы действительно хотите отменить пересчет остатков?", "Внимание!",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            return res == MessageBoxResult.Yes;
        }

        private void CancelRecal(bool isNeedClose)
        {
            isCancel = true;
            // The text goes to the shared progress object rather than to the label directly.
            registryProgress.State = "Отмена пересчета остатков";
            bCancel.IsEnabled = false;
            // Cancel only signals the token. Stopping is left to the work that observes it.
            cancelTokenSource.Cancel();
            if (isNeedClose)
                Close();
        }
    }
}
