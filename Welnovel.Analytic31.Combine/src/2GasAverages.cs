/*
 * Plain data holders for averaged gas values: GasAverage carries one named row of mass, density
 * and pressure figures with their Div counterparts, and GasAverages pairs a list of such rows with
 * one separate total row.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class GasAverage
    {
        public string Name { get; set; }

        public double Mass { get; set; }
        public double Density { get; set; }
        public double Density15 { get; set; }
        public double Pressure { get; set; }
        public double DivMass { get; set; }
        public double DivDensity { get; set; }
        public double DivPressure { get; set; }
    }

    public class GasAverages
    {
        public GasAverage Total
        {
            get { return _total; }
        }

        public List<GasAverage> Items
        {
            get { return _items; }
            set {  }
        }

        /// <summary>
        /// Both the list and the total are created once and never replaced, so callers fill them
        /// through the returned objects.
        /// </summary>
        private readonly List<GasAverage> _items = new List<GasAverage>();
        readonly GasAverage _total = new GasAverage();
    }
}
