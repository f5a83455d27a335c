/*
 * Singleton that watches OS network changes and, once they settle, checks whether the SQL server
 * named in the session connection string is reachable. Start subscribes to address and
 * availability events, and each event restarts a 750 ms one-shot timer so a burst of changes leads
 * to one check. If the server is reachable, nothing happens. Otherwise, on the UI thread, it shows
 * a modal CloudDbNetworkUpdatingWindow over the topmost app window. With no window open, it calls
 * Uitls.EnsureCloudDbNewtworkAccessible directly instead.
 */
using System;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using DALRETRO.Domain;
using DALRETRO.Helpers;
using DALRETRO.Info;
using Sector.Account;

namespace DALRETRO
{
    public class NetworkMonitorService
    {
        /// <summary>
        /// Serializes replacing _debounceTimer, since network events can arrive on several threads
        /// at once.
        /// </summary>
        private readonly SemaphoreSlim _sem = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Created on first access. No events are watched until Start is called.
        /// </summary>
        public static NetworkMonitorService Instance => _instance ?? (_instance = new NetworkMonitorService());

        public void Start()
        {
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        }

        public void Stop()
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
        }
        
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // Only a change to available starts a check; going offline does nothing here.
            if (e.IsAvailable) OnNetworkChangedDebounce();
        }

        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            OnNetworkChangedDebounce(); // отскок для дребезга
        }

        private void OnNetworkChangedDebounce()
        {
            try
            {
                _sem.Wait();
                // Disposing the pending timer drops its callback. For example, three events 200 ms
                // apart give a single check 750 ms after the last one.
                _debounceTimer?.Dispose();
                _debounceTimer = new Timer(_ => HandleNetworkChanged(), null, 750, Timeout.Infinite);
            }
            finally
            {
                _sem.Release();
            }
        }

        private void HandleNetworkChanged()
        {
            // Skips the check while an earlier one is still running, which includes the time the
            // modal window stays open, since Dispatcher.Invoke waits for it.
            if (_isUpdating) return;
            _isUpdating = true;
            try
            {
                // проверим что доступен
                string dataSource = new SqlConnectionStringBuilder(SessionManager.ConnectionString).DataSource;
                if (SessionManager.IsRemoteSqlServerAccessible(dataSource, 250)) return;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var win = WindowHelper.GetTopmostAppWindow();
                    if (win == null)
                    {
                        try
                        {
                            // Passes the license workplace as text, and any exception is swallowed
                            // because no window is open to show it.
                            Uitls.EnsureCloudDbNewtworkAccessible(LicContext.LicenseData.Workplace.ToString());
                        }
                        catch
                        {
                        }
                        return;
                    }
                    new CloudDbNetworkUpdatingWindow { Owner = win }.ShowDialog();
                });
            }
            finally
            {
                _isUpdating = false;
            }
        }

        private Timer _debounceTimer;
        private bool _isUpdating;
        private static NetworkMonitorService _instance;
    }
}
