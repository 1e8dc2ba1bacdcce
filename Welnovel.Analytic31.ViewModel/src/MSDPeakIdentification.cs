/*
 * Carries MS data, the peaks to identify and a count; each peak is paired with its time and scan
 * ids. The constructor copies the peaks into an array sorted by ascending time, whatever order
 * they came in.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.Data;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.ViewModel
{
    internal class MSDPeakIdentification
    {
        public MSDPeakIdentification(IMSData msdData, IEnumerable<MSDPeak> msdPeaks, int count)
        {
            // OrderBy is stable, so peaks with equal times keep their input order.
            MsdPeaks = msdPeaks.OrderBy(a => a.Time).ToArray();
            MsdData = msdData;
            Count = count;
        }

        public MSDPeak[] MsdPeaks { get; private set; }
        public int Count { get; private set; }
        public IMSData MsdData { get; private set; }
    }

    internal class MSDPeak
    {
        public MSDPeak(Peak peak, double time, uint[] scanIds)
        {
            Peak = peak;
            ScanIds = scanIds;
            Time = time;
        }
        public Peak Peak { get; private set; }
        public double Time { get; private set; }
        public uint[] ScanIds { get; private set; }
    }
}
