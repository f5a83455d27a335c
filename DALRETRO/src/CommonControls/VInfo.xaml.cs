/*
 * Shows a tip string: TipText is a dependency property whose change callback copies each new value
 * into textBlockTip.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.CommonControls
{
    public partial class VInfo
    {
        public static readonly DependencyProperty TipTextProperty;
        public string TipText
        {
            get { return (string)this.GetValue(TipTextProperty); }
            set { this.SetValue(TipTextProperty, value); }
        }

        public VInfo()
        {
            this.InitializeComponent();
        }
        
        static VInfo()
        {
            // Registered once in the static constructor, before any instance can use TipText. A
            // non-string value reaches the text block as null.
            var metadata = new FrameworkPropertyMetadata(TipTextProperty_Changed);
            TipTextProperty = DependencyProperty.Register(nameof(TipText), typeof(string), typeof(VInfo), metadata);
        }
        
        private static void TipTextProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((VInfo)sender).textBlockTip.Text = e.NewValue as string;
        }
    }
}
