// Stand-in for the Extended WPF Toolkit's RichTextBox (written from DALRETRO's VTnvedDopCodeEdit):
// a WPF RichTextBox that holds a Text value; no text formatter turns it into the document.
using System.Windows;

namespace Microsoft.Windows.Controls
{
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(RichTextBox), new PropertyMetadata(null));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
