/*
 * Exposes properties of device objects as instrument parameters. ParamPropertyWrapper extends
 * Param so that Measured, Controlled, Assigned, Wrong and AllowableValue each read and write
 * through an optional getter and setter delegate, falling back to the base field when the delegate
 * is null. PropertyCollector walks a source object by reflection and registers one wrapper per
 * marked property of simple type through IInstrument.AddParam. It binds the delegates named by
 * that property's role attributes to its accessors and records a name map, which
 * NotifyWrappedPropertyChanged later uses to turn a source property name into the Param property
 * to raise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Globals.Executor;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    /// <summary>
    /// Wraps instrument parameters as wrapped propeties
    /// </summary>
    public class ParamPropertyWrapper<TIdType> : Param
    {
        /// <summary>
        /// Maps a source property name to the Param property whose change it means; keys are
        /// unique, so a later SetPropertyMap for the same name replaces the earlier target.
        /// </summary>
        readonly public System.Collections.Generic.Dictionary<string, string> _propertyMap = new System.Collections.Generic.Dictionary<string, string>();
        #region Backing private properties

        private Func<object> _measuredGetter;
        private Action<object> _measuredSetter;
        private Func<object> _controlledGetter;
        private Action<object> _controlledSetter;
        private Func<object> _assignedGetter;
        private Action<object> _assignedSetter;
        private Action<bool> _wrongSetter;
        private Func<bool> _wrongGetter;
        private Action<object> _allowableSetter;
        private Func<object> _allowableGetter;
        private object _ownerDevice;

        #endregion

        #region Property names 

        public string AllowableSetterPropertyName = nameof(AllowableSetter);
        public string AllowableGetterPropertyName = nameof(AllowableGetter);
        public string OwnerDevicePropertyName = nameof(OwnerDevice);

        #endregion

        #region Constructor's

        /// <summary>
        /// Built from a ParamInfos set; unlike the single-ParamInfo constructor below, it does not
        /// set IsReal.
        /// </summary>
        public ParamPropertyWrapper(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner, object ownerDevice)
            : base(deviceId, deviceNumber, paramId, infos, owner)
        {
            _ownerDevice = ownerDevice;
        }

        public ParamPropertyWrapper(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner, object ownerDevice) :
            base(deviceId, deviceNumber, paramId, info, owner)
        {
            _ownerDevice = ownerDevice;
            IsReal = true;
        }

        #endregion

        /// <summary>
        /// The device this param belongs to, as the PM2 firmware upload looks it up.
        /// </summary>
        public string DeviceId
        {
            get { return Id.DeviceId; }
        }

        public int DeviceNumber
        {
            get { return Id.DeviceNumber; }
        }

        #region Measured

        public Func<object> MeasuredGetter
        {
            get => _measuredGetter;
            set => SetProperty(ref _measuredGetter, value);
        }

        public Action<object> MeasuredSetter
        {
            get => _measuredSetter;
            set => SetProperty(ref _measuredSetter, value);
        }

        #endregion

        #region Model

        public override object Measured
        {
            // While MeasuredGetter is null the value lives in the base field; once a getter is
            // bound, reads come from the source object and _measured is no longer consulted.
            get => MeasuredGetter == null ? _measured : MeasuredGetter();
            set
            {
                // PropertyChanged for Measured is raised after either path, so listeners hear
                // about writes that went to the source object through the delegate.
                if (MeasuredSetter == null)
                    _measured = value;
                else
                    MeasuredSetter(value);

                RaisePropertyChanged(MeasuredProp);
            }
        }

        #endregion

        #region Controlled

        public Func<object> ControlledGetter
        {
            get => _controlledGetter;
            set => SetProperty(ref _controlledGetter, value);
        }

        public Action<object> ControlledSetter
        {
            get => _controlledSetter;
            set => SetProperty(ref _controlledSetter, value);
        }

        #endregion

        #region Model

        public override object Controlled
        {
            get => ControlledGetter == null ? _controlled : ControlledGetter();
            set
            {
                if (ControlledSetter == null)
                    _controlled = value;
                else
                    ControlledSetter(value);

                RaisePropertyChanged(ControlledProp);
            }
        }

        #endregion

        #region Assigned

        public Func<object> AssignedGetter
        {
            get => _assignedGetter;
            set => SetProperty(ref _assignedGetter, value);
        }

        public Action<object> AssignedSetter
        {
            get => _assignedSetter;
            set => SetProperty(ref _assignedSetter, value);
        }

        #endregion

        #region Model

        public override object Assigned
        {
            get => AssignedGetter == null ? _assigned : AssignedGetter();
            set
            {
                if (AssignedSetter == null)
                    _assigned = value;
                else
                    AssignedSetter(value);

                RaisePropertyChanged(AssignedProp);
            }
        }

        #endregion

        #region Wrong

        /// <summary>
        /// Out of range?
        /// </summary>
        public Action<bool> WrongSetter
        {
            get => _wrongSetter;
            set => SetProperty(ref _wrongSetter, value);
        }

        /// <summary>
        /// Out of range?
        /// </summary>
        public Func<bool> WrongGetter
        {
            get => _wrongGetter;
            set => SetProperty(ref _wrongGetter, value);
        }

        #endregion

        #region Model

        /// <summary>
        /// Exceeded limit?
        /// </summary>
        public override bool Wrong
        {
            // A bound WrongGetter unboxes the source property's value as bool, so it fits only a
            // bool property.
            get => WrongGetter == null ? _wrong : WrongGetter();
            set
            {
                if (WrongSetter == null)
                    _wrong = value;
                else
                    WrongSetter(value);

                RaisePropertyChanged(WrongProp);
            }
        }
        #endregion

        #region Allowable value

        /// <summary>
        /// Allowable value
        /// </summary>
        public override object AllowableValue
        {
            get => AllowableGetter == null ? _allowableValue : AllowableGetter();
            set
            {
                if (AllowableSetter == null)
                    _allowableValue = value;
                else
                    AllowableSetter(value);

                RaisePropertyChanged(AllowableValueProp);
            }
        }

        /// <summary>
        /// Allowable setter
        /// </summary>
        public Action<object> AllowableSetter
        {
            get => _allowableSetter;
            // Raises whatever name AllowableSetterPropertyName holds at the time; it is a public
            // field and can be reassigned.
            set => SetProperty(ref _allowableSetter, value, AllowableSetterPropertyName);
        }
        /// <summary>
        /// Allowable getter
        /// </summary>
        public Func<object> AllowableGetter
        {
            get => _allowableGetter;
            set => SetProperty(ref _allowableGetter, value, AllowableGetterPropertyName);
        }
        #endregion

        /// <summary>
        /// Sets name map for property retrieving
        /// </summary>
        /// <param name="wrappedPropertyName">Wrapped</param>
        /// <param name="nativePropertyName">Native</param>
        public void SetPropertyMap(string wrappedPropertyName, string nativePropertyName)
        {
            // Example: mapping Speed to Controlled makes a later
            // NotifyWrappedPropertyChanged("Speed") raise PropertyChanged for Controlled.
            _propertyMap[wrappedPropertyName] = nativePropertyName;
        }

        /// <summary>
        /// Raises PropertyChanged events for proprties which subscribed to wrapped property
        /// </summary>
        public void NotifyWrappedPropertyChanged(string propertyName)
        {
            if (!_propertyMap.TryGetValue(propertyName, out var prop))
                return;
            RaisePropertyChanged(prop);
        }

        #region Owner device 

        public object OwnerDevice
        {
            get => _ownerDevice;
            set => SetProperty(ref _ownerDevice, value, OwnerDevicePropertyName);
        }

        #endregion
    }

    /// <summary>
    /// Collects parameters marked with <see cref="ParameterAttribute"/> from specified instruments
    /// </summary>
    /// <remarks>Works recursively</remarks>
    public static class PropertyCollector
    {
        /// <summary>
        /// Collects wrapped instrument properties from specified instruments
        /// </summary>
        /// <typeparam name="T">Type of source</typeparam>
        public static Dictionary<string, ParamPropertyWrapper<TIdType>>
            GetProperties<T, TIdType>(this T source, IInstrument instrument, Predicate<PropertyInfo> propertyFilter = null)
        {
            // TIdType appears only in the return type and cannot be inferred, so callers state
            // both type arguments; the recursive overload fills a fresh dictionary, starting with
            // no name prefix.
            Dictionary<string, ParamPropertyWrapper<TIdType>> dictionary = new Dictionary<string, ParamPropertyWrapper<TIdType>>();
            GetProperties(source, instrument, dictionary, null, propertyFilter);
            return dictionary;
        }

        /// <summary>
        /// Recursively fetches the value from the provided @object instance. 
        /// </summary>
        /// <typeparam name="TIdType">The type of the identifier.</typeparam>
        /// <param name="source">The object from which the value has to be fetched</param>
        /// <param name="instrument">Instrument.</param>
        /// <param name="dictionary">The dictionary where the current yield values are populated.</param>
        /// <param name="namePrefix">The name of the property that is being iterated</param>
        /// <param name="propertyFilter">Property filter delegate</param>
        private static void GetProperties<TIdType>(object source, IInstrument instrument, IDictionary<string, ParamPropertyWrapper<TIdType>> dictionary,
            String namePrefix, Predicate<PropertyInfo> propertyFilter)
        {
            // Null values and primitives end the recursion, since they hold no parameters of their
            // own.
            if (source == null)
                return;
            if (source.GetType().IsPrimitive)
                return;

            // (char)(65 + i) gives A, B, C, so the items of a list under prefix Pumps are named
            // Pumps[A], Pumps[B]. This is not an else branch, so an enumerable that also raises
            // PropertyChanged has its own properties collected too.
            if (source is IEnumerable enumerable)
            {
                int i = 0;

                foreach (object item in enumerable)
                    GetProperties(item, instrument, dictionary, $"{namePrefix}[{(char)(65 + (i++))}]", propertyFilter);
            }


            // determine if the provided object is supported by the library
            if (source is INotifyPropertyChanged)
            {
                // The device id comes from INamedDevice.Id when implemented, else a non-empty
                // DeviceAlias, else the type name; the number is INamedDevice.Number or 1.
                // Example: an unaliased class Pump without the interface yields Pump and 1.
                DeviceAliasAttribute deviceAlias = source.GetType().GetCustomAttributes(true).OfType<DeviceAliasAttribute>()
                    .FirstOrDefault();
                INamedDevice<TIdType> namedDevice = source as INamedDevice<TIdType>;
                String deviceId = (namedDevice != null ? namedDevice.Id : (deviceAlias != null && !String.IsNullOrEmpty(deviceAlias.Alias)) ? deviceAlias.Alias : source.GetType().Name);
                int deviceNumber = (namedDevice != null ? namedDevice.Number : 1);

                // iterate the source object's properties and set the values in the dictionary

                PropertyInfo[] properties = source.GetType().GetProperties();

                // Only readable public properties that carry ParameterAttribute, or an attribute
                // derived from it, and that pass the optional filter are considered.
                foreach (var property in properties.Where(p => p.CanRead && (propertyFilter == null || propertyFilter(p)) && p.GetCustomAttributes(true).Any(typeof(ParameterAttribute).IsInstanceOfType)))
                {
                    // An indexer is reflected as a property named Item, and GetValue without index
                    // arguments would throw; an ordinary property named Item is skipped as well.
                    if (property.Name == "Item") //Workaround, index can not be got
                        continue;
                    object value = property.GetValue(source, null);
                    // Nested parts are joined with a dot: prefix Pumps[A] and property Speed give
                    // Pumps[A].Speed.
                    String paramId = (String.IsNullOrEmpty(namePrefix) ? property.Name : namePrefix + "." + property.Name);
                    
                    //Regular parameter
                    if (property.PropertyType.IsPrimitive
                        || property.PropertyType == typeof(string)
                        || property.PropertyType.IsEnum
                        || (property.PropertyType.HasElementType && property.PropertyType.GetElementType().IsPrimitive)
                        || (property.PropertyType.IsGenericType && property.PropertyType.GetGenericArguments()[0].IsPrimitive)
                        )
                    {
                        // Reaching here means the type counts as one parameter: primitives,
                        // string, enums, arrays of primitives, and generic types whose first
                        // argument is primitive, such as List<int> or int?. decimal and DateTime
                        // are not primitive, so they go to the complex branch, where, being
                        // neither enumerable nor INotifyPropertyChanged, they produce nothing.
                        // Accessors are fetched once and captured, with source, by each delegate
                        // bound below.
                        Func<object, object> getter = property.GetValueGetter<object>();
                        Action<object, object> setter = property.GetValueSetter<object>();

                        var attrs = property.GetCustomAttributes(true);
                        var paramAttr = attrs.OfType<ParameterAttribute>().FirstOrDefault();
                        if (paramAttr != null) {
                            // An alias replaces the whole id, prefix included, so Alias Rpm under
                            // Pumps[A] is registered as Rpm.
                            paramId = paramAttr.Alias ?? paramId;
                        }

                        // The factory passes source as the owner device only when it implements
                        // IDevice<TIdType>; otherwise the owner is null.
                        ParamPropertyWrapper<TIdType> parameter =
                            instrument.AddParam(deviceId, deviceNumber, paramId,
                                (devId, num, parId, info) =>
                                    new ParamPropertyWrapper<TIdType>(devId, num, parId, info, instrument, source as IDevice<TIdType>));

                        var measuredAttr = attrs.OfType<MeasuredParameterAttribute>().FirstOrDefault();
                        if (measuredAttr != null)
                        {
                            parameter.MeasuredGetter = () => getter(source);
                            // The Measured and Controlled setters hand the value to the property
                            // unconverted, unlike the Assigned and Allowable setters, which go
                            // through Cast.
                            parameter.MeasuredSetter = o => setter(source, o);
                            // A property with several role attributes gets each role bound, but
                            // the name map keeps only the last one set, in the order Measured,
                            // Controlled, Assigned, Wrong, AllowableValue: a property marked
                            // Measured and Controlled raises only Controlled on notification.
                            parameter.SetPropertyMap(property.Name, nameof(Param.Measured));
                        }

                        var controlledAttr = attrs.OfType<ControlledParameterAttribute>().FirstOrDefault();
                        if (controlledAttr != null)
                        {
                            parameter.ControlledGetter = () => getter(source);
                            parameter.ControlledSetter = o => setter(source, o);
                            parameter.SetPropertyMap(property.Name, nameof(Param.Controlled));
                        }

                        var assignedAttr = attrs.OfType<AssignedParameterAttribute>().FirstOrDefault();
                        if (assignedAttr != null)
                        {
                            parameter.AssignedGetter = () => getter(source);
                            parameter.AssignedSetter = o => setter(source, Cast(o, property.PropertyType));
                            parameter.SetPropertyMap(property.Name, nameof(Param.Assigned));
                        }

                        var wrongAttr = attrs.OfType<WarningParameterAttribute>().FirstOrDefault();
                        if (wrongAttr != null)
                        {
                            parameter.WrongGetter = () => (bool)getter(source);
                            parameter.WrongSetter = b => setter(source, b);
                            parameter.SetPropertyMap(property.Name, nameof(Param.Wrong));
                        }

                        var allowableAttr = attrs.OfType<AllowableParameterAttribute>().FirstOrDefault();
                        if (allowableAttr != null)
                        {
                            parameter.AllowableGetter = () => getter(source);
                            parameter.AllowableSetter = o => setter(source, Cast(o, property.PropertyType));
                            parameter.SetPropertyMap(property.Name, nameof(Param.AllowableValue));
                        }

                        // The dictionary is keyed by the bare property name, without the prefix or
                        // alias. When that name is already taken, the full id is used as the key.
                        var key = dictionary.ContainsKey(property.Name) ? paramId : property.Name;
                        dictionary[key] = parameter;
                    }
                    //Complex object
                    else
                        GetProperties(value, instrument, dictionary, paramId, propertyFilter);
                }
            }
        }

        private static object Cast(object source, Type propertyType)
        {
            if (!propertyType.IsGenericType)
            {
                // Convert.ChangeType handles IConvertible values, such as the string "42" or the
                // double 42.0 to int; a value that is not IConvertible passes only when it already
                // has the target type, as with an int[] for an int[] property.
                if (!propertyType.IsEnum)
                    return Convert.ChangeType(source, propertyType);
                // Enums go through Int32, so 2 or 2L becomes the member with value 2.
                return Enum.ToObject(propertyType, Convert.ToInt32(source));
            }

            var genericType = propertyType.GetGenericArguments()[0];
            // Generic types with a non-primitive first argument, and non-enumerable values such as
            // a boxed int for an int? property, are returned unchanged.
            if (!genericType.IsPrimitive)
                return source;
            if (!(source is IEnumerable enumerable))
                return source;
            // Enumerables are copied into a new List of the element type with each item converted:
            // object[] {1L, 2L} for a List<int> property becomes a List<int> of 1 and 2. The
            // result is a List<T> whatever generic type was declared.
            var result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(genericType));
            foreach (var value in enumerable)
                result.Add(Convert.ChangeType(value, genericType));
            return result;
        }
    }
}
