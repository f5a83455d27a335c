/*
 * Adds two behaviours to a date editor. An empty box becomes null or DateTime.MinValue when focus
 * is lost. Separator keys other than the culture's own date separator are swallowed and replaced
 * by a simulated Right arrow press, so the caret moves on instead of the character being typed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace DALRETRO.CommonControls
{
    public class VDateEdit : DateEdit
    {
        #region Constructor

        public VDateEdit()
            : base()
        {
            // DateTime.MinValue is treated as the editor's null value, which matches what
            // LostFocus stores when null input is not allowed.
            NullValue = DateTime.MinValue;
            LostFocus += DateEditor_LostFocus;
        }
        #endregion Constructor

        #region Private methods

        private void DateEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Text == "" || Text == null)
            {
                // An empty box follows AllowNullInput: null when it is allowed, and
                // DateTime.MinValue otherwise.
                if (AllowNullInput) EditValue = null;
                else EditValue = DateTime.MinValue;
            }
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            // The current culture's own separator is passed through unchanged. For example, with
            // the separator ".", typing "." is entered, while "," or "-" becomes a Right key
            // press.
            if (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator == e.Text)
            {
                return;
            }

            if ((e.Text == ",") ||
                (e.Text == ".") ||
                (e.Text == "/") ||
                (e.Text == ":") ||
                (e.Text == "-"))
            {
                // Marking the input handled stops the separator from being inserted as text.
                e.Handled = true;
                //Переход на клавишу Right
                SendKey(System.Windows.Input.Key.Right);
            }
        }
        #endregion Private methods

        #region
        /// <summary>
        /// Передает имитацию нажатия переданной кнопки
        /// </summary>
        /// <param name="key">Имитируемая кнопка</param>
        private void SendKey(System.Windows.Input.Key key)
        {
            // Создается событие KeyDown 
            System.Windows.Input.KeyEventArgs earg = new KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice, System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource, 0, key);
            // The key event is raised as PreviewKeyDown with timestamp 0 from the primary
            // keyboard's active source, so it travels the normal keyboard route like a real key
            // press.
            earg.RoutedEvent = System.Windows.Input.Keyboard.PreviewKeyDownEvent;
            // Это событие передается на обработку менеджеру ввода
            if (System.Windows.Input.InputManager.Current != null)
            {
                System.Windows.Input.InputManager.Current.ProcessInput(earg);
            }
        }
        #endregion
    }
}
