/*
 * Wraps one sheet cell that a solver may change and keeps it inside a [min, max] window. Change
 * and SetValue refuse any value outside the window and leave the cell as it was. Store and Restore
 * keep one saved value that the solver can roll back to.
 */
using System;
using Welnovel.Analytic31.Combine.SolverMn.ExcellEmu;

namespace Welnovel.Analytic31.Combine.SolverMn
{
    public class ChangedCellWrapper
    {
        private CellValue _cell;
        private double _min;
        private double _stored;
        private double _max;

        public double Max { get { return _max; } }

        public void SetMax(double value)
        {
            // Bounds only tighten. A value above the current max is ignored, so the window can
            // shrink but never widen.
            _max = Math.Min(value, _max);
        }

        public double Min { get { return _min; } }

        public void SetMin(double value)
        {
            _min = Math.Max(value, _min);
        }

        public double Range { get { return Max - Min; } }

        public ChangedCellWrapper(CellValue value, double min, double max)
        {
            _cell = value;
            _min = min;
            _max = max;
        }

        public ChangedCellWrapper(CellValue value, Cell min, Cell max)
        {
            _cell = value;
            // Bounds are read from these cells once, here, so later changes to those cells do not
            // move the window.
            _min = min.Value();
            _max = max.Value();
        }

        public bool Change(double step)
        {
            var value = _cell.Value() + step;
            // Example: with window [0, 10], cell value 9.5 and step 1, the new value 10.5 is
            // refused, false is returned and the cell stays at 9.5.
            if (value < _min || value > _max)
            {
                return false;
            }
            _cell.SetValue(value);
            return true;
        }

        public bool SetValue(double value)
        {
            if (value < _min || value > _max)
            {
                return false;
            }
            _cell.SetValue(value);
            return true;
        }

        public double Value()
        {
            return _cell.Value();
        }

        public void Store()
        {
            _stored = _cell.Value();
        }

        public void Restore()
        {
            _cell.SetValue(_stored);
        }
    }
}
