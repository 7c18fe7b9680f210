// Stand-in for Microsoft.Xaml.Behaviors (not served here): a behavior attached to one element.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(DependencyObject element)
        {
            // Unlike the library, a second Attach isn't refused; it replaces the element.
            AssociatedObject = (T)element;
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
}
