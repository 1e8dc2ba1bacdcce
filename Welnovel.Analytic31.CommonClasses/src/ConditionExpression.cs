/*
 * Describes one comparison in a condition rule. The value found under BindingPath is compared with
 * a constant chosen by ValueType (StringValue, DigitValue or BoolValue) or, for Reference, with
 * the value under BindingPath2. ConditionCalculator passes the looked-up values to Calculate,
 * which returns true, false, or null when no comparison can be made. Every setter calls
 * OnPropertyChanged with its property name, even when the value is unchanged.
 */
using System;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.CommonClasses
{
    [Serializable]
    public class ConditionExpression:BasePropertyChanged
    {
        private string _bindingPath;
        public string BindingPath 
        { 
            get { return _bindingPath; } 
            set 
            { 
                _bindingPath = value;
                OnPropertyChanged("BindingPath");
            }
        }

        private string _bindingPath2;

        public string BindingPath2
        {
            get { return _bindingPath2; }
            set
            {
                _bindingPath2 = value;
                OnPropertyChanged("BindingPath2");
            }
        }

        private bool _boolValue;
        public bool BoolValue
        {
            get { return _boolValue; }
            set 
            { 
                _boolValue = value;
                OnPropertyChanged("BoolValue");
            }
        }
        
        private double _digitValue;
        public double DigitValue 
        {
            get { return _digitValue; }
            set
            {
                _digitValue = value;
                OnPropertyChanged("DigitValue");
            }
        }

        private string _stringValue;
        public string StringValue 
        {
            get { return _stringValue; }
            set
            {
                _stringValue = value;
                OnPropertyChanged("StringValue");
            }
        }

        private ConditionValueType _valueType;
        public ConditionValueType ValueType
        {
            get { return _valueType; }
            set
            {
                _valueType = value;
                OnPropertyChanged("ValueType");
            }
        }

        private ConditionCompareType _compareType;
        public ConditionCompareType CompareType
        {
            get { return _compareType; }
            set
            {
                _compareType = value;
                OnPropertyChanged("CompareType");
            }
        }
       

        /// <summary>
        /// Any exception is swallowed and yields null, for example a Bool expression receiving a
        /// non-bool value. A ValueType not handled below also yields null, and ConditionCalculator
        /// then drops the expression.
        /// </summary>
        public bool? Calculate(object value, object value2 = null)
        {
            try
            {
                switch (ValueType)
                {
                    // A non-string value becomes null through the as cast and is then compared as
                    // an empty string.
                    case ConditionValueType.String: return CompareString(value as string, StringValue, CompareType);
                    case ConditionValueType.Digit: return Compare(Utils.ToDouble(value), DigitValue, CompareType);
                    case ConditionValueType.Bool: return Compare((bool)value, BoolValue, CompareType);
                    // Both looked-up values are compared as doubles, with the BindingPath value on
                    // the left.
                    case ConditionValueType.Reference: return Compare(Utils.ToDouble(value), Utils.ToDouble(value2), CompareType);
                }
            }catch{}
            return null;
        }

        /// <summary>
        /// Null on either side is replaced by an empty string, so null Eq "" yields true.
        /// string.CompareTo orders strings by the current culture.
        /// </summary>
        public static bool? CompareString(string value1, string value2, ConditionCompareType compareType)
        {
            return Compare(value1 ?? string.Empty, value2 ?? string.Empty, compareType);
        }

        /// <summary>
        /// The first argument is the left side, so Larger means v1 &gt; v2. For example, value 5
        /// against DigitValue 3 with Larger gives 5.CompareTo(3) &gt; 0, which is true. An unlisted
        /// compareType returns null.
        /// </summary>
        public static bool? Compare(IComparable v1, IComparable v2, ConditionCompareType compareType)
        {
            switch (compareType)
            {
                case ConditionCompareType.Larger: return v1.CompareTo(v2) > 0;
                case ConditionCompareType.LargerOrEq: return v1.CompareTo(v2) >= 0;
                case ConditionCompareType.Eq: return v1.CompareTo(v2) == 0;
                case ConditionCompareType.NotEq: return v1.CompareTo(v2) != 0;
                case ConditionCompareType.LessOrEq: return v1.CompareTo(v2) <= 0;
                case ConditionCompareType.Less: return v1.CompareTo(v2) < 0;
            }
            return null;
        }
    }
}
