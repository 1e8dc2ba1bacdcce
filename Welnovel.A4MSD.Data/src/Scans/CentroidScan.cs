/*
 * Defines the centroid scan, which stores explicit mass and intensity arrays, and the base class
 * holding the time and grouping fields shared by scan types. It also holds a scan paired with an
 * end number and time, and an accumulator for an intensity-weighted mean mass.
 */
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.Data.Scans
{
    public class CentroidScan : ScanCommon, IScan, IScanDescription
    {
        public int Number { get; set; }
        public float SamplesPerMass { get { return 1; } }

        public const uint FixedSize = 12;

        /// <summary>
        /// 12 fixed bytes plus two floats per point: 10 points give 12 + 10 × 8 = 92.
        /// </summary>
        public static uint Size(uint count)
        {
            return FixedSize + count * (sizeof(float) + sizeof(float));
        }

        /// <summary>
        /// Derives StartMass and EndMass from the first and last entries of ArX, so Count and ArX
        /// must be set first; an empty scan gets NaN for both.
        /// </summary>
        public void CalcStartEndMass()
        {
            switch (Count)
            {
                case 0:
                    StartMass = EndMass = float.NaN;
                    break;
                case 1:
                    StartMass = EndMass = ArX[0];
                    break;
                default:
                    StartMass = ArX[0];
                    EndMass = ArX[Count - 1];
                    break;
            }
        }

        public float StartMass { get; private set; }
        public float EndMass { get; private set; }


        public int Count { get; set; }

        public float[] ArY { get; set; }

        public float[] ArX { get; set; }

        public float X(int i)
        {
            return ArX[i];
        }

        public float Y(int i)
        {
            return ArY[i];
        }

        /// <summary>
        /// Linear search for the first point whose mass is at least x; returns Count when none is.
        /// </summary>
        public int GetIndexByLowMass(double x)
        {
            for (int i = 0; i < Count; i++)
            {
                if (ArX[i] >= x)
                    return i;
            }
            return Count;
        }

        public uint Id
        {
            // Packs NumSegment into the high 16 bits and NumScanInGroup into the low 16: segment
            // 3, scan 5 gives 0x30005.
            get { return ((uint)NumSegment << 16) | NumScanInGroup; }
        }

        public uint Size()
        {
            return Size((uint)Count);
        }
    }

    public abstract class ScanCommon
    {
        public float BeginTime { get; set; }
        public ushort NumScanInGroup { get; set; }
        public ushort NumSegment { get; set; }
        public short NumScanInClassicMode { get; set; }
    }

    public class MidScan
    {
        public IScan Scan { get; set; }
        public int StartScanNumber { get { return Scan.Number; } }
        public int EndScanNumber { get; set; }
        public float StartTime { get { return Scan.BeginTime; } }
        public float EndTime { get; set; }
    }

    class SpectrMidle
    {
        private double _sumMuss;
        private double _sumResponce;

        public void AddPoint(double x, double y)
        {
            _sumMuss += x * y;
            _sumResponce += y;
        }

        /// <summary>
        /// Weighted mean of x by y; with no points added it is 0/0, which is NaN for doubles.
        /// </summary>
        public double X { get { return _sumMuss / _sumResponce; } }

        /// <summary>
        /// Mean response over the given count, not over the number of points added.
        /// </summary>
        public double SumResponce(int count)
        {
            return _sumResponce / count;
        }
    }

}
