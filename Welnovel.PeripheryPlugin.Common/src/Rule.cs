/*
 * Validation rules for configurable properties. Rule holds an isInvalidConfig delegate, and every
 * Check tests it first and answers Unknown when it is true. PropertyRule binds a rule to one
 * property of one object and reads and writes it through PropertyInfo. Each subclass decides the
 * ParameterInfoStates result: MinMaxRule bounds a comparable value, ValueRule returns a fixed
 * state, VisibilityRule and ConditionRule defer to delegates, LimitRule flags values a predicate
 * matches, and ListRule flags array elements outside an allowed list. Only MinMaxRule and
 * ValueRule write the property back, in Correct or in Check when AutoCorrect is set.
 */
using System;
using System.Reflection;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.PeripheryPlugin.Common
{
    public abstract class Rule
    {
        private Func<bool> _isInvalidConfigDelegate;

        public bool AutoCorrect { get; set; }

        public abstract ParameterInfoStates Check();
        public abstract void Correct();

        /// <summary>
        /// The delegate is invoked on every IsInvalidConfig read, so each Check and ToolTip
        /// reflects the configuration at that moment rather than at construction.
        /// </summary>
        public Rule(Func<bool> isInvalidConfig)
        {
            _isInvalidConfigDelegate = isInvalidConfig;
        }

        protected bool IsInvalidConfig
        {
            get
            {
                return _isInvalidConfigDelegate.Invoke();
            }
        }
    }

    public abstract class PropertyRule : Rule
    {
        private readonly PropertyInfo _info;
        private readonly object _obj;
        private readonly Func<string> _toolTip;

        public PropertyRule(PropertyInfo info, object obj, Func<bool> isInvalidConfig, Func<string> toolTip = null)
            : base(isInvalidConfig)
        {
            _info = info;
            _obj = obj;
            _toolTip = toolTip;
        }

        public object Obj
        {
            get { return _obj; }
        }

        public PropertyInfo Info
        {
            get { return _info; }
        }

        /// <summary>
        /// An invalid configuration overrides any custom tooltip text; without a tooltip delegate
        /// the result is null.
        /// </summary>
        public string ToolTip
        {
            get
            {
                if (IsInvalidConfig)
                {
                    return "Invalid Config";
                }

                if (_toolTip != null)
                   return _toolTip();
                  
                return null;
            }
        }

        /// <summary>
        /// Info must be a readable, non-indexed property of Obj's type, since no index arguments
        /// are passed.
        /// </summary>
        protected object GetValue()
        {
            return _info.GetValue(_obj, null);
        }

        protected void SetValue(object value)
        {
            _info.SetValue(_obj, value, null);
        }

        /// <summary>
        /// A rule belongs to a ParameterInfo when its object is a Stage with the same Id and the
        /// property name matches; rules bound to non-Stage objects never belong.
        /// </summary>
        public bool IsBelong(ParameterInfo parameterInfo)
        {
            var stage = _obj as Stage;
            if (stage == null)
            {
                return false;
            }

            return parameterInfo.StageId == stage.Id && parameterInfo.ParamName == Info.Name;
        }
    }

    public class MinMaxRule<T> : PropertyRule where T : IComparable
    {
        private readonly Func<T> _min;

        private readonly Func<T> _max;

        public MinMaxRule(PropertyInfo propertyInfo, object obj, Func<T> min, Func<T> max, Func<bool> isInvalidConfig, Func<string> toolTip = null)
            : base(propertyInfo, obj, isInvalidConfig, toolTip)
        {
            _min = min;
            _max = max;
        }

        /// <summary>
        /// By default the bound property's value cast to T; MinMaxRuleEx overrides this to check a
        /// separately supplied value.
        /// </summary>
        protected virtual T GetCheckValue()
        {
            return (T)GetValue();
        }

        public override ParameterInfoStates Check()
        {
            if (IsInvalidConfig)
            {
                return ParameterInfoStates.Unknown;
            }

            // The min and max delegates are evaluated on every Check, so bounds can follow other
            // settings. With AutoCorrect set, the property is rewritten with MakeInRange's result
            // for the current bounds, and Normal is returned without a separate range test.
            if (AutoCorrect)
            {
                SetValue(((T)GetValue()).MakeInRange(_min(), _max()));
                return ParameterInfoStates.Normal;
            }

            // This check uses GetCheckValue, whereas the AutoCorrect branch always clamps the
            // bound property itself, even in MinMaxRuleEx.
            if (!GetCheckValue().InRange(_min(), _max()))
            {
                return ParameterInfoStates.Error;
            }

            return ParameterInfoStates.Normal;
        }

        public override void Correct()
        {
            if (IsInvalidConfig)
            {
                return;
            }

            SetValue(((T)GetValue()).MakeInRange(_min(), _max()));
        }
    }

    /// <summary>
    /// Checks a value from its own delegate against the bounds. Correct does nothing, but Check
    /// with AutoCorrect still clamps the bound property through the base class.
    /// </summary>
    public class MinMaxRuleEx<T> : MinMaxRule<T> where T : IComparable
    {
        private readonly Func<T> _value;

        public MinMaxRuleEx(PropertyInfo info, object obj, Func<T> value, Func<T> min, Func<T> max, Func<bool> isInvalidConfig, Func<string> toolTip)
            : base(info, obj, min, max, isInvalidConfig, toolTip)
        {
            _value = value;
        }

        protected override T GetCheckValue()
        {
            return _value();
        }

        public override void Correct()
        {
        }
    }

    public class ValueRule<T> : PropertyRule
    {
        private Func<T, T> _value;
        private ParameterInfoStates _state;

        public ValueRule(PropertyInfo info, object obj, ParameterInfoStates state, Func<T, T> value, Func<bool> isInvalidConfig, Func<string> toolTip)
            : base(info, obj, isInvalidConfig, toolTip)
        {
            _value = value;
            _state = state;
        }

        public override ParameterInfoStates Check()
        {
            if (IsInvalidConfig)
            {
                return ParameterInfoStates.Unknown;
            }

            if (AutoCorrect)
            {
                // With AutoCorrect set, the property is replaced by the delegate's result for its
                // current value; the returned state is the fixed one passed to the constructor,
                // whatever the value.
                SetValue(_value((T)GetValue()));
            }
            return _state;
        }

        public override void Correct()
        {
            if (IsInvalidConfig)
            {
                return;
            }

            SetValue(_value((T)GetValue()));
        }
    }

    public class VisibilityRule : PropertyRule
    {
        private Func<object, ParameterInfoStates> _infoState;
        /// <summary>
        /// Same object as the base Obj; it is passed to the state delegate so the delegate can
        /// inspect the bound object.
        /// </summary>
        private object _obj;

        public VisibilityRule(PropertyInfo info, object obj, Func<object, ParameterInfoStates> infoState, Func<bool> isInvalidConfig, Func<string> toolTip)
            : base(info, obj, isInvalidConfig, toolTip)
        {
            _infoState = infoState;
            _obj = obj;
        }

        public override ParameterInfoStates Check()
        {
            if (IsInvalidConfig)
            {
                return ParameterInfoStates.Unknown;
            }

            return _infoState.Invoke(_obj);
        }

        public override void Correct()
        {
        }
    }

    public class LimitRule<T> : PropertyRule
    {
        private readonly ParameterInfoStates _state;
        private readonly Func<T, bool> _limit;

        public LimitRule(PropertyInfo info, object obj, ParameterInfoStates state, Func<T, bool> limit, Func<bool> isInvalidConfig, Func<string> toolTip)
            : base(info, obj, isInvalidConfig, toolTip)
        {
            _limit = limit;
            _state = state;
        }

        public override ParameterInfoStates Check()
        {
            if (IsInvalidConfig)
            {
                return ParameterInfoStates.Unknown;
            }

            // A predicate result of true means the configured state applies. For example, with
            // limit v => v > 100 and state Error, 150 yields Error and 50 yields Normal.
            if (!_limit((T)GetValue()))
            {
                return ParameterInfoStates.Normal;
            }

            return _state;
        }

        public override void Correct()
        {
        }
    }

    public class ListRule<T> : PropertyRule
    {
        private readonly Func<T[]> _list;

        public ListRule(PropertyInfo info, object obj, Func<T[]> list, Func<bool> isInvalidConfig, Func<string> toolTip)
            : base(info, obj, isInvalidConfig, toolTip)
        {
            _list = list;
        }

        public override ParameterInfoStates Check()
        {
            if (IsInvalidConfig)
            {
                return ParameterInfoStates.Unknown;
            }

            var value = (T[])GetValue();
            var list = _list();
            // Error when any element of the property's array is missing from the allowed list,
            // compared with Contains: allowed {1, 2, 3} and value {1, 4} gives Error, and an empty
            // array gives Normal.
            if (value.Any(v => !list.Contains(v)))
            {
                return ParameterInfoStates.Error;
            }

            return ParameterInfoStates.Normal;
        }

        public override void Correct()
        {
        }
    }

    public class ConditionRule : PropertyRule
    {
        private readonly Func<bool> _condition;

        public ConditionRule(PropertyInfo info, object obj, Func<bool> condition, Func<bool> isInvalidConfig, Func<string> toolTip)
            : base(info, obj, isInvalidConfig, toolTip)
        {
            _condition = condition;
        }

        public override ParameterInfoStates Check()
        {
            if (IsInvalidConfig)
            {
                return ParameterInfoStates.Unknown;
            }

            // The condition describes the faulty case: true yields Error, and false yields Normal.
            return _condition() ? ParameterInfoStates.Error : ParameterInfoStates.Normal;
        }

        public override void Correct()
        {
        }
    }
}
