/*
 * Runs the program activation dialog. Start refreshes the license data under a wait cursor and
 * shows any failure in a message box. Otherwise it builds a modal window owned by the ribbon
 * window, showing either the success page or the activate-by-code page depending on the refreshed
 * license flag. Each page gets a back-reference to the window it is shown in.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.ActivationProgram.Pages;
using DALRETRO.Helpers;
using DALRETRO.Info;

namespace DALRETRO.ActivationProgram
{
    public partial class ActivationProgramWindow : DXWindow
    {
        public ActivationProgramWindow()
        {
            this.InitializeComponent();
            WindowHelper.SetSmallIcon(this);
        }

        public static void Start()
        {            
            // The wait cursor has to be reset on every exit path: the catch resets it before the
            // error box, and CreateWindow resets it before the dialog opens.
            App.RibbonWindow.SetWaitCursor();
            try
            {
                LicContext.UpdateLicense();
            }
            catch(Exception ex)
            {                
                App.RibbonWindow.SetNormalCursor();
                string message = AppServices.Context.JoinExceptionMessage(ex);
                MessageBox.Show(App.RibbonWindow, message, "Ошибка поиска ключа",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Reached only when UpdateLicense did not throw, so IsAllowDALRETRO is read from the
            // refreshed license data.
            CreateWindow(LicContext.LicenseData.IsAllowDALRETRO);
        }

        private static void CreateWindow(bool isSuaccessful)
        {
            ActivationProgramWindow window = null;
            try
            {
                window = new ActivationProgramWindow();
                window.Owner = App.RibbonWindow;
                if (isSuaccessful)
                {
                    window.ShowActivationSuccessfulPage();
                }
                else
                {
                    window.ShowActivateByCodePage();
                }
            }
            catch (Exception ex)
            {
                // The cursor is restored before the exception leaves, so a failed window build
                // does not leave the wait cursor showing.
                App.RibbonWindow.SetNormalCursor();
                throw ex;
            }

            // The reset has to come before ShowDialog, because that call blocks until the dialog
            // closes.
            App.RibbonWindow.SetNormalCursor();
            if (window != null)
            {
                window.ShowDialog();
            }
        }

        public void ShowActivateByCodePage()
        {
            this.borderContent.Child = new ActivateByCode { ActivationProgramWindow = this };
        }

        public void ShowActivationSuccessfulPage()
        {
            this.borderContent.Child = new ActivationSuccessful { ActivationProgramWindow = this };
            // Showing the success page also refreshes the ribbon's license info, so the main
            // window reflects the new activation state.
            App.RibbonWindow.Ribbon.RefreshLicenseInfo();
        }
    }
}
