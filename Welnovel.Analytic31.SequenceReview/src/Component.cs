/*
 * Holds the merged per-peak results of a sequence. GetComponents in SequenceReviewExtension
 * creates one Component per distinct permanent peak name. It fills the component's
 * ComponentDetails with one ComponentDetail per occurrence of that name in each loaded
 * chromatogram. Each detail copies the peak's figures along with the chromatogram, channel and MSD
 * data they came from.
 */
using System;
using System.Collections.ObjectModel;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Peak = Welnovel.Chromatogram.Model.Peak;

namespace Welnovel.Analytic31.SequenceReview
{
    public class Component
    {
        public string Name { get; set; }

        /// <summary>
        /// Channel name of the first occurrence only; same-named peaks on other channels still join
        /// this component.
        /// </summary>
        public string Detector { get; set; }

        /// <summary>
        /// Taken from the first occurrence: the peak's top-point time, or its retention time, 0
        /// when unset; components are sorted by it.
        /// </summary>
        public double Time { get; set; }

        public string Group { get; set; }

        /// <summary>
        /// Percent relative standard deviation of Area over details with Area &gt; 0; stays 0 when
        /// none qualify.
        /// </summary>
        public double Rsd { get; set; }

        public ObservableCollection<ComponentDetail> ComponentDetails { get; set; }
    }

    public class ComponentDetail
    {
        public Chromatogram.Model.Chromatogram Chromatogram { get; set; }

        public ChromatogramPurpose ChromatogramType { get; set; }

        public int Number { get; set; }

        public DateTime Date { get; set; }

        public Peak Peak { get; set; }

        public string SampleName { get; set; }

        public string Level { get; set; }

        public string File { get; set; }

        public string PeakName { get; set; }

        public double RetTime { get; set; }

        public double Height { get; set; }

        public double Area { get; set; }

        public string Function { get; set; }

        public double Concentration { get; set; }

        public string Unit { get; set; }

        public double Asymmetry { get; set; }

        public double Width { get; set; }

        public double SignalNoise { get; set; }

        public TenValues<double> FormulaResults { get; set; }

        public Channel Channel { get; set; }

        public IMSData MsdData { get; set; }

        public MsdChannelWrapper[] MsdChannelWrappers { get; set; }
    }
}
