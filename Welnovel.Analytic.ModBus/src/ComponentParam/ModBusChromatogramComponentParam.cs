/*
 * Publishes a chromatogram result as a Modbus parameter. Update selects peaks from a chromatogram
 * by component name or by group, sums one chosen quantity over them into Value, and Serialize
 * writes that Value as a float or a double. The last chromatogram passed to Update is cached, so
 * changing the filter, category, source or component name recomputes Value at once. Length reports
 * the 16-bit register count for the value type, and Name, Description and ParamTypeStr supply
 * display text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Analytic.ModBus.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
namespace Welnovel.Analytic.ModBus.ModBusParams.ComponentParam
{
    public class ModBusChromatogramComponentParam : ModBusParam
    {
        /// <summary>
        /// Names raised in change notifications by the property setters below.
        /// </summary>
        public string ValueTypePropertyName = "ValueType";
        public string ValuePropertyName = "Value";
        public string SamplingPlaceFilterPropertyName = "SamplingPlaceFilter";
        public string CategoryPropertyName = "Category";
        public string SourcePropertyName = "Source";
        public string ComponentNamePropertyName = "ComponentName";

        #region param properties

        private ComponentParamValueType _valueType;

        /// <summary>
        /// 数值类型，分为Float、FloatInverse、Double、DoubleInverse
        /// </summary>
        public ComponentParamValueType ValueType
        {
            get => _valueType;
            // Also notifies Value and Length, because the value type decides how many registers
            // Length reports and how Value is written.
            set => base.SetProperty(ref _valueType, value, ValueTypePropertyName, ValuePropertyName, nameof(Length));
        }

        private double _value;

        /// <summary>
        /// Excluded from XML serialization, since Value is derived from the chromatogram by Update
        /// rather than stored.
        /// </summary>
        [XmlIgnore]
        public double Value
        {
            get => _value;
            set => base.SetProperty(ref _value, value, ValuePropertyName);
        }
  
        private string _samplingPlaceFilter;

        public string SamplingPlaceFilter
        {
            get => _samplingPlaceFilter;
            set
            {
                // Recomputes only when SetProperty reports a real change; with no cached
                // chromatogram, Update just returns. The other setters below follow the same
                // pattern.
                if (SetProperty(ref _samplingPlaceFilter, value, SamplingPlaceFilterPropertyName))
                {
                    this.Update(_cachedChromatogram);
                }
            }
        }

        private ComponentParamValueCategory _category;

        public ComponentParamValueCategory Category
        {
            get => _category;
            set
            {
                if (SetProperty(ref _category, value, CategoryPropertyName))
                {
                    this.Update(_cachedChromatogram);
                }

            }
        }

        private ComponentParamSource _source;

        public ComponentParamSource Source
        {
            get => _source;
            set
            {
                if (SetProperty(ref _source, value, SourcePropertyName))
                {
                    this.Update(_cachedChromatogram);
                }
            }
        }

        private string _componentName;

        public string ComponentName
        {
            get => _componentName;
            set
            {
                if (SetProperty(ref _componentName, value, ComponentNamePropertyName))
                {
                    this.Update(_cachedChromatogram);
                }

            }
        }

        public void Update(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            // Caches before the null check, so passing null clears the cache, and later setter
            // changes do nothing until a chromatogram arrives.
            _cachedChromatogram = chromatogram;

            if (chromatogram == null)
            {
                return;
            }
            // With a filter set, a chromatogram from another sampling place leaves Value unchanged
            // but is still cached; the comparison ignores case, so "Inlet" matches "INLET".
            if (!String.IsNullOrEmpty(SamplingPlaceFilter)
                && !String.Equals(chromatogram.Sample.SamplingPlace, SamplingPlaceFilter, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }
            // Peaks are gathered from every channel. Component compares each peak's Name and Group
            // compares each peak's Group, both with case-sensitive ordinal equality; when nothing
            // matches, Value becomes NaN.
            switch (Source)
            {
                case ComponentParamSource.Component:
                    // ToArray materializes the matches so GetValue can test for an empty set.
                    this.Value = GetValue(chromatogram
                        .Channels
                        .SelectMany(ch => ch.Peaks)
                        .Where(p => String.Equals(ComponentName, p.Name))
                        .ToArray(), Category);
                    break;
                case ComponentParamSource.Group:
                    this.Value = GetValue(chromatogram
                        .Channels
                        .SelectMany(ch => ch.Peaks)
                        .Where(p => String.Equals(ComponentName, p.Group))
                        .ToArray(), Category);
                    break;
                default:
                    // An unknown Source throws after the chromatogram has already been cached.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Sums the chosen quantity over every given peak: two matched peaks with areas 10.5 and
        /// 4.5 and category Area give 15. A null or empty array gives NaN rather than 0, so a
        /// missing component stays distinguishable from a zero total.
        /// </summary>
        public static double GetValue(Peak[] peaks, ComponentParamValueCategory category)
        {
            if (peaks == null || peaks.Length == 0)
            {
                return Double.NaN;
            }
            switch (category)
            {
                case ComponentParamValueCategory.Concentration:
                    return peaks.Sum(p => p.Calculation.Concentration.Value);
                case ComponentParamValueCategory.Area:
                    return peaks.Sum(p => p.Calculation.Area);
                case ComponentParamValueCategory.Height:
                    return peaks.Sum(p => p.Calculation.Height);
                case ComponentParamValueCategory.Time:
                    return peaks.Sum(p => p.Calculation.Time);
                // Number0 to Number9 read indexes 0 to 9 of each peak's Doubles;
                // UserFunctionResult0 to 9 read FormulaResult.Value0 to Value9.
                case ComponentParamValueCategory.Number0:
                    return peaks.Sum(p => p.Doubles[0]);
                case ComponentParamValueCategory.Number1:
                    return peaks.Sum(p => p.Doubles[1]);
                case ComponentParamValueCategory.Number2:
                    return peaks.Sum(p => p.Doubles[2]);
                case ComponentParamValueCategory.Number3:
                    return peaks.Sum(p => p.Doubles[3]);
                case ComponentParamValueCategory.Number4:
                    return peaks.Sum(p => p.Doubles[4]);
                case ComponentParamValueCategory.Number5:
                    return peaks.Sum(p => p.Doubles[5]);
                case ComponentParamValueCategory.Number6:
                    return peaks.Sum(p => p.Doubles[6]);
                case ComponentParamValueCategory.Number7:
                    return peaks.Sum(p => p.Doubles[7]);
                case ComponentParamValueCategory.Number8:
                    return peaks.Sum(p => p.Doubles[8]);
                case ComponentParamValueCategory.Number9:
                    return peaks.Sum(p => p.Doubles[9]);
                case ComponentParamValueCategory.UserFunctionResult0:
                    return peaks.Sum(p => p.FormulaResult.Value0);
                case ComponentParamValueCategory.UserFunctionResult1:
                    return peaks.Sum(p => p.FormulaResult.Value1);
                case ComponentParamValueCategory.UserFunctionResult2:
                    return peaks.Sum(p => p.FormulaResult.Value2);
                case ComponentParamValueCategory.UserFunctionResult3:
                    return peaks.Sum(p => p.FormulaResult.Value3);
                case ComponentParamValueCategory.UserFunctionResult4:
                    return peaks.Sum(p => p.FormulaResult.Value4);
                case ComponentParamValueCategory.UserFunctionResult5:
                    return peaks.Sum(p => p.FormulaResult.Value5);
                case ComponentParamValueCategory.UserFunctionResult6:
                    return peaks.Sum(p => p.FormulaResult.Value6);
                case ComponentParamValueCategory.UserFunctionResult7:
                    return peaks.Sum(p => p.FormulaResult.Value7);
                case ComponentParamValueCategory.UserFunctionResult8:
                    return peaks.Sum(p => p.FormulaResult.Value8);
                case ComponentParamValueCategory.UserFunctionResult9:
                    return peaks.Sum(p => p.FormulaResult.Value9);
                default:
                    throw new ArgumentOutOfRangeException(nameof(category), category, null);
            }

        }
        #endregion

        #region override
        public override string ToString()
        {
            // Name and ToString return the same resource string.
            return Properties.Resources.ModBusChromatogramComponentParam_Name;
        }

        public override string Name { get { return Properties.Resources.ModBusChromatogramComponentParam_Name; } }

        /// <summary>
        /// Last chromatogram given to Update, which the setters reuse to recompute Value; it may be
        /// null.
        /// </summary>
        private Welnovel.Chromatogram.Model.Chromatogram _cachedChromatogram;

        /// <summary>
        /// Float types take 2 sixteen-bit registers (4 bytes) and Double types take 4 (8 bytes);
        /// the ValueType setter notifies this property.
        /// </summary>
        public override ushort Length
        {
            get
            {
                switch (ValueType)
                {
                    case ComponentParamValueType.Float:
                    case ComponentParamValueType.FloatInverse:
                        return 2;
                    case ComponentParamValueType.Double:
                    case ComponentParamValueType.DoubleInverse:
                        return 4;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Builds text of the form "source component category". Each enum is passed through its
        /// TypeConverter, which here is ResourceEnumConverter, so localized text is used where a
        /// resource exists and the enum name otherwise.
        /// </summary>
        public override string Description
        {
            get
            {
                var strSource = TypeDescriptor.GetConverter(this.Source).ConvertToString(this.Source);
                var strCategory = TypeDescriptor.GetConverter(this.Category).ConvertToString(this.Category);
                return $"{strSource} {ComponentName} {strCategory}";
            }
        }

        /// <summary>
        /// Reports the value type's enum name, for example "DoubleInverse".
        /// </summary>
        public override string ParamTypeStr { get { return ValueType.ToString() ?? string.Empty; } }


        /// <summary>
        /// Writes Value through the wrapper as a single or a double, passing true for the Inverse
        /// types. The second callback does nothing, so any value handed to it is discarded.
        /// </summary>
        public override byte Serialize(StreamWrapper wrapper)
        {
            // Any failure, including ArgumentOutOfRangeException for an unknown ValueType, is
            // logged and swallowed, and the method returns 0 in every case.
            try
            {
                switch (ValueType)
                {
                    case ComponentParamValueType.Float:
                        // Narrowing the double to float loses precision; a NaN from an empty match
                        // is written as NaN.
                        wrapper.AsSingle(() => Convert.ToSingle(Value),
                            f => { },
                            false);
                        break;
                    case ComponentParamValueType.FloatInverse:
                        wrapper.AsSingle(() => Convert.ToSingle(Value),
                            f => { },
                            true);
                        break;
                    case ComponentParamValueType.Double:
                        wrapper.AsDouble(() => Convert.ToDouble(Value),
                            d => { },
                            false);
                        break;
                    case ComponentParamValueType.DoubleInverse:
                        wrapper.AsDouble(() => Convert.ToDouble(Value),
                            d => { },
                            true);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                Converter.Logger.EventsLogger.Info(this, "Serializing Компонент {0} Type={2} Value={1}", ComponentName, Value, ValueType);
            }
            catch (Exception e)
            {
                Converter.Logger.EventsLogger.Error(this, e, "{bdba0339-52cb-4b52-99a9-28871269fa8b}");
            }

            return 0;
        }

        #endregion
    }
}
