/*
 * Bundles a sample id, a chromatogram package, processing parameters and optional MS data for
 * processing one sample; every value is set once in the constructor.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.A4MSD.Data;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    /// Arguments for processing a sample (chromatogram) via WCF
    /// </summary>
    public class ProcessBySampleArgs
    {
        public ProcessBySampleArgs(string sampleId, ChromatogramPackage chromatogramPackage, ProcessBySampleParams processBySampleParams, IMSData msdData)
        {
            SampleID = sampleId;
            ChromatogramPackage = chromatogramPackage;
            Param = processBySampleParams;
            MsdData = msdData;
            // Worked out once from the argument, so a null msdData gives false and callers can
            // test for MS data without a null check.
            HaveMsdData = msdData != null;
        }

        public bool HaveMsdData { get; private set; }
        public IMSData MsdData { get; private set; }

        /// <summary>
        /// Для идентификации проб.
        /// </summary>
        public string SampleID
        {
            get;
            private set;
        }

        /// <summary>
        /// Хроматограммный пакет.
        /// </summary>
        public ChromatogramPackage ChromatogramPackage
        {
            get;
            private set;
        }

        /// <summary>
        /// Параметры обработки.
        /// </summary>
        public ProcessBySampleParams Param
        {
            get;
            private set;
        }
    }
}
