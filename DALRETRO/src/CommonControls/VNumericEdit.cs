using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Числовой редактор
    /// </summary>
    public class VNumericEdit : TextEdit
    {
        /// <summary>
        /// Максимальное количество после запятой
        /// </summary>
        private int maxDecimalCount = 2;
        private bool isDecimal = true;

        /// <summary>
        /// Регистрация свойства зависимости
        /// </summary>
        public static readonly DependencyProperty NumericValueProperty =
            DependencyProperty.Register("NumericValue", typeof(Nullable<decimal>), typeof(VNumericEdit), new FrameworkPropertyMetadata(NumericValuePropertyChanged)
            {
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// Создание редактора данных
        /// </summary>
        public VNumericEdit()
        {
            MaxLength = 24;
            LostFocus += VNumericEdit_LostFocus;
            GotFocus += VNumericEdit_GotFocus;

            //Выравнивание содержимого по правому краю
            HorizontalContentAlignment = HorizontalAlignment.Right;
        }

        /// <summary>
        /// Вызов при изменении свойства зависимости
        /// </summary>
        /// <param name="sender">Объект</param>
        /// <param name="e">Аргументы</param>
        private static void NumericValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VNumericEdit owner = (VNumericEdit)sender;
            // The plain ToString form is always shown here, whether or not the editor has focus,
            // so GetFormatedText is not used for display.
            owner.Text = e.NewValue == null ? null : ((Nullable<decimal>)e.NewValue).Value.ToString();
        }

        /// <summary>
        /// Значение
        /// </summary>
        public Nullable<decimal> NumericValue
        {
            get
            {
                return (Nullable<decimal>)GetValue(NumericValueProperty);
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
        /// Признак того, что значение десятичное
        /// </summary>
        public bool IsDecimal { get => isDecimal; set => isDecimal = value; }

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
            // The length guard protects against an empty composition before the first character is
            // read.
            if (e.Text.Length > 0 && char.IsDigit(e.Text[0]))
            {
                string text = Text == null ? "" : Text;
                //Выделение после текстового разделителя цифр
                int pivot = text.IndexOf(decsep);
                if (pivot == -1)
                    pivot = text.IndexOf('.');
                if (pivot == -1)
                    pivot = text.IndexOf(',');

                if ((pivot > -1)
                    && text.Length >= pivot + 1 + MaxDecimalCount
                    && CaretIndex > pivot)
                {
                    e.Handled = true;
                }
                // When there is no separator, the integer part is limited so that a separator and
                // MaxDecimalCount digits still fit within MaxLength. With 24 and 2, a digit is
                // refused once the text is longer than 20 characters.
                if (pivot == -1
                    && text.Length > this.MaxLength - maxDecimalCount - 2)
                {
                    e.Handled = true;
                }
            }
            else if (nextText.Equals("-"))
            {
                //Если поле имеет значение, но запрещен минус, или другое значение и минус уже есть, то выход
                if (Text != null && Text.Length != 0 && Text != SelectedText)
                {
                    e.Handled = true;
                }
            }
            else if (nextText.Equals(decsep) || nextText.Equals(".") || nextText.Equals(","))
            {
                if (!this.IsDecimal)
                    e.Handled = true;
                else
                {
                    string data = Text == null ? "" : Text;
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
                    else
                    {
                        // The culture separator is injected even when the user typed it, and the
                        // original keystroke is then swallowed.
                        TextCompositionEventArgs args = new TextCompositionEventArgs(e.Device, new TextComposition(InputManager.Current, Keyboard.FocusedElement, decsep));
                        args.RoutedEvent = TextInputEvent;
                        InputManager.Current.ProcessInput(args);
                        // After the insertion, any fractional part longer than MaxDecimalCount is
                        // cut off. For example, with 2 allowed, "1|234" with the separator
                        // inserted at the caret becomes "1.234" and is cut to "1.23".
                        var idecimals = this.Text.Split(decsep[0]);
                        if (idecimals.Count() == 2 && idecimals[1].Length > MaxDecimalCount)
                        {
                            this.Text = this.Text.Substring(0, idecimals[0].Length + MaxDecimalCount + 1);
                        }
                        e.Handled = true;
                    }
                }
            }
            else
            {
                e.Handled = true;
            }

            if (!e.Handled)
            {
                base.OnTextInput(e);
            }
        }

        /// <summary>
        /// Отформатированное значение поля
        /// </summary>
        protected string GetFormatedText()
        {
            return GetFormatedText(this.NumericValue);            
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
        /// Получение десятичного значения
        /// </summary>
        /// <param name="obj">Исходный объект</param>
        /// <param name="allowNullInput">Признак допустимости пустого поля</param>
        /// <returns>Результат</returns>
        public static decimal? GetDecimalValue(object obj, bool allowNullInput = true)
        {
            decimal? result = null;

            if (obj == null)
                return null;

            // A boxed decimal arrives here with the same runtime type as decimal?, so both checks
            // let it pass through unchanged.
            if (obj.GetType() == typeof(Nullable<decimal>) || obj.GetType() == typeof(decimal))
                return (decimal?)obj;

            if (obj.GetType() == typeof(string))
            {
                string res = (string)obj;
                if (string.IsNullOrEmpty(res) || res.Trim() == "" || res.Trim() == "." || res.Trim() == ",")
                {
                    if (allowNullInput)
                        return null;
                    else
                        return 0M;
                }
                try
                {
                    // Parsing uses the current culture. Text that is not a valid number gives null
                    // rather than an exception, so bad input clears the value when focus is lost.
                    result = Convert.ToDecimal(res);
                }
                catch
                {
                    result = null;
                }
            }
            else
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Обновить значение
        /// </summary>
        private void UpdateToSource()
        {
            // A OneWay binding means this editor only displays the value, so the typed text is not
            // pushed back to the source.
            BindingExpression be = GetBindingExpression(NumericValueProperty);
            if (be != null && be.ParentBinding != null && be.ParentBinding.Mode == BindingMode.OneWay)
                return;

            decimal? val = GetDecimalValue(this.Text, this.AllowNullInput);
            SetValue(NumericValueProperty, val);
        }
    }
}
