/*
 * Reads and writes single scans through a BinaryWriter or BinaryReader. Every scan starts with a
 * 10-byte header: float time, segment number, scan-in-group number and signed classic-mode number.
 * After the header comes either profile data or centroid data. Profile data is the points per
 * mass, the start mass and a counted intensity array. Centroid data is a count and interleaved
 * intensity-mass pairs. No tag says which kind follows, so the caller must know whether to call
 * ReadProfile or ReadCentroid.
 */
using System;
using System.IO;
using Welnovel.A4MSD.Data.Scans;

namespace Welnovel.A4MSD.Data.StoreUtils
{
    public static class MSRecordUtils
    {
        /// <summary>
        /// Public so a recorder can write the header straight from raw values. The classic number
        /// is a signed short, which matches ReadInt16 on load.
        /// </summary>
        public static void WriteScanInfo(BinaryWriter binWriter, float time, ushort numSegment, ushort numScanInGroup, short classicNumber)
        {
            binWriter.Write(time);
            binWriter.Write(numSegment);
            binWriter.Write(numScanInGroup);
            binWriter.Write(classicNumber);
        }
        private static void WriteScanInfo(BinaryWriter binWriter, ScanCommon common)
        {
            WriteScanInfo(binWriter, common.BeginTime, common.NumSegment, common.NumScanInGroup, common.NumScanInClassicMode);
        }
        private static void ReadScanInfo(BinaryReader binReader, ScanCommon common)
        {
            common.BeginTime = binReader.ReadSingle();
            common.NumSegment = binReader.ReadUInt16();
            common.NumScanInGroup = binReader.ReadUInt16();
            common.NumScanInClassicMode = binReader.ReadInt16();
        }

        /// <summary>
        /// Only intensities are stored. The mass axis itself is not written, only the points per
        /// mass and the start mass.
        /// </summary>
        public static void WriteProfileData(BinaryWriter binWriter, float samplesPerMass, float startMass, float[] values)
        {
            binWriter.Write(samplesPerMass);
            binWriter.Write(startMass);
            binWriter.WriteArray(values, binWriter.Write);
        }
        public static void WriteProfileData(BinaryWriter binWriter, ProfileScan profile)
        {
            WriteProfileData(binWriter, profile.SamplesPerMass, profile.StartMass, profile.ArY);
        }
        private static void ReadProfileData(BinaryReader binReader, ProfileScan profileScan)
        {
            profileScan.SamplesPerMass = binReader.ReadSingle();
            profileScan.StartMass = binReader.ReadSingle();
            profileScan.ArY = binReader.ReadArray(binReader.ReadSingle);
        }

        /// <summary>
        /// Writes only as many pairs as the shorter array holds: 5 values and 4 masses give 4
        /// pairs, each intensity followed by its mass.
        /// </summary>
        public static void WriteCentroidData(BinaryWriter binWriter, float[] values, float[] masses)
        {
            var count = Math.Min(values.Length, masses.Length);
            binWriter.WriteCount(count);
            for (var i = 0; i < count; i++)
            {
                binWriter.Write(values[i]);
                binWriter.Write(masses[i]);
            }
        }
        private static void ReadCentroidData(BinaryReader binReader, CentroidScan centroid)
        {
            // Count comes from the stored two-byte count and sizes both arrays before the pairs
            // are read back into them.
            centroid.Count = binReader.ReadCount();
            centroid.ArY = new float[centroid.Count];
            centroid.ArX = new float[centroid.Count];
            for (var i = 0; i < centroid.Count; i++)
            {
                centroid.ArY[i] = binReader.ReadSingle();
                centroid.ArX[i] = binReader.ReadSingle();
            }
        }

        public static void WriteCentroid(BinaryWriter binWriter, CentroidScan centroid)
        {
            WriteScanInfo(binWriter, centroid);
            WriteCentroidData(binWriter, centroid.ArY, centroid.ArX);
        }
        public static CentroidScan ReadCentroid(BinaryReader binReader)
        {
            var centroid = new CentroidScan();
            ReadScanInfo(binReader, centroid);
            ReadCentroidData(binReader, centroid);
            // Start and end mass are not stored, so they are computed again once the mass array is
            // filled.
            centroid.CalcStartEndMass();
            return centroid;
        }

        public static void WriteProfile(BinaryWriter binWriter, ProfileScan profile)
        {
            WriteScanInfo(binWriter, profile);
            WriteProfileData(binWriter, profile);
        }
        public static ProfileScan ReadProfile(BinaryReader binReader)
        {
            var profile = new ProfileScan();
            ReadScanInfo(binReader, profile);
            ReadProfileData(binReader, profile);
            return profile;
        }
    }
}
