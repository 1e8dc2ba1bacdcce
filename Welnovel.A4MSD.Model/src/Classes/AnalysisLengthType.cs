/*
 * Integer codes for how analysis length is set; OneScan reuses Chrom's value, 1.
 */
#region

#endregion

namespace Welnovel.A4MSD.Model.Classes
{
    public static class AnalysisLengthType
    {
        public const int Chrom = 1;

        public const int DirectInput = 2;

        public const int Custom = 3;

        public const int OneScan = Chrom;
    }
}
