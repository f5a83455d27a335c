namespace DALRETRO
{
    using System.Windows;

    using DALRETRO.Helpers;

    /// <summary>
    /// Interaction logic for FSDuplicateReceiptsWindow.xaml.
    /// </summary>
    public partial class FSDuplicateReceiptsWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FSDuplicateReceiptsWindow" /> class.
        /// </summary>
        public FSDuplicateReceiptsWindow()
        {
            // The caller fills the grid's ItemsSource after construction and before ShowDialog;
            // this constructor loads no data.
            this.InitializeComponent();
            WindowHelper.SetSmallIcon(this);
        }
    }
}
