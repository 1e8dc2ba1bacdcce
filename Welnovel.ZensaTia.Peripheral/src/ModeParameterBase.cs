/*
 * Defines mode parameters that carry an Id, a display name and an enabled flag, and that expose
 * their value through type-converting SetValue and GetValue, so callers can copy values between
 * parameters without knowing their types. ModeParameter<T> keeps its own value. ConfigParameter<T>
 * stores nothing and reads and writes through delegates into another object, optionally pushing
 * the configuration out after each write.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace ZensaTia.Peripheral
{
    public abstract class ModeParameterBase : NotifyPropertyChanged
    {
        public const string IdPropertyName = "Id";
        private string _id;

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, IdPropertyName); }
        }

        public const string NamePropertyName = "Name";
        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NamePropertyName); }
        }
        
        public const string IsEnabledPropertyName = "IsEnabled";
        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value, IsEnabledPropertyName); }
        }
      
        /// <summary>
        /// Both implementations convert with Convert.ChangeType; SetValue("5") on an int parameter
        /// stores 5, and an unconvertible value throws from Convert.
        /// </summary>
        public abstract void SetValue<T>(T value);
        public abstract T GetValue<T>(T defaultValue);
    }

    public class ModeParameter<T> : ModeParameterBase
    {
        public const string ValuePropertyName = "Value";
        private T _value;
 
        public T Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, ValuePropertyName); }
        }

        public override void SetValue<T1>(T1 value)
        {
            Value = (T)Convert.ChangeType(value, typeof (T));
        }

        public override T1 GetValue<T1>(T1 defaultValue)
        {
            return (T1)Convert.ChangeType(Value, typeof(T1));
        }
    }

    public class ConfigParameter<T> : ModeParameterBase
    {
        private readonly Func<T> _valueGetter;
        private readonly Action<T> _valueSetter;
        private readonly Action _transferConfig;



        /// <summary>
        /// Every PropertyChanged of source, whatever property it names, re-raises Value here; the
        /// handler is never removed, so the source keeps this parameter reachable.
        /// </summary>
        public ConfigParameter(Func<T> valueGetter, Action<T> valueSetter, System.ComponentModel.INotifyPropertyChanged source, Action transferConfig)
        {
            _valueGetter = valueGetter;
            _valueSetter = valueSetter;
            _transferConfig = transferConfig;
            source.PropertyChanged += SourcePropertyChanged;
        }

        private void SourcePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(ValuePropertyName);
        }

        public const string ValuePropertyName = "Value";

        public T Value
        {
            get { return _valueGetter(); }
            set
            {
                // The write reaches the backing object first, then Value is announced, and only
                // then is the configuration transferred, when an action was given.
                _valueSetter(value);
                RaisePropertyChanged(ValuePropertyName);
                if (_transferConfig != null)
                    _transferConfig();

            }
        }
        public override void SetValue<T1>(T1 value)
        {
            Value = (T)Convert.ChangeType(value, typeof(T));
        }

        public override T1 GetValue<T1>(T1 defaultValue)
        {
            return (T1)Convert.ChangeType(Value, typeof(T1));
        }
    }
}
