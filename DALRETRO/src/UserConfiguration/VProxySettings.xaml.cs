/*
 * Shows which proxy, if any, the program's saved proxy settings would use for a fixed probe
 * address, or a "not used" text.
 */
using System;
using System.Windows.Controls;
using ProxySettingsProvider;

namespace DALRETRO.UserConfiguration
{
    /// <summary>
    /// Настройки сети: прокси-сервер, через который программа выходит в интернет
    /// </summary>
    public partial class VProxySettings : UserControl
    {
        /// <summary>
        /// A single fixed address, used only to ask the loaded proxy whether it applies and which
        /// proxy it returns.
        /// </summary>
        private static readonly Uri ProbeUri = new Uri("https://www.example.com/");

        public VProxySettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Перечитать настройки прокси
        /// </summary>
        public void Reload()
        {
            var settings = new ProxySettings();
            settings.LoadSettings();
            var proxy = settings.GetProxy();
            // The address is null when no proxy is configured or when the probe address is
            // bypassed. Otherwise it is the proxy the settings return for the probe.
            var address = proxy == null || proxy.IsBypassed(ProbeUri) ? null : proxy.GetProxy(ProbeUri);
            tbProxy.Text = address == null ? "не используется" : address.ToString();
        }
    }
}
