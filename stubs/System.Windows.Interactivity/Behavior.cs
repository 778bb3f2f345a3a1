// Stand-in for System.Windows.Interactivity's Behavior and Behavior<T> (Blend SDK, not served):
// a behaviour is attached to one element, which it sees as AssociatedObject between OnAttached
// and OnDetaching.
using System;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Base of the behaviours: holds the element the behaviour is attached to.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type m_AssociatedType;
        private DependencyObject m_AssociatedObject;

        internal Behavior(Type associatedType)
        {
            m_AssociatedType = associatedType;
        }

        protected DependencyObject AssociatedObjectBase
        {
            get { return m_AssociatedObject; }
        }

        /// <summary>
        /// Attaches the behaviour to an element of its associated type, then calls OnAttached. A
        /// behaviour is attached to one element at a time.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == m_AssociatedObject)
                return;
            if (m_AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another element.");
            if (dependencyObject != null && !m_AssociatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException("The behavior cannot be attached to a " + dependencyObject.GetType().Name + ".");

            m_AssociatedObject = dependencyObject;
            OnAttached();
        }

        /// <summary>
        /// Calls OnDetaching while the element is still known, then forgets it.
        /// </summary>
        public void Detach()
        {
            OnDetaching();
            m_AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// A behaviour for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected T AssociatedObject
        {
            get { return (T)AssociatedObjectBase; }
        }
    }
}
