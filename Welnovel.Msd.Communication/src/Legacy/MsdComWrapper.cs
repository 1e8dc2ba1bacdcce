/*
 * Exposes one Msd connection to COM clients through IMsd, flattening its state, diagnostics and
 * scans into simple values. A client calls Connect, builds a method with CreateMethod,
 * AddSegmentToMethod and AddScanToSegment (optionally AddChemicalIonizationToMethod), then calls
 * SendMethod and StartAnalysis. Scans come back through the ScanBuilded event, and a null scan is
 * turned into AnalysisCompleted. The connection, the method under construction and the
 * centroid/profile choice are the shared state, and members that use the connection return a
 * neutral value instead of throwing while it is null.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Properties;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Communication.Legacy
{
    [Guid("AB653A8D-FA00-4CE4-B803-A6027ED5FD10")]
    [ProgId("Welnovel.MSD.Communication")]
    [ComSourceInterfaces(typeof(IMsdEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class MsdComWrapper : IMsd
    {
        /// <summary>
        /// Live instrument connection; null while disconnected, and created and disposed only by
        /// Connect and Disconnect.
        /// </summary>
        private Msd _msd;
        /// <summary>
        /// Method being assembled by the Add* calls; cleared whenever Disconnect runs, including
        /// when Connect replaces an existing connection, so it must then be rebuilt.
        /// </summary>
        private Method _method;
        /// <summary>
        /// Set in CreateMethod; decides whether OnScanBuilded sends centroids or the raw profile.
        /// </summary>
        private bool _isCentriods;

        #region IMsd Members

        public event ScanBuildedDelegate ScanBuilded;
        public event AnalysisCompletedDelegate AnalysisCompleted;

        /// <summary>
        /// Attached to Msd.ScanBuilded in Connect. A null scan marks the end of acquisition and
        /// raises AnalysisCompleted; any other scan is forwarded with its time in seconds.
        /// </summary>
        private void OnScanBuilded(Scanning.ScanBuilded scan)
        {
            if (scan == null)
            {
                // Copying the delegate to a local first means a subscriber removed between the
                // null check and the call cannot cause a NullReferenceException.
                AnalysisCompletedDelegate handler = AnalysisCompleted;
                if (handler != null) handler();
                
            }
            else
            {
                ScanBuildedDelegate handler = ScanBuilded;
                // SamplesPerMass goes through Math.Round, which rounds halves to even (2.5 becomes
                // 2, 3.5 becomes 4). In centroid mode each centroid becomes a mass/value pair in
                // one flat array, so centroids (50, 100) and (51, 20) arrive as [50, 100, 51, 20];
                // in profile mode the profile values are sent as they are.
                if (handler != null)
                    handler(
                        scan.Time.TotalSeconds,
                        scan.SegmentIndex,
                        scan.ScanIndex,
                        scan.MinMass,
                        scan.MaxMass,
                        (int) Math.Round(scan.SamplesPerMass),
                        scan.IsSim,
                        _isCentriods
                            ? scan.Centroids.SelectMany(c => new[] {c.Mass, c.Value}).ToArray()
                            : scan.Profile.ToArray());
            }
        }

        #endregion

        #region IMsd Members

        public Stage Stage
        {
            // Reports Unknown instead of throwing while no connection exists.
            get { return _msd == null ? Communication.Stage.Unknown : _msd.Status.Stage; }
        }

        public Frames.AlarmsState Errors
        {
            // Zero, meaning no flags set, while disconnected; Warnings below behaves the same way.
            get { return _msd == null ? 0 : _msd.Alarms; }
        }

        public Alerts Warnings
        {
            get { return _msd == null ? 0 : _msd.Alerts; }
        }

        /// <summary>
        /// Any previous connection is closed first, which also drops the method under construction.
        /// An exception while creating the Msd is swallowed and reported only as false, leaving
        /// _msd null.
        /// </summary>
        public bool Connect(string hostname, int port)
        {
            if (_msd != null)
                Disconnect();
            try
            {
                _msd = new Msd(new ConnectionInfo(hostname, port), null, true, null);
                // This subscription is what routes scans and the completion signal to the COM
                // events.
                _msd.ScanBuilded += OnScanBuilded;
                return true;
            }
            catch {}
            return false;
        }

        public void Disconnect()
        {
            // The method is dropped even when there is no connection to close.
            _method = null;
            if (_msd == null)
                return;
            _msd.Dispose();
            _msd = null;
        }

        /// <summary>
        /// Returns the key of the index-th stored tune matching the ionization mode, in the order
        /// TuneInfos enumerates them, or null when disconnected, when the type has no mapping or
        /// when lookup fails. The result can be passed as calibrationKey to AddScanToSegment.
        /// </summary>
        public string GetCalibrationKey(CalibrationType type, int index)
        {
            if (_msd == null)
                return null;
            try
            {
                Func<System.Collections.Generic.KeyValuePair<string, ITuneInfo>, bool> predicate = null;
                switch (type)
                {
                    case CalibrationType.PositiveElectronIonization:
                        predicate = LastTune.GetPredicate("<E+>");
                        break;
                    case CalibrationType.PositiveChemicalIonization:
                        predicate = LastTune.GetPredicate("<C+>");
                        break;
                    case CalibrationType.NegativeChemicalIonization:
                        predicate = LastTune.GetPredicate("<C->");
                        break;
                }
                // ElementAtOrDefault yields null for an index past the end or below zero rather
                // than throwing.
                if (predicate != null)
                    return _msd.Tunes.TuneInfos.Where(predicate).Select(tune => tune.Key).ElementAtOrDefault(index);
            }
            catch (Exception e)
            {
                // Errors go to the instrument log and the caller gets null.
                _msd.Log.Error(e);
            }
            return null;
        }

        /// <summary>
        /// Returns NaN when disconnected, when Diagnostic is null, or for a type not listed; values
        /// are read from the current diagnostic data at call time.
        /// </summary>
        public double GetParameterValue(ParameterType type)
        {
            if (_msd != null && _msd.Diagnostic != null)
                switch (type)
                {
                    case ParameterType.IonSourceTemperature:
                        return _msd.Diagnostic.Temperatures.SrcTemp;
                    case ParameterType.TransferLineTemperature:
                        return _msd.Diagnostic.Temperatures.LinTemp;
                    case ParameterType.ElectronEnergy:
                        // The electron energy readback is reported as a magnitude, so -70 becomes
                        // 70.
                        return Math.Abs(_msd.Diagnostic.Voltages.EeRb);
                    case ParameterType.MultiplierVoltage:
                        return _msd.Diagnostic.Voltages.MultVFb;
                    case ParameterType.EmissionCurrent:
                        return _msd.Diagnostic.Voltages.ECurr;
                    case ParameterType.ForePressure:
                        return _msd.Diagnostic.Voltages.CgOutFb;
                    case ParameterType.TurboPumpSpeed:
                        // Pump speed comes from the turbo pump object, yet is reached only when
                        // Diagnostic is non-null.
                        return _msd.TurboMolecularPump.RotationPercent;
                    case ParameterType.IonGauge:
                        // Without the IgPresent flag there is no ion gauge reading, so NaN is
                        // returned.
                        return _msd.Diagnostic.Vacuum.Config.HasFlag(Frames.DiagnosticReadableVacuumConfig.IgPresent)
                                   ? _msd.Diagnostic.Voltages.IgOutFb
                                   : double.NaN;
                }
            return double.NaN;
        }

        /// <summary>
        /// Starts a fresh method, discarding any segments, scans and chemical ionization added
        /// before. Times are given in minutes and converted to TimeSpan, so 12.5 gives 12 min 30 s.
        /// </summary>
        public void CreateMethod(double analyseMinutes,
                                 double ionSourceTemperature,
                                 double transitionLineTemperature,
                                 CalibrationGas calibrationGas, bool isCentroids)
        {
            _method = new Method
                {
                    AnalyseTime = TimeSpan.FromMinutes(analyseMinutes),
                    IonSourceTemperature = ionSourceTemperature,
                    TransitionLineTemperature = transitionLineTemperature,
                    CalibrationGas = calibrationGas
                };
            _isCentriods = isCentroids;
        }

        /// <summary>
        /// Replaces any earlier chemical ionization settings. If CreateMethod has not been called,
        /// an empty Method is created, so analysis time, temperatures and gas keep whatever new
        /// Method() sets.
        /// </summary>
        public void AddChemicalIonizationToMethod(GasReagent gasReagent,
                                                  int gasReagentInlet,
                                                  double gasReagentFlow)
        {
            if (_method == null)
                _method = new Method();
            _method.ChemicalIonization = new ChemicalIonization
                {
                    GasReagent = gasReagent,
                    GasReagentInlet = gasReagentInlet,
                    GasReagentFlow = gasReagentFlow
                };
        }

        /// <summary>
        /// Appends a segment and returns its zero-based index, which AddScanToSegment expects; the
        /// first segment after CreateMethod gets 0.
        /// </summary>
        public int AddSegmentToMethod(double beginMinutes, bool isCatodeOn, double emissionCurrent, double gain)
        {
            if (_method == null)
                _method = new Method();
            _method.Segments.Add(new MethodSegment
                {
                    BeginTime = TimeSpan.FromMinutes(beginMinutes),
                    IsCatodeOn = isCatodeOn,
                    EmissionCurrent = emissionCurrent,
                    Gain = gain
                });
            return _method.Segments.Count - 1;
        }

        /// <summary>
        /// Returns the scan's zero-based index within its segment. calibrationKey is stored as the
        /// scan's tune key, for example a key from GetCalibrationKey.
        /// </summary>
        public int AddScanToSegment(int segmentIndex,
                                    double minMass,
                                    double maxMass,
                                    double durationSeconds,
                                    bool isNegativeIons,
                                    bool isSim,
                                    string calibrationKey)
        {
            if (_method == null)
                _method = new Method();
            // An index at or past the segment count yields -1 and adds nothing.
            if (segmentIndex >= _method.Segments.Count)
                return -1;
            MethodSegment segment = _method.Segments[segmentIndex];
            segment.Scans.Add(new MethodScan
                {
                    MinMass = minMass,
                    MaxMass = maxMass,
                    Duration = durationSeconds,
                    IsNegativeIons = isNegativeIons,
                    IsSim = isSim,
                    TuneKey = calibrationKey
                });
            return segment.Scans.Count - 1;
        }

        /// <summary>
        /// False when disconnected or when no method has been built; otherwise whatever
        /// Msd.SendMethod reports.
        /// </summary>
        public bool SendMethod()
        {
            if (_msd == null || _method == null)
                return false;
            return _msd.SendMethod(_method, false);
        }

        /// <summary>
        /// This and StartAnalysis return false without a connection instead of throwing.
        /// </summary>
        public bool StopMethod()
        {
            return _msd != null && _msd.StopMethod(true);
        }

        public bool StartAnalysis()
        {
            return _msd != null && _msd.Connection.StartAnalysis(false);
        }

        /// <summary>
        /// Initialize and Shutdown do nothing while disconnected.
        /// </summary>
        public void Initialize()
        {
            if (_msd != null)
                _msd.Initialize();
        }

        public void Shutdown()
        {
            if (_msd != null)
                _msd.Shutdown();
        }

        #endregion
    }
}
