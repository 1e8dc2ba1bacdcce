/*
 * Pairs one condition calculator with its highlight color and edits that calculator's condition
 * sequence. The sequence alternates expressions and the logic joining them, as in expression,
 * logic, expression. AddNew appends in that pattern, and RemoveAt drops an expression together
 * with the logic before it. Changing Color writes through to the wrapped tuple and raises a
 * property change.
 */
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class CalcTupleWrapper : BasePropertyChanged
    {
        #region Static Fields

        /// <summary>
        /// Eight-color palette used to give successive new tuples distinct default colors.
        /// </summary>
        public static Color[] ColorCollection = new[]
                                                    {
                                                        Colors.LightSalmon, Colors.Gold, Colors.YellowGreen,
                                                        Colors.LightGreen,
                                                        Colors.MediumAquamarine, Colors.LightSkyBlue, Colors.Violet,
                                                        Colors.LightGray
                                                    };

        #endregion

        #region Константы, поля

        private readonly CalcTuple _calcTuple;

        #endregion

        #region Public Methods

        public static Color GetColorByNum(int num)
        {
            // The index wraps around the palette, so 9 % 8 = 1 gives Gold.
            return ColorCollection[num%ColorCollection.Length];
        }

        #endregion

        #region Конструкторы

        public CalcTupleWrapper() : this(0)
        {
        }

        public CalcTupleWrapper(int index)
        {
            // A fresh tuple gets an empty calculator and the palette color for its position.
            _calcTuple = new CalcTuple(new ConditionCalculator(), GetColorByNum(index));
        }

        public CalcTupleWrapper(CalcTuple calcTuple)
        {
            _calcTuple = calcTuple;
        }

        #endregion

        #region Свойства

        public CalcTuple CalcTuple
        {
            get { return _calcTuple; }
        }

        public ConditionCalculator Calculator
        {
            get { return _calcTuple.Calculator; }
        }

        public Color Color
        {
            // The tuple's Value must hold a Color for this cast to succeed.
            get { return (Color) _calcTuple.Value; }
            set
            {
                _calcTuple.Value = value;
                OnPropertyChanged("Color");
            }
        }

        #endregion

        #region Public Methods

        public void AddNew(string path)
        {
            // New expressions start comparing the path with itself for equality as a digit value,
            // with both binding paths set to the same path.
            Calculator.ConditionCollectionSequence.Add(new ConditionExpression
                                                           {
                                                               BindingPath = path,
                                                               BindingPath2 = path,
                                                               CompareType = ConditionCompareType.Eq,
                                                               ValueType = ConditionValueType.Digit
                                                           });
        }

        public void ChangeAt(int pos, ConditionLogic logic)
        {
            // Intended for a logic slot, which sits at an odd index in the alternating sequence.
            Calculator.ConditionCollectionSequence[pos] = logic;
        }
        
        public void RemoveAt(int pos)
        {
            var collection = Calculator.ConditionCollectionSequence;

            // pos must be at least 1, since the element before it is the logic that joined this
            // expression to the previous one.
            var el = collection[pos];
            var el2 = collection[pos - 1];
            collection.Remove(el);
            collection.Remove(el2);
        }

        public void AddNew(string path, ConditionLogic logic)
        {
            // The logic goes in before the expression to keep the alternating order.
            Calculator.ConditionCollectionSequence.Add(logic);
            AddNew(path);
        }

        #endregion
    }
}
