/*
 * Presents the host's manager, instrument and log services to plug-ins as one object, passing each
 * call on to the service that declares it. PrepareAnalysis is the only call that changes anything
 * on the way through: it marks samples on fake vials as idle while the manager prepares them, then
 * puts the original purpose back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.Periphery.Common.Helpers
{
    public class PeripheryPluginMaster : IPeripheryPluginMaster, IPeripheryPluginMasterManager, IPeripheryPluginMasterInstrument, IPeripheryPluginMasterLog
    {
        /// <summary>
        /// Required, because the constructor rejects null here. The instrument and log services are
        /// stored without a check.
        /// </summary>
        private readonly IPeripheryPluginMasterManager _masterManager;
        private readonly IPeripheryPluginMasterInstrument _masterInstrument;
        private readonly IPeripheryPluginMasterLog _masterLog;

        public PeripheryPluginMaster(IPeripheryPluginMasterManager masterManager, IPeripheryPluginMasterInstrument masterInstrument, IPeripheryPluginMasterLog masterLog)
        {
            if (masterManager == null)
            {
                throw new ArgumentNullException("masterManager");
            }

            _masterManager = masterManager;

            _masterInstrument = masterInstrument;
            _masterLog = masterLog;
        }

        #region IPeripheryPluginMasterManager Members

        public ISampleInfo NewSampleInfo()
        {
            return _masterManager.NewSampleInfo();
        }

        public object GetSampleEditor(IEnumerable<ISampleInfo> samples)
        {
            return _masterManager.GetSampleEditor(samples);
        }

        public ISampleInfo GetSampleInfo(string source, Action<string> setter = null)
        {
            return _masterManager.GetSampleInfo(source, setter);
        }

        /// <summary>
        /// Casts to the concrete SampleInfo, so any other ISampleInfo implementation throws an
        /// InvalidCastException. The purpose is changed only for the duration of the manager call,
        /// so the sample has its own purpose again once the call returns.
        /// </summary>
        public bool PrepareAnalysis(IPeripheryPlugin source, ISampleInfo sampleInfo, int startChannel, VialInfo vialInfo, bool runMethod = true, Action doBetweenStoreParamsAndRunMethod = null)
        {
            var sample = (SampleInfo)sampleInfo;
            var oldPurpose = sample.Purpose;
            // A fake vial is still prepared, but its sample goes to the manager with purpose Idle.
            if (vialInfo.IsFake)
            {
                sample.Purpose = SampleInfoChromatogramPurpose.Idle; 
            }

            bool bResult = _masterManager.PrepareAnalysis(source, sampleInfo, startChannel, vialInfo, runMethod, doBetweenStoreParamsAndRunMethod);

            // Restored whether the manager returned true or false.
            sample.Purpose = oldPurpose;
            return bResult;
        }

        #endregion

        #region IPeripheryPluginMasterInstrument Members

        public bool TransferMethod(IPeripheryPlugin sender, byte[] method)
        {
            return _masterInstrument.TransferMethod(sender, method);
        }

        public void DataToPeriphery(IPeripheryPlugin sender, byte[] data)
        {
            _masterInstrument.DataToPeriphery(sender, data);
        }

        public void DataToPeripheryEx(IPeripheryPlugin sender, byte[] data)
        {
            _masterInstrument.DataToPeripheryEx(sender, data);
        }

        /// <summary>
        /// Part of the instrument interface, but answered by the manager service, which declares
        /// TryStart itself.
        /// </summary>
        public bool TryStart(IPeripheryPlugin sender, int channel)
        {
            return _masterManager.TryStart(sender, channel);
        }

        public void PreStart(IPeripheryPlugin sender, int channel)
        {
            _masterInstrument.PreStart(sender, channel);
        }

        public IEnumerable RegisterParameters(IPeripheryPlugin sender, IEnumerable<string> paramNames)
        {
            return _masterInstrument.RegisterParameters(sender, paramNames);
        }

        public InstrumentStage GetStage(int channel)
        {
            return _masterInstrument.GetStage(channel);
        }

        public void StopSequences()
        {
            _masterInstrument.StopSequences();
        }

        #endregion

        #region IPeripheryPluginMasterLog Members

        public IPeripheryLogEntry LogMessage(PeripheryLogMessageType messageType, string message)
        {
            return _masterLog.LogMessage(messageType, message);
        }

        #endregion
    }
}
