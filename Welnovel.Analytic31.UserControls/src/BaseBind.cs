/*
 * Base for the small binder objects: subclasses implement Bind to attach to a source and call
 * CallChanged to raise Changed with a value and a name. Subscribe attaches this object as a weak
 * PropertyChanged listener, and ReceiveWeakEvent relays those notifications through
 * BindPropertyChanged.
 */
using System;
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls
{
    public abstract class BaseBind : BasePropertyChangedDependency, System.Windows.IWeakEventListener
    {
        public abstract void Bind(object source);

        protected void CallChanged(object obj, string name)
        {
            var handler = Changed;
            if (handler != null)
                handler(obj, name);
        }

        public event Action<Object, string> Changed;

        public event PropertyChangedEventHandler BindPropertyChanged;

        protected void OnBindPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
                return;
            var handler = BindPropertyChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void Subscribe(INotifyPropertyChanged obj)
        {
            if (obj == null)
                return;
            // Removing before adding keeps repeated calls on the same object from registering
            // twice, and the empty property name listens to every property.
            System.ComponentModel.PropertyChangedEventManager.RemoveListener(obj, this, string.Empty);
            System.ComponentModel.PropertyChangedEventManager.AddListener(obj, this, string.Empty);
        }

        public virtual bool ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
        {
            // An event that is not PropertyChangedEventArgs arrives as null and is dropped by
            // OnBindPropertyChanged.
            OnBindPropertyChanged(sender, e as PropertyChangedEventArgs);
            return true;
        }
    }
}
