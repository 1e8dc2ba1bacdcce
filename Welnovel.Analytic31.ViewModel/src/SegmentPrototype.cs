/*
 * Groups channels by start time. A segment takes channels near its StartTime, and within a
 * segment, consecutive channels with equal start times share one scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.ViewModel
{
    internal class SegmentPrototype
    {
        public SegmentPrototype()
        {
            Scans = new List<ScanPrototype>();
        }

        public List<ScanPrototype> Scans { get; private set; }

        public double StartTime { get; set; }

        public bool IsSegmentChannel(Channel channel)
        {
            // The tolerance is 0.08333 in the units of Samples.StartTime, far looser than the
            // 1e-06 used for scans.
            return Math.Abs(channel.Samples.StartTime - StartTime) < 0.08333;
        }

        public void AddChannel(Channel channel)
        {
            // Only the newest scan is compared, so order matters: start times 1.0, 1.0, 1.5, 1.0
            // give three scans.
            ScanPrototype scan = Scans.LastOrDefault();
            if (scan != null && !scan.IsScanChannel(channel))
            {
                scan = null;
            }
            if (scan == null)
            {
                scan = new ScanPrototype();
                Scans.Add(scan);
            }
            scan.AddChannel(channel);
        }
    }

    internal class ScanPrototype
    {
        public ScanPrototype()
        {
            Channels = new List<Channel>();
            // -1 marks an empty scan; the first channel sets Time, and until then any channel is
            // accepted.
            Time = -1;
        }

        public List<Channel> Channels { get; private set; }

        public double Time { get; private set; }

        public void AddChannel(Channel channel)
        {
            Channels.Add(channel);
            if (Time < 0)
            {
                Time = channel.Samples.StartTime;
            }
        }

        public bool IsScanChannel(Channel channel)
        {
            return Time < 0 || Math.Abs(channel.Samples.StartTime - Time) < 1e-06;
        }
    }
}
