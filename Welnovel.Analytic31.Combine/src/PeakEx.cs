/*
 * Wraps one identified peak together with its channel and chromatogram, and derives from it noise,
 * detection limit, signal-to-noise and a linear calibration through the origin. Computed values
 * start as NaN, which marks them as not yet calculated. FindNoiseOnBlankChromatogram must run
 * first. It cuts the peak's time span out of the same-named channel of a blank chromatogram,
 * median-filters it and keeps the largest detrended peak-to-peak swing over 20-second windows.
 * CalcDetectLimit and CalcSignalToNoise do nothing while Noise is NaN.
 */
using Welnovel.Chromatogram.Model;
using System;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class PeakEx
    {
	    public Peak Peak { get; private set; }

	    internal Channel Channel { get; private set; }

	    internal Chromatogram.Model.Chromatogram Chromatogram { get; private set; }

	    internal double DetectLimit { get; private set; }

	    internal double SignalToNoise { get; private set; }

	    internal string Name { get; private set; }

	    internal string Group { get; private set; }

	    public double CalcedNotNormConc { get; internal set; }

	    public double CalcedNormConc { get; internal set; }

	    public double Noise { get; private set; }
        internal bool CantFindNoise { get { return Double.IsNaN(Noise); } }


        public PeakEx(Peak peak, Channel channel, Chromatogram.Model.Chromatogram chromatogram)
        {
            Peak = peak;
			// Name and Group are copied, so Guidee can later replace Name while the wrapped peak
			// keeps its own.
			Name = peak.Name;
			Group = peak.Group;
            Channel = channel;
            Chromatogram = chromatogram;
            
            DetectLimit = double.NaN;
            SignalToNoise = double.NaN;

            CalcedNotNormConc = double.NaN;
            CalcedNormConc = double.NaN;

            Noise = double.NaN;
        }

        public bool NeedProcessHeightCalibration
        {
            get
            {
                // Any response other than height always needs processing; for height the
                // calibration function decides.
                if (Peak.Response != PeakResponse.Height) return true;
                return Peak.CalibrationFunc.NeedProcessCalibrationForAnyType();
            }
        }


        internal PolynomialCalibrationFunction OwnLinearFunction
        {
            get
            {
                // Slope maps this peak's height to its own known quantity, e.g. quantity 10 and
                // height 40 give K = {0, 0.25}.
                var factor = Quantity()/PeakExtension.Response(Peak, PeakResponse.Height);
                PolynomialCalibrationFunction func = new PolynomialCalibrationFunction { Degree = 1, IsAddition = false, IsK0Zero = true, IsLogarithmic = false, K = new Doubles { 0, factor } };
                return func;
            }
        }

        private double Quantity()
        {
            var sample = Chromatogram.Sample;

            var deltaConcentration = Peak.Concentration.Value;
            // A concentration within 1e-9 of zero counts as unset and the calculated one is used;
            // e.g. 0.5 with volume 2 and dilution 10 gives quantity 10.
            if (Math.Abs(deltaConcentration) < 1e-9) deltaConcentration = Peak.Calculation.Concentration.Value;
            var quantity = deltaConcentration * sample.Volume.Value * sample.Dilution;
            return quantity;
        }


        /// <summary>
        /// Вычисляет предел детектирования: удвоенный уровень шума подставляется в градуировочную функцию, результат делится на объём.
        /// </summary>
        public void CalcDetectLimit(double volume, CalibrationFunction func)
        {
            if (CantFindNoise || func == null) return;
            // Twice the noise is the response taken as detectable: noise 0.3 passes 0.6 to the
            // function, and the quantity is divided by volume.
            DetectLimit = func.ResponseToQuantity(2 * Noise).Value/volume;
        }

        public void CalcSignalToNoise()
        {
            if (CantFindNoise) return;
            SignalToNoise = Peak.Calculation.Height/Noise;
        }

        /// <summary>
        /// Returns false only when the peak span lies outside the blank data; a missing channel or
        /// error code 2 also returns true but leaves Noise at NaN.
        /// </summary>
        public bool FindNoiseOnBlankChromatogram(Chromatogram.Model.Chromatogram blankChromatogram)
        {
			var blankChannels = blankChromatogram.Channels.Where(ch => ch.Name == Channel.Name).ToArray();
            if (blankChannels.Length != 0)
            {
                var blankChannel = blankChannels[0];
                double noise;
                var errorCode = GetNoise(blankChannel.Samples.Data.ToArray(),
                    blankChannel.Samples.TimeToIndex(Peak.Points.Begin.Time), blankChannel.Samples.TimeToIndex(Peak.Points.End.Time),
                    blankChannel.Samples.Frequency, out noise);
                if (errorCode == 0)
                {
                    Noise = noise;
                    return true;
                }
                if (errorCode == 1)
                    return false;
            }
            return true;
        }


        private int GetNoise(double[] array, int ind1, int ind2, double freq, out double noise)
        {
            // Code 1 when the span ends at or before the first sample or starts at or after the
            // last; otherwise indices are clamped, e.g. -5..120 on 100 samples become 0..99, and
            // 99 samples are copied with the end excluded.
            if (ind2 <= 0 || ind1 >= array.Length - 1)
            {
                noise = double.NaN;
                return 1;
            }
            if (ind1 < 0)
                ind1 = 0;

            if (ind2 >= array.Length)
                ind2 = array.Length - 1;

            var arr = new double[(ind2 - ind1)];
            Array.Copy(array, ind1, arr, 0, arr.Length);
//Медианная фильтрация (порядок 3) для подавления одиночных специализированных шумов                
            AnlMedianFilter(arr, 1);
//Поиск шума на сегменте хромотографического пика                
            return AnlCalcNoise(arr, freq, out noise);
        }





        /// <summary>
        /// Медианная фильтрация с шириной <paramref name="halfWidth"/>.
        /// </summary>
        private void AnlMedianFilter(double[] samples, int halfWidth)
        {
            if (halfWidth <= 0 || samples.Length == 0) return;

            var slideWidth = halfWidth * 2 + 1;
            var window = new double[slideWidth];
            // The buffer holds unfiltered values: each pass shifts it left and appends the next
            // original sample, which lies ahead of the position being overwritten. With halfWidth
            // 1, [5,1,9,2] becomes [5,5,2,2]; the outer halfWidth samples stay unchanged.
            var buffer = new double[] { 0 }.Concat(samples.Take(slideWidth - 1)).ToArray();

            for (var i = 0; i <= samples.Length - slideWidth; i++)
            {
                Array.Copy(buffer, 1, buffer, 0, slideWidth - 1);
				buffer[slideWidth - 1] = samples[i + slideWidth - 1];
                Array.Copy(buffer, window, slideWidth);
                Array.Sort(window);
                samples[i + halfWidth] = window[halfWidth];
            }
        }

        /// <summary>
        /// Поиск шумов на сегменте хроматограммного пика.
        /// Сегмент хроматограммного пика разбивается на субсегменты длительностью 20 сек
        /// (но не длиннее самого сегмента).
        /// </summary>
        private int AnlCalcNoise(double[] data, double freq, out double noise)
        {
            // 20 seconds in samples if freq is samples per second: freq 10 gives 200, and a
            // 150-sample segment shrinks it to 149; the step passed on is one second, here 10.
            var window = Convert.ToInt32(Math.Round(20 / (1.0 / freq), MidpointRounding.AwayFromZero));
            if (window > data.Length)
                window = data.Length - 1;

            return AnlCalcWindowNoise(data, window, Convert.ToInt32(Math.Round(freq, MidpointRounding.AwayFromZero)), out noise);
        }

        /// <summary>
        /// Поиск "максимальной высоты" шумов в каждом отрезке длинной <paramref name="window"/>, двигающемся с шагом <paramref name="step"/>.
        /// </summary>
        private int AnlCalcWindowNoise(double[] samples, int window, int step, out double noise)
        {
            noise = 0;
            var i_max = samples.Length;
            // Code 2 signals empty data or a non-positive window or step; Noise is then left NaN
            // by the caller.
            if (i_max <= 0 || window <= 0 || step <= 0) return 2;

            var delta = new double[window];
            var i = 0;
            i_max = i_max - window;

            // Windows start only while i < length - window, so a window as long as the data gives
            // no pass and noise stays 0.
            for (; i < i_max; i += step)
            {
                Array.Copy(samples, i, delta, 0, delta.Length);
                
                double a, b;
                AnlCalcLineCoeffs(delta, out a, out b);

                var noiseRaw = AnlCalcPeak2PeakNoise(delta);
                int j;
                for (j = 0; j < delta.Length; j++)
                    delta[j] = delta[j] - (a*j + b);

                var noiseWithoutTrend = AnlCalcPeak2PeakNoise(delta);
                // The smaller of the raw and trend-removed swings is used, so a sloping baseline
                // is not counted as noise; the largest positive result over all windows is kept.
                if (noiseRaw > noiseWithoutTrend)
                    noiseRaw = noiseWithoutTrend;

                if (noiseRaw > 0)
                    if (Math.Abs(noise) < 1e-09 || noise < noiseRaw)
                        noise = noiseRaw;
            }

            return 0;
        }

        /// <summary>
        /// Расчёт коэффициентов линии тренда.
        /// </summary>
        private void AnlCalcLineCoeffs(double[] samples, out double a, out double b)
        {
            a = 0;
            b = 0;

            var n = samples.Length;
            if (n <= 0) return;

            var sy = 0.0d;
            var sxy = 0.0d;

            for (var i = 0; i < samples.Length; i++)
            {
                var y1 = samples[i];
                sy += y1;
                sxy += y1*(i + 1); // индексация отсчётов начинается с 1
            }

            // Least-squares fit with x counted from 1; b is the fitted value at the first sample,
            // matching the caller's zero-based j. For [1,2,3]: sy 6, sxy 14, a = 24/24 = 1, b = 2
            // - 1 = 1.
            a = (12.0*sxy - 6*(n + 1)*sy)/((double)n*((double)n*n - 1));
            b = sy/n - a*(n - 1)/2;
        }

        private double AnlCalcPeak2PeakNoise(double[] samples)
        {
            if (samples.Length == 0) return 0.0d;
           
			// sum holds only the current sample; the result is max minus min.
			var sum = samples[0];
            var min = sum;
            var max = sum;
            for (var i = 1; i < samples.Length; i++)
            {
                sum = samples[i];
                if (min > sum) min = sum;
                if (max < sum) max = sum;
            }
            return max - min;
        }

	    public void Guidee()
	    {
		    // A fresh GUID string replaces the name, so this peak no longer matches others by
		    // name.
		    Name = Guid.NewGuid().ToString();
		    IsGuided = true;
	    }

	    public bool IsGuided { get; internal set; }
    }
}
