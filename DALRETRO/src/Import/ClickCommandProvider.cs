/*
 * Defines an attached dependency property that stores an ICommand on any DependencyObject,
 * together with the static Get and Set accessors that WPF uses when the property is set from XAML.
 */
using System.Windows;
using System.Windows.Input;

namespace DALRETRO.Import
{
    class ClickCommandProvider
    {
        public static ICommand GetCustomButtonClickCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(CustomButtonClickCommandProperty);
        }

        public static void SetCustomButtonClickCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(CustomButtonClickCommandProperty, value);
        }

        /// <summary>
        /// Registered as attached with a null default, so GetCustomButtonClickCommand returns null
        /// for elements where it was never set.
        /// </summary>
        public static readonly DependencyProperty CustomButtonClickCommandProperty =
            DependencyProperty.RegisterAttached("CustomButtonClickCommand", typeof(ICommand), typeof(ClickCommandProvider), new UIPropertyMetadata(null));
    }
}
