using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Tests
{
    /// <summary>
    /// A Panel connection whose chromatogram the test fills; it raises the record events as a
    /// Panel does at the start and end of an analysis.
    /// </summary>
    internal class FakePanelConnection : IConnection
    {
        /// <summary>
        /// The writer reads this same instance, so data the test puts into it between start and
        /// finish is what gets recorded.
        /// </summary>
        public FakePanelConnection(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            Chromatogram = chromatogram;
        }

        /// <summary>
        /// Holds the name the writer passes to SetCurrentChromatogram; it stays null until that is
        /// called.
        /// </summary>
        public string CurrentChromatogram { get; private set; }

        /// <summary>
        /// Both are raised on the caller's thread, and they do nothing when no one is subscribed.
        /// </summary>
        public void RaiseStartRecord() => StartRecord?.Invoke(this);
        public void RaiseFinishRecord() => FinishRecord?.Invoke(this);

        /// <summary>
        /// Only StartRecord and FinishRecord are ever raised; the other events are declared and
        /// never fire.
        /// </summary>
        public event PanelEvent Disconnected;
        public event PanelEvent StartRecord;
        public event PanelEvent FinishRecord;
        public event PanelCommandEvent OnPanelCommand;
        public event PanelModeEvent OnMethodTransfered;
        public event PropertyChangedEventHandler PropertyChanged;
        public event ProcessDataDelegate ProcessData;

        /// <summary>
        /// These are fixed answers: connected, ready, in the analysis stage, and InRecord false
        /// even between start and finish.
        /// </summary>
        public bool InRecord => false;
        public bool IsDeviceReady => true;
        public bool IsConnected => true;
        public bool IsPlannerActive => false;
        public PeripheryData PeripheryData => PeripheryData.Empty;
        public string PlannerMethod => null;
        public string DeviceName => "Test";
        public double StageTime => 0;
        public PanelStage Stage => PanelStage.Analysis;
        public double AnalyseTime => 0;
        public double AnalyseDuration => 0;
        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram { get; }
        /// <summary>
        /// No PDA channels, an MSD info with a null path and zero MSD scans, so a record has no PDA
        /// or MSD part.
        /// </summary>
        public List<FixChannel3D> Channels3D => null;
        public MSDInfo MsdInfo => new MSDInfo((string)null);
        public int GetMsdScanCount() => 0;
        public void ShowDevice() { }
        public void StartStopAnalyse(bool force) { }
        public bool Connect(string connectionString) => true;
        public bool CheckForAnalyse() => false;
        public string ConnectionString => "test";
        public void Disconnect() { }
        public void SyncChannels(Welnovel.Chromatogram.Model.Chromatogram chromatogram) { }
        public void SetCurrentChromatogram(string chromatogramName) => CurrentChromatogram = chromatogramName;
        /// <summary>
        /// Null for any id; the recorded data comes only from Chromatogram.
        /// </summary>
        public ChromatogramPackage GetChromatogramPackage(string id) => null;
        public void TransferModeToPanel(Welnovel.Chromatogram.Model.Chromatogram chromatogram) { }
        public void CallOnMethodTransfered(ChromatogramPackage package) { }
        public void TransferModeToPanelExpert(object param) { }
        public Func<ChromatogramPackage> Analytic31ChromatogramPackageDelegate { get; set; }
        public ChromatogramPackage Analytic31ViewChromatogramPackage => null;
        public Func<string, ChromatogramPackage> Analytic31ChromatogramLoader { get; set; }
        public void InformPanelCalcExecuted() { }
        /// <summary>
        /// The last explanation given to StopScheduler; null until it is called.
        /// </summary>
        public string StopSchedulerExplanation { get; private set; }
        public void StopScheduler(string explanation) => StopSchedulerExplanation = explanation;
    }
}
