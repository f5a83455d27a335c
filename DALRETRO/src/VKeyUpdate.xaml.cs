/*
 * Small control with an update button and a progress indicator: a click is passed on to
 * subscribers through UpdateButtonClick, and the owner brackets its work with StartProgress and
 * StopProgress, which show and hide the progress bar and its caption together.
 */
namespace DALRETRO
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class VKeyUpdate : UserControl
    {
        public event EventHandler UpdateButtonClick;

        public VKeyUpdate()
        {
            this.InitializeComponent();
        }

        private void bUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (this.UpdateButtonClick != null)
            {
                this.UpdateButtonClick(this, new EventArgs());
            }
        }

        public void StartProgress()
        {
            this.progress.Visibility = Visibility.Visible;
            this.textBlockInfoProgress.Visibility = Visibility.Visible;
        }

        public void StopProgress()
        {
            // Hidden rather than Collapsed keeps their space reserved, so the layout does not
            // shift.
            this.progress.Visibility = Visibility.Hidden;
            this.textBlockInfoProgress.Visibility = Visibility.Hidden;
        }
    }
}
