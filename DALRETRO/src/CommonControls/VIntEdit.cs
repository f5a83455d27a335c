/*
 * Text editor for a nullable whole number that filters keystrokes as they are typed and turns the
 * text into a value only when focus leaves. OnPreviewTextInput lets through digits and a leading
 * minus and refuses everything else, including the decimal separator. On LostFocus, UpdateToSource
 * parses Text with GetIntValue and writes NumericValue, and the property-changed callback then
 * rewrites Text. While the editor holds keyboard focus the callback shows the plain digits;
 * otherwise it shows the grouped form from GetFormatedText, so one value reads "1234" while
 * editing and "1,234" in an en-US culture afterwards.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Числовой редактор (целые числа)
    /// </summary>
    public class VIntEdit : TextEdit
    {
        /// <summary>
        /// Максимальное количество после запятой
        /// </summary>
        private int maxDecimalCount = 2;
        /// <summary>
        /// Регистрация свойства зависимости
        /// </summary>
        public static readonly DependencyProperty NumericValueProperty =
            DependencyProperty.Register("NumericValue", typeof(Nullable<int>), typeof(VIntEdit), new FrameworkPropertyMetadata(NumericValuePropertyChanged)
            {
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                BindsTwoWayByDefault = true
            });
        /// <summary>
        /// Создание редактора данных
        /// </summary>
        public VIntEdit()
        {
            // Caps the typed text at 24 characters; values beyond the int range are still refused
            // later by the parse in GetIntValue.
            MaxLength = 24;
            // Leaving the editor is the only point where typed text becomes NumericValue, in line
            // with the LostFocus default update trigger registered for the property.
            LostFocus += VNumericEdit_LostFocus;
            GotFocus += VNumericEdit_GotFocus;

            //Выравнивание содержимого по правому краю
            HorizontalContentAlignment = HorizontalAlignment.Right;
        }

        /// <summary>
        /// Private and never reassigned, so the separator branch of OnPreviewTextInput always
        /// refuses '.', ',' and the culture separator in this editor.
        /// </summary>
        private bool isDecimal = false;

        /// <summary>
        /// Вызов при изменении свойства зависимости
        /// </summary>
        /// <param name="sender">Объект</param>
        /// <param name="e">Аргументы</param>
        private static void NumericValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VIntEdit owner = (VIntEdit)sender;
            // The focus test picks between raw digits for editing and the grouped display form; a
            // null value gives null Text on both paths.
            if (Keyboard.FocusedElement == owner)
            {
                // int.ToString uses the current culture, so a negative value shows that culture's
                // minus sign, e.g. -1234 gives "-1234".
                owner.Text = e.NewValue == null ? null : ((Nullable<int>)e.NewValue).Value.ToString();
            }
            else
                owner.Text = owner.GetFormatedText();
        }

        /// <summary>
        /// Значение
        /// </summary>
        public Nullable<int> NumericValue
        {
            get
            {
                return (Nullable<int>)GetValue(NumericValueProperty);
            }
            set
            {
                SetValue(NumericValueProperty, value);
            }
        }

        /// <summary>
        /// Максимальное количество после запятой
        /// </summary>
        public int MaxDecimalCount { get => maxDecimalCount; set => maxDecimalCount = value; }

        /// <summary>
		/// Событие при получении фокуса
		/// </summary>
		private void VNumericEdit_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Событие при потере фокуса
        /// </summary>
        private void VNumericEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateToSource();
        }

        /// <summary>
        /// Обработчик нажатия кнопки
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is marked handled at key-down so it never reaches the text.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ввод текста
        /// </summary>
        /// <param name="e">Аргументы</param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            //Получение данных для текущей культуры
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;

            //Десятичный разделитель
            string decsep = format.NumberDecimalSeparator;

            //Разделитель групп разрядов
            string groepsep = format.NumberGroupSeparator;

            //Десятичный знак минус
            string decimus = format.NegativeSign;

            string nextText = e.Text;
            // Only the first character of the composition is checked; a digit is refused only when
            // the fractional part is already full and the caret sits after the separator.
            if (!string.IsNullOrEmpty(nextText) && char.IsDigit(nextText[0]))
            {
                string text = Text == null ? "" : Text;
                //Выделение после текстового разделителя цифр
                int pivot = text.IndexOf(decsep);
                // Falling back to '.' and then ',' means text holding either separator counts,
                // whatever the culture uses.
                if (pivot == -1)
                    pivot = text.IndexOf('.');
                if (pivot == -1)
                    pivot = text.IndexOf(',');

                // Example with MaxDecimalCount 2: "12.34" gives pivot 2 and length 5 ≥ 2 + 1 + 2,
                // so a digit typed with the caret at 5 is refused, while the caret at 1 still lets
                // the integer part grow.
                if ((pivot > -1)
                    && text.Length >= pivot + 1 + MaxDecimalCount
                    && CaretIndex > pivot)
                {
                    e.Handled = true;
                }
            }
            else if (nextText.Equals("-"))
            {
                //Если поле имеет значение, но запрещен минус, или другое значение и минус уже есть, то выход
                if (Text != null && Text.Length != 0 && Text != SelectedText)
                {
                    // A minus is accepted only into an empty field or over a selection covering
                    // the whole text, so it can only end up as the first character.
                    e.Handled = true;
                }
            }
            else if (nextText.Equals(decsep) || nextText.Equals(".") || nextText.Equals(","))
            {
                if (!this.isDecimal)
                    e.Handled = true;
                else
                {
                    string data = Text;
                    //Выделение текстовой запятой
                    int pivot = data.IndexOf(decsep);
                    if (pivot == -1)
                        pivot = data.IndexOf('.');
                    if (pivot == -1)
                        pivot = data.IndexOf(',');

                    if (pivot > -1)
                    {
                        e.Handled = true;
                    }
                    else if (!nextText.Equals(decsep))
                    {
                        TextCompositionEventArgs args = new TextCompositionEventArgs(e.Device, new TextComposition(InputManager.Current, Keyboard.FocusedElement, decsep));
                        args.RoutedEvent = TextInputEvent;
                        InputManager.Current.ProcessInput(args);
                        e.Handled = true;
                    }
                }
            }
            else
            {
                // Letters, punctuation and every other character are refused.
                e.Handled = true;
            }

            if (!e.Handled)
            {
                // Input that passed the checks is handed straight to the base TextInput handling,
                // which inserts it.
                base.OnTextInput(e);
            }
        }

        /// <summary>
        /// Отформатированное значение поля
        /// </summary>
        protected string GetFormatedText()
        {
            // The int widens to decimal without loss so the shared static formatter can be used.
            return GetFormatedText(this.NumericValue == null ? (decimal?)null : this.NumericValue.Value);
        }

        /// <summary>
        /// Получение отформатированного значения
        /// </summary>
        public static string GetFormatedText(decimal? value)
        {
            if (value != null)
            {
                //Десятичный разделитель
                string decsep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                // decimal.ToString keeps the scale: 1234.50m gives "1234.50", pivot 4, 7 - 4 - 1 =
                // 2 digits, format "N2" and "1,234.50" in en-US; 1234567 has no separator and
                // becomes "1,234,567" through "N0".
                string text = value.Value.ToString();
                //Выделение после текстового разделителя цифр
                int pivot = text.IndexOf(decsep);
                if (pivot == -1)
                    pivot = text.IndexOf('.');
                if (pivot == -1)
                    pivot = text.IndexOf(',');

                if (pivot == -1)
                    return value.Value.ToString("N0");
                else
                    return value.Value.ToString("N" + (text.Length - pivot - 1).ToString());
            }
            else
                return null;
        }


        /// <summary>
        /// Получение целочисленного значения
        /// </summary>
        /// <param name="obj">Исходный объект</param>
        /// <param name="allowNullInput">Признак допустимости пустого поля</param>
        /// <returns>Результат</returns>
        public static int? GetIntValue(object obj, bool allowNullInput = true)
        {
            if (obj == null)
                return null;

            // Boxed int values, and int? values with a value, which box as plain int, are returned
            // unchanged.
            if (obj.GetType() == typeof(Nullable<int>) || obj.GetType() == typeof(int))
                return (int?)obj;

            if (obj.GetType() == typeof(string))
            {
                string res = (string)obj;
                // Blank text, whitespace only, or a lone '.' or ',' counts as empty: null when
                // allowNullInput is true, otherwise 0.
                if (string.IsNullOrEmpty(res) || res.Trim() == "" || res.Trim() == "." || res.Trim() == ",")
                {
                    if (allowNullInput)
                        return null;
                    else
                        return 0;
                }
                try
                {
                    // Group separators are stripped before parsing with the culture's number
                    // format, so "1,234" in en-US becomes 1234.
                    return Convert.ToInt32(((string)res).Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, ""), CultureInfo.CurrentCulture.NumberFormat);
                }
                catch
                {
                    // Text that still fails, such as "12.5" or "3000000000" beyond the int range,
                    // gives null instead of an exception.
                    return null;
                }
            }
            // Any other type, including decimal or long, gives null.
            return null;
        }

        /// <summary>
        /// Обновить значение
        /// </summary>
        private void UpdateToSource()
        {
            BindingExpression be = GetBindingExpression(NumericValueProperty);
            // A OneWay binding is left alone, because SetValue would replace it with a local
            // value.
            if (be != null && be.ParentBinding != null && be.ParentBinding.Mode == BindingMode.OneWay)
                return;

            // If the parsed value equals the current one, no change callback fires and Text keeps
            // its typed form; a failed parse writes null, which clears Text whenever the previous
            // value was not null.
            int? val = GetIntValue(this.Text, AllowNullInput);
            SetValue(NumericValueProperty, val);
        }
    }
}
