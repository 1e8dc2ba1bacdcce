/*
 * Lets an Extras collection be viewed as plain read-only properties, and gives typed access to a
 * single Extra. ExtraTypeDescriptionProvider returns an ExtraTypeDescriptor built over a
 * name-to-type dictionary. That descriptor turns each entry into an ExtraPropertyDescriptor, whose
 * value is looked up by name in the component's IExtras.Extras. ExtraPresenter supplies that
 * IExtras for a bare collection. ExtraWrapper binds to one Extra in a collection, adding it there
 * if missing, and re-raises its Value changes as its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Welnovel.Chromatogram.Model
{
    class ExtraPropertyDescriptor : PropertyDescriptor
    {
        private readonly Type _type;

        public override bool CanResetValue(object component)
        {
            return (false);
        }
        public override void ResetValue(object component)
        {
        }
        /// <summary>
        /// Writes are ignored, in line with IsReadOnly; values change only through the underlying
        /// Extra.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }
        public override bool ShouldSerializeValue(object component)
        {
            return (false);
        }
        public override bool IsReadOnly
        {
            get { return (true); }
        }
        public override Type ComponentType
        {
            get { return (typeof(IExtras)); }
        }
        public override Type PropertyType
        {
            get { return (_type); }
        }
        public override object GetValue(object component)
        {
            // A component that is not IExtras, or a name missing from its collection, yields null.
            var extras = component as IExtras;
            if (extras == null)
            {
                return (null);
            }
            return (extras.Extras.Value(Name));
        }

        public ExtraPropertyDescriptor(KeyValuePair<string, Type> property)
            : base(property.Key, null)
        {
            _type = property.Value;
        }
    }

    class ExtraTypeDescriptor : CustomTypeDescriptor
    {
        private readonly System.Collections.Generic.IDictionary<string, Type> _properties;

        public override PropertyDescriptorCollection GetProperties()
        {
            return (GetProperties(null));
        }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, and every call builds a new read-only collection
            // from the dictionary's current entries.
            return (new PropertyDescriptorCollection((from item in _properties select new ExtraPropertyDescriptor(item)).Cast<PropertyDescriptor>().ToArray(), true));
        }

        public ExtraTypeDescriptor(System.Collections.Generic.IDictionary<string, Type> properties)
        {
            _properties = properties;
        }
    }

    class ExtraTypeDescriptionProvider : TypeDescriptionProvider
    {
        private readonly System.Collections.Generic.IDictionary<string, Type> _properties;

        public override ICustomTypeDescriptor GetTypeDescriptor(Type type, object instance)
        {
            // Every type and instance gets a new descriptor over the one dictionary kept since
            // construction.
            return (new ExtraTypeDescriptor(_properties));
        }

        public ExtraTypeDescriptionProvider(System.Collections.Generic.IDictionary<string, Type> properties)
        {
            _properties = properties;
        }
    }

    public class ExtraPresenter<T> : IExtras
    {
        private readonly Extras _extras;

        Extras IExtras.Extras
        {
            get { return (_extras); }
        }

        public ExtraPresenter(Extras extras)
        {
            _extras = extras;
        }
    }

    public class ExtraWrapper<T> : Item
    {
        private readonly PropertyChangedEventHandler _listener;
        private readonly Extras _extras;
        private readonly Extra _extra;

        public T Value
        {
            get
            {
                try
                {
                    // Init fetches the collection's current Extra on every read, so the value
                    // comes from the collection rather than from the template. If that cast fails,
                    // the template's Value is cast instead.
                    return ((T)Init().Value);
                }
                catch
                {
                    return ((T)(_extra.Value));
                }
            }
            // Writes land on the collection's Extra and therefore pass through its Value setter's
            // filtering and conversion.
            set { Init().Value = value; }
        }

        private Extra Init()
        {
            var extra = _extras.Item(_extra);
            // The listener holds the wrapper weakly, so the extra does not keep the wrapper alive.
            extra.PropertyChanged -= _listener;
            // Removing the handler first means repeated Init calls leave this wrapper's handler
            // subscribed exactly once.
            extra.PropertyChanged += _listener;
            return (extra);
        }

        /// <summary>
        /// Re-raises the extra's Value changes (and changes of all its properties) as the
        /// wrapper's own while the wrapper is alive.
        /// </summary>
        private static PropertyChangedEventHandler CreateListener(ExtraWrapper<T> parent)
        {
            var weakParent = new WeakReference(parent);
            return (sender, e) =>
            {
                var target = weakParent.Target as ExtraWrapper<T>;
                // After the wrapper is collected, the handler stays attached to the Extra but does
                // nothing.
                if (target != null && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Value"))
                    target.RaisePropertyChanged("Value");
            };
        }

        public bool Remove()
        {
            // Removes the collection's own element that matches the template, not the template
            // object itself.
            return _extras.Remove(_extras[_extra]);
        }

        public ExtraWrapper(Extras extras, Extra extra)
        {
            // The listener must exist before Init subscribes it, and both fields must be set
            // before Init reads them. The call also adds the Extra to the collection if it is
            // absent.
            _listener = CreateListener(this);
            _extras = extras;
            _extra = extra;
            Init();
        }
    }
}
