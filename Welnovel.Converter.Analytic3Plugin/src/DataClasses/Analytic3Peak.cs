/*
 * Converts one peak between this converter element and a Chromatogram.Model.Peak. Both directions
 * require the element's root to be an Analytic3Chromatogram, whose dictionaries carry peak
 * identity across calls. On export, SavingDictionaries.Peaks maps ComponentIdRef to a model peak,
 * so elements that share a ComponentIdRef write into one model peak. On import,
 * LoadingDictionaries maps a model peak object to an Id, and that Id to a ComponentIdRef. Times
 * are multiplied by 1440 on export and divided by 1440 on import.
 */
using System;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3Peak : PeakBase
    {
        /// <summary>
        /// Created on first access through the Extras property.
        /// </summary>
        private Analytic3Extras _extras;
        protected override object SelfToNative(object target, object parentResult)
        {
            var root = GetRoot(this);
            var analytic3Chromatogram = root as Analytic3Chromatogram;
            if (analytic3Chromatogram == null) {
                throw new Exception("Root must be Analytic3Chromatogram.");
            }
            var saving = analytic3Chromatogram.SavingDictionaries;
            var chennel = (Chromatogram.Model.Channel)parentResult;
            Chromatogram.Model.Peak peak;
            // An empty ComponentIdRef is replaced on the element itself by a new GUID in uppercase
            // braced "B" format, so later calls on the same element reuse it.
            if (string.IsNullOrEmpty(ComponentIdRef)) { ComponentIdRef = Guid.NewGuid().ToString("B").ToUpper(); }
            // A repeated ComponentIdRef reuses the registered model peak. That peak is not added
            // to the channel again, and its fields are overwritten by this element.
            if (saving.Peaks.ContainsKey(ComponentIdRef)) {
                peak = saving.Peaks[ComponentIdRef];
            } else {
                peak = new Chromatogram.Model.Peak();
                chennel.Peaks.Add(peak);
                saving.Peaks.Add(ComponentIdRef, peak);
            }
            peak.Calculation.Area = Area.GetValueOrDefault();
            peak.Calculation.AreaPercent = AreaPercent.GetValueOrDefault();
            if (peak.Points == null) {
                peak.Points = new Chromatogram.Model.PeakPoints();
            }
            // A null time becomes 0; otherwise, for example, a BeginTime of 0.01 becomes 14.4.
            peak.Points.Begin.Time = (BeginTime * 1440d).GetValueOrDefault();
            peak.Points.Begin.Response = BeginResponse.GetValueOrDefault();
            peak.Points.End.Time = (EndTime * 1440d).GetValueOrDefault();
            peak.Points.End.Response = EndResponse.GetValueOrDefault();
            peak.Points.Top.Response = TopResponse.GetValueOrDefault();
            peak.Points.Top.Time = (TopTime * 1440d).GetValueOrDefault();
            peak.Points.Begin.Time = (BeginTime * 1440d).GetValueOrDefault();
            peak.Points.End.Time = (EndTime * 1440d).GetValueOrDefault();
            // Calculation.Time takes the same scaled value as the top point's time.
            peak.Calculation.Time = (TopTime * 1440d).GetValueOrDefault();
            peak.Calculation.Height = Height.GetValueOrDefault();
            peak.Calculation.HeightPercent = HeightPercent.GetValueOrDefault();
            peak.Calculation.Concentration.Value = Concentration.GetValueOrDefault();
            peak.Calculation.Index = LineIndex.GetValueOrDefault();
            // Returns the model peak rather than parentResult.
            return peak;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            var root = GetRoot(this);
            var analytic3Chromatogram = root as Analytic3Chromatogram;
            if (analytic3Chromatogram == null) {
                throw new Exception("Root must be Analytic3Chromatogram.");
            }
            var loading = analytic3Chromatogram.LoadingDictionaries;
            var peak = (Chromatogram.Model.Peak)parentResult;
            // The key is the model peak object, so only the same instance maps back to its earlier
            // Id.
            if (loading.Peaks.ContainsKey(peak)) {
                Id = loading.Peaks[peak];
            } else {
                Id = GetNewId();
                loading.Peaks.Add(peak, Id);
            }
            // Each Id gets one ComponentIdRef. It is generated on first sight and reused
            // afterwards.
            if (loading.Components.ContainsKey(Id)) {
                ComponentIdRef = loading.Components[Id];
            } else {
                ComponentIdRef = GetNewId();
                loading.Components.Add(Id, ComponentIdRef);
            }
            Area = peak.Calculation.Area;
            AreaPercent = peak.Calculation.AreaPercent;
            // Without Points, the time, response and IsNegative values keep whatever they held
            // before.
            if (peak.Points != null) {
                // For example, a model time of 720 becomes 0.5.
                BeginTime = peak.Points.Begin.Time/1440d;
                BeginResponse = peak.Points.Begin.Response;
                EndTime = peak.Points.End.Time/1440d;
                EndResponse = peak.Points.End.Response;
                TopResponse = peak.Points.Top.Response;
                TopTime = peak.Points.Top.Time/1440d;
                IsNegative = peak.Points.IsNegative;
                BeginTime = peak.Points.Begin.Time/1440d;
                EndTime = peak.Points.End.Time/1440d;
            }
            Height = peak.Calculation.Height;
            HeightPercent = peak.Calculation.HeightPercent;
            // LogIndex and LineIndex both receive Calculation.Index.
            LogIndex = peak.Calculation.Index;
            Concentration = peak.Calculation.Concentration.Value;
            LineIndex = peak.Calculation.Index;
            return peak;
        }

        protected override SpecificBase GetPeakSpecific()
        {
            return new Analytic3PeakSpecific();
        }
        public Analytic3Extras Extras {
            get
            {
                return _extras ?? (_extras = new Analytic3Extras());
            }
        }
    }
}
