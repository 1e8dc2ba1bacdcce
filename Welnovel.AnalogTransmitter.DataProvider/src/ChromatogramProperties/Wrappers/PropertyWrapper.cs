/*
 * Leaf node for one named property of its owner. Initialize finds the PropertyDescriptor by name,
 * ignoring case, and throws if none is found. Value reads and writes through that descriptor, and
 * writes are dropped while IsReadOnly is set. VisualValue gives short display text: doubles with
 * three decimals, long strings cut short, and other types through their TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;


namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public class PropertyWrapper : WrapperBase,IPropertyWrapper
    {
        private const int MAX_VALUE_LENGTH = 15;
        private PropertyDescriptor _property;

        public PropertyWrapper(WrapperBase parent,string name, object owner)
            : base(parent,name, owner){
        }

        /// <summary>
        /// Set by the creating ClassWrapper after construction; it is false until then.
        /// </summary>
        [XmlIgnore]
        public bool IsReadOnly { get; set; }

        public object Value
        {
            get
            {
                var value = _property.GetValue(Owner);
                if (value == null) return null;
                return value;
            }
            set
            {
                // A write to a read-only property does nothing and raises no error.
                if (IsReadOnly) return;
                _property.SetValue(Owner,value);
            }
        }
        public string VisualValue {get { return GetVisualValue(); }}

        protected override void Initialize(object owner)
        {
            var provider = TypeDescriptor.GetProvider(owner);
            var descriptor = provider.GetTypeDescriptor(owner);
            // Initialize runs from the base constructor. The descriptor is resolved against Owner,
            // which is the parent object, not the property's value.
            if(descriptor != null )_property = descriptor.GetProperties().Find(Name, true);
            if (_property == null) throw new Exception("Property can not be null");
        }

        protected virtual string GetVisualValue()
        {
            if (Value == null) return string.Empty;
            // "F3" uses the current culture, so 1.5 shows as "1.500" in an invariant-style
            // culture.
            if (Value is double) return ((double)Value).ToString("F3");
            if(Value is string)
                return ((string) Value).Length > MAX_VALUE_LENGTH ? ((string) Value).Substring(0, MAX_VALUE_LENGTH) + "..." : Value.ToString();
            return TypeDescriptor.GetConverter(Value).ConvertToString(Value);
        }
    }
}
