/*
 * Minimises the value of one result cell by adjusting a set of wrapped cells, using two strategies
 * that share the wrappers and their stored values. InitEx must be called before either strategy.
 * The grid path needs BeginBruteForce first, which records start values. It then alternates
 * BruteForce and PrepareNextBruteForce, which scan each cell on a grid and then narrow both the
 * grid and the windows. FindFast instead runs coordinate descent with shrinking steps on each
 * cell.
 */
using System;
using System.Linq;
using Welnovel.Analytic31.Combine.SolverMn.ExcellEmu;

namespace Welnovel.Analytic31.Combine.SolverMn
{
    public class Newton
    {
        private bool _withStartValues = true;
        /// <summary>
        /// Smallest step either search will take. It is static, so every instance shares it.
        /// </summary>
        private static double min_step = 0.000001;
        private Cell _resultCell;

        private Random _rnd = new Random();

        private double _divider = 20;
        private ChangedCellWrapper[] _wrappers;

        private double[] _startValues;

        public ExcellSheet Sheet { get; set; }

        public void InitEx(Cell resultCell, ChangedCellWrapper[] wrappers)
        {
            _resultCell = resultCell;
            _wrappers = wrappers;
        }

        public void SetWithStartValues(bool value)
        {
            _withStartValues = value;
        }

        /// <summary>
        /// While _withStartValues is on, the residual is scaled by 100 and the Euclidean distance
        /// from the start values is added. Among similar residuals this favours values near the
        /// starting point. It needs _startValues, which only BeginBruteForce sets.
        /// </summary>
        public double ResultValue()
        {
            var rValue = _resultCell.Value();
            if (_withStartValues)
            {
                double sum = 0;
                for (int i = 0; i < _wrappers.Length; i++)
                {
                    var d = _wrappers[i].Value() - _startValues[i];
                    sum += d * d;
                }
                rValue = rValue * 100 + Math.Sqrt(sum);
            }
            return rValue;
        }

        public double[] GetValues()
        {
            return (from a in _wrappers select a.Value()).ToArray();
        }

        public double MethaneValue()
        {
            return Sheet.Cell("c252").Value();
        }

        public double SumValue()
        {
            return Sheet.Cell("f277").Value();
        }

        public double Random(double min, double max)
        {
            return ((max - min)*_rnd.NextDouble()) + min;
        }

        /// <summary>
        /// Each cell is set to half its Max rather than to a random value. If half of Max lies
        /// outside the window the write is ignored, and whatever value the cell then holds is
        /// stored.
        /// </summary>
        public void RandomChangeCells()
        {
            foreach (var wrapper in _wrappers)
            {
                wrapper.SetValue(wrapper.Max/2);
                wrapper.Store();                
            }
        }

        public void BeginBruteForce()
        {
            foreach (var wrapper in _wrappers)
            {
                wrapper.Store();
            }
            _divider = 25;
            _startValues = (from a in _wrappers select a.Value()).ToArray();
        }

        /// <summary>
        /// Each cell in turn is scanned upward from Min in steps of Range/_divider until SetValue
        /// refuses a value above Max, and the best value is kept. The best score carries over to
        /// the next cell, so a cell only moves if it beats every earlier cell. Example: window [0,
        /// 10] with divider 25 gives step 0.4 and about 26 trials.
        /// </summary>
        public void BruteForce()
        {
            var wrappers = _wrappers;
            var resultValue = ResultValue();
            foreach (var wrapper in wrappers)
            {
                var min = wrapper.Min;
                var range = wrapper.Range;
                var step = range/_divider;

                var bestValue = wrapper.Value();
                while (wrapper.SetValue(min))
                {
                    var rValue = ResultValue();

                    if (rValue < resultValue)
                    {
                        bestValue = min;
                        resultValue = rValue;
                    }

                    min += step;
                }
                wrapper.SetValue(bestValue);
                wrapper.Store();
            }
        }

        public void PrepareNextBruteForce()
        {
            var wrappers = _wrappers;

            // The grid gets finer each round but never drops below 5 divisions: 25, 17.5, 12.25,
            // 8.575, 6.0025, then 5.
            _divider = Math.Max(5, _divider*0.7);

            foreach (var wrapper in wrappers)
            {
                ReduceRange(wrapper);
            }
        }

        public void FindFast(ChangedCellWrapper[] wrappers)
        {
            // Scores the plain residual, so no start values are needed.
            _withStartValues = false;
            var resultValue = ResultValue();
            double oldResultValue;
            do
            {
                // Sweeps repeat until a whole sweep lowers the result by less than 1e-8.
                oldResultValue = resultValue;
                for (int i = 0; i < wrappers.Length; i++)
                {
                    var wrapper = wrappers[i];

                    resultValue = NewtonOptimize(wrapper, resultValue);

                    ReduceRange(wrapper);
                }
            } while (!(oldResultValue - resultValue < 0.00000001));
        }

        /// <summary>
        /// The new window is a quarter of the old width, centred on the current value and clipped
        /// to the old window. Example: [0, 10] at value 9 gives [7.75, 10].
        /// </summary>
        private void ReduceRange(ChangedCellWrapper wrapper)
        {
            var newRange = wrapper.Range/4;
            wrapper.SetMax(wrapper.Value() + newRange/2);
            wrapper.SetMin(wrapper.Value() - newRange/2);
        }

        private double NewtonOptimize(ChangedCellWrapper wrapper, double resultValue)
        {
            var step1 = wrapper.Range/20;
            var step2 = wrapper.Range/20;

            var newResultValue = resultValue;
            newResultValue = step1 > min_step ? NewtonMove(wrapper, newResultValue, step1) : newResultValue;
            newResultValue = step2 > min_step ? NewtonMove(wrapper, newResultValue, -step2) : newResultValue;
            return newResultValue;
        }

        /// <summary>
        /// Moves the cell by step while each move lowers the result. A move that does not improve
        /// it is undone and the step is divided by 8. The walk ends when the step drops below
        /// min_step or a move would leave the window. The cell is left at the best value found,
        /// which is also the stored value, and the best score is returned.
        /// </summary>
        private double NewtonMove(ChangedCellWrapper wrapper, double resultValue, double step)
        {
            wrapper.Store();
            var min = resultValue;
            while (wrapper.Change(step))
            {
                var value = ResultValue();
                if (value >= min)
                {
                    wrapper.Restore();
                    step /= 8;
                    if (step < min_step)
                    {
                        break;
                    }
                    // Keeps min unchanged after a rollback, so the next Store saves the restored
                    // value again.
                    value = min;
                }
                min = value;
                wrapper.Store();
            }
            return min;
        }
    }
}
