/*
 * Builds a read-only view of any object's browsable properties. TypePresenter wraps the object
 * and, when asked for properties, reads each current value and wraps it in a descriptor. Nested
 * objects go into another TypePresenter, enums into a descriptor that returns converter text, and
 * everything else into a descriptor holding the value itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    static class TypePresenterHelper
    {
        /// <summary>
        /// Wraps any object; a null source throws ArgumentNullException from the constructor.
        /// </summary>
        public static TypePresenter ToTypePresenter(this object source)
        {
            return new TypePresenter(source);
        }
    }

    /// <summary>
    /// Descriptor that ignores the component it is asked about and always returns the value
    /// captured at construction; writes and resets do nothing.
    /// </summary>
    class SimplePropertyDescriptor : PropertyDescriptor
    {
        private readonly object _source;

        public SimplePropertyDescriptor(string name, object source)
            : base(name, null)
        {
            _source = source;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {

        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type ComponentType
        {
            get { return _source.GetType(); }
        }

        /// <summary>
        /// The type of the captured value, which for a nested object is TypePresenter.
        /// </summary>
        public override Type PropertyType
        {
            get { return _source.GetType(); }
        }

        public override object GetValue(object component)
        {
            return _source;
        }
    }

    /// <summary>
    /// Descriptor that shows an enum as text and is typed as string.
    /// </summary>
    class EnumPropertyDescriptor : PropertyDescriptor
    {
        private readonly Enum _source;

        public EnumPropertyDescriptor(string name, Enum source)
            : base(name, null)
        {
            _source = source;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {

        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type ComponentType
        {
            get { return typeof (string); }
        }

        public override Type PropertyType
        {
            get { return typeof(string); }
        }

        /// <summary>
        /// The enum's own TypeConverter does the conversion, so an enum type carrying
        /// ResourceEnumConverter gives localized resource text.
        /// </summary>
        public override object GetValue(object component)
        {
            return TypeDescriptor.GetConverter(_source).ConvertToString(_source);
        }
    }


    class TypePresenter : CustomTypeDescriptor
    {
        private readonly object _source;

        internal TypePresenter(object source)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }
            _source = source;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attributes argument is not consulted; only properties whose Browsable is true
            // are listed, and that includes properties without the attribute.
            var properties = new List<PropertyDescriptor>();
            foreach (
                PropertyDescriptor p in
                    TypeDescriptor.GetProperties(_source, new Attribute[] {new BrowsableAttribute(true)}))
            {
                // Values are read once here and the descriptors hold that snapshot; properties
                // whose value is null are left out.
                var v = p.GetValue(_source);
                if (v != null)
                {
                    // Nested objects other than strings get their own TypePresenter, whose
                    // properties are read only when requested, so object graphs are expanded
                    // lazily.
                    if (v.GetType().IsClass && !(v is string))
                    {
                        properties.Add(new SimplePropertyDescriptor(p.Name, new TypePresenter(v)));
                        continue;
                    }
                    var cev = v as Enum;
                    if (cev != null)
                    {
                        properties.Add(new EnumPropertyDescriptor(p.Name, cev));
                    }
                    else
                    {
                        properties.Add(new SimplePropertyDescriptor(p.Name, p.GetValue(_source)));
                    }
                }
            }
            // The returned collection is marked read-only.
            return new PropertyDescriptorCollection(properties.ToArray(), true);
        }
    }
}
