/*
 * Computes quantitative results for chromatographic peaks and finds related peaks. A response is
 * the peak's calculated height or area. The calibration function turns it into a quantity, which
 * is divided by the sample volume and scaled by multiplier and dilution to give a concentration.
 * Standards and enclosing carriers are searched in the owning collection, and for MSD channels in
 * the sibling MSD channels, and a match counts only when exactly one candidate remains.
 */
namespace Welnovel.Chromatogram.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welnovel.Chromatogram.Model.Helpers;

    public static class EnumerableExtension
    {
        /// <summary>
        /// Returns the only element, or default when the sequence is empty or has several;
        /// SingleOrDefault throws InvalidOperationException for several, which is swallowed here. A
        /// null sequence still throws ArgumentNullException.
        /// </summary>
        public static T AloneOrDefault<T>(this IEnumerable<T> items)
        {
            try
            {
                return items.SingleOrDefault();
            }
            catch (InvalidOperationException)
            {}
            return default(T);
        }
    }
    
    public static class PeakExtension
    {
        public static double Response(this Peak thisPeak, PeakResponse response)
        {
            // A null peak gives 0. Height picks Calculation.Height; every other PeakResponse value
            // falls to Area.
            if(thisPeak == null)
             return 0;
            return response == PeakResponse.Height
                ? thisPeak.Calculation.Height : thisPeak.Calculation.Area;
        }

        public static double Response(this Peak thisPeak)
        {
            return thisPeak == null ? 0 : Response(thisPeak, thisPeak.Response);
        }

        public static DeltaValue CalibrationConcentration(this Peak thisPeak)
        {
            // Purity is applied as a percentage to Value only and Delta is kept; e.g. Value 10 at
            // Purity 95 gives 9.5.
            return thisPeak == null ? new DeltaValue() : new DeltaValue
                                                             {
                                                                 Value = thisPeak.Concentration.Value * thisPeak.Concentration.Purity / 100,
                                                                 Delta = thisPeak.Concentration.Delta
                                                             };
        }

        public static DeltaValue CalibrationQuantity(this Peak thisPeak, ChromatogramSample sample)
        {
            // The peak's own calculated volume wins when its Value is positive; otherwise the
            // sample volume is used. Either argument null gives a default DeltaValue.
            return thisPeak != null && sample != null ? thisPeak.CalibrationConcentration()*
                                                        (thisPeak.Calculation.Volume.Value > 0
                                                             ? thisPeak.Calculation.Volume
                                                             : sample.Volume)
                                                      : new DeltaValue();
        }

        public static DeltaValue CalculationConcentration(this Peak thisPeak, ChromatogramSample sample, Peak funcPeak = null, bool multiply = true)
        {
            // Quantity over sample volume, times the peak's concentration multiplier and the
            // sample dilution; with multiply false the factor is 1.
            return thisPeak != null && sample != null
                       ? (thisPeak.CalculationQuantity(funcPeak)/sample.Volume)*(multiply
                              ? thisPeak.Concentration.Multiplier*sample.Dilution
                              : 1)
                       : new DeltaValue();
        }

        public static DeltaValue CalculationQuantity(this Peak thisPeak, Peak funcPeak = null)
        {
            // A response IsZero treats as zero at 1E-15 returns a default DeltaValue before any
            // calibration function runs; a null peak lands here too, since Response() gives 0 for
            // null.
            if (thisPeak.Response().IsZero(1E-15))
                return new DeltaValue();

            // Without funcPeak, the peak's own function converts its response using its
            // calculation count. With funcPeak, this peak's response of funcPeak's kind is first
            // converted by this peak's function with count 1, and that Value is fed as a response
            // into funcPeak's function with this peak's count.
            var calculationQuantity = funcPeak == null
                                        ? thisPeak.CalibrationFunc.ResponseToQuantity(thisPeak.Response(),
                                                                                      null,
                                                                                      thisPeak.CalculationCount())
                                        : funcPeak.CalibrationFunc.ResponseToQuantity(
                                            thisPeak.CalibrationFunc.ResponseToQuantity(
                                                thisPeak.Response(funcPeak.Response), null, 1).Value, null,
                                            thisPeak.CalculationCount());

            // Negative quantity or delta from the function is clamped to zero.
            if (calculationQuantity.Value < 0)
                calculationQuantity.Value = 0;

            if (calculationQuantity.Delta < 0)
                calculationQuantity.Delta = 0;

            return calculationQuantity;
        }

        static int CalculationCount(this Peak thisPeak)
        {
            // A Calculation that is a PeakCalculation2 supplies its Count; any other gives 1.
            if (thisPeak == null)
                return 0;
            var calc2 = thisPeak.Calculation as PeakCalculation2;
            return calc2 == null ? 1 : calc2.Count;
        }

        static IEnumerable<Peak> Standards(this Peak thisPeak, Peaks peaks, bool hasCalibrationConcentrationAndPoints)
        {
            IEnumerable<Peak> standards = Enumerable.Empty<Peak>();
            if (thisPeak == null || peaks == null)
                return standards;

            // A named peak with no Standard is itself a standard, so it gets none.
            if (thisPeak.IsPermanent && string.IsNullOrEmpty(thisPeak.Standard))
                return standards;

            // Candidates are other named peaks that reference no standard themselves; peaks are
            // compared by reference.
            var standardCandidates = peaks.Where(peak => peak != thisPeak && peak.IsPermanent && string.IsNullOrEmpty(peak.Standard)).ToList();

            // When requested, a candidate needs a positive concentration and points, so it is
            // usable for calibration.
            if (hasCalibrationConcentrationAndPoints)
                standardCandidates.RemoveAll(peak => peak.Concentration.Value <= 0 || peak.Points == null);
            
            if (!string.IsNullOrEmpty(thisPeak.Standard))
            {
                var thisPeakStandardSynonym = thisPeak.Standard.ToSynonym();
                standardCandidates.RemoveAll(peak => peak.Name.ToSynonym() != thisPeakStandardSynonym);
            }
            else if (!thisPeak.IsPermanent && standardCandidates.Count > 1)
            {
                // For an unnamed peak with several candidates: if all peaks that name a standard
                // name the same one by synonym, only that standard is kept. If none or several
                // distinct names appear, AloneOrDefault gives null and the list stays as it is.
                var name =
                    peaks
                        .Select(peak => peak.Standard.ToSynonym())
                        .Where(standard => !string.IsNullOrEmpty(standard))
                        .Distinct()
                        .AloneOrDefault();
                if (!string.IsNullOrEmpty(name))
                {
                    standardCandidates.RemoveAll(peak => peak.Name.ToSynonym() != name);
                }
            }
            standards = standardCandidates;
            return standards;
        }

        public static Peak Standard(this Peak thisPeak, bool hasCalibrationConcentrationAndPoints)
        {
            // A single remaining candidate is accepted; zero or several fall through to the
            // cross-channel search.
            var standard = Standards(thisPeak, thisPeak.FindOwner<Peaks>(), hasCalibrationConcentrationAndPoints).AloneOrDefault();
            if(standard != null)
                return standard;

            var thisChannel = thisPeak.FindOwner<Channel>();
            if (thisChannel == null)
                return null;

            if (thisChannel.DetectorType != "MSD")
                return null;

            var chromatogram = thisChannel.FindOwner<Chromatogram>();
            if (chromatogram == null)
                return null;

            // Candidates from all other MSD channels of the chromatogram are pooled, and again
            // exactly one must exist in total.
            return chromatogram.Channels
                .Where(channel => channel.DetectorType == "MSD" && channel != thisChannel)
                .SelectMany(channel => Standards(thisPeak, channel.Peaks, hasCalibrationConcentrationAndPoints))
                .AloneOrDefault();
        }

        public static bool UseRelativeInternalStandard(this Peak peak)
        {
            // Needs a standard reference on the peak, an owning chromatogram with the relative
            // flag set, and internal or external standard calibration.
            if (string.IsNullOrEmpty(peak.Standard))
                return false;

            var chromatogram = peak.FindOwner<Chromatogram>();
            return chromatogram != null
                   && chromatogram.ProcessCalibration.UseRelativeInternalStandard
                   && (chromatogram.ProcessCalibration.Type == CalibrationType.InternalStandard || chromatogram.ProcessCalibration.Type == CalibrationType.ExternalStandard);
        }

        public static bool UseInverseRelation(this Peak peak)
        {
            // The chromatogram is reached through the owning package; without one the result is
            // false.
            var chromatogram = peak.FindOwner<ChromatogramPackage>()?.Chromatogram;
            return chromatogram != null && chromatogram.ProcessCalibration.UseInverseRelation;
        }

        public static Peak Сarrier(this Peak rider)
        {
            if (rider == null)
                return null;
            var riderPoints = rider.Points;
            if (riderPoints == null)
                return null;
            // The rider's points must span a positive time interval.
            if (riderPoints.Begin.Time >= riderPoints.End.Time)
                return null;
            var peaks = rider.FindOwner<Peaks>();
            // A carrier is another peak in the same collection whose points enclose the rider's
            // span and are strictly wider on at least one side; e.g. rider 2.0–3.0 is carried by
            // 1.5–3.0 but not by an identical 2.0–3.0. None or several matches give null.
            return peaks?.Select(carrier => new {carrier, carrierPoints = carrier.Points})
                .Where(b => b.carrier != rider && b.carrierPoints != null)
                .Where(b => (b.carrierPoints.Begin.Time < riderPoints.Begin.Time && riderPoints.End.Time <= b.carrierPoints.End.Time) ||
                            (b.carrierPoints.Begin.Time <= riderPoints.Begin.Time && riderPoints.End.Time < b.carrierPoints.End.Time))
                .Select(b => b.carrier)
                .AloneOrDefault();
        }
    }
}
