/*
 * Disables its content and shows the wait cursor while IsBusyIndicatorHidden is false. The default
 * value true leaves the content enabled with the normal cursor. The change callback sets IsEnabled
 * and Cursor on each change of the property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALRETRO.Controls
{
    /// <summary>
    /// Оболочка элемента на время долгой операции: пока индикатор занятости не скрыт, содержимое
    /// недоступно и показывается курсор ожидания.
    /// </summary>
    public class BusyDecorator : Decorator
    {
        public static readonly DependencyProperty IsBusyIndicatorHiddenProperty =
            DependencyProperty.Register(nameof(IsBusyIndicatorHidden), typeof(bool), typeof(BusyDecorator),
                new PropertyMetadata(true, OnIsBusyIndicatorHiddenChanged));

        public bool IsBusyIndicatorHidden
        {
            get => (bool)GetValue(IsBusyIndicatorHiddenProperty);
            set => SetValue(IsBusyIndicatorHiddenProperty, value);
        }

        private static void OnIsBusyIndicatorHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var decorator = (BusyDecorator)d;
            // The property says whether the indicator is hidden, so busy is its negation: false
            // means busy. A null Cursor clears the local cursor set for the busy state.
            var isBusy = !(bool)e.NewValue;
            decorator.IsEnabled = !isBusy;
            decorator.Cursor = isBusy ? Cursors.Wait : null;
        }
    }
}
