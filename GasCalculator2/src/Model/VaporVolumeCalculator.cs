/*
 * Estimates the volume that an injected liquid solvent occupies as vapour, using the ideal gas
 * law, and compares it with the selected liner's volume. Assigning a Liner or Solvent copies its
 * volume, density, molar mass and boiling temperature into properties. Those assignments and the
 * numeric input setters each start a new background worker that runs VaporVolumeCalculation. The
 * worker sets VaporVolume and a three-state flag showing how close the vapour comes to the liner
 * volume.
 */
using System;
using System.ComponentModel;
using GasCalculator2.Helpers;
using Welnovel.Analytic31.CommonClasses;

namespace GasCalculator2.Model
{
    public class VaporVolumeCalculator : BasePropertyChanged
    {
        private double _vaporVolume;
        private double _volumeInjectedLiquid;
        private double _temperatureEvaporator;
        private double _pressureEvaporator;
        private double _ambientPressure;
        private Liner _liner;
        private double _linerVolume;
        private Solvent _solvent;
        private double _densitySolvent;
        private double _molarMassSolvent;
        private double _boilingTemperatureSolvent;
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Null up to 75% of the liner volume, false above that but below the liner volume, and
        /// true at or above it.
        /// </summary>
        private bool? _isVaporVolumeColor;

        public VaporVolumeCalculator()
        {
        }


        public double VaporVolume
        {
            get { return _vaporVolume; }
            set
            {
                _vaporVolume = value;
                OnPropertyChanged("VaporVolume");
            }
        }

        public double VolumeInjectedLiquid
        {
            get { return _volumeInjectedLiquid; }
            set
            {
                _volumeInjectedLiquid = value;
                CalculateAsync();
                OnPropertyChanged("VolumeInjectedLiquid");
            }
        }

        public double TemperatureEvaporator
        {
            get { return _temperatureEvaporator; }
            set
            {
                _temperatureEvaporator = value;
                CalculateAsync();
                OnPropertyChanged("TemperatureEvaporator");
            }
        }

        public double PressureEvaporator
        {
            get { return _pressureEvaporator; }
            set
            {
                _pressureEvaporator = value;
                CalculateAsync();
                OnPropertyChanged("PressureEvaporator");
            }
        }

        public double AmbientPressure
        {
            get { return _ambientPressure; }
            set
            {
                _ambientPressure = value;
                CalculateAsync();
                OnPropertyChanged("AmbientPressure");
            }
        }

        public Liner Liner
        {
            get { return _liner; }
            set
            {
                _liner = value;
                LinerChanged();
                OnPropertyChanged("Liner");
            }
        }

        public double LinerVolume
        {
            get { return _linerVolume; }
            set
            {
                _linerVolume = value;
                OnPropertyChanged("LinerVolume");
            }
        }

        public Solvent Solvent
        {
            get { return _solvent; }
            set
            {
                _solvent = value;
                SolventChanged();
                OnPropertyChanged("Solvent");
            }
        }

        public double DensitySolvent
        {
            get { return _densitySolvent; }
            set
            {
                _densitySolvent = value;
                OnPropertyChanged("DensitySolvent");
            }
        }

        public double MolarMassSolvent
        {
            get { return _molarMassSolvent; }
            set
            {
                _molarMassSolvent = value;
                OnPropertyChanged("MolarMassSolvent");
            }
        }

        public double BoilingTemperatureSolvent
        {
            get { return _boilingTemperatureSolvent; }
            set
            {
                _boilingTemperatureSolvent = value;
                OnPropertyChanged("BoilingTemperatureSolvent");
            }
        }

        public bool? IsVaporVolumeColor
        {
            get { return _isVaporVolumeColor; }
            set
            {
                _isVaporVolumeColor = value;
                OnPropertyChanged("IsVaporVolumeColor");
            }
        }

        /// <summary>
        /// Copies the volume once; assigning a null Liner throws NullReferenceException here,
        /// before PropertyChanged is raised.
        /// </summary>
        private void LinerChanged()
        {
            LinerVolume = Liner.Volume;
            CalculateAsync();
        }

        /// <summary>
        /// Copies the solvent data once; a null Solvent throws NullReferenceException here, before
        /// PropertyChanged is raised.
        /// </summary>
        private void SolventChanged()
        {
            DensitySolvent = Solvent.Density;
            MolarMassSolvent = Solvent.MolarMass;
            BoilingTemperatureSolvent = Solvent.BoilingTemp;
            CalculateAsync();
        }

        private void Calculation_DoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            VaporVolumeCalculation();
        }

        private void Calculation_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _backgroundWorker.DoWork -= Calculation_DoWork;
            _backgroundWorker.RunWorkerCompleted -= Calculation_RunWorkerCompleted;
        }

        /// <summary>
        /// Creates a new worker for every call without waiting for earlier ones, so overlapping
        /// edits can run the calculation concurrently.
        /// </summary>
        private void CalculateAsync()
        {
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += Calculation_DoWork;
            _backgroundWorker.RunWorkerCompleted += Calculation_RunWorkerCompleted;
            _backgroundWorker.RunWorkerAsync();
        }


        private void VaporVolumeCalculation()
        {
            // Moles n = volume × density / 1000 / molar mass; a zero molar mass gives infinity or
            // NaN.
            var molesOfSolvent = VolumeInjectedLiquid*DensitySolvent/1000/MolarMassSolvent;

            // Ideal gas V = n·R·T/P scaled by 10⁶, with T in kelvin and P the evaporator pressure
            // plus ambient. Volume 1, density 0.79 and molar mass 46.07 give n ≈ 1.715e-5. At 250
            // °C and pressures 100 + 100, that is 10⁶ × 1.715e-5 × 8.3145 × 523.15 / 200 ≈ 373.
            VaporVolume = Math.Pow(10, 6)*molesOfSolvent*8.31445980*(273.15 + TemperatureEvaporator)/
                          (PressureEvaporator + AmbientPressure);

            // With a liner of 900: above 675 and below 900 gives false, 900 or more gives true,
            // and 675 or less gives null. A zero liner volume sends any positive result to true.
            if (VaporVolume > LinerVolume*0.75 && VaporVolume < LinerVolume)
                IsVaporVolumeColor = false;
            else if (VaporVolume >= LinerVolume)
                IsVaporVolumeColor = true;
            else
                IsVaporVolumeColor = null;
        }
    }
}
