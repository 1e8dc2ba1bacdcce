/*
 * Finds a support peak for one mass trace near a target time. A stored user-edited peak wins;
 * otherwise peaks are detected with either the fast MSD search or classic integration, and the one
 * whose top lies nearest the target time is kept and tagged with the mass. PreRun_Old rebuilds the
 * peak list of each custom-peak-find channel whose points were not edited, using this detection
 * around its main peak.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Model;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.A4MSD.SearchResult.Settings;
using Welnovel.A4MSD.SearchResult.Utils;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.MSD
{
	public static class MSDComponentsV1
	{
		#region Load From Package

		#region Add Channels

		public static Channel[] GetAddChannels(Peak peak, IMSData msData)
		{
			return MSDComponentsCommon.GetAddChannels(peak, msData);
		}

		#endregion

		#region User Support Peaks

		public static Peak FindSupportPeak(Peak component, double mass, double time,
			IList<double> y,Func<int, double> indexToTime, double freq, OnlinePeakFindSettings settings)
		{
			// A stored user support peak for this mass takes precedence over a freshly detected
			// one.
			return MSDComponentsCommon.GetUserSupportPeak(component, mass) ?? FindSupportPeak(mass, time, y, indexToTime, freq, settings);
		}

		public static Peak FindSupportPeak(double mass, double time, IList<double> y, Func<int, double> indexToTime,
			double freq, OnlinePeakFindSettings settings)
		{
			// UseFastMethod selects between the MSD peak search and the classic integration
			// settings.
			var peak = settings.UseFastMethod
				? FindSupportPeak(y, indexToTime, freq, time, settings.FindPeakParams)
				: FindSupportPeak(y, indexToTime, freq, time, settings.ClassicSettings);
			// The mass is kept in Tag so the peak can later be saved as an MSDMassPeak.
			if (peak!=null) ((Item)peak).Tag = mass;
			return peak;
		}

		private static Peak FindSupportPeak(IList<double> y, Func<int, double> indexToTime, double freq, double time,
			FindPeakParams param)
		{
			// The peak search is given freq * 60, while CalcArea gets freq unscaled; the area is
			// computed only for the nearest peak.
			var msdMassPeak = FindMin(MSDIntegrationUtils.FindPeaks(y, indexToTime, freq * 60, param), time);
			if (msdMassPeak == null) return null;
			MSDIntegrationUtils.CalcArea(msdMassPeak, y, indexToTime, freq);
			return MSDComponentsCommon.ToPeak(msdMassPeak);
		}

		private static Peak FindSupportPeak(IList<double> y, Func<int, double> indexToTime, double freq, double time,
			IntegrationSettings settings)
		{
			Samples samples = MSDComponentsCommon.ToSamples(y, indexToTime, freq);
			// Threshold and detection get callbacks that always return false.
			double initThreshold = Integration.CalcThreshold(samples, settings, () => false);
			Peaks peaks = Integration.DetectPeaks(samples, settings, initThreshold, () => false);
			Integration.FinishPeaks(peaks, samples);
			return FindMin(peaks, time);
		}


		/// <summary>
		/// Keeps the peak with the smallest |top time - time|; ties keep the earlier one and no
		/// peaks gives null. With tops at 4.8 and 5.3 and time 5.0, the differences are 0.2 and
		/// 0.3, so 4.8 wins.
		/// </summary>
		private static Peak FindMin(IEnumerable<Peak> peaks, double time)
		{
			Peak result = null;
			double resultAbs = 0;
			foreach (Peak peak in peaks)
			{
				var dTime = Math.Abs(peak.Points.Top.Time - time);
				if (result == null || dTime < resultAbs)
				{
					resultAbs = dTime;
					result = peak;
				}
			}
			return result;
		}

		private static MSDMassPeak FindMin(IEnumerable<MSDMassPeak> peaks, double time)
		{
			MSDMassPeak result = null;
			double resultAbs = 0;
			foreach (var peak in peaks)
			{
				var dTime = Math.Abs(peak.Top.X - time);
				if (result == null || dTime < resultAbs)
				{
					resultAbs = dTime;
					result = peak;
				}
			}
			return result;
		}

		#endregion

		#region Access with Project Format

		/// <summary>
		/// Only permanent peaks survive; their points are cleared, and the first one with a
		/// retention time becomes the main peak. A support peak detected at that retention time,
		/// tagged with mass 0, is appended, and the new list replaces the channel's peaks.
		/// </summary>
		public static void PreRun_Old(PluginData data, CommonClasses.ProjectSettings projectSettings)
		{
			foreach (Channel chanel in data.Package.Chromatogram.Channels.Where(a => a.IsCustomPeakFind && !a.IsPeakPointsEdited))
			{
				Peak mainPeak = null;
				var newPeaks = new Peaks();
				foreach (Peak componentPeak in chanel.Peaks.Where(a => a.IsPermanent))
				{
					if (mainPeak == null)
					{
						if (componentPeak.Retention.Time.Value.HasValue)
							mainPeak = componentPeak;
					}
					componentPeak.Points = null;
					newPeaks.Add(componentPeak);
				}
				if (mainPeak != null)
				{
					Peak custPeak = FindSupportPeak(0, mainPeak.Retention.Time.Value.Value, chanel.Samples.Data, (a => chanel.Samples.IndexToTime(a, false)), chanel.Samples.Frequency,
						projectSettings.OnlinePeakFindSettings);
					if (custPeak != null) newPeaks.Add(custPeak);
				}
				chanel.Peaks = newPeaks;
			}
		}

		#endregion


		#endregion
	}
}
