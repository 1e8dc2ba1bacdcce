/*
 * Computes the pressures for two columns joined at a connection point, plus a capillary branch,
 * from the compressible Poiseuille flow relation. Input setters store the value, start a
 * background recalculation with CalculateAsync and raise PropertyChanged. The carrier gas and the
 * column temperature first refresh the viscosity through CarrierGasChanged. The worker first finds
 * the junction gauge pressure from the second column's flow and outlet pressure. It then derives
 * BlowPressure, LengthCapillary and PressureInputFirstColumn from that pressure, in that order,
 * and sets a flow-difference flag. Output setters only raise PropertyChanged, so the worker
 * writing them does not start further runs.
 */
using System;
using System.ComponentModel;
using GasCalculator2.Helpers;
using Welnovel.Analytic31.CommonClasses;

namespace GasCalculator2.Model
{
    public class DeanSwitchCalculator : BasePropertyChanged
    {
        #region Normal values

        /// <summary>
        /// Reference pressure in kPa that normalises flows; it goes through
        /// KpaToDinPressureConverter like every other pressure before use.
        /// </summary>
        private const double NormalPressure = 101.325; //kPa
        /// <summary>
        /// Reference temperature; the formulas scale flow by this value over the column temperature
        /// in kelvin.
        /// </summary>
        private const double NormalTemperature = 298.15; //Kelvin

        #endregion

        #region Fields

        private double _pressureInputFirstColumn;
        private double _blowPressure;
        private double _pressureOutputSecondColumn;
        private double _pressureOutputCapillary;
        private double _flowFirstColumn;
        private double _flowSecondColumn;
        private double _flowSecondCapillary;
        private double _lengthFirstColumn;
        private double _lengthSecondColumn;
        private double _lengthCapillary;
        private double _diametrFirstColumn;
        private double _diameterSecondColumn;
        private double _diameterCapillary;
        private double _columnTemperature;
        private double _ambientPressure;
        /// <summary>
        /// Viscosity recomputed by CarrierGasChanged from the gas and the column temperature, and
        /// used by every formula in the calculation region.
        /// </summary>
        private double _dynamicViscosityCoefficient;
        private CarrierGasEnum _carrierGas;
        /// <summary>
        /// Replaced by a fresh worker on every CalculateAsync call; the completion handler detaches
        /// from whatever worker this field holds when it runs.
        /// </summary>
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Junction gauge pressure in kPa. PressureConnectionPointCalculate writes it first, and
        /// the three steps after it read it within the same run.
        /// </summary>
        private double _connectionPointPressure;
        /// <summary>
        /// Backing flag for IsDeanSecondFlowColor, set at the end of each worker run.
        /// </summary>
        private bool _isDeanSecondFlowColor;


        #endregion

        #region Properties
        public DeanSwitchCalculator()
        {
        }

        /// <summary>
        /// Computed output written by PressureInputFirstColumnCalculate, so its setter does not
        /// trigger a recalculation.
        /// </summary>
        public double PressureInputFirstColumn
        {
            get { return _pressureInputFirstColumn; }
            set
            {
                _pressureInputFirstColumn = value;
                OnPropertyChanged("PressureInputFirstColumn");
            }
        }

        /// <summary>
        /// Computed output written by BlowPressureCalculate; the setter only notifies.
        /// </summary>
        public double BlowPressure
        {
            get { return _blowPressure; }
            set
            {
                _blowPressure = value;
                OnPropertyChanged("BlowPressure");
            }
        }

        /// <summary>
        /// Outlet pressure of the second column in kPa. It is squared without adding ambient, so
        /// the formula treats it as absolute.
        /// </summary>
        public double PressureOutputSecondColumn
        {
            get { return _pressureOutputSecondColumn; }
            set
            {
                _pressureOutputSecondColumn = value;
                CalculateAsync();
                OnPropertyChanged("PressureOutputSecondColumn");
            }
        }

        public double PressureOutputCapillary
        {
            get { return _pressureOutputCapillary; }
            set
            {
                _pressureOutputCapillary = value;
                CalculateAsync();
                OnPropertyChanged("PressureOutputCapillary");
            }
        }

        public double FlowFirstColumn
        {
            get { return _flowFirstColumn; }
            set
            {
                _flowFirstColumn = value;
                CalculateAsync();
                OnPropertyChanged("FlowFirstColumn");
            }
        }

        public double FlowSecondColumn
        {
            get { return _flowSecondColumn; }
            set
            {
                _flowSecondColumn = value;
                CalculateAsync();
                OnPropertyChanged("FlowSecondColumn");
            }
        }

        public double FlowSecondCapillary
        {
            get { return FlowSecondColumn; }
            set
            {
                _flowSecondCapillary = value;
                CalculateAsync();
                OnPropertyChanged("FlowSecondCapillary");
            }
        }

        public double LengthFirstColumn
        {
            get { return _lengthFirstColumn; }
            set
            {
                _lengthFirstColumn = value;
                CalculateAsync();
                OnPropertyChanged("LengthFirstColumn");
            }
        }

        public double LengthSecondColumn
        {
            get { return _lengthSecondColumn; }
            set
            {
                _lengthSecondColumn = value;
                CalculateAsync();
                OnPropertyChanged("LengthSecondColumn");
            }
        }

        /// <summary>
        /// Computed output written by LengthCapillaryCalculate; the setter does not recalculate.
        /// </summary>
        public double LengthCapillary
        {
            get { return _lengthCapillary; }
            set
            {
                _lengthCapillary = value;
                OnPropertyChanged("LengthCapillary");
            }
        }

        public double DiameterFirstColumn
        {
            get { return _diametrFirstColumn; }
            set
            {
                _diametrFirstColumn = value;
                CalculateAsync();
                OnPropertyChanged("DiameterFirstColumn");
            }
        }

        public double DiameterSecondColumn
        {
            get { return _diameterSecondColumn; }
            set
            {
                _diameterSecondColumn = value;
                CalculateAsync();
                OnPropertyChanged("DiameterSecondColumn");
            }
        }

        public double DiameterCapillary
        {
            get { return _diameterCapillary; }
            set
            {
                _diameterCapillary = value;
                CalculateAsync();
                OnPropertyChanged("DiameterCapillary");
            }
        }

        /// <summary>
        /// Viscosity depends on temperature, so CarrierGasChanged runs here; it also starts the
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

        /// <summary>
        /// In this class it is written by CarrierGasChanged. Its setter does not recalculate, so
        /// CarrierGasChanged calls CalculateAsync after writing it.
        /// </summary>
        public double DynamicViscosityCoefficient
        {
            get { return _dynamicViscosityCoefficient; }
            set
            {
                _dynamicViscosityCoefficient = value;
                OnPropertyChanged("DynamicViscosityCoefficient");
            }
        }

        public CarrierGasEnum CarrierGas
        {
            get { return _carrierGas; }
            set
            {
                // Reselecting the same gas returns early, so neither the viscosity update nor a
                // recalculation happens.
                if (_carrierGas == value)
                    return;
                _carrierGas = value;
                CarrierGasChanged();
                OnPropertyChanged("CarrierGas");
            }
        }

        public bool IsDeanSecondFlowColor
        {
            get { return _isDeanSecondFlowColor; }
            set
            {
                _isDeanSecondFlowColor = value;
                OnPropertyChanged("IsDeanSecondFlowColor");
            }
        }


        #endregion

        #region Common Functions

        /// <summary>
        /// Sets the viscosity as a linear function of the column temperature in kelvin, with
        /// coefficients chosen per gas, then recalculates. For helium at 100 °C: 6.91943e-5 +
        /// 4.28497e-7 × 373.15 ≈ 2.291e-4. A gas outside the four cases leaves the viscosity
        /// unchanged, but the recalculation still runs.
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
        /// Runs on the worker thread, and the order of steps matters. The three steps after the
        /// first all read _connectionPointPressure, so computing it later would make them use the
        /// previous run's value.
        /// </summary>
        private void Calculation_DoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            PressureConnectionPointCalculate();
            BlowPressureCalculate();
            LengthCapillaryCalculate();
            PressureInputFirstColumnCalculate();
            // True when the second column flow exceeds the first by less than 0.5, and also when
            // it is smaller. Flows 1.0 and 0.8 give 0.2, so true; flows 2.0 and 1.0 give 1.0, so
            // false.
            IsDeanSecondFlowColor = FlowSecondColumn - FlowFirstColumn < 0.5;

        }

        private void Calculation_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaches both handlers from the worker that the field holds at completion time.
            _backgroundWorker.DoWork -= Calculation_DoWork;
            _backgroundWorker.RunWorkerCompleted -= Calculation_RunWorkerCompleted;
        }

        /// <summary>
        /// Starts a new worker on every call without waiting for earlier ones, so rapid edits can
        /// have several calculations running at once.
        /// </summary>
        private void CalculateAsync()
        {
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += Calculation_DoWork;
            _backgroundWorker.RunWorkerCompleted += Calculation_RunWorkerCompleted;
            _backgroundWorker.RunWorkerAsync();
        }

        #endregion

        #region Dean Switch Calculation

        #region Pressure Connection Point

        /// <summary>
        /// Solves F = 60·π·r⁴·(Pi² − Po²)·Tn / (16·η·L·Pn·T) for the second column's inlet
        /// pressure: Pi = sqrt(16·Pn·F·η·L·T / (60·π·r⁴·Tn) + Po²). Pressures are first converted
        /// to dyn/cm², and length and radius come from GetLengthSm and GetDiameterSm. Subtracting
        /// ambient and multiplying by 1e-4 returns a gauge pressure in kPa.
        /// </summary>
        private void PressureConnectionPointCalculate()
        {
            _connectionPointPressure = (Math.Sqrt(16 * UnitsConverter.KpaToDinPressureConverter(NormalPressure) * FlowSecondColumn * DynamicViscosityCoefficient *
                UnitsConverter.GetLengthSm(LengthSecondColumn) * UnitsConverter.GetTemperatureKelvin(ColumnTemperature) /
                (60 * Math.PI * Math.Pow(UnitsConverter.GetDiameterSm(DiameterSecondColumn) / 2, 4) * NormalTemperature) +
                 Math.Pow(UnitsConverter.KpaToDinPressureConverter(PressureOutputSecondColumn), 2)) -
                UnitsConverter.KpaToDinPressureConverter(AmbientPressure)) * Math.Pow(10, -4);
        }

        #endregion

        #region Blow Pressure

        private void BlowPressureCalculate()
        {
            // Scales the junction pressure by 1.006; for example, 100 kPa gives 100.6 kPa.
            BlowPressure = 1.006*_connectionPointPressure;
        }

        #endregion

        #region Length Capillary

        /// <summary>
        /// Inverts the same flow relation for length. The inlet is the junction gauge pressure plus
        /// ambient, taken as absolute, and the outlet is PressureOutputCapillary, with the
        /// capillary diameter and flow. Dividing by 100 undoes GetLengthSm. An inlet equal to the
        /// outlet gives 0, and a zero flow or viscosity gives an infinite or NaN length rather than
        /// an exception.
        /// </summary>
        private void LengthCapillaryCalculate()
        {
            LengthCapillary = 60 * Math.PI * Math.Pow(UnitsConverter.GetDiameterSm(DiameterCapillary) / 2, 4) * ((Math.Pow(UnitsConverter.KpaToDinPressureConverter(_connectionPointPressure) +
                UnitsConverter.KpaToDinPressureConverter(AmbientPressure), 2) - Math.Pow(UnitsConverter.KpaToDinPressureConverter(
                PressureOutputCapillary), 2)) * NormalTemperature / (FlowSecondCapillary * UnitsConverter.KpaToDinPressureConverter(NormalPressure) *
                UnitsConverter.GetTemperatureKelvin(ColumnTemperature) * 16 * DynamicViscosityCoefficient)) / 100;
        }

        #endregion

        #region Pressure Input First Column

        /// <summary>
        /// Same solve as the connection point, but for the first column, whose outlet is the
        /// junction. The junction gauge pressure is made absolute by adding AmbientPressure before
        /// squaring, and ambient is subtracted again at the end to give kPa gauge.
        /// </summary>
        private void PressureInputFirstColumnCalculate()
        {
            PressureInputFirstColumn = (Math.Sqrt(16 * UnitsConverter.KpaToDinPressureConverter(NormalPressure) * FlowFirstColumn * DynamicViscosityCoefficient *
                UnitsConverter.GetLengthSm(LengthFirstColumn) * UnitsConverter.GetTemperatureKelvin(ColumnTemperature) /
                (60 * Math.PI * Math.Pow(UnitsConverter.GetDiameterSm(DiameterFirstColumn) / 2, 4) * NormalTemperature) +
                 Math.Pow(UnitsConverter.KpaToDinPressureConverter(_connectionPointPressure) + UnitsConverter.KpaToDinPressureConverter(AmbientPressure), 2)) -
                UnitsConverter.KpaToDinPressureConverter(AmbientPressure)) * Math.Pow(10, -4);
        }

        #endregion

        #endregion

    }
}
