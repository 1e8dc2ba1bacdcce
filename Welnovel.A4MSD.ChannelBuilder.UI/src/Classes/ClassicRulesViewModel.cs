/*
 * Generic editor for one array of ClassicRuleDef-derived rules, plus shared combo box values and a
 * non-generic interface that grids use. ClassicRulesViewModel<T> reaches its array only through a
 * getter and setter pair, so one class can serve any slot of a rules definition. Each add, remove
 * or reset writes a new array through the setter and then rebuilds Rules from the getter.
 * ClassicRuleViewModel<T> shows a rule's ranges as text, parses edits back into Range arrays and
 * derives Result from both range lists and the operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.ChannelBuilder.Utils;
using Welnovel.A4MSD.ChannelBuilder.UI.Properties;
using System.Windows;
using Welnovel.A4MSD.UI.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel;

namespace Welnovel.A4MSD.ChannelBuilder.UI.Classes
{
    /// <summary>
    /// T needs a parameterless constructor because Tik creates new rules with new T.
    /// </summary>
    public class ClassicRulesViewModel<T> : BaseViewModel, IClassicRulesViewModel
        where T : ClassicRuleDef, new()
    {
        private readonly Action<T[]> _set;
        private readonly Func<T[]> _get;
        /// <summary>
        /// Decides what Default restores: one rule built by Tik when true, or an empty array when
        /// false.
        /// </summary>
        protected readonly bool _isDefTik;

        public ClassicRulesViewModel(Action<T[]> setter, Func<T[]> getter, bool isDefTik)
        {
            _isDefTik = isDefTik;
            _set = setter;
            _get = getter;
            // The getter must see what the setter stores, since a null array is replaced with an
            // empty one and then read back.
            if (Get() == null)
            {
                Set(new T[0]);
            }

            CreateViewRules();

            SelectedRule = Rules.FirstOrDefault();
        }

        /// <summary>
        /// Virtual so a derived editor can wrap each rule in its own view model type.
        /// CreateViewRules calls it for every rule.
        /// </summary>
        protected virtual ClassicRuleViewModel<T> ConvertToView(T ruleDef)
        {
            return new ClassicRuleViewModel<T>(ruleDef);
        }

        protected void Set(T[] newRules)
        {
            _set(newRules);
        }

        protected T[] Get()
        {
            return _get();
        }

        public int SelectedIndex
        {
            get;
            private set;
        }

        ClassicRuleViewModel<T> _selectedRule;
        public ClassicRuleViewModel<T> SelectedRule
        {
            get { return _selectedRule; }
            set
            {
                _selectedRule = value;

                SelectedIndex = UIHelper.IndexOf(Rules, value);
                
                // SelectedIndex is recomputed from the new value, and both names are raised
                // together.
                OnPropertyChanged("SelectedRule", SelectedIndexStr);
            }
        }
        public const string SelectedIndexStr = "SelectedIndex";

        ClassicRuleViewModel<T>[] _rules;
        public ClassicRuleViewModel<T>[] Rules
        {
            get { return _rules; }
            set
            {
                _rules = value;
                
                OnPropertyChanged("Rules");
            }
        }

        private void CreateViewRules()
        {
            Rules = Get().Select(ConvertToView).ToArray();
        }

        private void ApplyNewRules(IEnumerable<T> rules)
        {
            Set(rules.ToArray());

            CreateViewRules();
        }

        public void AddRule()
        {
            // Appends one new rule to a copy of the current array and selects it, at the end of
            // the list.
            ApplyNewRules(Get().AddToCollection(Tik()));

            SelectedRule = Rules.LastOrDefault();
        }

        private T Tik()
        {
            // Both range lists start as RangeUtils.Tik(), with no operation between them.
            var result = new T
            {
                MainRanges = RangeUtils.Tik(),
                AdditionRanges = RangeUtils.Tik(),
                RangeOperation = RangeOperations.None
            };

            return result;
        }

        public void RemoveRules(IList items)
        {
            if (items == null) return;
            // Items come as a plain IList, which ClassicRulesGrid fills from its grid's
            // SelectedItems. Cast throws if any item is not a ClassicRuleViewModel<T>.
            var rules = items.Cast<ClassicRuleViewModel<T>>().ToArray();
            if (!rules.Any())
            {
                return;
            }

            var last = rules.Last();

            // Lands the selection where the first row of a contiguous removed block was. Removing
            // indices 2 and 3 gives 3 - 2 + 1 = 2.
            var selectedIndex = Array.IndexOf(Rules, last) - rules.Length + 1;

            ApplyNewRules(Rules.RemoveFromCollection(rules).Select(a => a.RuleDef));

            SelectedRule = Rules.Select(selectedIndex);
        }

        public void Default()
        {
            // Replaces all rules, so any rules the user made are dropped.
            ApplyNewRules(_isDefTik ? new[] { Tik() } : new T[0]);

            SelectedRule = Rules.FirstOrDefault();
        }
    }

    /// <summary>
    /// Wraps one rule. Changing the range text or the operation also raises Result, because Result
    /// is computed from all three.
    /// </summary>
    public class ClassicRuleViewModel<T> : BaseViewModel 
            where T : ClassicRuleDef
    {
        protected readonly T _;

        public T RuleDef
        {
            get { return _; }
        }

        public const string ResultStr = "Result";
        public ClassicRuleViewModel(T ruleDef)
        {
            _ = ruleDef;            
        }

        public string MainRanges
        {
            get { return ChannelBuilderUIUtils.ToString(_.MainRanges); }
            set
            {
                // Text is parsed by FromString, so text that yields no ranges stores the
                // RangeUtils.Tik() array.
                _.MainRanges = ChannelBuilderUIUtils.FromString(value);

                OnPropertyChanged("MainRanges", ResultStr);
            }
        }

        public string AdditionRanges
        {
            get { return ChannelBuilderUIUtils.ToString(_.AdditionRanges); }
            set
            {
                _.AdditionRanges = ChannelBuilderUIUtils.FromString(value);

                OnPropertyChanged("AdditionRanges", ResultStr);
            }
        }

        public int RangeOperation
        {
            get { return _.RangeOperation; }
            set
            {
                _.RangeOperation = value;

                OnPropertyChanged("RangeOperation", ResultStr);
            }
        }

        /// <summary>
        /// Recomputed on each read from the current ranges and operation; nothing is cached.
        /// </summary>
        public string Result
        {
            get
            {
                var ranges = RangeUtils.GetResult(_.MainRanges, _.AdditionRanges, _.RangeOperation);

                return ChannelBuilderUIUtils.ToString(ranges);
            }
        }        
    }

    public static class ChannelBuilderUIHelper
    {
        /// <summary>
        /// Combo box items that pair each of the three RangeOperations values with its resource
        /// label. The static constructor fills them once.
        /// </summary>
        public static MSDComboBoxValue[] OperationValues;

        static ChannelBuilderUIHelper()
        {
            OperationValues = MSDComboBoxValue.Create(RangeOperations.None, Resources.RangeOperations_None,
                        RangeOperations.Add, Resources.RangeOperations_Add,
                        RangeOperations.Sub, Resources.RangeOperations_Sub);
        }
    }

    /// <summary>
    /// Non-generic so that ClassicRulesGrid can bind to an editor of any T through one dependency
    /// property.
    /// </summary>
    public interface IClassicRulesViewModel
    {
        void AddRule();
        void RemoveRules(IList items);
        void Default();
    }
}
