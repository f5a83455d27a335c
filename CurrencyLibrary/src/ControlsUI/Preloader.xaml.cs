/*
 * WPF user control whose code-behind only loads the content its XAML markup defines.
 */
namespace CurrencyLibrary.ControlsUI {
    
    
    /// <summary>
    /// Preloader
    /// </summary>
    public partial class Preloader : System.Windows.Controls.UserControl {
        
        public Preloader() {
            InitializeComponent();
        }
    }
}
