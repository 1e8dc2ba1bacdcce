/*
 * Returns the time one scan really occupies in a cycle: the duration after ScanCorrection plus the
 * pause between scans. The temporary method sets only IsFastSim, so the electrometer option stays
 * off.
 */
using System.Xml.Serialization;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Scanning
{
    public static class RealScan
    {
        public static double GetDuration(double minMass, double maxMass, double durationSeconds, bool isFastSim)
        {
            var scan = new MethodScan {MinMass = minMass, MaxMass = maxMass, Duration = durationSeconds};
            var method = new Method {IsFastSim = isFastSim};
            return new ScanCorrection(scan, method).Duration + MethodFrameComposer.GetScanPause(method);
        }
    }
}
