/*
 * Describes one scan: mass range, duration, polarity, SIM and the tune key. The internal Tune
 * supplies every voltage the frame composer derives, and Rate feeds both those voltages and the
 * choice of samples per mass.
 */
using System.Linq;
using System.Text;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Scanning
{
    public class MethodScan
    {
        public double MinMass { get; set; }
        public double MaxMass { get; set; }
        public double Duration { get; set; }
        public bool IsNegativeIons { get; set; }
        public bool IsSim { get; set; }
        public string TuneKey { get; set; }
        /// <summary>
        /// Not printed by ToString; it must be set before MethodFrameComposer builds a frame from
        /// this scan.
        /// </summary>
        internal Tune Tune { get; set; }

        /// <summary>
        /// Example: masses 50 to 550 over 0.5 give a rate of 1000. A zero Duration gives infinity,
        /// or NaN when the range is also zero.
        /// </summary>
        internal double Rate
        {
            get { return (MaxMass - MinMass)/Duration; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("    MinMass        = ").Append(MinMass).AppendLine();
            sb.Append("    MaxMass        = ").Append(MaxMass).AppendLine();
            sb.Append("    Duration       = ").Append(Duration).AppendLine();
            sb.Append("    IsNegativeIons = ").Append(IsNegativeIons).AppendLine();
            sb.Append("    IsSim          = ").Append(IsSim).AppendLine();
            sb.Append("    TuneKey        = ").Append(TuneKey).AppendLine();
            return sb.ToString();
        }
    }
}
