// Stand-in for System.Windows.Interactivity's Behavior and Behavior<T> (written from DALRETRO's behaviors).
// A behavior holds the element it is attached to and tells its subclass when that changes.
namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        /// <summary>The element the behavior is attached to, or null.</summary>
        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
