/*
 * Warns about the installed framework and offers two links: one to the runtime download page, and
 * one to a system-requirements page chosen by the program ID given to the constructor. OK just
 * closes the window.
 */
using System.Windows;


namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for DotnetWarningWindow.xaml
    /// </summary>
    public partial class DotNetWarningWindow : Window
    {
        private readonly int progID;
        public DotNetWarningWindow(int progID)
        {
            InitializeComponent();
            this.progID = progID;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void linkSystemRequrements_Click(object sender, RoutedEventArgs e)
        {
            // The progID fixed at construction selects the page, and the resulting URL string is
            // passed straight to Process.Start.
            System.Diagnostics.Process.Start(GetUrlSystemRequrements(progID));
        }

        private void linkDotNetInstall_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://dotnet.microsoft.com/download/dotnet-framework/net48?utm_source=getdotnetframework&utm_medium=referral");
        }

        private string GetUrlSystemRequrements(int progID)
        {
            // IDs 1, 10 and 11 each have their own page; any other ID falls back to the same page
            // as ID 1.
            switch (progID)
            {
                case 1: return "https://www.vendor.example/page/show/name/sys/par/Product/par_id/1";
                case 10: return "https://www.vendor.example/page/show/name/sys/par/Product/par_id/10";
                case 11: return "https://warehouse.example/instructions/system-requirement";
                default: return "https://www.vendor.example/page/show/name/sys/par/Product/par_id/1";
            }
        }
    }
}
