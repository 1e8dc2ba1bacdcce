/*
 * Describes a whole acquisition program: global settings, isotherms, and time-ordered segments
 * that each hold scans. MethodFrameComposer reads this structure to build the device frame.
 * MethodExtension supplies the lookups it needs: the first available tune, the end time of each
 * segment, and the samples per mass unit for a scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Scanning
{
    public class Method : IMethodMode
    {
        private List<DirectInputIsotherm> _isoterms;
        private List<MethodSegment> _segments;

        public bool IsFastSim { get; set; }
        public bool IsElectrometer { get; set; }
        public TimeSpan AnalyseTime { get; set; }

        public double IonSourceTemperature { get; set; }

        public double TransitionLineTemperature { get; set; }

        public CalibrationGas CalibrationGas { get; set; }
        public ChemicalIonization ChemicalIonization { get; set; }

        /// <summary>
        /// The setter swaps null for an empty list, so ToString and the frame composer can iterate
        /// without null checks.
        /// </summary>
        public List<DirectInputIsotherm> DirectInputIsotherms
        {
            get { return _isoterms; }
            set { _isoterms = value ?? new List<DirectInputIsotherm>(); }
        }

        public List<MethodSegment> Segments
        {
            get { return _segments; }
            set { _segments = value ?? new List<MethodSegment>(); }
        }

        /// <summary>
        /// Passing null through the setters is how a new method gets its empty lists.
        /// </summary>
        public Method()
        {
            DirectInputIsotherms = null;
            Segments = null;
        }

        /// <summary>
        /// Puts every scan into a single segment whose BeginTime is zero, so that segment runs
        /// until AnalyseTime.
        /// </summary>
        public static Method Create(IEnumerable<MethodScan> scans)
        {
            var method = new Method();
            var segment = new MethodSegment();
            method.Segments.Add(segment);
            foreach (var item in scans)
            {
                segment.Scans.Add(item);
            }
            return method;
        }

        public static Method Create(params MethodScan[] scans)
        {
            return Create(scans.AsEnumerable());
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.Append("IsFastSim                 = ").Append(IsFastSim).AppendLine();
            sb.Append("IsElectrometer            = ").Append(IsElectrometer).AppendLine();
            sb.Append("AnalyseTime               = ").Append(AnalyseTime).AppendLine();
            sb.Append("IonSourceTemperature      = ").Append(IonSourceTemperature).AppendLine();
            sb.Append("TransitionLineTemperature = ").Append(TransitionLineTemperature).AppendLine();
            sb.Append("CalibrationGas            = ").Append(CalibrationGas).AppendLine();
            // The chemical ionization block is appended as its own lines, and a null value adds
            // nothing.
            sb.Append(ChemicalIonization);
            for (var i = 0; i < DirectInputIsotherms.Count; i++)
            {
                sb.Append("  --- DirectInputIsotherm #").AppendLine(i.ToString()).Append(DirectInputIsotherms[i])
                  .AppendLine();
            }
            for (var i = 0; i < Segments.Count; i++)
            {
                sb.Append("  --- Segment #").AppendLine(i.ToString()).Append(Segments[i]).AppendLine();
            }
            return sb.ToString();
        }
    }

    internal static class MethodExtension
    {
        /// <summary>
        /// Takes the first non-null tune in scan order, or null when no scan has one; the Method
        /// overload takes the first segment that yields one.
        /// </summary>
        public static Tune DefaultTune(this MethodSegment segment)
        {
            return segment.Scans.Select(scan => scan.Tune).FirstOrDefault(tune => tune != null);
        }

        public static Tune DefaultTune(this Method method)
        {
            return method.Segments.Select(segment => DefaultTune(segment)).FirstOrDefault(tune => tune != null);
        }

        /// <summary>
        /// Returns the end of the segment at index, which is the next segment's BeginTime, or
        /// AnalyseTime after the last segment. Example: segments begin at 0s and 60s with
        /// AnalyseTime 300s, so index 0 gives 60s, 1 gives 300s, and the default -1 gives 0s, the
        /// first BeginTime.
        /// </summary>
        public static TimeSpan GetSegmentEndTime(this Method method, int index = -1)
        {
            index++;
            if (index < 0) return TimeSpan.Zero;
            if (index >= method.Segments.Count) return method.AnalyseTime;
            return method.Segments[index].BeginTime;
        }

        /// <summary>
        /// Electrometer mode has no sampling density, hence NaN. Otherwise a scan faster than 12000
        /// mass units per time unit gets 9 samples per mass, and a slower one gets 15.
        /// </summary>
        public static double GetSamplesPerMass(this MethodScan scan, IMethodMode mode)
        {
            return mode.IsElectrometer ? double.NaN : scan.Rate > 12000 ? 9 : 15;
        }
    }
}
