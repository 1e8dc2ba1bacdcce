namespace Welnovel.Panel.Scheduler.Model
{
    using Analysing;
    using Tasks.Analysis;

    /// <summary>
    /// Mutable holder pairing a queued analysis task with its sample details; both properties are
    /// settable and may be null.
    /// </summary>
    public class AnalysisPackage : IAnalysisPackage
    {
        #region Public properties

        /// <summary>
        /// Анализ, по которому выполняется пакет.
        /// </summary>
        public AnalysisTask AnalysisTask { get; set; }

        /// <summary>
        /// Дополнительная информация по анализу.
        /// </summary>
        public IAnalysisSampleInfo SampleInfo { get; set; }

        #endregion
    }
}
