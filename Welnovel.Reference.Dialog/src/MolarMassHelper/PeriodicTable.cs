/*
 * Builds one shared dictionary from element symbol to atomic mass the first time Instance is read;
 * callers use it to sum molar masses.
 */
using System.Collections.Generic;

namespace Welnovel.Reference.Dialog.MolarMassHelper
{
    /// <summary>
    /// Maps an element symbol to its atomic mass, so the molar mass of a formula is the sum of mass
    /// times count. For example C2H6O gives 2*12.011 + 6*1.00794 + 15.9994 = 46.06904. Lookups use
    /// the dictionary's default ordinal comparer, so symbols are case-sensitive and "co" will not
    /// find "Co".
    /// </summary>
    public class PeriodicTable : Dictionary<string, double>
    {
        private static PeriodicTable _instance;
        /// <summary>
        /// Built on the first read and shared by every later caller. The private constructor keeps
        /// this the only instance.
        /// </summary>
        public static PeriodicTable Instance => _instance ?? (_instance = new PeriodicTable());

        /// <summary>
        /// Add throws on a repeated key, so each symbol is listed once. Looking up a symbol that is
        /// not listed makes the indexer throw KeyNotFoundException, so TryGetValue is the way to
        /// test for one.
        /// </summary>
        private PeriodicTable()
        {
            // Values are in grams per mole, for example O at 15.9994.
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
            Add("Kr", 83.80);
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
            Add("Te", 127.60);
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
            // The block from Ce to Lu, and the one from Th to Lr, come after the other elements.
            // Their place in the list does not affect lookup.
            Add("Ce", 140.12);
            Add("Pr", 140.9077);
            Add("Nd", 144.24);
            Add("Pm", 144.9128);
            Add("Sm", 150.36);
            Add("Eu", 151.96);
            Add("Gd", 157.25);
            Add("Tb", 158.9254);
            Add("Dy", 162.50);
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
