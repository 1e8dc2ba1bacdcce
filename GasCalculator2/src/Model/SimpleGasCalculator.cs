/*
 * Solves the compressible flow relation for a single column in the direction the user chose. It
 * can find flow from pressure, pressure from flow, pressure from average linear speed, or length
 * from pressure and flow. TextChanged records which quantity was typed by setting one of the
 * IsCalculated flags, and Calculation_DoWork picks its branch from those flags. It then always
 * recomputes dead time and discharge flow. Input setters call CalculateAsync on one shared
 * BackgroundWorker that starts only when idle, and CarrierGasChanged refreshes the viscosity from
 * the gas and temperature before recalculating.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using GasCalculator2.Helpers;
using Welnovel.Analytic31.CommonClasses;

namespace GasCalculator2.Model
{
    public class SimpleGasCalculator : BasePropertyChanged
    {
        #region Normal values

        /// <summary>
        /// Reference pressure in kPa for normalising flow; it is converted with
        /// KpaToDinPressureConverter like the other pressures.
        /// </summary>
        private const double NormalPressure = 101.3; //kPa
        private const double NormalTemperature = 298.15; //Kelvin

        #endregion

        #region Fields

        private double _columnLength;
        /// <summary>
        /// Checked first in Calculation_DoWork, so when true the length is solved whatever the
        /// other flags say.
        /// </summary>
        private bool _columnLengthIsCalculated;
        private double _columnDiameter;
        private double _columnTemperature;
        /// <summary>
        /// Absolute outlet pressure in kPa; exactly zero selects the closed-form branch of
        /// RelativePressureCalculateBySpeedGas.
        /// </summary>
        private double _outputPressureAbs;
        private double _ambientPressure;
        /// <summary>
        /// Inlet pressure above ambient in kPa; the formulas add AmbientPressure to get the
        /// absolute inlet.
        /// </summary>
        private double _relativePressure;
        private bool _relativePressureIsCalculated;
        private double _gasFlow;
        private bool _gasFlowIsCalculated;
        private double _speedGas;
        private bool _speedGasIsCalculated;
        private double _deadTime;
        private double _sampleDivisionCoefficient;
        private double _dischargeFlow;
        private double _dynamicViscosityCoefficient;
        private CarrierGasEnum _carrierGas;
        private bool _pressureSplit;
        /// <summary>
        /// One worker shared by all recalculations; CalculateAsync starts it only when idle, and
        /// Loaded replaces it.
        /// </summary>
        private BackgroundWorker _backgroundWorker = new BackgroundWorker();

        #endregion

        #region Properties
        public SimpleGasCalculator()
        {
            // Wraps the two text-box handlers in SelectionCommand instances exposed as
            // TextChangedCommand and FocusableTextCommand.
            TextChangedCommand = new SelectionCommand(TextChanged);
            FocusableTextCommand = new SelectionCommand(FocusableText);
        }

        /// <summary>
        /// Swaps in a new worker, whether or not the old one is still running, and recalculates
        /// with the current values.
        /// </summary>
        public void Loaded()
        {
            if (_backgroundWorker.IsBusy)
                _backgroundWorker = null;
            _backgroundWorker = new BackgroundWorker();
            CalculateAsync();
        }


        public double ColumnLength
        {
            get { return _columnLength; }
            set
            {
                _columnLength = value;
                CalculateAsync();
                OnPropertyChanged("ColumnLength");
            }
        }

        public bool ColumnLengthIsCalculated
        {
            get { return _columnLengthIsCalculated; }
            set
            {
                _columnLengthIsCalculated = value;
                OnPropertyChanged("ColumnLengthIsCalculated");
            }
        }

        public double ColumnDiameter
        {
            get { return _columnDiameter; }
            set
            {
                _columnDiameter = value;
                CalculateAsync();
                OnPropertyChanged("ColumnDiameter");
            }
        }

        /// <summary>
        /// Viscosity depends on temperature, so CarrierGasChanged runs and starts the
        /// recalculation.
        /// </summary>
        public double ColumnTemperature
        {
            get { return _columnTemperature; }
            set
            {
                _columnTemperature = value;
                CarrierGasChanged();
                OnPropertyChanged("ColumnTemperature");
            }
        }

        public double OutputPressureAbs
        {
            get { return _outputPressureAbs; }
            set
            {
                _outputPressureAbs = value;
                CalculateAsync();
                OnPropertyChanged("OutputPressureAbs");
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

        public double RelativePressure
        {
            get { return _relativePressure; }
            set
            {
                _relativePressure = value;
                CalculateAsync();
                OnPropertyChanged("RelativePressure");
            }
        }

        public bool RelativePressureIsCalculated
        {
            get { return _relativePressureIsCalculated; }
            set
            {
                _relativePressureIsCalculated = value;
                OnPropertyChanged("RelativePressureIsCalculated");
            }
        }

        /// <summary>
        /// Written by the user and by the worker; the worker's writes are rounded to four decimals.
        /// </summary>
        public double GasFlow
        {
            get { return _gasFlow; }
            set
            {
                _gasFlow = value;
                CalculateAsync();
                OnPropertyChanged("GasFlow");
            }
        }

        public bool GasFlowIsCalculated
        {
            get { return _gasFlowIsCalculated; }
            set
            {
                _gasFlowIsCalculated = value;
                OnPropertyChanged("GasFlowIsCalculated");
            }
        }

        public double SpeedGas
        {
            get { return _speedGas; }
            set
            {
                _speedGas = value;
                CalculateAsync();
                OnPropertyChanged("SpeedGas");
            }
        }

        public bool SpeedGasIsCalculated
        {
            get { return _speedGasIsCalculated; }
            set
            {
                _speedGasIsCalculated = value;
                OnPropertyChanged("SpeedGasIsCalculated");
            }
        }

        /// <summary>
        /// Output only; its setter does not recalculate.
        /// </summary>
        public double DeadTime
        {
            get { return _deadTime; }
            set
            {
                _deadTime = value;
                OnPropertyChanged("DeadTime");
            }
        }

        public double SampleDivisionCoefficient
        {
            get { return _sampleDivisionCoefficient; }
            set
            {
                _sampleDivisionCoefficient = value;
                CalculateAsync();
                OnPropertyChanged("SampleDivisionCoefficient");
            }
        }

        /// <summary>
        /// Output only; written at the end of every worker run.
        /// </summary>
        public double DischargeFlow
        {
            get { return _dischargeFlow; }
            set
            {
                _dischargeFlow = value;
                OnPropertyChanged("DischargeFlow");
            }
        }

        public double DynamicViscosityCoefficient
        {
            get { return _dynamicViscosityCoefficient; }
            set
            {
                _dynamicViscosityCoefficient = value;
                CalculateAsync();
                OnPropertyChanged("DynamicViscosityCoefficient");
            }
        }

        public CarrierGasEnum CarrierGas
        {
            get { return _carrierGas; }
            set
            {
                // Reselecting the same gas returns early, with no viscosity update or
                // recalculation.
                if (_carrierGas == value)
                    return;
                _carrierGas = value;
                CarrierGasChanged();
                OnPropertyChanged("CarrierGas");
            }
        }

        public bool PressureSplit
        {
            get { return _pressureSplit; }
            set
            {
                _pressureSplit = value;
                OnPropertyChanged("PressureSplit");
            }
        }

        #endregion

        #region Text Box Behaviours

        public ICommand TextChangedCommand { get; set; }

        /// <summary>
        /// Marks which quantity the user is typing, so that the worker derives the others from it.
        /// Typing one quantity sets its flag and clears the other two, and the first matching
        /// branch in Calculation_DoWork wins.
        /// </summary>
        public void TextChanged(object sender)
        {
            var sendersTextBox = sender as TextBox;
            if (sendersTextBox == null)
                return;
            // Case labels must match the TextBox Name values. A box with any other name leaves the
            // flags unchanged but still gets the focus and caret handling below.
            switch (sendersTextBox.Name)
            {
                case "SpeedGasTxt":
                    SpeedGasIsCalculated = true;
                    GasFlowIsCalculated = false;
                    RelativePressureIsCalculated = false;
                    break;
                case "GasFlowTxt":
                    GasFlowIsCalculated = true;
                    RelativePressureIsCalculated = false;
                    SpeedGasIsCalculated = false;
                    break;
                case "RelativePressureTxt":
                    RelativePressureIsCalculated = true;
                    GasFlowIsCalculated = false;
                    SpeedGasIsCalculated = false;
                    break;
            }
            // Focus is requested again and the caret moved past the last character, so typing
            // continues after the existing text.
            sendersTextBox.Focus();
            sendersTextBox.CaretIndex = sendersTextBox.Text.Length;
        }

        public ICommand FocusableTextCommand { get; set; }

        /// <summary>
        /// Focuses the box and selects all its text, so the next keystroke replaces the whole
        /// value.
        /// </summary>
        public void FocusableText(object sender)
        {
            var sendersTextBox = sender as TextBox;
            if (sendersTextBox == null)
                return;
            sendersTextBox.Focus();
            sendersTextBox.SelectionStart = 0;
            sendersTextBox.SelectionLength = sendersTextBox.Text.Length;
        }

        #endregion
        #region Common Functions

        /// <summary>
        /// Same per-gas linear viscosity formula as in DeanSwitchCalculator. For hydrogen at 40 °C:
        /// 4.44398e-5 + 1.81566e-7 × 313.15 ≈ 1.013e-4.
        /// </summary>
        private void CarrierGasChanged()
        {
            switch (CarrierGas)
            {
                case CarrierGasEnum.Nitrogen:
                    DynamicViscosityCoefficient = 7.95646 * Math.Pow(10, -5) +
                                                  3.49834 * Math.Pow(10, -7) *
                                                  UnitsConverter.GetTemperatureKelvin(ColumnTemperature);
                    break;
                case CarrierGasEnum.Helium:
                    DynamicViscosityCoefficient = 6.91943 * Math.Pow(10, -5) +
                                                  4.28497 * Math.Pow(10, -7) *
                                                  UnitsConverter.GetTemperatureKelvin(ColumnTemperature);
                    break;
                case CarrierGasEnum.Hydrogen:
                    DynamicViscosityCoefficient = 4.44398 * Math.Pow(10, -5) +
                                                  1.81566 * Math.Pow(10, -7) *
                                                  UnitsConverter.GetTemperatureKelvin(ColumnTemperature);
                    break;
                case CarrierGasEnum.Argon:
                    DynamicViscosityCoefficient = 7.95215 * Math.Pow(10, -5) +
                                                  3.49893 * Math.Pow(10, -7) *
                                                  UnitsConverter.GetTemperatureKelvin(ColumnTemperature);
                    break;
            }
                CalculateAsync();
        }

        /// <summary>
        /// Flags are checked in a fixed order, and only the first true one runs. Each branch solves
        /// its unknowns in dependency order; the speed branch needs RelativePressure before it can
        /// derive GasFlow. With all flags false nothing is solved, and only DeadTime and
        /// DischargeFlow are refreshed.
        /// </summary>
        private void Calculation_DoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            if (ColumnLengthIsCalculated)
            {
                LengthCalculateByPressureAndFlow();
                SpeedGasCalculate();
            }
            else if (GasFlowIsCalculated)
            {
                RelativePressureCalculateByGasFlow();
                SpeedGasCalculate();
            }
            else if (RelativePressureIsCalculated)
            {
                GasFlowCalculateByRelativePressure();
                SpeedGasCalculate();
            }
            else if (SpeedGasIsCalculated)
            {
                RelativePressureCalculateBySpeedGas();
                GasFlowCalculateByRelativePressure();
            }
            // Run last so they use the speed and flow produced by the branch above.
            DeadTimeCalculate();
            DischargeFlowCalculate();
        }

        private void Calculation_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _backgroundWorker.DoWork -= Calculation_DoWork;
            _backgroundWorker.RunWorkerCompleted -= Calculation_RunWorkerCompleted;
        }

        /// <summary>
        /// Adds the handlers on every call but starts the worker only if it is idle, so an edit
        /// made during a run does not queue another run. Result writes from DoWork reach this
        /// method while the worker is busy, so they do not restart it.
        /// </summary>
        private void CalculateAsync()
        {
            _backgroundWorker.DoWork += Calculation_DoWork;
            _backgroundWorker.RunWorkerCompleted += Calculation_RunWorkerCompleted;
            if (!_backgroundWorker.IsBusy)
                _backgroundWorker.RunWorkerAsync();
        }


        #endregion

        #region Calculation came from laws

        /// <summary>
        /// Forward form: F = 60·π·r⁴·((Pr + Pa)² − Po²)/(16·η·L·Pn)·Tn/T, with r from
        /// GetDiameterSm, L from GetLengthSm and pressures in dyn/cm². An inlet equal to the outlet
        /// gives 0, and an outlet above the inlet gives a negative flow.
        /// </summary>
        public void GasFlowCalculateByRelativePressure()
        {
            GasFlow = 60 * ((Math.PI * Math.Pow(UnitsConverter.GetDiameterSm(ColumnDiameter) / 2, 4)) /
                            (16 * DynamicViscosityCoefficient *
                             UnitsConverter.GetLengthSm(ColumnLength))) *
                      ((Math.Pow(
                          UnitsConverter.KpaToDinPressureConverter(RelativePressure) + UnitsConverter.KpaToDinPressureConverter(AmbientPressure), 2) -
                        Math.Pow(UnitsConverter.KpaToDinPressureConverter(OutputPressureAbs), 2)) /
                       UnitsConverter.KpaToDinPressureConverter(NormalPressure)) *
                      (NormalTemperature / UnitsConverter.GetTemperatureKelvin(ColumnTemperature));
            // Rounds to four decimals with midpoints going to the even digit, and stores the value
            // through the setter a second time.
            GasFlow = Math.Round(GasFlow, 4);
        }

        /// <summary>
        /// Inverse of the forward relation: Pi = sqrt(16·Pn·F·η·L·T/(60·π·r⁴·Tn) + Po²). Ambient is
        /// then subtracted and the result multiplied by 1e-4 to give kPa gauge. A square root below
        /// ambient gives a negative relative pressure.
        /// </summary>
        public void RelativePressureCalculateByGasFlow()
        {
            RelativePressure = (Math.Sqrt(16 * UnitsConverter.KpaToDinPressureConverter(NormalPressure) * GasFlow * DynamicViscosityCoefficient *
               UnitsConverter.GetLengthSm(ColumnLength) * UnitsConverter.GetTemperatureKelvin(ColumnTemperature) /
                (60 * Math.PI * Math.Pow(UnitsConverter.GetDiameterSm(ColumnDiameter) / 2, 4) * NormalTemperature) +
                 Math.Pow(UnitsConverter.KpaToDinPressureConverter(OutputPressureAbs), 2)) -
                UnitsConverter.KpaToDinPressureConverter(AmbientPressure)) * Math.Pow(10, -4);
            RelativePressure = Math.Round(RelativePressure, 4);
        }

        /// <summary>
        /// Solves the same relation for length in centimetres and divides by 100 to undo
        /// GetLengthSm; unlike the other solved values, it is not rounded. A zero GasFlow gives an
        /// infinite or NaN length.
        /// </summary>
        public void LengthCalculateByPressureAndFlow()
        {
            ColumnLength = 60 * Math.PI * Math.Pow(UnitsConverter.GetDiameterSm(ColumnDiameter) / 2, 4) * ((
                               (Math.Pow(UnitsConverter.KpaToDinPressureConverter(RelativePressure) +
                                         UnitsConverter.KpaToDinPressureConverter(AmbientPressure), 2)) -
                               (Math.Pow(UnitsConverter.KpaToDinPressureConverter(OutputPressureAbs),
                                         2)))*NormalTemperature/
                              (GasFlow*
                               UnitsConverter.KpaToDinPressureConverter(NormalPressure)*
                               UnitsConverter.GetTemperatureKelvin(
                                   ColumnTemperature)*16 *
                               DynamicViscosityCoefficient))/100;
        }

        /// <summary>
        /// Average linear speed u = 3·r²·(Pi² − Po²)² / (32·η·L·(Pi³ − Po³)), with Pi equal to
        /// relative plus ambient pressure. When Pi equals Po, numerator and denominator are both
        /// zero and the result is NaN.
        /// </summary>
        public void SpeedGasCalculate()
        {
            SpeedGas = 3 * (Math.Pow(UnitsConverter.GetDiameterSm(ColumnDiameter) / 2, 2) /
                            (32 * DynamicViscosityCoefficient *
                             UnitsConverter.GetLengthSm(ColumnLength))) * ((Math.Pow(Math.Pow(
                                 UnitsConverter.KpaToDinPressureConverter(RelativePressure) + UnitsConverter.KpaToDinPressureConverter(AmbientPressure), 2) -
                                 Math.Pow(UnitsConverter.KpaToDinPressureConverter(OutputPressureAbs), 2), 2)) /
                             (Math.Pow(
                                 UnitsConverter.KpaToDinPressureConverter(RelativePressure) + UnitsConverter.KpaToDinPressureConverter(AmbientPressure), 3) -
                              Math.Pow(UnitsConverter.KpaToDinPressureConverter(OutputPressureAbs), 3)));
            SpeedGas = Math.Round(SpeedGas, 4);
        }

        public void DeadTimeCalculate()
        {
            // Converted length over 60 × speed; 30 at speed 25 gives 3000 / 1500 = 2. Zero speed
            // gives infinity, not an exception.
            DeadTime = UnitsConverter.GetLengthSm(ColumnLength) / (60 * SpeedGas);
        }

        public void DischargeFlowCalculate()
        {
            // Split coefficient times column flow; 50 × 1.2 gives 60.
            DischargeFlow = SampleDivisionCoefficient * GasFlow;
        }

        /// <summary>
        /// Inverts SpeedGasCalculate for the inlet pressure. With Po = 0 the speed formula reduces
        /// to u = 3·r²·Pi/(32·η·L), so Pi follows directly. Otherwise the method forms the
        /// coefficients b, p and q of a cubic and takes a Cardano-style root. In both cases ambient
        /// is subtracted and the value scaled to kPa at the end.
        /// </summary>
        public void RelativePressureCalculateBySpeedGas()
        {
        double value;
            // Exact zero test; any nonzero outlet pressure, however small, takes the cubic branch.
            if (OutputPressureAbs == 0)
            {
                value = (32*DynamicViscosityCoefficient*UnitsConverter.GetLengthSm(ColumnLength)*SpeedGas/
                       (3*Math.Pow(UnitsConverter.GetDiameterSm(ColumnDiameter)/2, 2))) -
                      UnitsConverter.KpaToDinPressureConverter(AmbientPressure);
            }
            else
            {
                // GetDiameterSm(ColumnDiameter/2) equals GetDiameterSm(ColumnDiameter)/2 because
                // the conversion is a plain division, so this is the same radius as elsewhere. The
                // variables a and b differ only in the sign of the speed term.
                var a = UnitsConverter.KpaToDinPressureConverter(OutputPressureAbs) + 32*DynamicViscosityCoefficient *UnitsConverter.GetLengthSm(ColumnLength)*SpeedGas /
                (3*Math.Pow(UnitsConverter.GetDiameterSm(ColumnDiameter/2), 2));

                var b = UnitsConverter.KpaToDinPressureConverter(OutputPressureAbs) - 32*DynamicViscosityCoefficient *UnitsConverter.GetLengthSm(ColumnLength)*SpeedGas /
                        (3*Math.Pow(UnitsConverter.GetDiameterSm(ColumnDiameter/2), 2));

                var p = UnitsConverter.KpaToDinPressureConverter(-OutputPressureAbs)*a - (Math.Pow(b, 2)/3);

                var q = 2*Math.Pow(b, 3)/27 + (b*UnitsConverter.KpaToDinPressureConverter(OutputPressureAbs)*a)/3 -
                        Math.Pow(UnitsConverter.KpaToDinPressureConverter(OutputPressureAbs), 2)*a;

                var discriminant = Math.Pow(q/2, 2);

                var d1 = Math.Pow(-p/3, 3);

                // When (q/2)² is below (−p/3)³, no root is taken and the relative pressure ends up
                // 0.
                if (discriminant < d1)
                {
                    value = 0;
                }
                else
                {
                    var t = -(q/2) + Math.Sqrt(Math.Pow(q/2, 2) + Math.Pow(p/3, 3));

                    var hat = q + t;

                    value = -Math.Sign(hat)*Math.Pow(Math.Abs(hat), (1.0/3)) +
                            Math.Pow(t, (1.0/3)) - b/3 -
                            UnitsConverter.KpaToDinPressureConverter(AmbientPressure);
                    
                }
            }
            // Scales the dyn/cm² value back to kPa and stores it through the setter, which also
            // calls CalculateAsync.
            RelativePressure = value*Math.Pow(10, -4);
        
    }
    #endregion

    }
}
