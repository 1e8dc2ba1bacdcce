/*
 * Holds the data of the MSD noise calculation. ArrayResult is the summed intensity of one mass
 * range per scan, with scan times, and the calculation builds and searches it. ISQResult carries
 * the outcome that the extension, the renderers and the channel conversion read. A result counts
 * as successful exactly when Error is null or empty. Its time bounds and count are derived from
 * the Times array rather than stored.
 */
namespace Welnovel.Analytic31.MSDNoise
{
    using System;
    using Chromatogram.Model;

    /// <summary>
    /// Канал массы: интенсивности и времена сканов
    /// </summary>
    internal class ArrayResult
    {
        /// <summary>
        /// Both arrays are allocated at full size up front and filled by position, and Count stays
        /// equal to this allocated length whatever is written afterwards.
        /// </summary>
        public ArrayResult(int count)
        {
            Responces = new double[count];
            Times = new double[count];
            Count = count;
        }

        public bool HaveData { get; set; }

        /// <summary>
        /// Массив интенсивностей
        /// </summary>
        public double[] Responces { get; private set; }

        /// <summary>
        /// Массив времён
        /// </summary>
        public double[] Times { get; private set; }

        /// <summary>
        /// Gives NaN for an empty channel instead of failing on Times[0]; EndTime does the same.
        /// </summary>
        public double StartTime { get {
            if (Times.Length == 0)
            {
                return double.NaN;
            }

            return Times[0]; } }

        public double EndTime { get
        {
            if (Times.Length == 0)
            {
                return double.NaN;
            }

            return Times[Times.Length - 1]; 
        } }

        public int Count { get; private set; }

        /// <summary>
        /// Walks forward from startIndex, keeping the closest time, and stops as soon as the
        /// distance stops shrinking, so it relies on Times rising and returns -1 when startIndex is
        /// at or past Count. Example: Times 0.0, 0.1, 0.2, 0.3 and time 0.17 give distances 0.17,
        /// 0.07, 0.03, 0.13, so the loop breaks at index 3 and returns 2. On a tie the earlier
        /// index wins.
        /// </summary>
        public int FindTimeIndex(double time, int startIndex = 0)
        {
            var minDifTime = -1.0;
            var minDifIndex = -1;

            for (var i = startIndex; i < Count; i++)
            {
                var iTime = Times[i];
                var dTime = Math.Abs(time - iTime);

                if (minDifIndex < 0)
                {
                    minDifIndex = i;
                    minDifTime = dTime;
                    continue;
                }

                if (dTime >= minDifTime)
                {
                    break;
                }

                minDifIndex = i;
                minDifTime = dTime;
            }

            return minDifIndex;
        }
    }

    /// <summary>
    ///     Результат расчёта
    /// </summary>
    public class ISQResult
    {
        public bool IsCentroid { get; set; }

         public string Error { get; set; }

         public bool IsSuccesfull { get { return string.IsNullOrEmpty(Error); } }

         public double PeakTime { get; set; }

         public double PeakHeight { get; set; }

         public double RealMass { get; set; }

         public double SignalNoise { get; set; }

         public int ScanCount { get; set; }

         public double StartNoiseTime { get; set; }

         public double EndNoiseTime { get; set; }

         public double BaseLine { get; set; }

         public double SKO { get; set; }

         public double StartMass { get; set; }

         public double EndMass { get; set; }

         public MSDNoiseSpectr Spectr { get; set; }

         public double[] MaxAr { get; set; }

         public double[] Times { get; set; }

        /// <summary>
        /// For an empty Times the end index Length-1 is -1 and is raised to 0, which then fails the
        /// bounds check and yields NaN.
        /// </summary>
        private double GetTime(bool flgStart)
        {
            if (Times == null)
            {
                return double.NaN;
            }

            var index = Math.Max(flgStart ? 0 : Times.Length - 1, 0);
            return index >= Times.Length ? double.NaN : Times[index];
        }

         public double StartTime
         {
             get { return GetTime(true); }
         }

         public double EndTime
         {
             get { return GetTime(false); }
         }

         /// <summary>
         /// Returned as a double although it counts array elements; zero when Times is null.
         /// </summary>
         public double Count
         {
             get { return Times == null ? 0 : Times.Length; }
         }

         public string Provider { get; set; }
    }
}
