/*
 * Turns a chemical formula string into a count of atoms per element symbol, reading only the keys
 * of a table the caller passes in. Parse splits the formula into runs of non-digits, each followed
 * by an optional number. It asks FindElements to resolve each run into symbols found in the table,
 * then adds one for each symbol and adds the trailing number minus one to the run's last symbol.
 * PeriodicTable is a lazily built dictionary from element symbols to atomic masses, and it can
 * serve as that table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static class FormulaParser
    {
        /// <summary>
        /// Counts build up across runs, so "CH3CH2OH" splits into CH/3, CH/2 and OH with no number,
        /// which gives C=2, H=6, O=1. An empty formula, or one made only of digits, gives an empty
        /// dictionary.
        /// </summary>
        public static Dictionary<string, int> Parse(string formula, Dictionary<string, double> table)
        {
            var result = new Dictionary<string, int>();
            // The non-digit group is greedy, so every character up to the next digit forms one
            // run, and a number can only ever apply to what ends that run.
            var matrix = new Regex(@"(\D+)(\d*)");
            if (!matrix.Match(formula).Success) return result;

            foreach (Match m in matrix.Matches(formula))
            {
                var elements = FindElements(m.Groups[1].Value, table);
                // A run with no capital letter, or with any symbol that is not in the table,
                // resolves to nothing, and its number is thrown away with it.
                if (!elements.Any()) continue;

                foreach (var e in elements)
                {
                    if (!result.ContainsKey(e)) result[e] = 0;
                    result[e]++;
                }

                // The last symbol was already counted once in the loop above, which is why one is
                // subtracted. In "CH4", C gets 1 and H gets 1 + 4 - 1 = 4. A number of 0 removes
                // one from that symbol's running total.
                if (m.Groups[2].Value != "") result[elements.Last()] += Convert.ToInt32(m.Groups[2].Value) - 1;
            }
            return result;
        }

        /// <summary>
        /// Tries the whole run as a single key first, so a run that is itself a symbol resolves as
        /// one element and is not split. Otherwise the run is cut into pieces of one capital letter
        /// followed by at most one lowercase letter.
        /// </summary>
        private static List<string> FindElements(string formula, Dictionary<string, double> table)
        {
            var result = new List<string>();
            if (table.Keys.Contains(formula))
            {
                result.Add(formula);
                return result;
            }
            // Characters outside such pieces are skipped, so "n-C" resolves to just C, and
            // "n-C4H10" parses to C=4, H=10.
            var matrix = new Regex(@"([A-Z]{1}[a-z]?)");
            if (!matrix.Match(formula).Success) return result;
            foreach (Match m in matrix.Matches(formula))
            {
                // One unknown symbol empties the whole list, so the run is dropped entirely rather
                // than partly counted.
                if (!table.Keys.Contains(m.Groups[1].Value))
                {
                    result.Clear();
                    return result;
                }
                result.Add(m.Groups[1].Value);
            }
            return result;
        }
    }

    /// <summary>
    /// Maps element symbols to atomic masses. The private constructor leaves Instance as the only
    /// way to get one, and Add would throw if a symbol were listed twice.
    /// </summary>
    public class PeriodicTable : Dictionary<string, double>
    {
        private static PeriodicTable _instance;

        public static PeriodicTable Instance
        {
            // Built on first access and the same object returned afterwards.
            get { return _instance ?? (_instance = new PeriodicTable()); }
        }

        private PeriodicTable()
        {
            Add("H", 1.00794);
            Add("He", 4.002602);
            Add("Li", 6.941);
            Add("Be", 9.0218);
            Add("B", 10.811);
            Add("C", 12.011);
            Add("N", 14.0067);
            Add("O", 15.9994);
            Add("F", 18.998403);
            Add("Ne", 20.179);
            Add("Na", 22.98977);
            Add("Mg", 24.305);
            Add("Al", 26.98154);
            Add("Si", 28.0855);
            Add("P", 30.97376);
            Add("S", 32.066);
            Add("Cl", 35.453);
            Add("Ar", 39.948);
            Add("K", 39.0983);
            Add("Ca", 40.078);
            Add("Sc", 44.95591);
            Add("Ti", 47.88);
            Add("V", 50.9415);
            Add("Cr", 51.9961);
            Add("Mn", 54.938);
            Add("Fe", 55.847);
            Add("Co", 58.9332);
            Add("Ni", 58.69);
            Add("Cu", 63.546);
            Add("Zn", 65.39);
            Add("Ga", 69.723);
            Add("Ge", 72.59);
            Add("As", 74.9216);
            Add("Se", 78.96);
            Add("Br", 79.904);
            Add("Kr", 83.8);
            Add("Rb", 85.4678);
            Add("Sr", 87.62);
            Add("Y", 88.9059);
            Add("Zr", 91.224);
            Add("Nb", 92.9064);
            Add("Mo", 95.94);
            Add("Tc", 97.9072);
            Add("Ru", 101.07);
            Add("Rh", 102.9055);
            Add("Pd", 106.42);
            Add("Ag", 107.8682);
            Add("Cd", 112.41);
            Add("In", 114.82);
            Add("Sn", 118.71);
            Add("Sb", 121.75);
            Add("Te", 127.6);
            Add("I", 126.9045);
            Add("Xe", 131.29);
            Add("Cs", 132.9054);
            Add("Ba", 137.33);
            Add("La", 138.9055);
            Add("Hf", 178.49);
            Add("Ta", 180.9479);
            Add("W", 183.85);
            Add("Re", 186.207);
            Add("Os", 190.2);
            Add("Ir", 192.22);
            Add("Pt", 195.08);
            Add("Au", 196.9665);
            Add("Hg", 200.59);
            Add("Tl", 204.383);
            Add("Pb", 207.2);
            Add("Bi", 208.9804);
            Add("Po", 208.9824);
            Add("At", 209.9871);
            Add("Rn", 222.0176);
            Add("Fr", 223.0197);
            Add("Ra", 226.0254);
            Add("Ac", 227.0278);
            Add("Ku", 261);
            Add("Ns", 262);
            Add("Ce", 140.12);
            Add("Pr", 140.9077);
            Add("Nd", 144.24);
            Add("Pm", 144.9128);
            Add("Sm", 150.36);
            Add("Eu", 151.96);
            Add("Gd", 157.25);
            Add("Tb", 158.9254);
            Add("Dy", 162.5);
            Add("Ho", 164.9304);
            Add("Er", 167.26);
            Add("Tm", 168.9342);
            Add("Yb", 173.04);
            Add("Lu", 174.967);
            Add("Th", 232.0381);
            Add("Pa", 231.0359);
            Add("U", 238.0289);
            Add("Np", 237.0482);
            Add("Pu", 244.0642);
            Add("Am", 243.0614);
            Add("Cm", 247.0703);
            Add("Bk", 247.0703);
            Add("Cf", 251.0796);
            Add("Es", 252.0828);
            Add("Fm", 257.0951);
            Add("Md", 258.0986);
            Add("No", 259.1009);
            Add("Lr", 260.1054);
        }
    }
}
