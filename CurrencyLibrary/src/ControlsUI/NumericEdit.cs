/*
 * A text box for a nullable decimal exposed as the bindable EditValue property. Typed input is
 * filtered to digits, a leading minus and a single decimal separator, with a limit on the number
 * of decimals. While focused, the box shows the raw value. With the default trigger, leaving the
 * box parses the text into EditValue and shows it again formatted. Changes to EditValue that come
 * from a binding arrive through DataSourceChanged, which rewrites the text in the same way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using System.ComponentModel;

namespace CurrencyLibrary.ControlsUI
{
    public class NumericEdit : TextBox
    {
        /// <summary>
        /// Registered in the static constructor as a nullable decimal that binds two-way by
        /// default. Its default update trigger is LostFocus and its change callback is
        /// DataSourceChanged.
        /// </summary>
        public static readonly DependencyProperty EditValueProperty;

        static NumericEdit()
        {
            var propMetadata = new FrameworkPropertyMetadata(DataSourceChanged);
            propMetadata.DefaultUpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            propMetadata.BindsTwoWayByDefault = true;

            EditValueProperty = DependencyProperty.Register("EditValue", typeof(Decimal?), typeof(NumericEdit), propMetadata);
        }

        /// <summary>
        /// Reads the trigger from this property's metadata, not from any actual binding. Unless a
        /// derived type overrides the metadata, it returns LostFocus and TextChanged never pushes
        /// values.
        /// </summary>
        private UpdateSourceTrigger GetUpdateSourceTrigger()
        {
            var fmp = EditValueProperty.GetMetadata(this) as FrameworkPropertyMetadata;
            return fmp.DefaultUpdateSourceTrigger;
        }

        /// <summary>
        /// While the box has keyboard focus, the raw value is shown so the user edits plain digits.
        /// Otherwise the text from GetFormatedText is shown.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NumericEdit ne = (NumericEdit)sender;
            if (Keyboard.FocusedElement == ne)
            {
                if (e.NewValue == null) ne.Text = null;
                else ne.Text = ((decimal)e.NewValue).ToString();
            }
            else ne.Text = ne.GetFormatedText();
        }

        public Decimal? EditValue
        {
            get { return (Decimal?)GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        /// <summary>
        /// Limits the digits typed after the separator, enforced in OnTextInput. It does not round
        /// values set through EditValue.
        /// </summary>
        int fMaxDecimalCount = 2;
        bool fIsDecimal = true;

        public NumericEdit()
        {
            this.MaxLength = 24;
            DataObject.AddPastingHandler(this, OnPaste);
            this.LostFocus += new RoutedEventHandler(NumericEdit_LostFocus);
            this.TextChanged += new TextChangedEventHandler(NumericEdit_TextChanged);
        }

        private void NumericEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (GetUpdateSourceTrigger() == UpdateSourceTrigger.PropertyChanged)
                UpdateToSource();
        }

        private void NumericEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            // Commits the text first, then reformats from the committed value. With the default
            // trigger, unparsable text therefore ends as an empty box.
            if (GetUpdateSourceTrigger() == UpdateSourceTrigger.LostFocus) UpdateToSource();
            if (EditValue != null)
            {
                this.Text = GetFormatedText();
            }
            else this.Text = null;
            
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Pasting clears the box; pasted text that is not a number is not inserted.
            this.Text = "";
            decimal parsed;
            // Data with no string form gives null, which TryParse rejects, so the paste is
            // cancelled. Parsing uses the current culture.
            if (!decimal.TryParse(e.DataObject.GetData(typeof(string)) as string, out parsed)) e.CancelCommand();
        }

        public int MaxDecimalCount
        {
            get { return fMaxDecimalCount; }
            set
            {
                fMaxDecimalCount = value;
            }
        }

        public bool IsDecimal
        {
            get { return fIsDecimal; }
            set
            {
                fIsDecimal = value;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is swallowed here, and all other keys are left to the TextBox.
            if (e.Key == Key.Space) e.Handled = true;
        }

        /// <summary>
        /// Filters each piece of typed text. Digits, one minus sign and one decimal separator can
        /// pass; anything else is marked handled and never reaches the TextBox.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            var nfi = CultureInfo.CurrentCulture.NumberFormat;
            string ds = nfi.NumberDecimalSeparator,
                   gs = nfi.NumberGroupSeparator,
                   ns = nfi.NegativeSign,
                   s = e.Text;

            if (e.Text.Length > 0 && Char.IsDigit(e.Text[0]))
            {
                string t = Text;
                int i = t.IndexOf(ds);

                // Falls back to '.' and then ',' so a separator from another culture still counts.
                if(i == -1) i = t.IndexOf('.');
                if(i == -1) i = t.IndexOf(',');

                // Example: with MaxDecimalCount 2 and text "12.34", i = 2 and the length 5 is at
                // least 2 + 1 + 2, so a digit typed after the separator is refused while one typed
                // before it is accepted.
                if (i > -1 && t.Length >= i + 1 + this.MaxDecimalCount && CaretIndex > i)
                    e.Handled = true;
            }
            else if (s.Equals("-"))
            {
                // A minus is accepted only into an empty box or over a selection of all its text,
                // so it can only become the first character.
                if (Text != null && Text.Length > 0 && Text != SelectedText)
                    e.Handled = true;
            }
            else if (s.Equals(ds) || s.Equals(".") || s.Equals(","))
            {
                if (!s.Equals(ds))
                {
                    // A '.' or ',' that is not the culture's separator is re-raised as the
                    // culture's separator through the input manager, which brings it back through
                    // this method; the original keystroke is dropped.
                    var args = new TextCompositionEventArgs(e.Device, new TextComposition(InputManager.Current,
                        Keyboard.FocusedElement, ds));
                    args.RoutedEvent = TextInputEvent;
                    InputManager.Current.ProcessInput(args);
                    e.Handled = true;
                }

                if (!this.IsDecimal)
                    e.Handled = true;
                else
                {
                    string t = Text;
                    int i = t.IndexOf(ds);

                    if (i == -1) i = t.IndexOf('.');
                    if (i == -1) i = t.IndexOf(',');

                    // Only one separator is allowed in the text.
                    if (i > -1) e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }

            if (!e.Handled)
                base.OnTextInput(e);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Null shows as an empty box on focus; the text is selected so typing starts fresh.
            if (EditValue != null) this.Text = EditValue.Value.ToString();
            else this.Text = null;
            base.OnGotFocus(e);
            this.SelectAll();
        }

        string formatValue = null;
        /// <summary>
        /// Composite format applied by GetFormatedText, for example "N2". Changing it does not
        /// refresh the text until the value changes or focus is lost.
        /// </summary>
        public string FormatValue
        {
            get { return formatValue; }
            set
            {
                if (formatValue == value) return;
                formatValue = value;
            }
        }

        /// <summary>
        /// Without FormatValue, the number of decimals comes from the value's own text. Example:
        /// 1234.50 prints as "1234.50"; the separator at index 4 leaves 2 digits, so format N2
        /// gives "1,234.50" in a culture that groups with ','. A whole number such as 1234 uses N0.
        /// </summary>
        protected string GetFormatedText()
        {
            if (EditValue != null)
            {
                if (formatValue == null)
                {
                    var nfi = CultureInfo.CurrentCulture.NumberFormat;
                    string ds = nfi.NumberDecimalSeparator;

                    string t = EditValue.Value.ToString();

                    int i = t.IndexOf(ds);

                    if (i == -1) i = t.IndexOf('.');
                    if (i == -1) i = t.IndexOf(',');

                    if (i == -1) return EditValue.Value.ToString("N0");

                    return EditValue.Value.ToString("N" + (t.Length - i - 1).ToString());
                }

                return string.Format("{0:" + formatValue + "}", this.EditValue.Value);
            }

            return null;
        }

        private void UpdateToSource()
        {
            // A OneWay binding must not receive values, so the method returns before touching
            // EditValue.
            var expression = this.GetBindingExpression(NumericEdit.EditValueProperty);

            if (expression != null)
            {
                if (expression.ParentBinding != null)
                    if (expression.ParentBinding.Mode == BindingMode.OneWay) return;
            }
            
            // Text that is blank, only a separator or otherwise not a number becomes null instead
            // of failing the conversion.
            if (string.IsNullOrEmpty(Text) || Text.Trim() == "" || Text.Trim() == "." || Text.Trim() == ",")
            {
                this.SetValue(NumericEdit.EditValueProperty, null);
            }
            else
            {
                decimal parsed;
                // Setting EditValue runs DataSourceChanged, which rewrites Text to suit the
                // current focus state.
                if (decimal.TryParse(Text, out parsed)) this.SetValue(NumericEdit.EditValueProperty, parsed);
                else this.SetValue(NumericEdit.EditValueProperty, null);
            }
        }
    }
}
