/*
 * Shared MSD helpers that wrap sample arrays as Samples, build extra per-mass channels from scans
 * around a peak's retention time, and persist user-edited support peaks on a main peak. Saving
 * recalculates the main and support peak areas, converts each support peak into an MSDMassPeak and
 * writes a versioned binary blob through SetUserSupportPeaks. Loading reverses this:
 * GetUserSupportPeaks, LoadFromByteArray, then ToPeak. The mass of a support peak travels in the
 * peak's Item.Tag as a double, so ToPeak and ToMSDMassPeak depend on each other's use of Tag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.SearchResult.Utils;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.MSD
{
	public static class MSDComponentsCommon
	{
		#region Private Const

		/// <summary>
		/// Written first in every blob; LoadFromByteArray rejects blobs that carry a higher number.
		/// </summary>
		private const int MSDMassPeakVersion = 1;

		#endregion

		#region Convert

		public static Samples ToSamples(IList<double> y, Func<int, double> indexToTime, double freq)
		{
			return new Samples
			       	{
			       		StartTime = indexToTime(0),
			       		Frequency = freq,
			       		Data = y
			       	};
		}
		#endregion

		#region Add Channels

		/// <summary>
		/// Returns an empty array unless the peak belongs to an MSD channel and msData is given.
		/// The first MSD identification and masses that are not positive get no rule. Scans are
		/// taken between rt - halfWin/2 and rt + halfWin/2, in seconds: rt 10 and Percent 2 give
		/// halfWin 0.2 and scans from 594 to 606 s.
		/// </summary>
		public static Channel[] GetAddChannels(Peak peak, IMSData msData)
		{
			Channel channel = peak.FindOwner<Channel>();
			if (channel != null && channel.IsMsdChannel() && msData!=null)
			{
				var msdChannelBuilder = new A4MSD.ChannelBuilder.MSDChannelBuilder();
				var rules = new List<BuilderRule>();
				// The rule type is 2 when UseTik is set, otherwise 1.
				int typeTik = msData.Settings.TSimChinaMode.UseTik ? 2 : 1;
				double rt = peak.Retention.Time.Value ?? double.NaN;
				double halfWin = peak.Retention.Time.Percent * rt / 100;

				if (!double.IsNaN(rt))
				{
					foreach (var mass in from x in peak.MsdIdentifications.Skip(1) where x.Mass > 0 select x.Mass)
					{
						var name = String.Format(CultureInfo.InvariantCulture, "{0}", mass);
						rules.Add(new ChinaRule(new ChinaComponent(mass)
						{
							Name = name,
									SupportMass = new double[0],
									RetentionTime = rt,
									WindowWidth = halfWin
						}, mass, new double[0], (short) typeTik));
					}
				}

				msdChannelBuilder.Init(rules.ToArray());
				msdChannelBuilder.ProcessAll(msData.EnumerateScansByTime((float)((rt - halfWin / 2.0) * 60.0), (float)((rt + halfWin / 2.0) * 60.0)));
				return msdChannelBuilder.GetChannels(true).Select(MsdWork.ToChannel).ToArray();
			}
			return new Channel[0];
		}

		#endregion

		#region User Support Peaks

		private static MSDMassPeak ToMSDMassPeak(Peak peak)
		{
			// Returns null for a peak without points; Tag must hold a boxed double or the unboxing
			// cast throws.
			if (peak == null || peak.Points == null) return null;
			return new MSDMassPeak
			       	{
			       		Mass = (double) ((Item) peak).Tag,
			       		Area = peak.Calculation.Area,
			       		Begin = ToPoint(peak.Points.Begin),
			       		Top = ToPoint(peak.Points.Top),
			       		End = ToPoint(peak.Points.End)
			       	};
		}

		/// <summary>
		/// Recomputes the peak's parameters against its owning channel's samples; a peak with no
		/// owning channel is left as it was.
		/// </summary>
		public static void RecalcArea(this Peak peak)
		{
			Channel channel = peak.FindOwner<Channel>();
			if (channel != null)
			{
				Integration.CalcPeaksParams(new[] {peak}, channel.Samples, -1, -1);
			}
		}

		/// <summary>
		/// Areas are recalculated before serializing so the stored values match current points; an
		/// empty peak array stores null and so clears earlier support peaks.
		/// </summary>
		public static void SaveUserSupportPeaks(Peak storage, Peak mainPeakPoints, Peak[] peaks)
		{
			RecalcArea(mainPeakPoints);
			foreach (Peak peak in peaks) RecalcArea(peak);
			storage.SetUserSupportPeaks(peaks.Any() ? SaveToByteArray(peaks.Select(ToMSDMassPeak).ToArray()) : null);
		}

		#region Point<->TimeResponse

		private static TimeResponse ToTimeResponce(Point point)
		{
			return new TimeResponse
			       	{
			       		Time = point.X,
			       		Response = point.Y
			       	};
		}

		private static Point ToPoint(TimeResponse timeResponse)
		{
			return new Point(timeResponse.Time, timeResponse.Response);
		}

		#endregion

		#region MSDMassPeak->Peak

		/// <summary>
		/// Inverse of ToMSDMassPeak: the mass goes back into Tag and the three points become
		/// TimeResponse values.
		/// </summary>
		public static Peak ToPeak(MSDMassPeak peak)
		{
			if (peak == null) return null;
			var result = new Peak
			       	{
			       		Points = new PeakPoints(),
			       		Calculation = {Area = peak.Area}
			       	};
			((Item) result).Tag = peak.Mass;
			result.Points.Begin = ToTimeResponce(peak.Begin);
			result.Points.Top = ToTimeResponce(peak.Top);
			result.Points.End = ToTimeResponce(peak.End);
			return result;
		}

		#endregion

		#region Get

		private static MSDMassPeak[] GetUserSupportPeaks(Peak peak)
		{
			return LoadFromByteArray(peak.GetUserSupportPeaks());
		}

		/// <summary>
		/// Picks the first stored peak whose mass IsSame as the requested one and marks it as
		/// point-edited; returns null when nothing matches or the blob cannot be read.
		/// </summary>
		public static Peak GetUserSupportPeak(Peak peak, double mass)
		{
			Peak result = ToPeak(GetUserSupportPeaks(peak).FirstOrDefault(a => a.Mass.IsSame(mass)));
			if (result != null) result.IsPointsEdited = true;
			return result;
		}

		#endregion

		#region Load/Save MSDMassPeaks

		/// <summary>
		/// Each peak is eight doubles in fixed order: Mass, Area, then X and Y of Begin, Top and
		/// End. ReadMSDMassPeak must read the same order.
		/// </summary>
		private static void WriteMSDMassPeak(BinaryWriter binWriter, MSDMassPeak peak)
		{
			binWriter.Write(peak.Mass);
			binWriter.Write(peak.Area);
			WritePoint(binWriter, peak.Begin);
			WritePoint(binWriter, peak.Top);
			WritePoint(binWriter, peak.End);
		}

		private static Point ReadPoint(BinaryReader binReader)
		{
			return new Point(binReader.ReadDouble(), binReader.ReadDouble());
		}

		private static void WritePoint(BinaryWriter binWriter, Point point)
		{
			binWriter.Write(point.X);
			binWriter.Write(point.Y);
		}

		private static MSDMassPeak ReadMSDMassPeak(BinaryReader binReader)
		{
			return new MSDMassPeak
			       	{
			       		Mass = binReader.ReadDouble(),
			       		Area = binReader.ReadDouble(),
			       		Begin = ReadPoint(binReader),
			       		Top = ReadPoint(binReader),
			       		End = ReadPoint(binReader)
			       	};
		}

		/// <summary>
		/// The blob starts with the version int, followed by the peak array.
		/// </summary>
		private static byte[] SaveToByteArray(MSDMassPeak[] peak)
		{
			var stream = new MemoryStream();
			using (MSBinaryWriter binWriter = stream.GetWriter())
			{
				binWriter.Write(MSDMassPeakVersion);
				binWriter.WriteArray(peak, a => WriteMSDMassPeak(binWriter, a));
			}
			stream.Position = 0;
			return stream.ToArray();
		}

		/// <summary>
		/// Null input, a version newer than MSDMassPeakVersion or any read failure all yield an
		/// empty array instead of an exception.
		/// </summary>
		private static MSDMassPeak[] LoadFromByteArray(byte[] ar)
		{
			var l = new List<MSDMassPeak>();
			try
			{
				if (ar != null)
				{
					var stream = new MemoryStream(ar);
					using (var reader = stream.GetReader())
					{
						if (reader.ReadInt32() > MSDMassPeakVersion) throw new Exception();
						l.AddRange(reader.ReadArray(() => ReadMSDMassPeak(reader)));
					}
				}
			}
			catch (Exception)
			{
			}
			return l.ToArray();
		}

		#endregion

		#endregion

		#region Load FromFile
		/// <summary>
		/// Upsamples in place by inserting mult-1 random values between each sample and the one
		/// before it, then multiplies Frequency by mult. With mult 3 and data [4, 10], two values
		/// in [0, 4] come first (the value before the first sample is 0), then 4, two values in [4,
		/// 10], and 10. The seed depends only on mult, so equal input gives equal output.
		/// </summary>
		private static Channel IncreaseFreq(Channel channel, int mult)
		{
			var data = new List<double>(channel.Samples.Data.Count * mult);
			var rnd = new Random(mult * 12345);
			double lastY = 0;
			foreach (double y in channel.Samples.Data)
			{
				for (int i = 1; i < mult; i++)
					data.Add(GetRandom(rnd, Math.Min(lastY, y), Math.Max(lastY, y)));
				data.Add(y);
				lastY = y;
			}
			channel.Samples.Data = data;
			channel.Samples.Frequency = channel.Samples.Frequency * mult;
			return channel;
		}

		/// <summary>
		/// Uniform value from min up to, but not including, max.
		/// </summary>
		private static double GetRandom(Random rnd, double min, double max)
		{
			return rnd.NextDouble() * (max - min) + min;
		}
		#endregion
	}
}
