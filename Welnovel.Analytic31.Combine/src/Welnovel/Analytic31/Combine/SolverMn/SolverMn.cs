/*
 * Runs a fit over an emulated spreadsheet. Five input values are written into fixed cells, the
 * cells listed by SolverMnSheetInitializer.ChangeCells become bounded variables, and Newton
 * minimises cell k272 by changing them. Find uses the grid search with a start-value penalty;
 * FindFast uses coordinate descent. Both report the plain k272 value as Err, cell c252 as Methane,
 * the elapsed time and a block of cells. Init must run first to fill the sheet.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Welnovel.Analytic31.Combine.SolverMn.ExcellEmu;

namespace Welnovel.Analytic31.Combine.SolverMn
{
    public class SolverMn
    {
        /// <summary>
        /// This one sheet is shared by all calls on this instance, and Newton reads it through its
        /// Sheet property.
        /// </summary>
        public ExcellSheet _ = new ExcellSheet();

        public void Init()
        {
            _.Clear();
            SolverMnSheetInitializer.Init(_);
        }

        public Gost34704Result Find(double methane, double ethane, double propan, double butan, double cO2)
        {
            var sw = Stopwatch.StartNew();
            var result = new Gost34704Result();
            _.CellValue("b45").SetValue(methane);
            _.CellValue("b46").SetValue(ethane);
            _.CellValue("b47").SetValue(propan);
            _.CellValue("b48").SetValue(butan);
            _.CellValue("b51").SetValue(cO2);

            var changedCells = SolverMnSheetInitializer.ChangeCells(_);

            var wrappers = CreateCellWrappers(changedCells);

            var newton = new Newton();

            _.ResetCache();
            var cell = _.Cell("k272");

            newton.InitEx(cell, wrappers);
            newton.Sheet = _;
            newton.SetWithStartValues(true);
            newton.BeginBruteForce();
            // Seven rounds of scan and shrink, with grid divisors 25, 17.5, 12.25, 8.575, 6.0025,
            // 5 and 5.
            for (int i = 0; i < 7; i++)
            {
                newton.BruteForce();
                newton.PrepareNextBruteForce();
            }
            // Turning the penalty off makes Err the bare value of k272 rather than the penalised
            // score.
            newton.SetWithStartValues(false);
            var resultValue = newton.ResultValue();
            var values = newton.GetValues();
            var M = newton.MethaneValue();
            var S = newton.SumValue();
            result.Methane = M;
            result.Err = resultValue;
            result.Time = sw.ElapsedMilliseconds;
            result.Matrix = GetMatrix();
            return result;
        }

        /// <summary>
        /// Reads rows 272 to 275 in order, taking in each row every column that EnumerateColumns
        /// yields for b to e.
        /// </summary>
        private double[] GetMatrix()
        {
            var result = new List<double>();
            for (int i = 272; i <= 275; i++)
            {
                foreach (var c in SolverMnSheetInitializer.EnumerateColumns("b", "e"))
                {
                    result.Add(_.Cell(SolverMnSheetInitializer.CellName(c, i)).Value());
                }
            }
            return result.ToArray();
        }

        public Gost34704Result FindFast(double methane, double ethane, double propan, double butan, double cO2)
        {
            var sw = Stopwatch.StartNew();
            var result = new Gost34704Result();
            _.CellValue("b45").SetValue(methane);
            _.CellValue("b46").SetValue(ethane);
            _.CellValue("b47").SetValue(propan);
            _.CellValue("b48").SetValue(butan);
            _.CellValue("b51").SetValue(cO2);

            var changedCells = SolverMnSheetInitializer.ChangeCells(_);

            var wrappers = CreateCellWrappers(changedCells);

            var newton = new Newton();

            _.ResetCache();
            var cell = _.Cell("k272");
            newton.InitEx(cell, wrappers);
            newton.Sheet = _;
            newton.FindFast(wrappers);
            var resultValue = newton.ResultValue();
            var values = newton.GetValues();
            var M = newton.MethaneValue();
            var S = newton.SumValue();
            result.Methane = M;
            result.Err = resultValue;
            result.Time = sw.ElapsedMilliseconds;
            result.Matrix = GetMatrix();
            return result;
        }

        /// <summary>
        /// Bounds for each changed cell come from rows 259 and 260 of its column, taken from the
        /// first character of the name. A name such as d10 uses d259 and d260, so only a one-letter
        /// column is read.
        /// </summary>
        public ChangedCellWrapper[] CreateCellWrappers(ChangedCells changedCells)
        {
            var wrappers = new List<ChangedCellWrapper>();
            foreach (var name in changedCells.Names)
            {
                var source = _.CellValue(name);
                var min = _.Cell(string.Format("{0}{1}", name[0], 259));
                var max = _.Cell(string.Format("{0}{1}", name[0], 260));
                wrappers.Add(new ChangedCellWrapper(source, min, max));
            }
            return wrappers.ToArray();
        }
    }

    public class Gost34704Result
    {
        public double Methane { get; set; }
        public double Err { get; set; }
        /// <summary>
        /// Elapsed milliseconds from the stopwatch, covering the writes and the search but not the
        /// reading of Matrix, which happens after Time is set.
        /// </summary>
        public double Time { get; set; }
        public double[] Matrix { get; set; }
    }
}
