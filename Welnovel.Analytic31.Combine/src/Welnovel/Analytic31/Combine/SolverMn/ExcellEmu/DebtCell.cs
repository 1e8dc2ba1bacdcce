/*
 * Stands in for a cell that was referenced before being added; reading its value or its change
 * flag throws, naming the missing cell.
 */
using System;

namespace Welnovel.Analytic31.Combine.SolverMn.ExcellEmu
{
    public class DebtCell:Cell
    {
        public DebtCell(string name)
            : base(name)
        {
        }

        public override double Value()
        {
            throw new InvalidOperationException(string.Format("Ячейка не создана {0}", Name));
        }

        public override bool IsValueChanged()
        {
            throw new InvalidOperationException(string.Format("Ячейка не создана {0}", Name));
        }
    }
}
