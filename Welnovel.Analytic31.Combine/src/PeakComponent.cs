/*
 * Declares data holders that have only auto-properties and no logic. They cover peak component
 * results, which carry both numeric and string values, and fugacity and hydrocarbon density
 * records keyed by a string. They also hold density and pressure series for each temperature, in
 * both text and double forms, and collections that group records under one temperature.
 * Reference-type properties and lists are not initialized, so they read as null until a caller
 * assigns them.
 */
using System.Collections.Generic;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Numeric concentrations sit next to Output strings, and nothing here keeps each pair in step,
    /// so code that sets one must set the other.
    /// </summary>
    public class PeakComponent
    {
        #region Properties

        public string Name { get; set; }
        public string Formula { get; set; }
        public Component Component { get; set; }
        public string Group { get; set; }

        public double AverageConcentration { get; set; }

        public double MolarConcentration { get; set; }
        public string OutputMolarConcentration { get; set; }
        public double MassConcentration { get; set; }
        public string OutputMassConcentration { get; set; }
        public double Temp { get; set; }
        public double MolarMass { get; set; }
        public bool IsUnsaturated { get; set; }
        public int PeakQuantity { get; set; }

        #endregion
    }

    /// <summary>
    /// Carries each concentration both as a double and as a string, the same split as in
    /// PeakComponent.
    /// </summary>
    public class ResultPeaksMassMolar
    {
        #region Properties

        public string Name { get; set; }
        public double MolarConcentrationDouble { get; set; }
        public double MassConcentrationDouble { get; set; }
        public string MolarConcentration { get; set; }
        public string MassConcentration { get; set; }
        public double PeakIndexNumber { get; set; }

        #endregion
    }


    public class FugacityLpgp
    {
        #region Properties

        public string Key { get; set; }
        public string Formula { get; set; }
        public double Pressure { get; set; }
        public double Fugacity { get; set; }

        #endregion
    }

    public class FormulaFugacity
    {
        #region Properties

        public string Key { get; set; }
        public double Pressure { get; set; }
        public double Fugacity { get; set; }
        public double Temperature { get; set; }

        #endregion
    }


    public class HydrocarbonDensity
    {
        #region Properties

        public string Key { get; set; }
        public double Temperature { get; set; }
        public double Density { get; set; }

        #endregion
    }

    /// <summary>
    /// Text counterpart of FinalDensity: the temperature and each density are held as strings
    /// rather than numbers.
    /// </summary>
    public class FinalDensityRound
    {
        #region Properties

        public string Temperature { get; set; }
        public List<string> Densities { get; set; }

        #endregion
    }

    public class FinalDensity
    {
        #region Properties

        public double Temperature { get; set; }
        public List<double> Densities { get; set; }

        #endregion
    }

    /// <summary>
    /// Text counterpart of FinalPressure, with Pressures null until a list is assigned.
    /// </summary>
    public class FinalPressureRound
    {
        #region Properties

        public string Temperature { get; set; }
        public List<string> Pressures { get; set; }

        #endregion
    }

    public class FinalPressure
    {
        #region Properties

        public double Temperature { get; set; }
        public List<double> Pressures { get; set; }

        #endregion
    }


    /// <summary>
    /// Holds a named point with its temperature and pressure, plus a lower and a higher temperature
    /// with a fugacity for each; this type does not enforce any ordering between them.
    /// </summary>
    public class FugDataChecking
    {
        #region Properties

        public string Name { get; set; }
        public double Temperature { get; set; }
        public double Pressure { get; set; }
        public double TemperatureLess { get; set; }
        public double TemperatureMore { get; set; }
        public double FugLess { get; set; }
        public double FugMore { get; set; }

        #endregion
    }

    /// <summary>
    /// Groups FormulaFugacity records under one temperature. Each record also has its own
    /// Temperature, which this type does not tie to the group's.
    /// </summary>
    public class CollFormulaFugacity
    {
        #region Properties

        public double Temperature { get; set; }
        public List<FormulaFugacity> NewFugs { get; set; }

        #endregion
    }

    /// <summary>
    /// Same grouping for HydrocarbonDensity records, with NewDens null until assigned.
    /// </summary>
    public class CollHydrocarbonDensity
    {
        #region Properties

        public double Temperature { get; set; }
        public List<HydrocarbonDensity> NewDens { get; set; }

        #endregion
    }

}
