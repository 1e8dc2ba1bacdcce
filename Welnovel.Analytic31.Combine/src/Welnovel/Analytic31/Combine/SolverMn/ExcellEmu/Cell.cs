/*
 * Defines spreadsheet-like cells, each with a name, a value and a change flag that formulas poll
 * to decide whether to recompute. CellValue holds a constant whose flag turns on with any real
 * change and stays on until ClearValueChanged.
 */
namespace Welnovel.Analytic31.Combine.SolverMn.ExcellEmu
{
    public abstract class Cell
    {
        public string Name { get; private set; }
        public abstract double Value();
        public abstract bool IsValueChanged();
        public Cell(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// The base version does nothing; CellValue overrides it to clear its flag.
        /// </summary>
        public virtual void ClearValueChanged()
        {
        }
    }

    public class CellValue : Cell
    {
        private bool _isValueChanged = false;
        private double _value;

        public CellValue(string name, double value)
            : base(name)
        {
            this._value = value;
        }
        public override double Value()
        {
            return _value;
        }

        public override bool IsValueChanged()
        {
            return _isValueChanged;
        }

        public void SetValue(double value)
        {
            // Example: with value 3, SetValue(3) leaves the flag false, SetValue(4) sets it, and a
            // later SetValue(3) keeps it true.
            _isValueChanged = _isValueChanged || value != _value;
            this._value = value;
        }

        public override void ClearValueChanged()
        {
            _isValueChanged = false;
        }
    }
}
