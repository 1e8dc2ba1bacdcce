using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary>
    /// Base of the checkup wrappers: values are kept in the wrapped item's extras (ExtraValue), each
    /// write is announced by PropertyChanged (the editor's component list listens), and Clear resets
    /// every property marked with the given clearable attribute to the attribute's value.
    /// </summary>
    [Serializable]
    public abstract class WrapperBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected T GetValue<T>(MethodBase method, Extras extras, T defaultValue, bool usePrefix = true)
        {
            return method.GetValue(extras, defaultValue, usePrefix);
        }

        protected T GetValue<T>(MethodBase method, Extras extras)
        {
            return method.GetValue(extras, default(T));
        }

        protected void Setvalue<T>(MethodBase method, Extras extras, T value, string description, bool usePrefix = true, string group = "")
        {
            method.Setvalue(extras, value, description, usePrefix, group);
            var handler = PropertyChanged;
            if (handler != null)
            {
                // The setter's name without "set_" is the property's name.
                handler(this, new PropertyChangedEventArgs(method.Name.StartsWith("set_") ? method.Name.Substring(4) : method.Name));
            }
        }

        public virtual void Clear(Type clearableAttributeType)
        {
            foreach (var property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(p => p.CanWrite))
            {
                var attribute = property.GetCustomAttributes(clearableAttributeType, true).OfType<ClearableAttribute>().FirstOrDefault();
                if (attribute != null)
                {
                    property.SetValue(this, attribute.Value, null);
                }
            }
        }
    }

    /// <summary>The value a property gets when its wrapper is cleared for one kind of calculation.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class ClearableAttribute : Attribute
    {
        public object Value { get; private set; }

        protected ClearableAttribute(object value)
        {
            Value = value;
        }
    }

    /// <summary>Cleared before a checkup (CheckupCalculation).</summary>
    public class CheckupClearableAttribute : ClearableAttribute
    {
        public CheckupClearableAttribute(object value) : base(value) { }
    }

    /// <summary>Cleared before a sensitivity calculation (SensitivityCalculation).</summary>
    public class SensitivityClearableAttribute : ClearableAttribute
    {
        public SensitivityClearableAttribute(object value) : base(value) { }
    }

    /// <summary>Cleared before a channel's noise is calculated (NoiseCalculation.CalcChannel).</summary>
    public class NoiseClearableAttribute : ClearableAttribute
    {
        public NoiseClearableAttribute(object value) : base(value) { }
    }

    /// <summary>Mean square deviations of a peak group (CheckupCalculation.CalcComponentMds).</summary>
    public class ParamsBundle
    {
        public double Area { get; set; }
        public double Height { get; set; }
        public double Time { get; set; }
    }
}
