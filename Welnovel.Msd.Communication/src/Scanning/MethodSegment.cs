/*
 * Describes a time slice of the method. It starts at BeginTime and carries cathode state, optional
 * emission current and gain, and the scans repeated until the next segment begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Manager;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Communication.Scanning
{
    public class MethodSegment
    {
        private List<MethodScan> _scans;
        /// <summary>
        /// Segments are taken in list order, and each one's budget is the next BeginTime minus this
        /// one, so the list must be in ascending time.
        /// </summary>
        public TimeSpan BeginTime { get; set; }
        public bool IsCatodeOn { get; set; }
        /// <summary>
        /// Null means the frame composer uses the tune's emission current instead.
        /// </summary>
        public double? EmissionCurrent { get; set; }
        /// <summary>
        /// Passed as-is to the tune's multiplier voltage calculation.
        /// </summary>
        public double? Gain { get; set; }

        /// <summary>
        /// An empty list makes the composer emit an idle segment with a single blank scan.
        /// </summary>
        public List<MethodScan> Scans
        {
            get { return _scans; }
            set { _scans = value ?? new List<MethodScan>(); }
        }

        /// <summary>
        /// Assigning null goes through the setter, which creates the empty scan list.
        /// </summary>
        public MethodSegment()
        {
            Scans = null;
        }

        /// <summary>
        /// Scans are printed with a four-space indent under numbered headers, below the segment's
        /// two-space lines.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("  BeginTime       = ").Append(BeginTime).AppendLine();
            sb.Append("  IsCatodeOn      = ").Append(IsCatodeOn).AppendLine();
            sb.Append("  EmissionCurrent = ").Append(EmissionCurrent).AppendLine();
            sb.Append("  Gain            = ").Append(Gain).AppendLine();
            for (var i = 0; i < Scans.Count; i++)
            {
                sb.Append("    --- Scan #").AppendLine(i.ToString()).Append(Scans[i]).AppendLine();
            }
            return sb.ToString();
        }
    }
}
