/*
 * Shows a save warning with a detail message; clicking the link makes the details box visible in
 * place of txtDetails, and OK closes the dialog with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для SaveWarningWindow.xaml
    /// </summary>
    public partial class SaveWarningWindow
    {        
        public SaveWarningWindow(String detailMessage)
        {
            InitializeComponent();
            DALRETRO.Helpers.WindowHelper.SetSmallIcon(this);
            // The text is set here up front, so the link only has to change what is visible.
            eDetails.Text = detailMessage;
        }

        private void linkDetails_Click(object sender, RoutedEventArgs e)
        {
            eDetails.Visibility = Visibility.Visible;
            txtDetails.Visibility = Visibility.Collapsed;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
