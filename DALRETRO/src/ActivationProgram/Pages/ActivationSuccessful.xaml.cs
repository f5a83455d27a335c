/*
 * Code-behind for the page shown after activation. One link closes ActivationProgramWindow, which
 * the host must set, and two others pass fixed web addresses to Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALRETRO.ActivationProgram.Pages {
    public partial class ActivationSuccessful : UserControl {
        public ActivationSuccessful() {
            InitializeComponent();
        }

        public ActivationProgramWindow ActivationProgramWindow { get; set; }//нужно для того чтобы окно стало на чем нибудь модальным

        private void LinkStartWork_Click(object sender, EventArgs e) {
            // Closing the host window ends the activation flow from this page.
            ActivationProgramWindow.Close();
        }

        private void LinkYouTube_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            Process.Start("https://www.youtube.com/channel/CHANNEL_ID");
        }
        private void LinkManual_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            Process.Start("https://www.vendor.example/publication/show/id/252");
        }
    }
}
