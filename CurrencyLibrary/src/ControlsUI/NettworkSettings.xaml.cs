/*
 * Loads the first stored proxy-settings row into the form and into the static fields on Base, and
 * writes the form back to the database when the save button is pressed. Toggling the proxy
 * checkbox enables or disables the inputs and sets Base.pIsUseProxy. Toggling automatic mode hides
 * the manual login, password and address fields and moves the save button. The username column
 * doubles as the mode marker: "automaticaly" means automatic mode, and any other value loads the
 * manual fields. Saving deletes the row found first and inserts Record, then submits both changes
 * together.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CurrencyLibrary.Core;

namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Interaction logic for NettworkSettings.xaml
    /// </summary>
    public partial class NettworkSettings : UserControl
    {
        /// <summary>
        /// Запись настроек из базы
        /// </summary>
        private CurrencyLibrary.Model.CurrencySettings Record;

        /// <summary>
        /// Сетевые настройки
        /// </summary>
        public NettworkSettings()
        {
            InitializeComponent();

            try
            {
                // Only the first row is used; on an empty table Record stays null and the controls
                // keep their XAML defaults.
                Record = Database.context.CurrencySettings.FirstOrDefault();

                if (Record != null) isUseProxy.IsChecked = Record.pIsUseProxy;

                // Applies the enabled state and Base.pIsUseProxy for the starting value; a missing
                // record or a null IsChecked takes the unchecked path.
                if (isUseProxy.IsChecked == true) UseProxyChecked(); else UseProxyUnchecked();

                // The save handler writes "automaticaly" into username in automatic mode, so this
                // check alone decides which mode is restored.
                if (Record != null && Record.username == "automaticaly")
                {
                    xAuthomaticParametrs.IsChecked = true;
                }
                else
                {
                    xAuthomaticParametrs.IsChecked = false;

                    if (Record != null)
                    {
                        // Each stored value goes both to its input and to the matching static on
                        // Base, so other code sees the loaded settings without this control.
                        xPLogin.Text = Record.pLogin;
                        Base.pLogin = Record.pLogin;
                        xPPassword.Password = Record.pPassword;
                        Base.pPassword = Record.pPassword;
                        xPAddress.Text = Record.pAddress;
                        Base.pAddress = Record.pAddress;
                        xPPort.Text = Record.pPort;
                        Base.pPort = Record.pPort;
                    }
                }
            }
            catch (Exception r)
            {
                // The caller receives a plain Exception carrying only the original message,
                // without the original type or inner exception.
                throw new Exception(r.Message);
            }
        }

        /// <summary>
        /// Скрытие ручных параметров прокси
        /// </summary>
        private void xAuthomaticParametrs_Checked(object sender, RoutedEventArgs e)
        {
            xPLogin.Visibility = Visibility.Collapsed;
            xPPassword.Visibility = Visibility.Collapsed;
            xPAddress.Visibility = Visibility.Collapsed;
            xPPort.Visibility = Visibility.Collapsed;
            lPLogin.Visibility = Visibility.Collapsed;
            lPPassword.Visibility = Visibility.Collapsed;
            lPAddress.Visibility = Visibility.Collapsed;
            lDivider.Visibility = Visibility.Collapsed;
            // Top margin 90, against 186 when unchecked, moves the save button up into the space
            // left by the collapsed fields.
            xSaveSettings.Margin = new Thickness(370, 90, 61, 0);
        }

        /// <summary>
        /// Показ ручных параметров прокси
        /// </summary>
        private void xAuthomaticParametrs_Unchecked(object sender, RoutedEventArgs e)
        {
            xPLogin.Visibility = Visibility.Visible;
            xPPassword.Visibility = Visibility.Visible;
            xPAddress.Visibility = Visibility.Visible;
            xPPort.Visibility = Visibility.Visible;
            lPLogin.Visibility = Visibility.Visible;
            lPPassword.Visibility = Visibility.Visible;
            lPAddress.Visibility = Visibility.Visible;
            lDivider.Visibility = Visibility.Visible;
            xSaveSettings.Margin = new Thickness(370, 186, 61, 0);
        }

        /// <summary>
        /// Сохранение настроек в базу
        /// </summary>
        private void xSaveSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // A new entity is needed when the table was empty at load time.
            if (Record == null) Record = new CurrencyLibrary.Model.CurrencySettings();

            // Value throws if IsChecked is null, so this relies on the checkbox never being left
            // indeterminate.
            Record.pIsUseProxy = isUseProxy.IsChecked.Value;

            // The manual branch stores the typed text as entered, password included, with pType
            // and username set to "manualy".
            if (xAuthomaticParametrs.IsChecked == false)
            {
                Record.username = "manualy";
                Record.pAddress = xPAddress.Text;
                Record.pPort = xPPort.Text;
                Record.pLogin = xPLogin.Text;
                Record.pPassword = xPPassword.Password;
                Record.pType = "manualy";
            }
            else
            {
                // Every text column gets the same marker, but only username is read back by the
                // constructor.
                Record.username = "automaticaly";
                Record.pAddress = "automaticaly";
                Record.pPort = "automaticaly";
                Record.pLogin = "automaticaly";
                Record.pPassword = "automaticaly";
                Record.pType = "automaticaly";
            }

            // The delete and the insert are only queued here, and the single SubmitChanges below
            // applies both.
            var storedRecord = Database.context.CurrencySettings.FirstOrDefault();
            if (storedRecord != null) Database.context.CurrencySettings.DeleteOnSubmit(storedRecord);
            Database.context.CurrencySettings.InsertOnSubmit(Record);
            Database.context.SubmitChanges();

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Проверка ввода порта
        /// </summary>
        private void xPPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Text not contained in Base._s is marked handled, so it never reaches the port box.
            if (!Base._s.Contains(e.Text)) e.Handled = true;
        }

        /// <summary>
        /// Изменение цвета при наведении мыши
        /// </summary>
        private void ImageBlur(object sender, MouseEventArgs e)
        {
            xSaveSettings.Background = Base.blue;
        }

        /// <summary>
        /// Изменение цвета при наведении мыши
        /// </summary>
        private void ImageDef(object sender, MouseEventArgs e)
        {
            xSaveSettings.Background = Base.grey;
        }

        /// <summary>
        /// Открытие настроек подключения Internet Explorer
        /// </summary>
        private void OpenIeSettings(object sender, RoutedEventArgs e)
        {
            // Opens the Internet Options control-panel applet through rundll32, using fixed paths
            // under C:\Windows\system32.
            Process.Start("C:\\Windows\\system32\\rundll32.exe", "C:\\Windows\\system32\\shell32.dll,Control_RunDLL C:\\Windows\\system32\\inetcpl.cpl,,4");
        }

        /// <summary>
        /// The event handlers forward to parameterless public methods so that the constructor can
        /// apply the same state without event arguments.
        /// </summary>
        private void UseProxyChecked(object sender, RoutedEventArgs e)
        {
            UseProxyChecked();
        }

        private void UseProxyUnchecked(object sender, RoutedEventArgs e)
        {
            UseProxyUnchecked();
        }

        /// <summary>
        /// Включение использования прокси
        /// </summary>
        public void UseProxyChecked()
        {
            // The static flag is set here and not on save, so it changes as soon as the box is
            // toggled.
            Base.pIsUseProxy = true;
            AutoSettingsStackPanel.IsEnabled = true;
            xPAddress.IsEnabled = true;
            xPLogin.IsEnabled = true;
            xPPassword.IsEnabled = true;
            xPPort.IsEnabled = true;
        }

        /// <summary>
        /// Отключение использования прокси
        /// </summary>
        public void UseProxyUnchecked()
        {
            // Disabling the inputs leaves their text in place, so the values are still written on
            // save.
            Base.pIsUseProxy = false;
            AutoSettingsStackPanel.IsEnabled = false;
            xPAddress.IsEnabled = false;
            xPLogin.IsEnabled = false;
            xPPassword.IsEnabled = false;
            xPPort.IsEnabled = false;
        }
    }
}
