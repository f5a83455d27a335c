/*
 * A text editor for digit strings of at most nine characters, exposing the text as a string Value
 * that binds two-way by default. Setting Value copies it into Text at once. Text is written back
 * to Value only when focus leaves, and only if the Value binding is not one-way.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace DALRETRO.CommonControls
{
    public class VExciseNumberEdit : TextEdit
    {
        public VExciseNumberEdit()
        {
            // The nine-character cap is also checked in OnPreviewTextInput, because input handled
            // there goes straight to OnTextInput.
            this.MaxLength = 9;
            this.LostFocus += VExciseNumberEdit_LostFocus;
            this.HorizontalContentAlignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// With these defaults, a binding that sets no Mode is two-way and writes back when focus
        /// leaves.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
           DependencyProperty.Register(
               nameof(Value), typeof(string), typeof(VExciseNumberEdit),
               new FrameworkPropertyMetadata(ValuePropertyChanged)
               {
                   DefaultUpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                   BindsTwoWayByDefault = true
               });

        private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((VExciseNumberEdit)sender).Text = e.NewValue == null ? null : (string)e.NewValue;
        }

        public string Value
        {
            // Any stored value that is not a string reads back as null.
            get { return VExciseNumberEdit.GetValue(base.GetValue(ValueProperty)); }
            set { base.SetValue(ValueProperty, value); }
        }

        private void VExciseNumberEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateToSource();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is swallowed at key level so it cannot enter the text.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Only the first character of the input is tested. With text "12345", typing "6" is
            // accepted, typing "a" is rejected, and any digit is rejected once nine characters are
            // present.
            if (!string.IsNullOrEmpty(e.Text) && System.Char.IsDigit(e.Text[0]))
            {
                if ((this.Text == null ? "" : this.Text).Length >= this.MaxLength)
                    e.Handled = true;
            }
            else
                e.Handled = true;

            if (!e.Handled)
                base.OnTextInput(e);
        }

        /// <summary>
        /// For example, "123" gives "123", null gives null, and a non-string such as 5 gives null,
        /// or "" when allowNullInput is false.
        /// </summary>
        public static string GetValue(object obj, bool allowNullInput = true)
        {
            if (obj == null)
                return null;
            if (obj.GetType() == typeof(string))
                return (string)obj;
            return allowNullInput ? null : string.Empty;
        }

        private void UpdateToSource()
        {
            BindingExpression expression = this.GetBindingExpression(ValueProperty);
            // A local SetValue would replace a one-way binding, so nothing is written back in that
            // case.
            if (expression != null && expression.ParentBinding != null && expression.ParentBinding.Mode == BindingMode.OneWay)
                return;
            string valueText = VExciseNumberEdit.GetValue(this.Text, this.AllowNullInput);
            base.SetValue(VExciseNumberEdit.ValueProperty, valueText);
        }
    }
}
