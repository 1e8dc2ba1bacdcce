/*
 * Measures baseline noise, level and drift of chromatogram channels and checks them against
 * detector limits. Run selects the channels, looks up per-detector limits and processes the
 * channels in parallel through CalcChannel. CalcChannel cuts the sample range for the noise
 * interval and median-filters it. GetNoises and CalcWindowNoise then slide a fixed-length window
 * over that range, and CalcChannel keeps either the noisiest window or, in search mode, the
 * quietest sub-interval found by FindMinNoiseOnInterval. StoreChannelParams writes volts,
 * millivolts, amperes and pass flags onto the channel, and results pass between these steps in a
 * DataBundle passed by ref.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Checkup.Process.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
	public class NoiseCalculation
	{
		public const int NoiseWindowWidth = 20;

		public static void Run(ChromatogramWrapper chromatogram, INoiseSettings settings, Action checkCancel)
		{
			var instrument = AllowedValues.Instance[settings.InstrumentType];
			if (settings.UseGraphicInterval)
			{
				settings.BeginNoiseInterval = chromatogram.GraphMinX;
				settings.EndNoiseInterval = chromatogram.GraphMaxX;
			}

			Parallel.ForEach(chromatogram.Channels.Where(channel => channel.IsIntegrable && !string.IsNullOrEmpty(channel.Name)), channel =>
			{
				checkCancel();
				DetectorType detectorType = GetDetectorType(channel.Name, null);
				// When the instrument lookup gives null, instrument?[...] passes null and
				// CalcChannel falls back to a default AllowedValuesDetector;
				// Begin/EndNoiseInterval may already have been replaced by the graph's X range for
				// all channels.
				CalcChannel(channel, settings, instrument?[detectorType, settings.Document, channel.Modification]);
			});
		}

		/// <summary>
		/// In-place sliding median over 2*halfWidth+1 points. The window holds copies of input
		/// values, and each write lands at i+halfWidth, behind the next read at i+windowWidth-1, so
		/// the result equals filtering the unmodified input. The first and last halfWidth samples
		/// keep their values, and input shorter than the window is left unchanged. Example,
		/// halfWidth 1: [1, 9, 2, 3] becomes [1, 2, 3, 3].
		/// </summary>
		public static void Median(double[] samples, int halfWidth = 1)
		{
			if (halfWidth <= 0 || samples.Length == 0)
				return;
			var windowWidth = halfWidth*2 + 1;
			double[] buffer = new double[windowWidth];
			// The window is preloaded with a placeholder and the first windowWidth-1 samples, so
			// the first shift drops the placeholder and adds samples[windowWidth-1], giving the
			// window for i = 0.
			double[] window = new double[] { 0 }.Concat(samples.Take(windowWidth - 1)).ToArray();
			for (int i = 0; i <= samples.Length - windowWidth; i++)
			{
				Array.Copy(window, 1, window, 0, windowWidth - 1);
				window[windowWidth - 1] = samples[i+windowWidth - 1];
				// Sorting a copy keeps window in arrival order for the next shift;
				// buffer[halfWidth] is then the median.
				Array.Copy(window, buffer, windowWidth);
				Array.Sort(buffer);
				samples[i+halfWidth] = buffer[halfWidth];
			}
		}

		/// <summary>
		/// Computes and stores noise, level and drift for one channel over the interval in
		/// settings; a null detector is replaced by default limits.
		/// </summary>
		public static void CalcChannel(ChannelWrapperBase channel, INoiseSettings settings, AllowedValuesDetector detector = null)
		{
			detector = detector ?? new AllowedValuesDetector();
			DetectorType detectorType = GetDetectorType(channel.Name, null);

			// Clear is called with NoiseClearableAttribute before the new interval and results are
			// written.
			channel.Clear(typeof(NoiseClearableAttribute));
			channel.BeginNoiseInterval = settings.BeginNoiseInterval;
			channel.EndNoiseInterval = settings.EndNoiseInterval;

			// In search mode the whole channel is used; otherwise the times in settings become
			// sample indexes, with a negative begin clamped to 0.
			int beginIndex = settings.FindIntervalWithMinNoise 
				? 0 
				: channel.TimeToIndex(settings.BeginNoiseInterval);
			if (beginIndex < 0)
				beginIndex = 0;

			int endIndex = settings.FindIntervalWithMinNoise 
				? channel.Data.Count 
				: channel.TimeToIndex(settings.EndNoiseInterval);
			// An end index of 0 or below means up to the last sample (Count-1, which leaves that
			// sample out), and an end past the data is clamped to Count. With empty data the end
			// becomes -1 and the begin > end check returns before anything is stored. Example:
			// 1000 samples, begin index 100 and end -5 use indexes 100..998.
			if (endIndex < 0)
				endIndex = 0;
			if (endIndex == 0)
				endIndex = channel.Data.Count - 1;
			if (endIndex > channel.Data.Count)
				endIndex = channel.Data.Count;

			if (beginIndex > endIndex)
				return;

			var intervaldata = new double[endIndex - beginIndex];
			if (!intervaldata.Any())
				return;

			// The 3-point median then removes single-sample spikes before any window is measured.
			Array.Copy(channel.Data.ToArray(), beginIndex, intervaldata, 0, endIndex - beginIndex);
			Median(intervaldata, 1);
			var dataBundle = new DataBundle();
			// Search runs only when IntervalLength is shorter than the channel duration; otherwise
			// the whole channel is measured and its start and end times become the reported
			// interval.
			if (settings.FindIntervalWithMinNoise)
				if (settings.IntervalLength < channel.IndexToTime(channel.Channel.Samples.Data.Count))
					FindMinNoiseOnInterval(ref dataBundle, channel, intervaldata, detectorType, settings, detector);
				else
				{
					channel.BeginNoiseInterval = channel.Channel.Samples.StartTime;
					channel.EndNoiseInterval = channel.Channel.Samples.EndTime;
					CalcChannelNoise(ref dataBundle, channel, intervaldata, detectorType, detector);
				}
			else
				CalcChannelNoise(ref dataBundle, channel, intervaldata, detectorType, detector);

			// Runs even when no window was measured, in which case the DataBundle is stored as
			// created.
			StoreChannelParams(channel, dataBundle, detectorType, detector);
		}

		/// <summary>
		/// Turns the DataBundle into channel values and pass flags. For Dtp, Dtx, Pdd and Echd the
		/// noise was already divided by Coeff in CalcWindowNoise, so millivolts multiply Coeff back
		/// in and the checks compare volts; all other types compare ampere values.
		/// </summary>
		private static void StoreChannelParams(ChannelWrapperBase channel, DataBundle dataBundle, DetectorType detectorType, AllowedValuesDetector detector)
		{
			channel.NoiseInVolts = dataBundle.Noise;
			switch (detectorType)
			{
				case DetectorType.Dtp:
				case DetectorType.Dtx:
				case DetectorType.Pdd:
				case DetectorType.Echd:
					channel.NoiseInMillivoltsOriginal = channel.NoiseInVolts * detector.Coeff * 1000;
					break;
				default:
					channel.NoiseInMillivoltsOriginal = channel.NoiseInVolts * 1000;
					break;
			}

			// The enum's default value uses coefficient 1 instead of detector.Coeff.
			double coeff = detectorType == default(DetectorType) ? 1 : detector.Coeff;
			channel.GaugeInVolts = dataBundle.Gauge;
			channel.DriftInVolts = dataBundle.Drift;
			switch (detectorType)
			{
				// Dtp, Dtx and Echd get no ampere values; Pdd falls through to default and gets
				// them.
				case DetectorType.Dtp:
					break;
				case DetectorType.Dtx:
					break;
				case DetectorType.Echd:
					break;
				default:
					// Ecd multiplies by Coeff (noise is also divided by gauge); every other type
					// divides. Example, non-Ecd with Coeff 2: noise 0.0004 V gives 0.0002 A.
					channel.NoiseInAmpers = detectorType == DetectorType.Ecd
							? dataBundle.Noise*coeff/dataBundle.Gauge
							: dataBundle.Noise/coeff;
					channel.GaugeInAmpers = detectorType == DetectorType.Ecd
							? dataBundle.Gauge*coeff
							: dataBundle.Gauge/coeff;
					channel.DriftInAmpers = detectorType == DetectorType.Ecd
						? channel.DriftInVolts*coeff
						: channel.DriftInVolts/coeff;
					break;
			}
			channel.NoiseNormative = detector.Noise;
			switch (detectorType)
			{
				case DetectorType.Dtp:
				case DetectorType.Dtx:
				case DetectorType.Pdd:
				case DetectorType.Echd:
					channel.IsNoiseNormal = channel.NoiseInVolts < detector.Noise;
					break;
				default:
					channel.IsNoiseNormal = channel.NoiseInAmpers < detector.Noise;
					break;
			}
			channel.DriftNormative = detector.Drift;
			switch (detectorType)
			{
				case DetectorType.Dtp:
				case DetectorType.Dtx:
				case DetectorType.Pdd:
				case DetectorType.Echd:
					channel.IsDriftNormal = channel.DriftInVolts < detector.Drift;
					break;
				default:
					channel.IsDriftNormal = channel.DriftInAmpers < detector.Drift;
					break;
			}
		}

		private static void CalcChannelNoise(ref DataBundle dataBundle, ChannelWrapperBase channel, double[] data, DetectorType detectorType, AllowedValuesDetector detector)
		{
			CalcNoiseOnInterval(ref dataBundle, data, channel, detectorType, detector);
			CalcChannelDrift(ref dataBundle, channel, data, detector);
		}

		/// <summary>
		/// Gauge is the midpoint of min and max, and raw noise is the min-to-max range, both
		/// divided by 1000. The window is then detrended in place by its least-squares line and
		/// measured again, and Noise keeps the smaller of the detrended range (after any Coeff
		/// division) and the raw range. Example: [1000, 1002, 1004] fits k=2, b=1000 and leaves
		/// zero residuals, so Noise is 0 and Gauge is 1.002.
		/// </summary>
		internal static DataBundle CalcWindowNoise(IList<double> windowData, DetectorType detectorType, AllowedValuesDetector detector)
		{
			double minV, maxV;
			windowData.MinMax(out minV, out maxV);
			double gauge = CalcGauge(minV, maxV);
			double rawNoise = CalcNoise(minV, maxV);
			LinearParams(windowData, out double k, out double b);
			// This overwrites the caller's buffer; GetNoises refills it before each window.
			for (int i = 0; i < windowData.Count; i++)
				windowData[i] -= (k * i + b);
			windowData.MinMax(out minV, out maxV);
			double noise = CalcNoise(minV, maxV);
			switch (detectorType)
			{
				case DetectorType.Dtp:
				case DetectorType.Dtx:
				case DetectorType.Pdd:
				case DetectorType.Echd:
					noise /= detector.Coeff;
					break;
				default:
					break;
			}
			return new DataBundle
			{
				Noise = noise < rawNoise ? noise : rawNoise,
				Gauge = gauge,
			};
		}

		/// <summary>
		/// Reports the noisiest window of the interval; with no windows the caller's bundle is left
		/// as it was, and on equal noise the later window wins.
		/// </summary>
		public static void CalcNoiseOnInterval(ref DataBundle dataBundle, double[] intervaldata, ChannelWrapperBase channel, DetectorType detectorType, AllowedValuesDetector detector)
		{
			var noisesAndGause = GetNoises(intervaldata, channel, detectorType, detector);
			if (!noisesAndGause.Any())
				return;
			DataBundle noisiestBundle = noisesAndGause.Aggregate((maxBundle, currentBundle) => maxBundle.Noise > currentBundle.Noise ? maxBundle : currentBundle);
			dataBundle = noisiestBundle;
		}

		/// <summary>
		/// Slides a window of 20/60 time units, converted by TimeToIndex, over the data in steps of
		/// 1/60 unit, with a step of at least one sample, and measures each position. A window
		/// wider than the data shrinks to the whole data and gives one result. Example: width 200,
		/// step 10 and 1000 points give windows at 0, 10, …, 800, which is 81 results.
		/// </summary>
		private static List<DataBundle> GetNoises(double[] intervaldata, ChannelWrapperBase channel, DetectorType detectorType, AllowedValuesDetector detector)
		{
			var windowWidth = channel.TimeToIndex(20.00/60, true);
			if (windowWidth < 0)
				windowWidth = 0;

			var noisesAndGause = new List<DataBundle>();

			if (intervaldata.Length < windowWidth)
				windowWidth = intervaldata.Length;
			var windowData = new double[windowWidth];
			int step = Math.Max(channel.TimeToIndex(1.0/60, true), 1);
			if (step == 0)
				step = 1;

			for (var i = 0; i <= intervaldata.Length - windowWidth; i += step)
			{
				Array.Copy(intervaldata, i, windowData, 0, windowWidth);
				noisesAndGause.Add(CalcWindowNoise(windowData, detectorType, detector));
			}
			return noisesAndGause;
		}

		private static double CalcNoise(double minN, double maxN)
		{
			double noise = (maxN - minN);
			noise = noise / 1000;
			return noise;
		}

		private static double CalcGauge(double minG, double maxG)
		{
			double gauge = (maxG + minG) / 2;
			gauge = gauge / 1000;
			return gauge;
		}

		/// <summary>
		/// Least-squares line y = k*i + b over positions 0..Count-1; when all values equal the
		/// first, k is set to 0. Example: [1000, 1002, 1004] gives xSum 3, x2Sum 5, ySum 3006 and
		/// xy 3010, so k = (9030-9018)/6 = 2 and b = (15030-9030)/6 = 1000.
		/// </summary>
		private static void LinearParams(IList<double> y, out double k, out double b)
		{
			var xLength = y.Count;
			double xy = 0;
			double xSum = 0;
			double ySum = 0;
			double x2Sum = 0;
			bool isLinear = true;
			for (int i = 0; i < xLength; i++)
			{
				double currV = y[i];
				isLinear &= Equals(currV, y[0]);
				xy += i*currV;
				xSum += i;
				ySum += currV;
				x2Sum += (i * i);
			}
			k = isLinear ? 0 : (xLength * xy - xSum * ySum) / (xLength * x2Sum - xSum * xSum);
			b = (ySum * x2Sum - xSum * xy) / (xLength * x2Sum - xSum * xSum);
		}

		/// <summary>
		/// Drift narrows the data range by half the noise at each end, divides by the sample count,
		/// multiplies by Frequency*3600 and takes the absolute value; it is 0 when the duration is
		/// near zero. Dtp, Dtx and Echd scale the half-noise up by 1000 and the drift down by 1000.
		/// Example: narrowed range 0.002 over 600 samples at Frequency 10 gives 0.002/600*10*3600 =
		/// 0.12.
		/// </summary>
		private static void CalcChannelDrift(ref DataBundle dataBundle, ChannelWrapperBase channel, ICollection<double> data, AllowedValuesDetector detector)
		{
			var detectorType = GetDetectorType(channel.Name, channel.Channel.DetectorType);
			double channelNoise = dataBundle.Noise/2;
			if (detectorType == DetectorType.Dtp || detectorType == DetectorType.Dtx || detectorType == DetectorType.Echd)
				channelNoise = channelNoise*1000;
			double minD = data.Min()/1000 + channelNoise;
			double maxD = data.Max()/1000 - channelNoise;
			double drift = Math.Abs(channel.IndexToTime(data.Count)) < Double.Epsilon
					? 0
					: Math.Abs((maxD - minD)/data.Count*channel.Frequency*3600);
			if (detectorType == DetectorType.Dtp || detectorType == DetectorType.Dtx || detectorType == DetectorType.Echd)
				drift /= 1000;
			dataBundle.Drift = drift;
			// Only the bundle flag is set here; the channel's IsDriftNormal is set in
			// StoreChannelParams.
			dataBundle.IsDriftInNorm = drift < detector.Drift;
		}

		public static DetectorType GetDetectorType(string detectorName, string originalDetectorType)
		{
			return Checkup.Process.Helpers.Detectors.GetDetectorType(detectorName, originalDetectorType);
		}

		/// <summary>
		/// Groups consecutive window results into candidate intervals of IntervalLength*60 windows,
		/// capped at the window count, and slides them by one window. Each candidate takes the
		/// noise and gauge of its noisiest window and gets drift from the raw data beneath it. The
		/// quietest candidate wins, and its times become the channel's noise interval.
		/// </summary>
		private static void FindMinNoiseOnInterval(ref DataBundle dataBundle, ChannelWrapperBase channel, double[] data, DetectorType detectorType, INoiseSettings settings, AllowedValuesDetector detector)
		{
			if (dataBundle == null)
				throw new ArgumentNullException("dataBundle");

			var noisesAndGause = GetNoises(data, channel, detectorType, detector);

			var width = Math.Min((int) (settings.IntervalLength*60.00), noisesAndGause.Count);
			var noisesAndGausesInIntervals = new List<DataBundle>();
			for (int i = 0; i <= noisesAndGause.Count - width; i++)
			{
				var noiseIntervalParams = new DataBundle[width];
				noisesAndGause.CopyTo(i, noiseIntervalParams, 0, width);
				var noisiestWindow = noiseIntervalParams.OrderBy(db => db.Noise).Last(); // максимальное значение шума в мин.интервале
				var noiseMinutesInterVal = new DataBundle { Noise = noisiestWindow.Noise, Gauge = noisiestWindow.Gauge };
				noiseMinutesInterVal.BeginInterval = i/60.0 + channel.StartTime; //получение начальной секунды мин.интервала
				noiseMinutesInterVal.EndInterval = (i + width)/60.00 + channel.StartTime; //получение конечной секунды мин. интервала

				// Drift uses the data from the candidate's begin index for width/60 time units
				// converted to samples, cut short at the end of the data.
				var countPointInMinute = channel.TimeToIndex(width/60.0, true);
				var startIndexForMinute = channel.TimeToIndex(noiseMinutesInterVal.BeginInterval);
				var minuteData = new double[Math.Min(countPointInMinute, data.Length - startIndexForMinute)];
				Array.Copy(data, startIndexForMinute, minuteData, 0, minuteData.Length);
				CalcChannelDrift(ref noiseMinutesInterVal, channel, minuteData, detector);

				noisesAndGausesInIntervals.Add(noiseMinutesInterVal);
			}

			// With FindWithSatisfactoryDrift, only candidates whose drift is in norm and above
			// zero are considered if any exist; in both branches ties on noise keep the earlier
			// candidate.
			var normalBundeles = noisesAndGausesInIntervals.Where(db => db.IsDriftInNorm && db.Drift > 0).ToList();
			//Ищем мин. значение шума мин. интервале
			
			dataBundle = settings.FindWithSatisfactoryDrift && normalBundeles.Any()
				? normalBundeles.Aggregate((minBundle, currentBundle) => minBundle.Noise > currentBundle.Noise ? currentBundle : minBundle)
				: noisesAndGausesInIntervals.Aggregate((minBundle, currentBundle) => minBundle.Noise > currentBundle.Noise ? currentBundle : minBundle);

			channel.BeginNoiseInterval = dataBundle.BeginInterval;
			channel.EndNoiseInterval = dataBundle.EndInterval;
		}
	}
}
