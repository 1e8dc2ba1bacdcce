using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.Data.Scans
{
    public interface IScan
    {
        /// <summary> Scan number </summary>
        int Number { get; set; }
        /// <summary> Time of scanning begin </summary>
        float BeginTime { get; set; }
        /// <summary> Number of scan in group </summary>
        ushort NumScanInGroup { get; set; }
        /// <summary> Number of segment </summary>
        ushort NumSegment { get; set; }
        /// <summary> Greater than 0 when the scan closes a group in classic mode </summary>
        short NumScanInClassicMode { get; set; }
        /// <summary>
        /// Points per mass unit; centroid scans always report 1.
        /// </summary>
        float SamplesPerMass { get; }
        float StartMass { get; }
        float[] ArX { get; }
        float[] ArY { get; set; }
        /// <summary>
        /// For centroid scans this is a settable count that need not equal the array lengths.
        /// </summary>
        int Count { get; }
        uint Size();
        float X(int i);
        float Y(int i);
        int GetIndexByLowMass(double x);
    }
}
