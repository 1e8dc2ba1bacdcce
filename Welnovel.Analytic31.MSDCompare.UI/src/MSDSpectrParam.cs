/*
 * Holds the fixed inputs for one spectrum build: data source, range bounds, a signal or noise flag
 * and a profile flag. All values are set only by the constructor.
 */
namespace Welnovel.Analytic31.MSDCompare.UI
{
    using Welnovel.A4MSD.Data;
    using Welnovel.Analytic31.CommonClasses;

    internal class MSDSpectrParam
    {
        public MSDSpectrParam(IMSData msdData, double start, double end, bool signal, bool needProfile)
        {
            MsdData = msdData;
            Start = start;
            End = end;
            IsSignal = signal;
            NeedProfile = needProfile;
        }

        public bool NeedProfile { get; private set; }

        public double Start { get; private set; }

        public double End { get; private set; }

        public IMSData MsdData { get; private set; }

        public bool IsSignal { get; private set; }

        /// <summary>
        /// Bounds are compared with Utils.IsSame and the data source by reference. IsSignal and
        /// NeedProfile are ignored, and a null p throws.
        /// </summary>
        public bool IsSame(MSDSpectrParam p)
        {
            return Utils.IsSame(Start, p.Start) && Utils.IsSame(End, p.End) && MsdData == p.MsdData;
        }
    }
}
