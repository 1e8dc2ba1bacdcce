/*
 * A XAML markup extension that ties a property of the target DependencyObject to a storage entry.
 * Each constructor registers the instance with the storage for its location. ProvideValue records
 * the target object and the public property named by Path, then returns the stored value. Refresh
 * and CurrentValue later write and read that property by reflection. Convert and ConvertBack are
 * hooks for derived classes between stored and property values.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using Welnovel.Analytic31.CommonClasses.Properties;

namespace Welnovel.Analytic31.CommonClasses
{
    public class Store<T> : MarkupExtension, IUniversalStorageElement
    {
        private DependencyObject _targetObject;
        private PropertyInfo _propertyInfo;

        public string Path { get; set; }
        public T DefValue { get; set; }
        public string Key { get; set; }
        public object DefaultValue { get { return DefValue; } }
        public Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        /// <summary>
        /// Registration happens during construction, before XAML has assigned Path, DefValue or
        /// Key.
        /// </summary>
        public Store()
        {
            Register(StorageLocations.Global);
        }

        public Store(string path, T defValue, string name, StorageLocations store)
        {
            Path = path;
            DefValue = defValue;
            Key = name;
            Register(store);
        }


        /// <summary>
        /// Location values other than these three register nowhere.
        /// </summary>
        private void Register(StorageLocations store)
        {
            switch (store)
            {
                case StorageLocations.Global:
                    Storage.UniversalStorage.Register(this);
                    break;
                case StorageLocations.Project:
                    Storage.ProjectStorage.Register(this);
                    break;
                case StorageLocations.GlobalView:
                    Storage.ViewStorage.Register(this);
                    break;
            }
        }

        /// <summary>
        /// ValueFunc supplies the stored value once registered; otherwise DefValue is used. Either
        /// way it passes through Convert.
        /// </summary>
        internal object Value
        {
            get
            {
                var valueFunc = ValueFunc;
                return valueFunc != null ? Convert(valueFunc(this)) : Convert(DefValue);
            }
        }

        public void Refresh()
        {
            // Refresh is inert until ProvideValue has found the property.
            if (_propertyInfo != null)
                _propertyInfo.SetValue(_targetObject, Value, null);
        }

        public object CurrentValue
        {
            // Both accessors need ProvideValue to have set _propertyInfo first.
            get { return ConvertBack(_propertyInfo.GetValue(_targetObject, null)); }
            set { _propertyInfo.SetValue(_targetObject, Convert(value), null); }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                if (String.IsNullOrEmpty(Path))
                    throw new ArgumentNullException("Path", Resources.Store_ProvideValue_Path_не_может_быть_null);
                var obj = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
                _targetObject = (DependencyObject)obj.TargetObject;
                // GetProperty yields null when no public property has that name; the value is
                // still returned, but Refresh stays inert.
                _propertyInfo = _targetObject.GetType().GetProperty(Path);
                return Value;
            }
            catch (Exception ex)
            {
                // Any failure, such as an empty Path or a target that is not a DependencyObject,
                // is logged and the markup yields null.
                ex.Log(false);
                return null;
            }
        }

        public virtual object Convert(object value)
        {
            return value;
        }

        public virtual object ConvertBack(object value)
        {
            return value;
        }
    }
}
