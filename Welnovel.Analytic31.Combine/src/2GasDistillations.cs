/*
 * Builds the same 22-point percent grid as the boiling table (0.5, 5, 10, ..., 95, 98, 99.5) for
 * distillation rows whose Temperature is left for callers to fill.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class GasDistillation
    {
        public double Percent { get; set; }
        public double Temperature { get; set; }
        public string Name { get; set; }
    }

    public class GasTemperatures
    {
        private const int Step = 5;
        private List<GasDistillation> _items = new List<GasDistillation>();

        public List<GasDistillation> Items
        {
            get { return _items; }
        }

        public GasTemperatures()
        {
            for (int i = 0; i < System.Math.Floor(105 / (double) Step) + 1; i++)
            {
                var item = new GasDistillation {Percent = i*Step};
                // Exact equality holds here because i*Step is a small integer converted to double,
                // so 0, 100 and 105 are represented exactly.
                if (item.Percent == 0)
                {
                    item.Percent = 0.5;
                }
                if (item.Percent == 100)
                {
                    item.Percent = 98;
                }
                if (item.Percent == 105)
                {
                    item.Percent = 99.5;
                }
                // ToString("f1") uses the current culture, so the decimal separator in Name
                // follows it, e.g. 99.5 may read 99,5.
                item.Name = item.Percent.ToString("f1");
                Items.Add(item);
            }
        }
    }
}
