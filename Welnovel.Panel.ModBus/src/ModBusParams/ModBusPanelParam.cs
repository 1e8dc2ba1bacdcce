/*
 * Binds one panel parameter, found on the local network through ParamId, to a ModBus block of 1 to
 * 10 values encoded as ValueType. Setting ParamId arms a one-shot timer that looks the parameter
 * up a second later and assigns Param, which moves the change subscription and copies names back
 * into ParamId. A read goes through Value, then GetValue, then Serialize, which encodes each
 * element. A write decodes into a copy of the list and, for a WriteWrapper, assigns it back to
 * Value. SetValue then stores it on the chosen field of Param.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.ModBus.Helper;
using Welnovel.Panel.ModBus.Properties;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class ModBusPanelParam : ModBusParam
    {
        private const int MaxStringLength = 30;
        private readonly Timer _findTimer;

        public ModBusPanelParam()
        {
            // The callback runs on a thread pool thread, so Param and its change notices are set
            // off the caller's thread. With no ParamId, it clears Param.
            _findTimer = new Timer(state =>
            {
                Param = ParamId == null ? null : ModBusParamFinder.Find(ParamId.ToId().ToString());
            });
        }

        private Param _param;

        public override string Name
        {
            // Once bound, shows device name, device number and parameter name; for example, a
            // device named Pump with number 2 and parameter Flow gives "Pump 2 Flow". Unbound, it
            // falls back to the resource name.
            get { return Param == null ? ToString() : string.Format("{0} {1} {2}", Param.Info.Device.Name, Param.Id.DeviceNumber, Param.Info.Name); }
            set { }
        }

        private int _valuesCount=1;
        public int ValuesCount
        {
            get { return _valuesCount; }
            set
            {
                // Clamped to the range 1 to 10, so 0 becomes 1 and 25 becomes 10. Length and Value
                // are announced too, since both depend on the count.
                var newValue = Math.Min(Math.Max(1, value), 10);
                SetProperty(ref _valuesCount, newValue, "ValuesCount", "Length", "Value");
            }
        }

        [XmlIgnore]
        public IList<object> Value
        {
            // Computed on every read and never cached. With no Param, it yields an empty list.
            get { return Param == null ? new List<object>(0) : GetValue(Param, ParamType, ValuesCount); }
            set
            {
                var param = Param;
                // With no bound Param, a write is dropped without notice.
                if (param == null) return;
                SetValue(param, value);
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Picks the accessor for ParamType, reads the values through GetValues, and pads or trims
        /// them to count using defaults of param.Info.Type. Any exception, including an unknown
        /// ParamType, is logged and turned into an empty list, so the caller never sees it.
        /// </summary>
        private IList<object> GetValue(Param param, PanelParamType paramType, int count)
        {
            try
            {
                Func<Param, object> func;
                switch (paramType)
                {
                    case PanelParamType.Measured: func = param1 => param1.Measured;
                        break;
                    case PanelParamType.Assigned: func = param1 => param1.Assigned;
                        break;
                    case PanelParamType.Controlled: func = param1 => param1.Controlled;
                        break;
                    case PanelParamType.Wrong: func = param1 => param1.Wrong;
                        break;
                    default: throw new ArgumentOutOfRangeException("paramType", paramType, null);
                }

                var values = param.GetValues<object>(func);
                return values.AdjustLength(count, param.Info.Type);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{7285F3E1-558C-42A3-AAA4-FE65086688B6}");
            }
            return new List<object>();
        }

        private void SetValue(Param param, IList<object> value)
        {
            try
            {
                EventsLogger.Info(this, "Установка значения параметра {0} <-- {1}", param, string.Join("; ", value));

                switch (ParamType)
                {
                    case PanelParamType.Measured:
                        // These fields take a single converted value when ValuesCount is 1 and a
                        // list of ValuesCount elements otherwise; see ToValue.
                        param.Measured = value.ToValue(param.Info.Type, ValuesCount);
                        break;
                    case PanelParamType.Assigned:
                        param.Assigned = value.ToValue(param.Info.Type, ValuesCount);
                        break;
                    case PanelParamType.Controlled:
                        param.Controlled = value.ToValue(param.Info.Type, ValuesCount);
                        break;
                    case PanelParamType.Wrong:
                        // Wrong is a single flag, so only the first element is used. An empty list
                        // gives null, which Convert.ToBoolean turns into false.
                        param.Wrong = Convert.ToBoolean(value.FirstOrDefault());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{4BDBD214-03B0-46CD-975E-A0793960EFF6}");
            }
        }

        [XmlIgnore]
        public Param Param
        {
            get { return _param; }
            set
            {
                // The old parameter's handler is removed first, so a replaced or cleared Param
                // stops pushing Value notices.
                if (_param != null) _param.PropertyChanged -= ParamPropertyChanged;
                SetProperty(ref _param, value, "Param", "Value", "Name");
                if (_param == null) return;
                _param.PropertyChanged += ParamPropertyChanged;
                ParamId.DeviceName = _param.Info.Device.Name;
                ParamId.ParamName = _param.Info.Name;
            }
        }

        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Value");
        }

        private PanelParamType _paramType;
        public PanelParamType ParamType
        {
            get { return _paramType; }
            set { SetProperty(ref _paramType, value, "ParamType", "Value"); }
        }

        private PanelParamValueType _valueType = PanelParamValueType.Double;
        public PanelParamValueType ValueType
        {
            get { return _valueType; }
            set { SetProperty(ref _valueType, value, "ValueType", "Value", "Length"); }
        }

        private ParamId _paramId = new ParamId();

        public ParamId ParamId
        {
            get { return _paramId; }
            set
            {
                SetProperty(ref _paramId, value);
                // Change(1000, 0) restarts the one-shot timer each time, so several quick ParamId
                // changes lead to one lookup, one second after the last. It also runs for null,
                // which then clears Param.
                _findTimer.Change(1000, 0);
                if (value == null) return;

                // ValueType follows the parameter's type, and bool is carried as UShort. A type
                // not listed here leaves ValueType unchanged.
                if (value.Type == typeof(double)) ValueType = PanelParamValueType.Double;
                if (value.Type == typeof(int)) ValueType = PanelParamValueType.Int;
                if (value.Type == typeof(uint)) ValueType = PanelParamValueType.UInt;
                if (value.Type == typeof(short)) ValueType = PanelParamValueType.Short;
                if (value.Type == typeof(ushort)) ValueType = PanelParamValueType.UShort;
                if (value.Type == typeof(float)) ValueType = PanelParamValueType.Float;
                if (value.Type == typeof(bool)) ValueType = PanelParamValueType.UShort;
                if (value.Type == typeof(string)) ValueType = PanelParamValueType.String;
            }
        }

        #region Overrides of ModBusParam

        public override ushort Length
        {
            get
            {
                // Counts 16-bit registers: 1 per Short or UShort, 2 per Float or Int, 4 per
                // Double, and 15 per String (MaxStringLength/2). For example, 3 doubles take 12
                // registers and 2 strings take 30.
                switch (ValueType)
                {
                    case PanelParamValueType.Short:
                    case PanelParamValueType.UShort:
                        return (ushort)(ValuesCount);
                    case PanelParamValueType.Float:
                    case PanelParamValueType.FloatInverse:
                        return (ushort)(2 * ValuesCount);
                    case PanelParamValueType.Double:
                    case PanelParamValueType.DoubleInverse:
                        return (ushort)(4 * ValuesCount);
                    case PanelParamValueType.Int:
                    case PanelParamValueType.UInt:
                        return (ushort)(2 * ValuesCount);
                    case PanelParamValueType.String:
                        return (ushort)(MaxStringLength/2 * ValuesCount);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }


        public override string Description { get; }

        public override string ParamTypeStr
        {
            get { return ValueType + ""; }
        }


        public override byte Serialize(StreamWrapper wrapper)
        {
            var values = Value.ToList();
            // Each element is encoded on its own. On a write, the setter lambda replaces values[i]
            // with the decoded number or string.
            for (var i = 0; i < Value.Count; i++)
            {
                try
                {
                    // A string element in a numeric block is skipped, so it contributes nothing to
                    // the wrapper.
                    if (values[i] is string && ValueType != PanelParamValueType.String) continue;
                    switch (ValueType)
                    {
                        case PanelParamValueType.Short:
                            wrapper.AsInt16(() => (short)Convert.ToInt32(values[i]), s => values[i] = s);
                            break;
                        case PanelParamValueType.UShort:
                            // Converts to Int32 and then casts, so a value above 65535 wraps:
                            // 70000 becomes 4464.
                            wrapper.AsUInt16(()=>(ushort)Convert.ToInt32(values[i],new Provider()), s=> values[i] = s);
                            break;
                        case PanelParamValueType.Float:
                            wrapper.AsSingle(()=>Convert.ToSingle(values[i]), f=>values[i]=f);
                            break;
                        case PanelParamValueType.FloatInverse:
                            wrapper.AsSingle(()=>Convert.ToSingle(values[i]), f=>values[i]=f, true);
                            break;
                        case PanelParamValueType.Double:
                            wrapper.AsDouble(()=>Convert.ToDouble(values[i]), d=>values[i]=d);
                            break;
                        case PanelParamValueType.DoubleInverse:
                            wrapper.AsDouble(()=>Convert.ToDouble(values[i]), d=>values[i]=d, true);
                            break;
                        case PanelParamValueType.Int:
                            wrapper.AsInt32(()=>Convert.ToInt32(values[i]) , vi=>values[i]= vi);
                            break;
                        case PanelParamValueType.UInt:
                            wrapper.AsUInt32(()=>(uint) Convert.ToInt32(values[i]), vi=>values[i] = vi);
                            break;
                        case PanelParamValueType.String:
                            wrapper.AsString(()=>values[i] as string, vi=>values[i] = vi, MaxStringLength);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one element is logged and the loop moves on to the next, and
                    // the method still returns StatusOk.
                    EventsLogger.Error(this, ex, "{25690381-BC82-44C6-B94F-96BC472C7C97}");
                }
            }
            // Only a write pushes the decoded list back through Value to the bound parameter; a
            // read leaves Param untouched.
            if (wrapper is WriteWrapper) Value = values;
            return BoolToModBusError.StatusOk;
        }

        #endregion
        #region Overrides of ModBusParam

        public override void Dispose()
        {
            // Clearing Param removes this object's handler from the bound parameter's
            // PropertyChanged.
            Param = null;
            base.Dispose();
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            return Resources.ModBusPanelParam_Name;
        }

        #endregion
    }

    static class LengthAdjuster
    {
        /// <summary>
        /// Pads with empty strings for string elements and with new default instances otherwise,
        /// then drops extra items from the end. For example, [1.5] with length 3 and type double
        /// gives [1.5, 0.0, 0.0], and five items with length 2 keep the first two.
        /// </summary>
        public static IList<object> AdjustLength(this IEnumerable<object> source, int length, Type elementType)
        {
            var list = source.ToList();
            while (list.Count < length)
            {
                if (elementType == typeof(string))
                    list.Add(string.Empty);
                else
                    list.Add(Activator.CreateInstance(elementType));
            }
            while (list.Count > length)
            {
                list.RemoveAt(list.Count - 1);
            }
            return list;
        }

        public static object ToValue(this IList<object> source, Type valueType, int count)
        {
            // A count below 2 returns only the first element, converted to valueType. Larger
            // counts return a converted list of exactly count items.
            if (count < 2) return Convert.ChangeType(source[0], valueType);
            return source.Select(v=> Convert.ChangeType(v, valueType)).AdjustLength(count, valueType);
        }
    }


    internal class Provider:IFormatProvider
    {
        #region Implementation of IFormatProvider

        /// <summary>
        /// Returns 0 for whatever format type is requested, so it supplies no formatting object of
        /// that type.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            return 0;
        }

        #endregion
    }
}
