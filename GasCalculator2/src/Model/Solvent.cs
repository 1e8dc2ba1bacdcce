/*
 * Holds one solvent's name, density, molar mass and boiling temperature; each setter stores its
 * value and then calls OnPropertyChanged with that property's name.
 */
using System;
using GasCalculator2.Helpers;
using Welnovel.Analytic31.CommonClasses;

namespace GasCalculator2.Model
{
    /// <summary>
    /// Serializable solvent record. The vapour calculation reads Density and MolarMass. BoilingTemp
    /// is only copied into BoilingTemperatureSolvent and is not used in the formula.
    /// </summary>
    [Serializable]
    public class Solvent : BasePropertyChanged
    {
        private string _name;
        private double _density;
        private double _molarMass;
        private double _boilingTemp;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // The name is passed as a plain string, so renaming a property without changing
                // its string leaves the notification under the old name.
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The vapour calculation takes this as g/mL and multiplies it by the injected microlitres
        /// to get milligrams.
        /// </summary>
        public double Density
        {
            get { return _density; }
            set
            {
                _density = value;
                OnPropertyChanged("Density");
            }
        }

        /// <summary>
        /// The vapour calculation takes this as g/mol and divides by it.
        /// </summary>
        public double MolarMass
        {
            get { return _molarMass; }
            set
            {
                _molarMass = value;
                OnPropertyChanged("MolarMass");
            }
        }

        public double BoilingTemp
        {
            get { return _boilingTemp; }
            set
            {
                _boilingTemp = value;
                OnPropertyChanged("BoilingTemp");
            }
        }
    }
}
