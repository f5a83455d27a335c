/*
 * Behavior that replaces the application-wide Mouse.OverrideCursor with NewCursor while the
 * pointer is over the attached element, and restores the earlier override when the pointer leaves.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace DALRETRO.Controls.Behaviors
{
    public class OverrideCursorBehavior : Behavior<UIElement>
    {
        public Cursor NewCursor { get; set; }

        private Cursor _previousCursor;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseEnter += OnMouseEnter;
            this.AssociatedObject.MouseLeave += OnMouseLeave;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.MouseEnter -= OnMouseEnter;
            this.AssociatedObject.MouseLeave -= OnMouseLeave;
        }

        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Saving the earlier override lets nested elements that both use this behavior hand
            // the cursor back in order. A null NewCursor clears the override while the pointer is
            // inside.
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = NewCursor;
        }

        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = _previousCursor;
        }

    }
}
