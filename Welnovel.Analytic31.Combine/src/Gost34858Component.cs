/*
 * Plain data holder for one named component: its peaks, several concentration values, molar mass,
 * relative density, octane numbers and flags marking hydrocarbon classes or a group entry, with no
 * behavior of its own.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost34858Component
    {
        public string Name;
        /// <summary>
        /// Peaks has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        public List<Welnovel.Analytic31.Combine.Base.PeakWrapper> Peaks;
        public double Conc;
        public double MassConc;
        public double MolarConc;
        public double LiqConc;
        public double GasConc;
        public double MolarMass;
        public double RelDens;
        public double L;
        public double OctaneNumberMass;
        public double OctaneNumberMolar;
        public double OctaneNumberVolLiq;
        public bool Unsaturated;
        public int C;
        public int H;
        public bool Methane;
        public bool Ethane;
        public bool Ethylene;
        public bool Propane;
        public bool Propylene;
        public bool Butanes;
        public bool Butylenes;
        public bool IsGroup;
    }
}
