/*
 * Splits the host's services into three roles. The manager builds and prepares samples and decides
 * whether a channel may start. The instrument exchanges bytes with the device and handles stages
 * and sequences. The log records messages and returns the entry. IPeripheryPluginMaster joins all
 * three, so a plug-in gets them as a single object through Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.Periphery.Common
{
    /// <summary>
    /// Everything the host hands to a plug-in in Init: the manager, instrument and log roles.
    /// </summary>
    public interface IPeripheryPluginMaster : IPeripheryPluginMasterManager, IPeripheryPluginMasterInstrument, IPeripheryPluginMasterLog
    {
    }

    public interface IPeripheryPluginMasterInstrument
    {
        bool TransferMethod(IPeripheryPlugin sender, byte[] method);
        void DataToPeriphery(IPeripheryPlugin sender, byte[] data);
        void DataToPeripheryEx(IPeripheryPlugin sender, byte[] data);

        void PreStart(IPeripheryPlugin sender, int channel);

        IEnumerable RegisterParameters(IPeripheryPlugin sender, IEnumerable<string> paramNames);

        InstrumentStage GetStage(int channel);

        void StopSequences();
    }

    public interface IPeripheryPluginMasterLog
    {
        IPeripheryLogEntry LogMessage(PeripheryLogMessageType messageType, string message);
    }

    public interface IPeripheryPluginMasterManager
    {
        ISampleInfo NewSampleInfo();
        object GetSampleEditor(IEnumerable<ISampleInfo> samples);
        ISampleInfo GetSampleInfo(string source, Action<string> setter = null);
        bool PrepareAnalysis(IPeripheryPlugin source, ISampleInfo sampleInfo, int startChannel, VialInfo vialInfo, bool runMethod = true, Action doBetweenStoreParamsAndRunMethod = null);

        bool TryStart(IPeripheryPlugin sender, int channel);
    }
}
