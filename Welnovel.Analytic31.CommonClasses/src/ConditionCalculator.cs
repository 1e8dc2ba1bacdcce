/*
 * Evaluates rule tables against a dictionary of named values. ConditionCalculators keeps ordered
 * CalcTuple pairs and returns the Value of the first pair whose ConditionCalculator yields true.
 * Each ConditionCalculator reads its ConditionCollection as alternating ConditionExpression and
 * ConditionLogic items. It resolves every expression through GetValues and
 * ConditionExpression.Calculate and drops results that could not be computed. It then folds the
 * rest strictly left to right or, when SequentialExecution is false, collapses And runs first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public class ConditionCalculators
    {
        public ConditionCalculators()
        {
            CalcTuples = new ObservableCollection<CalcTuple>();
        }

        /// <summary>
        /// The first match wins, so the order of CalcTuples is priority order. The result is null
        /// when no calculator yields true or the collection is empty. It is also null when any
        /// calculator throws; the exception is logged and the scan stops.
        /// </summary>
        public object Calculate(Dictionary<string, object> dicValues)
        {
            try
            {
                foreach (var tuple in CalcTuples)
                {
                    if (tuple.Calculator.Calculate(dicValues))
                        return tuple.Value;
                }
            }
            catch (Exception e)
            {
                StaticLog.Log(e, true);
            }
            return null;
        }

        public ObservableCollection<CalcTuple> CalcTuples { get; private set; }
    }

    public class CalcTuple
    {
        public CalcTuple(ConditionCalculator calculator, object value)
        {
            Calculator = calculator;
            Value = value;
        }

        public ConditionCalculator Calculator { get; private set; }

        public object Value { get; set; }
    }

    public class ConditionCalculator
    {
        public ConditionCalculator()
        {
            ConditionCollectionSequence = new ConditionCollection();
            SequentialExecution = true;
        }

        public ConditionCollection ConditionCollectionSequence { get; private set; }

        public bool SequentialExecution { get; set; }

        /// <summary>
        /// Works in phases: build a flat list of bool results and ConditionLogic operators,
        /// optionally collapse And runs, then fold. An empty collection, or one whose expressions
        /// all fail to resolve, returns false.
        /// </summary>
        public bool Calculate(Dictionary<string, object> dicValues)
        {
            var collection = ConditionCollectionSequence;
            var values = new List<object>();
            int state = 0;
            bool? hasNext = null;

            foreach (var child in collection)
            {
                // State 0 expects an expression and state 1 an operator. A non-expression item met
                // in state 0 is skipped without changing state.
                switch (state)
                {
                    case 0:
                        {
                            var condition = child as ConditionExpression;
                            if (condition == null) continue;
                            object val, val2;
                            // hasNext is null when a bound value is missing or the comparison
                            // cannot be made. For example, a Digit expression whose BindingPath is
                            // absent from dicValues yields null here.
                            hasNext = !GetValues(dicValues, condition, out val, out val2) ? (bool?)null : condition.Calculate(val, val2);
                            state = 1;
                        }
                        break;
                    case 1:
                        // A non-ConditionLogic item in operator position throws
                        // InvalidCastException, which ConditionCalculators.Calculate catches and
                        // logs.
                        var logic = (ConditionLogic)child;
                        // A null result is dropped together with the operator after it.
                        if (hasNext.HasValue)
                        {
                            values.Add(hasNext);
                            values.Add(logic);
                        }
                        hasNext = null;
                        state = 0;
                        break;
                    default:
                        continue;
                }
            }
            // The last expression has no operator after it, so its result is added here only if it
            // was computed.
            if (hasNext.HasValue) values.Add(hasNext);

            state = 0;
            var result = false;
            var lastLogic = ConditionLogic.And;

            // Gives And precedence: each run of And-joined operands is reduced to one bool in
            // values2, and other operators are copied through. Example: T Or F And F becomes T Or
            // F, which folds to true, whereas sequential folding gives (T Or F) And F = false.
            if (!SequentialExecution)
            {
                var values2 = new List<object>();
                bool? last = null;
                foreach (var val in values)
                {
                    switch (state)
                    {
                        case 0:
                            // Null results are never stored, so every operand here is a bool.
                            last = (bool)val;
                            state = 1;
                            break;
                        case 1:
                            lastLogic = (ConditionLogic)val;
                            if (lastLogic == ConditionLogic.And) state = 2;
                            else
                            {
                                if(last.HasValue) values2.Add(last.Value);
                                values2.Add(lastLogic);
                                last = null;
                                state = 0;
                            }
                            break;
                        // When last was already consumed, this And continues a chain. The reduced
                        // value at the end of values2 is replaced by its conjunction with val, so
                        // A And B And C collapses to one entry.
                        case 2:
                            if (!last.HasValue)
                            {
                                var lastIndex = values2.Count - 1;
                                last = (bool)values2[lastIndex];
                                values2[lastIndex] = (bool)last && (bool)val;
                            }
                            else values2.Add(last.Value && (bool) val);

                            last = null;
                            state = 1;
                            break;
                    }
                }
                values = values2;
                // An operand not followed by And is still pending in last and must be appended
                // here.
                if(last != null) values.Add(last.Value);
            }
            state = 0;
            // Left-to-right fold: the first operand seeds result, then each operator combines the
            // running result with the next operand. An operator with no operand after it is
            // ignored.
            foreach (var val in values)
            {
                switch (state)
                {
                    case 0:
                        result = (bool)val;
                        state = 1;
                        break;
                    case 1:
                        lastLogic = (ConditionLogic)val;
                        state = 2;
                        break;
                    case 2:
                        // Or and And are matched explicitly; every other ConditionLogic value is
                        // treated as exclusive or.
                        if (lastLogic == ConditionLogic.Or) result = result || (bool)val;
                        else if (lastLogic == ConditionLogic.And) result = result && (bool)val;
                        else result = result ^ (bool)val;
                        
                        state = 1;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false, so the expression counts as unresolved, when BindingPath is empty or
        /// absent from dicValue. Only Reference expressions also require BindingPath2, whose value
        /// becomes the right operand; for other types value2 stays null.
        /// </summary>
        private bool GetValues(Dictionary<string, object> dicValue, ConditionExpression conditionExpression, out object value1, out object value2)
        {
            string bindingPath = conditionExpression.BindingPath;
            value1 = value2 = null;
            if (string.IsNullOrEmpty(bindingPath)) return false;
            if (!dicValue.TryGetValue(bindingPath, out value1)) return false;
            if (conditionExpression.ValueType != ConditionValueType.Reference) return true;
            var bindingPath2 = conditionExpression.BindingPath2;
            if (string.IsNullOrEmpty(bindingPath2)) return false;
            return dicValue.TryGetValue(bindingPath2, out value2);
        }

    }
}
