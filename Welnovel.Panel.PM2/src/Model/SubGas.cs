/*
 * Keeps a gas channel's flow division and program value consistent with a master gas, the column
 * and the column thermostat. Change notifications from the master, the thermostat and this object
 * drive two recalculations: RecalcValue derives Program[0] from the division, and RecalcDivision
 * derives the division from Program[0]. Both use a GasCalculator built from column geometry,
 * temperature, pressures and the master's mode and program. Two flags set inside try/finally stop
 * each recalculation from re-triggering the other, and pressure-split mode swaps which Iso
 * parameter the instrument shows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2.Model
{
    internal class SubGas : Gas
    {
        private readonly Gas _masterGas;

        public SubGas(byte number, Instrument instrument, StatePacket statePacket, MethodPacket methodPacket,
            AfterBlowingPacket afterBlowingPacket, CoolingPacket coolingPacket, IgnitionPacket ignitionPacket,
            Column column, TemperatureModule tempModule, Gas masterGas, IrgdCorrectionPacket irgdCorrectionPacket)
            : base(
                number, instrument, statePacket, methodPacket, afterBlowingPacket, coolingPacket, ignitionPacket, column,
                tempModule, irgdCorrectionPacket)
        {
            _masterGas = masterGas;
            // Three subscriptions feed the recalculations; the thermostat one is skipped when the
            // column has no thermostat.
            _masterGas.PropertyChanged += MasterGasPropertyChanged;
            PropertyChanged += SelfPropertyChanged;
            if (Column.Thermostat != null)
                Column.Thermostat.PropertyChanged += ThermostatPropertyChanged;
            // Runs once at construction so the instrument shows the Iso parameter matching the
            // stored PressureSplit setting.
            UpdateIsoParam();
        }

        private void ThermostatPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != ProgramPropertyName)
                return;
            // The thermostat program sets the column temperature used by the calculator, so a
            // change alters the calculated flow and the division is rederived from the current
            // Program[0].
            RecalcDivision();
        }

        private void SelfPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Purge and split mode enter the RecalcValue formula, so changing either rederives
            // Program[0].
            if (e.PropertyName == SeptumPurgeProperty || e.PropertyName == PressureSplitProperty)
                RecalcValue();
            if (e.PropertyName != ProgramPropertyName)
                return;
            // ProgramPressureSplit mirrors Program[0], so its listeners are told on every program
            // change, including those made by RecalcValue.
            RaisePropertyChanged("ProgramPressureSplit");
            // Set only while RecalcValue is writing Program[0]; rederiving the division from a
            // value just computed from it would loop between the two.
            if (_valueRecalculating)
                return;
            RecalcDivision();
            _masterGas.FlowDivision = FlowDivision;
        }

        private void MasterGasPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The master is followed only when it is a flow regulator and the column is capillary;
            // otherwise its changes are ignored.
            if ((_masterGas == null) || (_masterGas.RegulatorType != (int)PM2.RegulatorType.Flow) ||
                (Column.Type != (int)ColumnType.Capillary))
                return;
            if (e.PropertyName == ProgramPropertyName)
                RecalcValue();
            if (e.PropertyName == FlowDivisionPropertyName)
                FlowDivision = _masterGas.FlowDivision;
            if ((e.PropertyName == GasModePropertyName) || (e.PropertyName == GasTypePropertyName))
                RecalcDivision();
        }
        #region Parameters

        private double _calculatedFlow;
        [AssignedParameter]
        public double CalculatedFlow
        {
            get { return _calculatedFlow; }
            set
            {
                _calculatedFlow = value;
                RaisePropertyChanged("CalculatedFlow");
            }
        }

        private bool _divisionReacalculating;
        private bool _valueRecalculating;
        private double _flowDivisionO;
        private const string FlowDivisionPropertyName = "FlowDivision";
        [AssignedParameter]
        public override double FlowDivision
        {
            get { return _flowDivisionO; }
            set
            {
                // Unless RecalcDivision is the one assigning, every new division recomputes
                // Program[0] through RecalcValue.
                SetProperty(ref _flowDivisionO, value, FlowDivisionPropertyName);
                if (_divisionReacalculating)
                    return;
                RecalcValue();
            }
        }

        internal const string PressureSplitProperty = "PressureSplit";
        [AssignedParameter]
        public bool PressureSplit
        {
            // Stored through SettingsHelper under a per-channel key, not in a field; it reads
            // false when nothing is stored.
            get { return SettingsHelper.GetValue(_settings, GetSettingName(PressureSplitProperty), false); }
            set
            {
                SettingsHelper.SetValue(_settings, GetSettingName(PressureSplitProperty), value);
                RaisePropertyChanged(PressureSplitProperty);
                UpdateIsoParam();
            }
        }

        [AssignedParameter(Alias = "PressureSplitIso")]
        public double ProgramPressureSplit
        {
            get { return Program[0]; }
            // The setter ignores its value, so this parameter, exported as PressureSplitIso, is a
            // read-only mirror of Program[0].
            set { }
        }

        private void UpdateIsoParam()
        {
            // Both parameters must exist in FlatParams; if either is missing the instrument's
            // parameter list is left as it is.
            var iso = FlatParams.FirstOrDefault(fp => fp.Id.ParamId == "Iso");
            if (iso == null) return;

            var pressureSplitIso = FlatParams.FirstOrDefault(fp => fp.Id.ParamId == "PressureSplitIso");
            if (pressureSplitIso == null) return;
            // Exactly one of the pair is shown: PressureSplitIso in split mode, Iso otherwise.
            if (PressureSplit)
            {
                _instrument.RemoveParam(iso);
                _instrument.AddParam(pressureSplitIso);
            }
            else
            {
                _instrument.AddParam(iso);
                _instrument.RemoveParam(pressureSplitIso);
            }
        }

        internal const string SeptumPurgeProperty = "SeptumPurge";
        [AssignedParameter]
        public double SeptumPurge
        {
            // Stored through SettingsHelper like PressureSplit; it reads 0.0 when nothing is
            // stored.
            get { return SettingsHelper.GetValue(_settings, GetSettingName(SeptumPurgeProperty), 0.0); }
            set
            {
                SettingsHelper.SetValue(_settings, GetSettingName(SeptumPurgeProperty), value);
                RaisePropertyChanged(SeptumPurgeProperty);
            }
        }
        #endregion
        private void RecalcValue()
        {
            // A column length of zero or no master gives nothing to calculate from, so Program[0]
            // is left unchanged.
            if (Math.Abs(Column.Length) < double.Epsilon || _masterGas == null)
                return;
            var calc = SetupCalculator();
            _valueRecalculating = true;
            try
            {
                CalculatedFlow = calc.Flow;
                if (PressureSplit)
                    Program[0] = CalculatedFlow + SeptumPurge + CalculatedFlow * FlowDivision;
                else
                {
                    // Without splitting only the split flow counts: flow 1.2 and division 50 give
                    // 60, rounded to six decimals, and the master receives the same division.
                    Program[0] = Math.Round(calc.Flow * FlowDivision, 6, MidpointRounding.AwayFromZero);
                    _masterGas.FlowDivision = FlowDivision;
                }
                // Raised while the flag is still set, so SelfPropertyChanged refreshes
                // ProgramPressureSplit but does not rederive the division.
                RaisePropertyChanged(ProgramPropertyName);
            }
            finally
            {
                _valueRecalculating = false;
            }
        }

        private void RecalcDivision()
        {
            if (Math.Abs(Column.Length) < double.Epsilon)
                return;
            var calc = SetupCalculator();
            _divisionReacalculating = true;
            try
            {
                // CalculatedFlow is refreshed even in split mode, which then returns without
                // touching the division.
                CalculatedFlow = calc.Flow;
                if (PressureSplit)
                    return;
                // The reverse of RecalcValue: Program[0] of 60 with flow 1.2 gives division 50,
                // and the flag keeps the FlowDivision setter from calling RecalcValue.
                FlowDivision = Math.Round(Program[0] / calc.Flow, 6, MidpointRounding.AwayFromZero);
                _masterGas.FlowDivision = FlowDivision;
            }
            finally
            {
                _divisionReacalculating = false;
            }
        }

        private GasCalculator SetupCalculator()
        {
            var calc = new GasCalculator();
            calc.GasType = (GasType)GasType;
            // Column length is scaled by 100 and radius is half the diameter divided by 10; for
            // example, length 30 becomes 3000 and diameter 0.32 becomes radius 0.016.
            calc.ColumnLength = Column.Length * 100;
            calc.ColumnRadius = Column.Diameter / 2 / 10;
            if (Column.Thermostat != null)
                calc.ColumnTemp = Column.Thermostat.Program[0] + 273.15;
            // The temperature module's pressure is used only when the regulator packet reports
            // vacuum above Off; otherwise 101.3 kPa is assumed.
            var envPressure = (RegulatorPacket.Vacuum > GasVacuum.Off) ? TempModule.EnvironmentPressure : 101.3;
            // The bounds are 101.3 × 0.75 and 101.3 × 1.25, so a Pressure outside roughly ±25% of
            // 101.3 forces the 101.3 default again.
            if (!IsInRange(Pressure, 75.975, 126.625))
                envPressure = 101.3;
            // т.к. на модуле температуры всегда атмосферное давление
            calc.EnvironmentPressure = PressureConverter.Convert(envPressure, PressureUnits.psuKPA, PressureUnits.psuDIN);
            // This switch reads the Vacuum property, while the environment pressure above reads
            // RegulatorPacket.Vacuum.
            switch ((GasVacuum)Vacuum)
            {
                case GasVacuum.On:
                    calc.ColumnPressure = 0; //VacuumDeviceType.Vacuum
                    break;
                case GasVacuum.Off:
                    calc.ColumnPressure = calc.EnvironmentPressure; //VacuumDeviceType.Barometer
                    break;
                case GasVacuum.Enother:
                    calc.ColumnPressure = PressureConverter.Convert(RegulatorPacket.Pressure, PressureUnits.psuKPA,
                        PressureUnits.psuDIN);
                    break;
                default:
                    calc.ColumnPressure = 1013000; //VacuumDeviceType.Pressure
                    break;
            }
            // The division is always set; without a master the calculator is returned with only
            // this and the column data.
            calc.SetRatio(FlowDivision);
            if (_masterGas == null)
                return calc;
            // The master's mode decides how its Program[0] is read: Consumption and Flow are both
            // passed as flow, Pressure is converted from kPa first, and any other mode throws.
            switch ((GasMode)_masterGas.GasMode)
            {
                case PM2.GasMode.Consumption:
                    calc.SetFlow(_masterGas.Program[0]);
                    break;
                case PM2.GasMode.Pressure:
                    calc.SetPressure(PressureConverter.Convert(_masterGas.Program[0], PressureUnits.psuKPA,
                        PressureUnits.psuDIN));
                    break;
                case PM2.GasMode.Speed:
                    calc.SetSpeed(_masterGas.Program[0]);
                    break;
                case PM2.GasMode.Flow:
                    calc.SetFlow(_masterGas.Program[0]);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return calc;
        }

        private string GetSettingName(string propertyName)
        {
            // The key joins Id, Number and the property name, so each numbered channel keeps its
            // own PressureSplit and SeptumPurge values; Number 2 with SeptumPurge gives the Id
            // followed by 2SeptumPurge.
            return string.Format("{0}{1}{2}", Id, Number, propertyName);
        }
    }
}
