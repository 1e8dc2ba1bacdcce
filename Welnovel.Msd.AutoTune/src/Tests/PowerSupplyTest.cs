/*
 * Checks the instrument's supply rails by listening to diagnostic frames for a fixed time. Each
 * rail is a PowerSupplyVoltage that receives every reading for it. It keeps the latest value, the
 * lowest and highest reading seen, and flags for being inside its allowed ranges and for a spread
 * no larger than its limit. PowerSupplyTest subscribes OnDiagnostic to the connection and copies
 * each frame's readbacks into its twenty rails by position. The test passes when every rail got at
 * least one reading, stayed in range and stayed steady.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Web;

namespace Welnovel.Msd.AutoTune.Tests
{
    public class PowerSupplyVoltage : NotifyPropertyChanged
    {
        private readonly string _name;
        private bool _isActual;
        private readonly ReadOnlyCollection<Tuple<double, double>> _valueRanges;
        private double _value;
        private readonly double _minMaxRange;
        private double _min, _max;
        private bool _isValueInRange = true;
        public string Name { get { return _name; } }
        public bool IsActual { get { return _isActual; } private set { SetProperty(ref _isActual, value); } }
        /// <summary>
        /// Lists the allowed ranges as min..max pairs joined by '/'.
        /// </summary>
        public string ValueRanges { get { return String.Join("/", _valueRanges.Select(range => String.Concat(range.Item1, "..", range.Item2))); } }
        public double Value
        {
            get { return _value; }
            // Both checks latch. Once a reading falls outside every allowed range, IsValueInRange
            // turns false and later readings no longer change Value, so the failing reading stays
            // visible. Once the spread exceeds MinMaxRange, min and max stop updating. For a limit
            // of 0.01, readings 1.400, 1.405 and 1.415 give spreads of 0, 0.005 and 0.015, and the
            // third fails.
            internal set
            {
                if (IsValueInRange)
                {
                    SetProperty(ref _value, value);
                    // A rail may allow several ranges and counts as in range when any one of them
                    // contains the reading, e.g. either 1.8 or 3.3 for the processor flash rail.
                    IsValueInRange = _valueRanges.Any(range => value.IsInRange(range.Item1, range.Item2));
                }
                if (IsMinMaxInRange)
                {
                    var minMaxChanged = false;
                    if (IsActual)
                    {
                        if (_min > value)
                        {
                            _min = value;
                            minMaxChanged = true;
                        }
                        if (_max < value)
                        {
                            _max = value;
                            minMaxChanged = true;
                        }
                    }
                    else
                    {
                        // The first reading after Clear starts both min and max at that value,
                        // since IsActual is still false at this point.
                        _min = _max = value;
                        minMaxChanged = true;
                    }
                    // MinMax and IsMinMaxInRange are computed properties, so their change is
                    // raised by name here.
                    if (minMaxChanged) { RaisePropertyChanged("MinMax", "IsMinMaxInRange"); }
                }
                IsActual = true;
            }
        }
        public bool IsValueInRange { get { return _isValueInRange; } private set { SetProperty(ref _isValueInRange, value); } }
        public double MinMaxRange { get { return _minMaxRange; } }
        public double MinMax { get { return _max - _min; } }
        public bool IsMinMaxInRange { get { return MinMax <= MinMaxRange; } }
        /// <summary>
        /// Resets the fields directly rather than through the setters, so both latches open again
        /// and the next reading counts as the first.
        /// </summary>
        internal void Clear() { _isActual = false; _value = _min = _max = 0; _isValueInRange = true; RaisePropertyChanged(); }
        public PowerSupplyVoltage(string name, Tuple<double, double>[] valueRanges, double minMaxRange) { _name = name; _valueRanges = Array.AsReadOnly(valueRanges); _minMaxRange = minMaxRange; }
    }

    public class PowerSupplyTest : QueueItem
    {
        public override string Name { get { return Resources.PowerSupplyTest; } }
        private readonly ReadOnlyCollection<PowerSupplyVoltage> _result;
        public IList<PowerSupplyVoltage> Result { get { return _result; } }
        /// <summary>
        /// The rail order here is the index OnDiagnostic writes to. The generator current has an
        /// infinite spread limit, so only its range is checked.
        /// </summary>
        public PowerSupplyTest()
        {
            _result = Array.AsReadOnly(new[]
            {
                new PowerSupplyVoltage(Resources.PowerSupplyTest_ProcessorCore, new[] { Tuple.Create(1.2, 1.6) }, 0.01),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_ProcessorFlash, new[] { Tuple.Create(1.6, 2.0), Tuple.Create(3.1, 3.5) }, 0.01),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_ProcessorRom, new[] { Tuple.Create(2.2, 2.7) }, 0.01),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_Processor, new[] { Tuple.Create(3.1, 3.5) }, 0.01),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_AnalogPartP5, new[] { Tuple.Create(4.6, 5.4) }, 0.01),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_DigitalPartP5, new[] { Tuple.Create(4.6, 5.4) }, 0.05),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_VacuumP12,new[] { Tuple.Create(11.0, 13.0)}, 0.1),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_AnalogPartP15,new[] { Tuple.Create(13.5, 16.5)}, 0.05),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_AnalogPartN15,new[] { Tuple.Create(-16.5, -13.5)}, 0.05),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_P24,new[] { Tuple.Create(21.6, 27.6)}, 0.05),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_LensesP150,new[] { Tuple.Create(135.0, 170.0)}, 0.2),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_LensesN150,new[] { Tuple.Create(-170.0, -135.0)}, 0.2),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_DetectorP19,new[] { Tuple.Create(17.2, 20.8)}, 0.05),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_DetectorN19,new[] { Tuple.Create(-20.8, -17.2)}, 0.05),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_GeneratorN24,new[] { Tuple.Create(-27.6, -21.6)}, 0.1),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_GeneratorP28,new[] { Tuple.Create(25.2, 30.8)}, 0.1),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_GeneratorP36,new[] { Tuple.Create(31.4, 39.6)}, 0.05),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_GeneratorCurrent,new[] { Tuple.Create(0.35, 3.5)}, Double.PositiveInfinity),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_DcBoardP550,new[] { Tuple.Create(525.0, 565.0)}, 1.0),
                new PowerSupplyVoltage(Resources.PowerSupplyTest_DcBoardN550,new[] { Tuple.Create(-565.0, -525.0)}, 1.0),
            });
        }
        /// <summary>
        /// Copies one diagnostic frame into the rails by position. Each assignment goes through the
        /// Value setter, so every frame updates the latest value and the min/max tracking.
        /// </summary>
        private void OnDiagnostic(DiagnosticReadable diagnostic)
        {
            Result[0].Value = diagnostic.Voltages.VCore;
            Result[1].Value = diagnostic.Voltages.VFlash;
            Result[2].Value = diagnostic.Voltages.VOtp;
            Result[3].Value = diagnostic.Voltages.VCc;
            Result[4].Value = diagnostic.Temperatures.PsP5Va;
            Result[5].Value = diagnostic.Voltages.PsP5VRb;
            Result[6].Value = diagnostic.Vacuum.PsP12VRb;
            Result[7].Value = diagnostic.Voltages.PsP15VRb;
            Result[8].Value = diagnostic.Voltages.PsN15VRb;
            Result[9].Value = diagnostic.Voltages.PsP24VRb;
            Result[10].Value = diagnostic.Voltages.PsP150VRb;
            Result[11].Value = diagnostic.Voltages.PsN150VRb;
            Result[12].Value = diagnostic.Voltages.PsP19VRb;
            Result[13].Value = diagnostic.Voltages.PsN19VRb;
            Result[14].Value = diagnostic.Voltages.PsN24VRb;
            Result[15].Value = diagnostic.Voltages.PsP28VRb;
            Result[16].Value = diagnostic.Voltages.PsP36VRb;
            Result[17].Value = diagnostic.Voltages.PsP28CurRb;
            Result[18].Value = diagnostic.Voltages.PsP550VRb;
            Result[19].Value = diagnostic.Voltages.PsN550VRb;
        }

        /// <summary>
        /// Watches the diagnostic frames for 5 s: every rail must be reported, in range and steady.
        /// </summary>
        protected override bool Run(QueueState state, Action checkCancellation)
        {
            foreach (var voltage in Result) voltage.Clear();
            Action<DiagnosticReadable> onDiagnostic = OnDiagnostic;
            // The handler is removed in finally, so it stops updating the rails even when the wait
            // ends in an exception.
            state.Msd.Connection.DiagnosticReaded += onDiagnostic;
            try
            {
                MsdExtension.Wait(checkCancellation, 5000);
            }
            finally
            {
                state.Msd.Connection.DiagnosticReaded -= onDiagnostic;
            }
            // A rail that never received a frame fails through IsActual, even though its range
            // flags still hold their cleared value of true.
            return Result.All(voltage => voltage.IsActual && voltage.IsValueInRange && voltage.IsMinMaxInRange);
        }
    }
}
