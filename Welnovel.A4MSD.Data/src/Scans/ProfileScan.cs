/*
 * Defines a profile scan, which stores only intensities; the mass of point i is computed as
 * StartMass + i / SamplesPerMass. For example, with StartMass 100 and SamplesPerMass 10, point 3
 * lies at 100.3. Size gives the uncompressed byte count, and Setup fills all stored fields at
 * once.
 */
using System;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.Data.Scans
{
    public class ProfileScan : ScanCommon, IScan, IScanDescription
    {
        public const uint FixedSize = 20;

        public static uint Size(uint count)
        {
            // 20 fixed bytes plus one float per point: 100 points give 420.
            return FixedSize + (count) * 4;
        }

        public float StartMass { get; set; }

        public float EndMass
        {
            get { return X(ArY.Length - 1); }
        }

        public float[] ArY { get; set; }
        private float[] _arX;

        public float[] ArX
        {
            // Built on first access and cached, so later changes to ArY, StartMass or
            // SamplesPerMass do not refresh it.
            get { return _arX ?? (_arX = GetArX()); }
        }

        private float[] GetArX()
        {
            float[] r = new float[Count];
            for (int i = 0; i < Count; i++)
            {
                r[i] = X(i);
            }
            return r;
        }

        public int Number { get; set; }
        public float SamplesPerMass { get; set; }

        public int Count
        {
            get { return ArY.Length; }
        }

        public int GetIndexByLowMass(double x)
        {
            if (x < StartMass || Count == 0)
                return 0;
            // Rounds to the nearest point instead of taking the first at or above x: with
            // StartMass 100 and 10 samples per mass, x = 100.26 gives 2.6, which rounds to 3.
            // Below StartMass it returns 0; past the end it returns Count.
            var i = Convert.ToInt32(Math.Round((x - StartMass) * SamplesPerMass, MidpointRounding.AwayFromZero));
            return i >= 0 && i < Count ? i : Count;
        }

        public uint Size()
        {
            return Size((uint)Count);
        }

        public float X(int i)
        {
            return Convert.ToSingle(StartMass + i / SamplesPerMass);
        }

        public float Y(int i)
        {
            return ArY[i];
        }

        public void Setup(float startMass, float samplesPerMass, float beginTime, float[] arY, ushort numScanInGroup, ushort numSegment, short numScanInClassicMode)
        {
            StartMass = startMass;
            SamplesPerMass = samplesPerMass;
            BeginTime = beginTime;
            NumScanInGroup = numScanInGroup;
            NumScanInClassicMode = numScanInClassicMode;
            NumSegment = numSegment;
            ArY = arY;
        }
    }
}
