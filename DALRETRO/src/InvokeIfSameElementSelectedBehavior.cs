/*
 * Behavior for a combo box editor that runs a bound Command when the user chooses an item,
 * including re-choosing the item already shown. EditValueChanged alone would not report a re-pick.
 * While the popup is open, value changes are ignored, and when it closes the command runs with the
 * current EditValue. Changes made while the popup is closed run it at once with the new value.
 * Event handlers are added only after the editor has loaded and are removed on detach.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using System.Windows.Interactivity;

namespace DALRETRO
{
    public class InvokeIfSameElementSelectedBehavior : Behavior<ComboBoxEdit>
    {
        /// <summary>
        /// Dependency property so Command can be bound. It defaults to null, and a null Command
        /// makes InvokeChangeCommand do nothing.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeIfSameElementSelectedBehavior), new PropertyMetadata(null));
        /// <summary>
        /// True between PopupOpening and PopupClosed, so a pick through the popup runs the command
        /// once, at close, rather than on each change.
        /// </summary>
        private bool _isDropDownOpen;

        public ICommand Command
        {
            get => (ICommand)GetValue(InvokeIfSameElementSelectedBehavior.CommandProperty);
            set => SetValue(InvokeIfSameElementSelectedBehavior.CommandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // If the editor is not loaded yet, hooking waits for Loaded. The Loaded handler
            // removes itself, so a later reload does not add the handlers a second time.
            if (AssociatedObject.IsLoaded)
                AttachEvents();
            else
                AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            AttachEvents();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removing handlers that were never added has no effect, so detaching before the
            // editor loads does not throw.
            DetachEvents();
        }

        private void AttachEvents()
        {
            AssociatedObject.EditValueChanged += AssociatedObjectOnEditValueChanged;
            AssociatedObject.PopupOpening += AssociatedObjectOnPopupOpening;
            AssociatedObject.PopupClosed += AssociatedObjectOnPopupClosed;
        }

        private void DetachEvents()
        {
            AssociatedObject.EditValueChanged -= AssociatedObjectOnEditValueChanged;
            AssociatedObject.PopupOpening -= AssociatedObjectOnPopupOpening;
            AssociatedObject.PopupClosed -= AssociatedObjectOnPopupClosed;
        }

        private void AssociatedObjectOnPopupOpening(object sender, OpenPopupEventArgs e)
        {
            _isDropDownOpen = true;
        }

        private void AssociatedObjectOnPopupClosed(object sender, ClosePopupEventArgs e)
        {
            _isDropDownOpen = false;
            // Closing the popup runs the command whether the value changed while it was open or
            // not, so a re-pick of the current item, or closing without picking, runs it too.
            InvokeChangeCommand(AssociatedObject.EditValue);
        }

        private void AssociatedObjectOnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (_isDropDownOpen) return;
            InvokeChangeCommand(e.NewValue);
        }

        private void InvokeChangeCommand(object item)
        {
            // Runs only when the command exists, allows the item and the mouse is over the editor.
            // A value set by code while the pointer is elsewhere therefore does not run it.
            if (Command?.CanExecute(item) != true || !AssociatedObject.IsMouseOver) return;
            Command.Execute(item);
        }
    }
}
