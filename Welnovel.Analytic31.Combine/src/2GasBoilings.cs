/*
 * Builds a fixed table of 22 boiling rows on a 5 percent grid, with the grid's ends moved: 0
 * becomes 0.5, 100 becomes 98 and 105 becomes 99.5. Mass and Volume are left at 0 for callers to
 * fill.
 */
using System;
using System.Collections.Generic;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{

    public class GasBoiling
    {
        public string Name { get; set; }
        public double Percent { get; set; }
        public double Mass { get; set; }
        public double Volume { get; set; }
    }

    public class GasBoilings
    {
        private const int Step = 5;
        private const double Epsilon = 0.01;
        private readonly List<GasBoiling> _items = new List<GasBoiling>();

        public GasBoilings()
        {
            // Floor(105 / 5.0) + 1 = 22 passes, i = 0..21, giving 0, 5, ..., 105 before
            // replacement and 0.5, 5, ..., 95, 98, 99.5 after, still ascending.
            for (int i = 0; i < Math.Floor(105 / (double) Step) + 1; i++)
            {
                var item = new GasBoiling {Percent = i*Step};
                if (Math.Abs(item.Percent - 0) < Epsilon)
                {
                    item.Percent = 0.5;
                }
                if (Math.Abs(item.Percent - 100) < Epsilon)
                {
                    item.Percent = 98;
                }
                if (Math.Abs(item.Percent - 105) < Epsilon)
                {
                    item.Percent = 99.5;
                }
                // The name is taken after replacement, so the first row is named from 0.5, not 0.
                item.Name = item.Percent.Round("F1");
                _items.Add(item);
            }
        }


        public List<GasBoiling> Items
        {
            get { return _items; }
        }
    }
}
