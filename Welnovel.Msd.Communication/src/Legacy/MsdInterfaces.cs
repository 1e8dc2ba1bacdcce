/*
 * Contracts exposed to COM. They comprise delegates for the scan and completion events, enums for
 * calibration, parameter and tune types, a dual interface for controlling the instrument, and a
 * dispatch-only event interface. The two delegates mirror the event methods with DispIds 1 and 2.
 */
namespace Welnovel.Msd.Communication.Legacy
{
    using System;
    using System.Runtime.InteropServices;
    using Frames;
    using Scanning;

    #region Events

    /// <summary>
    /// Its parameters match IMsdEvents.ScanBuilded in order and type, so a handler can forward the
    /// arguments unchanged.
    /// </summary>
    public delegate void ScanBuildedDelegate(double seconds, int segmentIndex, int scanIndex, double minMass, double maxMass, int samplesPerMass, bool isSim, float[] floats);

    public delegate void AnalysisCompletedDelegate();

    #endregion

    [ComVisible(true)]
    public enum CalibrationType
    {
        PositiveElectronIonization = 0,
        PositiveChemicalIonization,
        NegativeChemicalIonization,
    }

    [ComVisible(true)]
    public enum ParameterType
    {
        IonSourceTemperature = 0,
        TransferLineTemperature,
        ElectronEnergy,
        MultiplierVoltage,
        EmissionCurrent,
        ForePressure,
        TurboPumpSpeed,
        IonGauge,
    }

    /// <summary>
    /// Unlike the two enums above, this one has explicit values 0 to 3 and no ComVisible attribute.
    /// </summary>
    public enum MSDTuneType
    {
        User = 0,
        Standard = 1,
        ByIon = 2,
        HiRes = 3,
    }

    #region Interfaces

    /// <summary>
    /// A dual interface lets COM clients call through either the vtable or IDispatch. With a fixed
    /// Guid, reordering or inserting members changes the vtable layout that existing clients
    /// expect.
    /// </summary>
    [ComVisible(true)]
    [Guid("D6D76656-3F68-4554-9365-7E6D037C470D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMsd
    {
        Stage Stage { get; }

        AlarmsState Errors { get; }

        Alerts Warnings { get; }

        bool Connect(string hostname, int port);

        void Disconnect();

        string GetCalibrationKey(CalibrationType type, int index);

        double GetParameterValue(ParameterType type);

        void CreateMethod(
            double analyseMinutes,
            double ionSourceTemperature,
            double transitionLineTemperature,
            CalibrationGas calibrationGas,
            bool isCentroids);

        void AddChemicalIonizationToMethod(GasReagent gasReagent, int gasReagentInlet, double gasReagentFlow);

        int AddSegmentToMethod(double beginMinutes, bool isCatodeOn, double emissionCurrent, double gain);

        int AddScanToSegment(int segmentIndex, double minMass, double maxMass, double durationSeconds, bool isNegativeIons, bool isSim, string calibrationKey);

        bool SendMethod();

        bool StopMethod();

        bool StartAnalysis();

        void Initialize();

        void Shutdown();
    }

    /// <summary>
    /// Dispatch-only, so event sinks bind by DispId. Changing these numbers breaks clients that are
    /// already compiled against them.
    /// </summary>
    [Guid("14696156-3993-407B-B2F9-DB56394AE498")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IMsdEvents
    {
        [DispId(1)]
        void ScanBuilded(
            double seconds,
            int segmentIndex,
            int scanIndex,
            double minMass,
            double maxMass,
            int samplesPerMass,
            bool isSim,
            float[] floats);

        [DispId(2)]
        void AnalysisCompleted();
    }

    #endregion
}
