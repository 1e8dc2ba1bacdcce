/*
 * Property rules whose Check returns a ParameterInfoStates value and whose Correct may adjust the
 * property. SpeedSelectionRule forwards the current selection to a callback, CombinedRule<T> joins
 * an external state check with min/max bounds read through delegates, and ActionRule passes a
 * double property, read by name, to a callback. The first two return Unknown and skip their work
 * when the configuration is invalid.
 */
using System;
using System.Reflection;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M24
{
    public class SpeedSelectionRule : PropertyRule
    {
        private readonly Action<SpeedSelection> _action;

        public SpeedSelectionRule(PropertyInfo info, object obj, Action<SpeedSelection> action,
            Func<bool> isInvalidConfig, Func<string> toolTip) : base(info, obj, isInvalidConfig, toolTip)
        {
            _action = action;
        }

        public override ParameterInfoStates Check()
        {
            // With an invalid config the action is not called; otherwise it always runs and the
            // result is Normal.
            if (IsInvalidConfig)
            {
                return ParameterInfoStates.Unknown;
            }

            _action((SpeedSelection) GetValue());
            return ParameterInfoStates.Normal;
        }

        public override void Correct()
        {
        }
    }

    public class CombinedRule<T> : PropertyRule where T : IComparable
    {
        /// <summary>
        /// The bounds are delegates, so they are read again on every Check and Correct.
        /// </summary>
        private readonly Func<object, ParameterInfoStates> _infoState;
        private readonly Func<T> _min;
        private readonly Func<T> _max;
        private readonly object _obj;

        public CombinedRule(PropertyInfo info, object obj, Func<object, ParameterInfoStates> infoState,
            Func<T> min, Func<T> max, Func<bool> isInvalidConfig, Func<string> toolTip) : base(info, obj,
            isInvalidConfig, toolTip)
        {
            _infoState = infoState;
            _obj = obj;
            _min = min;
            _max = max;
        }

        protected virtual T GetCheckValue()
        {
            return (T) GetValue();
        }

        public override ParameterInfoStates Check()
        {
            if (IsInvalidConfig)
            {
                return ParameterInfoStates.Unknown;
            }

            // Only a Normal state from the delegate leads to the bounds test; any other state is
            // returned unchanged.
            var state = _infoState(_obj);

            if (state == ParameterInfoStates.Normal)
            {
                // With AutoCorrect the value is passed through MakeInRange with the bounds and
                // Normal is returned; this branch reads GetValue rather than GetCheckValue.
                if (AutoCorrect)
                {
                    SetValue(Analytic31.CommonClasses.Utils.MakeInRange(((T) GetValue()), _min(), _max()));

                    return ParameterInfoStates.Normal;
                }

                // Without AutoCorrect the overridable GetCheckValue is tested, e.g. with bounds 1
                // and 10, a value of 20 yields Error.
                if (!GetCheckValue().InRange(_min(), _max()))
                {
                    return ParameterInfoStates.Error;
                }

                return ParameterInfoStates.Normal;
            }

            return state;
        }

        public override void Correct()
        {
            if (IsInvalidConfig)
            {
                return;
            }

            SetValue(Analytic31.CommonClasses.Utils.MakeInRange(((T) GetValue()), _min(), _max()));
        }
    }

    public class ActionRule : PropertyRule
    {
        private readonly Action<object, string, double> _action;
        private readonly object _obj;
        private readonly string _propertyName;

        public ActionRule(PropertyInfo info, string propertyName, object obj, Action<object, string, double> action,
            Func<bool> isInvalidConfig) : base(info, obj, isInvalidConfig, null)
        {
            _obj = obj;
            _propertyName = propertyName;
            _action = action;
        }

        public override void Correct()
        {
        }

        public override ParameterInfoStates Check()
        {
            // Reflection finds the property by name on the object's runtime type, and the unboxing
            // cast needs it to be a double; IsInvalidConfig is not checked here.
            var value = (double) _obj.GetType().GetProperty(_propertyName).GetValue(_obj, null);
            _action?.Invoke(_obj, _propertyName, value);
            return ParameterInfoStates.Normal;
        }
    }
}
