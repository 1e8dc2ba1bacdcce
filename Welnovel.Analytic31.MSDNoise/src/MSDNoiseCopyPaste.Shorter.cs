/*
 * Helpers for the signal-to-noise step. GetNoiseArea picks the trailing samples of a cut channel
 * as noise, and CalcSignalNoiseWithoutUI hands that area to SignalNoiseCalculator. CutAndFilter
 * copies an index range and can smooth it. ShowSpectrum copies the scan at the peak into an
 * MSDNoiseSpectr, with noise bounds found in the channel's time array. ISQCalc calls them in the
 * order cut, score, noise area, spectrum.
 */
namespace Welnovel.Analytic31.MSDNoise
{
    using System;
    using A4MSD.Data;
    using A4MSD.Model.Utils;

    /// <summary>
    ///     Копии приватных функций
    /// </summary>
    public static class MSDNoiseCopyPaste
    {
        #region Функции для расчета SN

        /// <summary>
        ///     Получить участок с шумом с вычислением левой границы автоматически и без анализа графика
        /// </summary>
        public static void GetNoiseArea(double[] ar, int countPointsNoise, bool isStd,
                                               out int startNoisePoint, out int endNoisePoint)
        {
            // Noise is the last countPointsNoise + 1 samples, clamped to the array start: length
            // 500 with 100 gives 399 to 499, and length 50 gives 0 to 49. Counts below 1 are
            // raised to 1, so 0 still selects a one-step area.
            var te = ar.Length;

            if (countPointsNoise < 1)
            {
                countPointsNoise = 1;
            }

            var end = te - 1;

            var start = end - countPointsNoise;

            if (start < 0)
            {
                start = 0;
            }

            startNoisePoint = start;
            endNoisePoint = end;
        }

        /// <summary>
        ///     Вычислить SN, но без графика Если countPointsNoise = 0, вычисляем автоматом
        /// </summary>
        public static double CalcSignalNoiseWithoutUI(double[] ar, int countPointsNoise, bool isStd)
        {
            // Uses the same area as GetNoiseArea, so a later GetNoiseArea call with the same array
            // and count gives the indices this score was based on.
            int startNoisePoint, endNoisePoint;

            GetNoiseArea(ar, countPointsNoise, isStd, out startNoisePoint, out endNoisePoint);

            var calculator = new SignalNoiseCalculator();
            calculator.Init();

            return calculator.GetSignalNoise(ar, startNoisePoint, endNoisePoint);
        }

        public static double[] CutAndFilter(double[] ar, int startIndex, int endIndex, SignalSmooting smoothing)
        {
            // The inclusive range is copied into a new array, so smoothing never alters the source
            // channel.
            var te = endIndex - startIndex + 1;
            var tsAr = new double[te];

            Array.Copy(ar, startIndex, tsAr, 0, te);

            switch (smoothing)
            {
                case SignalSmooting.Fourier:
                    MSDDataOperationsBase.SmoothingFourier(tsAr, 20);
                    break;
                case SignalSmooting.None:
                    break;
                default:
                    // Any smoothing mode other than Fourier or None throws.
                    throw new ArgumentOutOfRangeException("smoothing");
            }

            return tsAr;
        }

        public static MSDNoiseSpectr ShowSpectrum(IMSData msdData, int index, double[] arTimes)
        {
            var scan = msdData.GetScanByIndex(index);

            // Scan bounds are divided by 60 to match the channel times, and dBeginTime is the
            // margin used to widen them.
            var timeBeginSpectr = scan.BeginTime / 60.0;
            var timeEndSpectr = scan.EndTime / 60.0;
            var dBeginTime = msdData.MainData.Chromatogram.Frequency / 60.0;
            var n = scan.Index;
            double noiseStart = -1;
            double noiseEnd = -1;

            // noiseStart is the first index whose time exceeds begin minus the margin. noiseEnd is
            // the first index whose time reaches end plus the margin, and finding it ends the
            // loop.
            for (var i = 0; i < arTimes.Length; i++)
            {
                var t = arTimes[i];

                if (noiseStart < 0 && t > timeBeginSpectr - dBeginTime)
                {
                    noiseStart = i;
                }

                if (noiseEnd > 0 || t < timeEndSpectr + dBeginTime)
                {
                    continue;
                }

                noiseEnd = i;
                break;
            }

            var arX = scan.ArX;
            var arAr = scan.ArY;
            var length = scan.Count;
            var startPoint = -1;

            if (noiseStart >= 0)
            {
                var time = arTimes[(int) noiseStart];

                // The candidate is kept only when its time is no farther from the scan begin than
                // from the begin minus the margin.
                if (Math.Abs(time - timeBeginSpectr) <= Math.Abs(time - timeBeginSpectr + dBeginTime))
                {
                    startPoint = (int)noiseStart;
                }
            }

            // The left side of the fallback comparison is always zero, so it selects point 0
            // whenever the scan has points.
            if (startPoint < 0)
            {
                for (var i = 0; i < length; i++)
                {
                    var time = (double) scan.BeginTime;

                    if (Math.Abs(time - scan.BeginTime) <= Math.Abs(time - (scan.BeginTime + scan.DurationTimeMSec)))
                    {
                        startPoint = i;
                        break;
                    }
                }
            }

            var finishPoint = -1;

            if (noiseEnd >= 0)
            {
                var time = arTimes[(int) noiseEnd];

                if (Math.Abs(time - timeEndSpectr) <= Math.Abs(time - timeEndSpectr + dBeginTime))
                {
                    finishPoint = (int)noiseEnd;
                }
            }

            if (finishPoint < 0)
            {
                for (var i = 0; i < length; i++)
                {
                    var time = (double)scan.BeginTime;

                    if (Math.Abs(time - scan.BeginTime) <= Math.Abs(time - (scan.BeginTime + scan.DurationTimeMSec)))
                    {
                        finishPoint = i;
                        break;
                    }
                }
            }
            
            // The spectrum receives the first length points of the scan. Its noise points stay at
            // their default when no candidate was found.
            var spectr = new MSDNoiseSpectr { StartTime = timeBeginSpectr, EndTime = timeEndSpectr, Count = length };

            if (startPoint >= 0)
            {
                spectr.NoiseStartPoint = startPoint;
            }

            if (finishPoint >=0)
            {
                spectr.NoiseEndPoint = finishPoint;
            }

            Array.Copy(arAr, spectr.Ar, length);
            Array.Copy(arX, spectr.ArX, length);
            return spectr;
        }

        #endregion
    }
}
