/*
 * Checks that the cloud database network is reachable for the licensed workplace, and shows the
 * progress through a bound CurrentState. Loading the window and pressing Retry both run the same
 * check. It moves to Loading, waits briefly, then tests on a background thread. Success shows for
 * five seconds before the window closes with a true result, and failure leaves the Error state for
 * another retry.
 */
using DALRETRO.Info;
using Sector.Account;
using Sector.Account.Clients.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace DALRETRO
{
    public partial class CloudDbNetworkUpdatingWindow : Window, INotifyPropertyChanged
    {
        private CloudDbNetworkWindowState _currentState;

        public CloudDbNetworkUpdatingWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public CloudDbNetworkWindowState CurrentState
        {
            get => _currentState;
            set
            {
                // The change event fires only when the value really changes, so repeated
                // assignments of the same state don't update the bindings.
                if (_currentState != value)
                {
                    _currentState = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentState)));
                }
            }
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await RunAsync();
        }

        private async void OnRetryClick(object sender, RoutedEventArgs e)
        {
            await RunAsync();
        }

        private async Task RunAsync()
        {
            CurrentState = CloudDbNetworkWindowState.Loading;

            bool success = false;

            try
            {
                // Небольшая задержка, чтобы UI успел перерисоваться (lag от загрузки и инициализации процессов)
                await Task.Delay(500);

                // The check runs on a thread-pool thread so the window keeps repainting. Any
                // exception, including a failure reading the license workplace, counts as failure.
                success = await Task.Run(() =>
                {
                    try
                    {
                        int workplaceId = LicContext.LicenseData.Workplace;

                        return Uitls.EnsureCloudDbNewtworkAccessible(workplaceId.ToString()) == CloudDbNetworkAccessibleState.Success;
                    }
                    catch
                    {
                        return false;
                    }
                });
            }
            catch
            {
                success = false;
            }

            if (success)
            {
                CurrentState = CloudDbNetworkWindowState.Success;

                // Keeps the success state on screen for five seconds before closing.
                await Task.Delay(5000);

                // The user may have closed the window during the delay.
                if (PresentationSource.FromVisual(this) == null)
                {
                    return;
                }

                if (Owner != null)
                {
                    Owner.Activate();
                    Owner.Focus();
                }

                // Setting DialogResult closes a window opened with ShowDialog. WPF throws if the
                // window was shown some other way.
                DialogResult = true;
                Close();
            }
            else
            {
                CurrentState = CloudDbNetworkWindowState.Error;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the change event for any property name given.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
