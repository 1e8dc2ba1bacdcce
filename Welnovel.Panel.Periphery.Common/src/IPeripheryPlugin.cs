/*
 * Contract that every periphery plug-in implements. Init gives it the master it calls back into.
 * State strings save and restore its setup, device bytes arrive through DataFromPerihery, and the
 * chromatograph reports events and its capabilities through the two Inform overloads.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Periphery.Common
{
    public enum ChromEvent
    {
        StartAnalyse,
        StopAnalyse,
        Disconnected,
        AskMethod
    }

    public interface IPeripheryPlugin : IPluginMetadata, INotifyPropertyChanged
    {
        void Init(IPeripheryPluginMaster pluginMaster, string peripheryId);

        string GetState();
        void SetState(string state, bool processingMode);
        
        IList<IPluginControl> Controls { get; }

        void DataFromPerihery(byte[] data);
        void Inform(IChromatographInfo info);
        void StartSequence(int startChannel, string state);
        void StopSequence();
        void Inform(ChromEvent chromEvent, object param);

        string Name { get; }
        int AnalysesCount { get; }
        int CurrentAnalysis { get; }

        string Icon { get; }

        IEnumerable<ISample> GetSamples(string state);

        /// <summary>
        /// A flags value, so a plug-in can hold several start channels at once.
        /// </summary>
        StartChannels OccupiedChannels { get; }
    }
}
