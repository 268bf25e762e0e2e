// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, which no registry here serves.
// Only Behavior<T>: it holds the element it is attached to and calls OnAttached/OnDetaching.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached.");
            }
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }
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
