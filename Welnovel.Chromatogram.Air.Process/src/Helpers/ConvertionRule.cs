/*
 * Provides unit conversion. ConvertionRule pairs the to-unified and from-unified functions for one
 * unit, ConvertionRules maps unit names to rules around one unified unit, and ConvertionValue
 * keeps a quantity in unified form while showing it in a selectable unit. The unit tables use
 * collection initializers, which compile to calls to the three-argument Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Air.Process.Helpers
{
    [Serializable]
    public class ConvertionRule<T>
    {
        private readonly Func<T, T> _toUnified;
        private readonly Func<T, T> _fromUnified;

        public T ToUnified(T value)
        {
            return _toUnified(value);
        }

        public T FromUnified(T value)
        {
            return _fromUnified(value);
        }

        public ConvertionRule(Func<T, T> toUnified, Func<T, T> fromUnified)
        {
            _toUnified = toUnified;
            _fromUnified = fromUnified;
        }
    }

    [Serializable]
    public class ConvertionRules<T> : NotifyPropertyChanged, IEnumerable<KeyValuePair<string, ConvertionRule<T>>>
    {
        private readonly Dictionary<string, ConvertionRule<T>> _rules = new Dictionary<string, ConvertionRule<T>>();

        /// <summary>
        /// This shared identity rule is returned for the unified unit, which is never stored in
        /// _rules, and for any unknown unit.
        /// </summary>
        private static readonly ConvertionRule<T> UnifiedRule = new ConvertionRule<T>(v => v, v => v);

        public string UnifiedUnit { get; private set; }

        public IEnumerable<string> Units
        {
            // The unified unit always comes first, followed by the added units.
            get { return new[] {UnifiedUnit}.Concat(_rules.Keys); }
        }

        public ConvertionRule<T> this[string unit]
        {
            get
            {
                ConvertionRule<T> rule;
                // A null unit is looked up as the empty string, so it also gets the identity rule
                // instead of an exception.
                return !_rules.TryGetValue(unit ?? string.Empty, out rule) ? UnifiedRule : rule;
            }
        }

        public void Add(string unit, Func<T, T> toUnified, Func<T, T> fromUnified)
        {
            // Dictionary.Add throws ArgumentException when a unit is added twice.
            _rules.Add(unit, new ConvertionRule<T>(toUnified, fromUnified));
            RaisePropertyChanged("Units");
        }

        /// <summary>
        /// Enumeration yields only the added units, not the unified one.
        /// </summary>
        IEnumerator<KeyValuePair<string, ConvertionRule<T>>> IEnumerable<KeyValuePair<string, ConvertionRule<T>>>.GetEnumerator()
        {
            return _rules.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _rules.GetEnumerator();
        }

        public ConvertionRules(string unifiedUnit)
        {
            UnifiedUnit = unifiedUnit;
        }
    }

    [Serializable]
    public class ConvertionValue<T> : NotifyPropertyChanged
    {
        private readonly ConvertionRules<T> _rules;
        private T _unified;

        public T Unified
        {
            get { return _unified; }
            set
            {
                SetProperty(ref _unified, value, UnifiedProp, ConvertedProp);
            }
        }

        /// <summary>
        /// This property is left out of XML serialization, so only Unified and Unit are written,
        /// and Converted is recomputed from them when read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public T Converted
        {
            get { return _rules[Unit].FromUnified(_unified); }
            set
            {
                // The input is converted to unified form before it is stored, so reading Converted
                // back returns the same value up to rounding.
                SetProperty(ref _unified, _rules[Unit].ToUnified(value), ConvertedProp, UnifiedProp);
            }
        }

        private const string UnifiedProp = "Unified";
        private const string ConvertedProp = "Converted";

        private string _unit;
        public string Unit
        {
            get { return _unit; }
            // Changing Unit leaves Unified untouched and only changes how Converted reads it.
            set { SetProperty(ref _unit, value, "Unit", ConvertedProp); }
        }

        public IEnumerable<string> Units
        {
            get { return _rules.Units; }
        }

        public ConvertionValue(ConvertionRules<T> rules)
        {
            _rules = rules;
            // A new value starts in the unified unit with Unified at default(T).
            Unit = rules.UnifiedUnit;
        }
    }
}
