/*
 * Computes a cell from its referenced cells through a delegate and caches the result. The cache is
 * refreshed after ResetCache or whenever any referenced cell reports a change. A formula reports a
 * change when any of its references does, so change flags pass along chains of formulas.
 */
using System;
using System.Linq;

namespace Welnovel.Analytic31.Combine.SolverMn.ExcellEmu
{
    public class CellFormula : Cell
    {
        Func<Cell[], double> _calc;
        bool _isCalculated;
        double _calculatedValue;
        Cell[] _referencedCells;

        public CellFormula(string name, Func<Cell[], double> calc)
            : base(name)
        {
            _calc = calc;
        }

        public Cell[] ReferencedCells
        {
            get { return _referencedCells; }
            set { _referencedCells = value; }
        }


        public void ResetCache()
        { 
            this._isCalculated = false;
        }

        public override double Value()
        {
            if (!_isCalculated || IsValueChanged())
            {
                _calculatedValue = _calc(ReferencedCells);
                _isCalculated = true;
            }
            return _calculatedValue;
        }
        

        public override bool IsValueChanged()
        {
            if (_referencedCells != null)
            {
                return _referencedCells.Any(a => a.IsValueChanged());
            }
            // A formula without references counts as always changed, so Value calls the delegate
            // with null on every read.
            return true;
        }
    }
}
