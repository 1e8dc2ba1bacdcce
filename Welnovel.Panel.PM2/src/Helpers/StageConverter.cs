/*
 * Maps a PM2 stage to the shared InstrumentStage. Several PM2 stages collapse into one instrument
 * stage, so the mapping cannot be reversed. Null, Sleeping and FindCoeff all become Using, and
 * Preparation and Waiting both become Heating.
 */
using System;
#region Using Directives


using Welnovel.Panel.Common.Primitives;

#endregion

namespace Welnovel.Panel.PM2.Helpers
{
    internal static class StageConverter
    {
        #region Methods

        public static InstrumentStage ToInstrumentStage(this Pm2Stage stage)
        {
            switch (stage)
            {
                // Null is a real stage name here, not a null reference, and it maps to Using.
                case Pm2Stage.Null:
                    return InstrumentStage.Using;
                case Pm2Stage.Preparation:
                    return InstrumentStage.Heating;
                case Pm2Stage.Ignition:
                    return InstrumentStage.Ignition;
                case Pm2Stage.Ready:
                    return InstrumentStage.ReadyAnalysis;
                case Pm2Stage.AnalysisStarting:
                    return InstrumentStage.InjectionPreparation;
                case Pm2Stage.Analysis:
                    return InstrumentStage.Analysis;
                case Pm2Stage.Blowing:
                    return InstrumentStage.InstrumentBlowing;
                case Pm2Stage.Cooling:
                    return InstrumentStage.ColumnCooling;
                case Pm2Stage.Waiting:
                    return InstrumentStage.Heating;
                case Pm2Stage.Sleeping:
                    return InstrumentStage.Using;
                case Pm2Stage.WaitingPeriphery:
                    return InstrumentStage.PeripheryWaiting;
                case Pm2Stage.BlowingPreparation:
                    return InstrumentStage.InstrumentBlowingPreparation;
                case Pm2Stage.MethoRunning:
                    return InstrumentStage.MethodRunning;
                case Pm2Stage.ReadyWaiting:
                    return InstrumentStage.ReadyRun;
                case Pm2Stage.FindCoeff:
                    return InstrumentStage.Using;
                // Any Pm2Stage value without a case throws ArgumentOutOfRangeException. Adding a
                // new member therefore needs a new case here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(stage), stage, null);
            }
        }

        #endregion
    }
}
