using System;
using System.Collections.Generic;
using Welnovel.Panel.Common.Communication;

namespace Welnovel.Panel.Common
{
    public delegate void StageChangedEventHandler(IInstrument sender, StageChangedEventArgs e);

    public delegate void InstrumentMultiStartEventHandler(object sender, InstrumentMultiStartEventArgs e);

    /// <summary>
    /// The driver contract of an instrument plugin (IPlugin.GetInstrument): connection, params,
    /// methods (modes) and commands.
    /// </summary>
    public interface IInstrument
    {
        /// <summary>
        /// Names of the param ids that ModeHelper shows in their own forms (read with nameof).
        /// </summary>
        public sealed class Switch { }
        public sealed class Program { }

        string PluginId { get; }
        InstrumentNamespace NameSpace { get; }

        void Initialize(InstrumentSettings settings);
        InstrumentSettings Settings { get; }

        void Connect(string connection);
        void Connect(Client connection);
        void Disconnect();
        bool IsConnected { get; }
        event EventHandler ConnectedStateChanged;

        Params Params { get; }
        ParamInfos ParamInfos { get; }
        T AddParam<T>(string deviceId, int number, string paramId, Func<string, int, string, ParamInfo, T> factory) where T : Param;
        void RemoveParam(Param param);
        bool IsAllParamsLoaded { get; }
        event Action<IInstrument> AllParametersLoaded;

        void RunConfig();
        void ResendData();
        void Cooling();
        void Ignition();

        string GetModeXml(ModeType modeType);
        void SetModeXml(ModeType modeType, string xml);
        string CheckMode(ModeType modeType, string xml, int startChannel);
        string GetModeText { get; }
        double GetModeAnalysisTime(string modeXml, int startChannel);
        Params LoadModeParams(string xml);
        IModeInfo GetModeInfo(string xml);
        string GetColumnName(int startChannel);

        string Model { get; }
        string SerialNumber { get; }
        string Version { get; }
        IEnumerable<UnitVersion> GetVersions();
        IInstrumentUnits Units { get; }
        object Tag { get; set; }
        bool FindMode { get; set; }

        event Action<IInstrument> OnShutDown;
        event Action<IInstrument> OnConnectionFailed;
        event Action<IInstrument, string> TroubleHappened;
    }

    /// <summary>
    /// An instrument with several start channels, each with its own stage and analysis time.
    /// </summary>
    public interface IInstrument2 : IInstrument, IMultipleStartInstrument, IMultipleStopSource
    {
        int InletsCount { get; }
        bool IsOnAnalysis(int channel);

        event Action<int, TimeSpan> StageTimeChanged;
        event Action<IInstrument, int, double> AnalysisTimeChanged;
        event InstrumentMultiStartEventHandler Started;
        event InstrumentMultiStartEventHandler Stopped;
        event InstrumentMultiStartEventHandler SequenceStarted;
        event InstrumentMultiStartEventHandler SequenceStopped;
    }

    public enum InstrumentNamespace
    {
        Standart,
        Main
    }

    /// <summary>
    /// What a stored method (mode) tells without loading it.
    /// </summary>
    public interface IModeInfo
    {
        double GetAnalysisTime(int channel);
    }

    /// <summary>
    /// The units an instrument shows its values in.
    /// </summary>
    public interface IInstrumentUnits
    {
        string Pressure { get; }
        string Vacuum { get; }
    }
}
