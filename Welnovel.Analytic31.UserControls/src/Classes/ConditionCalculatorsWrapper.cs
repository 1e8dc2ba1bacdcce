/*
 * Exposes a ConditionCalculators object as an observable list of CalcTupleWrappers and keeps the
 * two in step. Each change to the observable list is mirrored into the underlying CalcTuples.
 * GetAllPaths collects the distinct binding paths the conditions use and remembers their order.
 * Convert then matches incoming values to those paths by position and asks the calculators for a
 * result. GetAllPaths must run before Convert.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class ConditionCalculatorsWrapper
    {
        #region Константы, поля

        private List<string> _paths;
        private ConditionCalculators _conditionCalculators;

        #endregion

        #region Конструкторы

        public ConditionCalculatorsWrapper()
        {
            // With no argument, the wrapper starts with an empty calculators set.
            Init(new ConditionCalculators());
        }

        public ConditionCalculatorsWrapper(ConditionCalculators conditionCalculators)
        {
            Init(conditionCalculators);
        }

        #endregion

        #region Методы private, protected 

        /// <summary>
        /// The handler is attached after the initial fill, so existing tuples are not re-inserted
        /// into CalcTuples while the loop enumerates that same list.
        /// </summary>
        private void Init(ConditionCalculators conditionCalculators)
        {
            _conditionCalculators = conditionCalculators;

            BindingPaths = new List<PathDesc>();

            CalcTupleWrappers = new ObservableCollection<CalcTupleWrapper>();
            foreach (var calcTuple in _conditionCalculators.CalcTuples)
                CalcTupleWrappers.Add(new CalcTupleWrapper(calcTuple));
            CalcTupleWrappers.CollectionChanged += CalcTupleWrappersCollectionChanged;

            DefaultValue = Brushes.White;
        }

        private void CalcTupleWrappersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no item lists, so the underlying tuples are cleared outright.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _conditionCalculators.CalcTuples.Clear();
                return;
            }

            // A Move is mirrored by index so the moved tuple leaves its old position.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                _conditionCalculators.CalcTuples.Move(e.OldStartingIndex, e.NewStartingIndex);
                return;
            }

            // For an Add or Replace, the new tuples are inserted at the same index they took in
            // the wrapper list. For a Replace, this happens before the old tuple is removed below.
            if (e.NewItems != null)
            {
                int pos = e.NewStartingIndex;
                foreach (CalcTupleWrapper wrapper in e.NewItems)
                {
                    // pos++ keeps a multi-item add in its original order, so two items added at
                    // index 3 land at 3 and 4.
                    _conditionCalculators.CalcTuples.Insert(pos++, wrapper.CalcTuple);
                }
            }
            // Removal goes by tuple rather than by index, so it still finds the old tuple after
            // the inserts above have shifted positions.
            if (e.OldItems != null)
                foreach (CalcTupleWrapper wrapper in e.OldItems)
                    _conditionCalculators.CalcTuples.Remove(wrapper.CalcTuple);
        }

        #endregion

        #region Свойства

        public Brush DefaultValue { get; set; }

        #endregion

        #region Public Methods

        public object Convert(object[] values)
        {
            var dictionary = new Dictionary<string, object>();
            // _paths is only set by GetAllPaths, and values must line up with it by position. With
            // paths ["A","B"] and values [1, 2], the dictionary becomes {A:1, B:2}.
            for (int i = 0; i < _paths.Count; i++)
            {
                dictionary[_paths[i]] = values[i];
            }
            return _conditionCalculators.Calculate(dictionary);
        }

        public List<string> GetAllPaths()
        {
            var paths = new List<string>();
            foreach (var calcTuple in _conditionCalculators.CalcTuples)
            {
                foreach (var cond in calcTuple.Calculator.ConditionCollectionSequence)
                {
                    var expr = cond as ConditionExpression;
                    if (expr != null)
                    {
                        // BindingPath2 is gathered only for Reference comparisons, where the
                        // second operand is another bound value rather than a constant.
                        AddToList(paths, expr.BindingPath);
                        if (expr.ValueType == ConditionValueType.Reference)
                            AddToList(paths, expr.BindingPath2);
                    }
                }
            }
            // Keeps this order so that Convert can match values to paths by index.
            _paths = paths;
            return paths;
        }

        private void AddToList(List<string> list, string value)
        {
            // Null or empty paths are skipped, and repeats are ignored, so each path appears once
            // in first-seen order.
            if (string.IsNullOrEmpty(value)) return;
            if (list.Contains(value)) return;

            list.Add(value);
        }

        #endregion

        #region Свойства

        public List<PathDesc> BindingPaths { get; set; }
        public string CurrentPath { get; set; }
        public ObservableCollection<CalcTupleWrapper> CalcTupleWrappers { get; private set; }
        public bool IsEmpty
        {
            // True when the wrapper list holds no tuples.
            get { return !CalcTupleWrappers.Any(); }
        }
        public bool IsInitialized { get; set; }

        #endregion
    }
}
