/*
 * Layers per-view overrides on a Channel and adds peak-editing helpers. Name, response unit,
 * samples and peaks return the wrapper's own value when one is set and fall back to the channel's
 * otherwise, while edit flags and start time are written through to the channel or its samples.
 * PeakExtension works on the samples and peaks the wrapper exposes: it reads responses at
 * arbitrary times, places a peak's top between its endpoints, and moves the endpoints of chained
 * peaks onto one common baseline, marking the peaks and the channel as edited.
 */
namespace Welnovel.UI.Chart {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Media;
	using Welnovel.Chromatogram.Model;
	using Welnovel.Chromatogram.Model.Helpers;
	using Welnovel.UI.Chart.Helpers;

	/// <summary>
	/// Channel Wrapper
	/// </summary>
	public class ChannelWrapper: NotifyPropertyChanged, IChannelWrapper {
		private readonly Channel _channel;
		public Channel Channel {
			get { return _channel; }
		}
		/// <summary>
		/// Per-peak label overrides keyed by Peak; a peak with no entry keeps its own label.
		/// </summary>
		internal readonly Dictionary<Peak, PeakLabel> PeakLabels = new Dictionary<Peak, PeakLabel>();
		/// <summary>
		/// オリジナル情報を使用するようにクリアする。
		/// </summary>
		public void ClearPeakLabels() {
			PeakLabels.Clear();
		}
		/// <summary>
		/// ショートカットメソッド。ピークラベルを指定します。
		/// </summary>
		public void SetPeakLabel(Peak peak, string text, double weight, Color color) {
			// Null or empty text removes the override instead of storing an empty label.
			if(string.IsNullOrEmpty(text)) {
				PeakLabels.Remove(peak);
			} else {
				PeakLabels[peak] = new PeakLabel { Text = text, Weight = weight, Color = color };
			}
		}
		/// <summary>
		/// ショートカットメソッド。ピークラベルを指定します。
		/// </summary>
		public void SetPeakLabel(Peak peak, string text, double weight) {
			// Uses a transparent color.
			SetPeakLabel(peak, text, weight, Colors.Transparent);
		}

		internal class PeakLabel {
			public string Text { get; set; }
			public double Weight { get; set; }
			public Color Color { get; set; }
		}

		private Samples _samples;
		/// <summary>
		/// Samples
		/// </summary>
		public Samples Samples {
			// Falls back to the channel's samples until a value is assigned; assigning null
			// restores the fallback.
			get { return _samples ?? _channel.Samples; }
			set { SetProperty(ref _samples, value); }
		}
		private Peaks _peaks;
		/// <summary>
		/// Peaks
		/// </summary>
		public Peaks Peaks {
			get { return _peaks ?? _channel.Peaks; }
			set { SetProperty(ref _peaks, value); }
		}
		private View _viewY = new View();
		/// <summary>
		/// 濃度方向の表示範囲
		/// </summary>
		public View ViewY {
			get { return _viewY; }
			// Null becomes a fresh View, so the getter never returns null.
			set { SetProperty(ref _viewY, value ?? new View()); }
		}

		private string _name;
		/// <summary>
		/// Channel Name
		/// </summary>
		public string Name {
			get { return _name ?? _channel.Name; }
			set { SetProperty(ref _name, value); }
		}
		private string _responseUnit;
		/// <summary>
		/// Response Unit Name
		/// </summary>
		public string ResponseUnit {
			get { return _responseUnit ?? _channel.ResponseUnit; }
			set { SetProperty(ref _responseUnit, value); }
		}
		private Color _color = Colors.Black;
		/// <summary>
		/// 線の色
		/// </summary>
		public Color Color {
			get { return _color; }
			set {
				if(_color==value) return;
				// The cached brush is dropped before the change is raised, so listeners reading
				// Brush get one built from the new color.
				_brush = null;
				SetProperty(ref _color, value, "Color", "Brush");
			}
		}
		private Brush _brush;
		/// <summary>
		/// WPF用ブラシ
		/// </summary>
		public Brush Brush {
			get {
				if(_brush == null) {
					_brush = new SolidColorBrush(Color);
					// Freezing makes the cached brush unmodifiable, so it can be shared and used
					// from other threads.
					_brush.Freeze();
				}
				return _brush;
			}
		}
		/// <summary>
		/// ピーク修正の有無
		/// </summary>
		public bool IsPeakPointsEdited {
			get { return _channel.IsPeakPointsEdited; }
			// Writes through to the wrapped channel and raises a change only when the value
			// actually differs.
			set {
				if(_channel.IsPeakPointsEdited==value) return;
				_channel.IsPeakPointsEdited = value;
				RaisePropertyChanged("IsPeakPointsEdited");
			}
		}
		/// <summary>
		/// 修正ピークポイントの修正可能性
		/// </summary>
		public bool IsIntegrable {
			get { return _channel.IsIntegrable; }
		}

		public ChannelWrapper(Channel channel) {
			_channel = channel;
		}

		/// <summary>
		/// 時刻のオフセット値
		/// </summary>
		public double StartTime {
			get { return Samples.StartTime; }
			set {
				// Samples may be the channel's own object, so this shifts the channel's start time
				// as well.
				if(Samples.StartTime.IsEqual(value)) return;
				Samples.StartTime = value;
				RaisePropertyChanged("StartTime");
			}
		}
	}
	static class PeakExtension {
		public static TimeResponse[] GetPeakPoints(this Peak peak, bool includeTop) {
			// Points come back in Begin, End, Top order, or as an empty array when the peak has
			// none.
			if(peak.Points==null) return new TimeResponse[0];
			return includeTop ?
				new[] { peak.Points.Begin, peak.Points.End, peak.Points.Top } :
				new[] { peak.Points.Begin, peak.Points.End };
		}
		/// <summary>
		/// 指定時刻の応答値を返す。ただし欠測値の場合は NaN を返す。
		/// </summary>
		public static double GetValueByTime(this Samples samples, double time) {
			// The nearest index is found first, and the second index steps toward the requested
			// time. An exact hit reads a single sample; otherwise the two bracketing samples are
			// interpolated.
			var index1 = samples.TimeToIndex(time);
			double timeMark;
			var index2 = index1;
			timeMark = samples.IndexToTime(index1);
			if(timeMark>time) index2--;
			else if(timeMark<time) index2++;

			// Either index falling outside the data yields NaN.
			if(Math.Min(index1, index2)<0 || Math.Max(index1, index2)>=samples.Data.Count) return double.NaN;
			return index1==index2 ?
				samples.Data[index1] :
				Line.X2Y(timeMark, samples.Data[index1], samples.IndexToTime(index2), samples.Data[index2], time);
		}
		public static void FixPeakPoints(this Peak peak, ChannelWrapper channel = null) {
			if(peak==null) return;
			var point = peak.Points;
			if(point==null) return;

			// Swapping keeps Begin earlier than End, which the index range below depends on.
			if(point.Begin.Time>point.End.Time) {
				// Begin と End の時間が逆だったら swap
				var temp = point.Begin;
				point.Begin = point.End;
				point.End = temp;
			}

			// Without a channel only the swap is done; the top is left untouched.
			if(channel==null) return;

			var cursorTime = double.NaN;

			// 端点範囲内での最大応答値(終点以外)をピークトップとする
			var samples = channel.Samples;
			var index1 = samples.TimeToIndex(point.Begin.Time);
			var index2 = samples.TimeToIndex(point.End.Time);

			var dataList = new ListSegment<double>(samples.Data, index1, index2);
			if(dataList.Count>1) {
				// The baseline runs from the begin response to the end response in
				// segment-relative indices, so it lines up with the i passed to the selector.
				var baseLine = new Line(index1-dataList.Index1, point.Begin.Response, index2-dataList.Index1, point.End.Response);
				// The top is the sample farthest from the baseline in either direction.
				// OrderByDescending is stable, so on ties the earliest index wins.
				var maxResponseIndex =
					dataList
					.Select((value, i) => new { Index = i, Data = Math.Abs(value-baseLine.X2Y(i)) })
					.OrderByDescending(data => data.Data)
					.Select(data => data.Index)
					.First();
				cursorTime = samples.IndexToTime(maxResponseIndex+dataList.Index1);
			}
			// With one sample or fewer the top falls at the midpoint, e.g. begin 2.0 and end 3.0
			// give 2.5.
			point.Top.Time = !double.IsNaN(cursorTime) ? cursorTime : (point.Begin.Time+point.End.Time)/2;
			var response = samples.GetValueByTime(point.Top.Time);
			// When the top time lies outside the data, the response is the mean of the endpoint
			// responses.
			point.Top.Response = !double.IsNaN(response) ? response : (point.Begin.Response+point.End.Response)/2;
		}
		/// <summary>
		/// Finds a peak whose opposite endpoint matches this endpoint in both time and response.
		/// For a begin, that is a peak ending where this one begins.
		/// </summary>
		static Peak GetMergedPeak(this Peak peak, bool isBegin, Peaks peaks) {
			if(peak.Points==null) return null;
			var dest = isBegin ? peak.Points.Begin : peak.Points.End;
			return
				(
				from peak2 in peaks
				where peak2.Points!=null
				select new {
					peak2,
					end2 = isBegin ? peak2.Points.End : peak2.Points.Begin
				}
				)
				.Where(a => a.end2.Time.IsEqual(dest.Time) && a.end2.Response.IsEqual(dest.Response))
				.Select(a => a.peak2)
				.FirstOrDefault();
		}
		static IEnumerable<Peak> GetMergedPeaks(this Peak peak, bool isBegin, Peaks peaks) {
			for(; ; ) {
				// Each step searches from the peak just found, so the sequence runs outward from
				// the start peak, nearest neighbour first.
				peak = GetMergedPeak(peak, isBegin, peaks);
				if(peak!=null) yield return peak;
				else break;
			}
		}
		public static void FlattenMergedPeaks(this Peak peak, ChannelWrapper channel) {
			if(peak==null || channel==null) return;
			var peaks =
				GetMergedPeaks(peak, true, channel.Peaks)
				.Concat(new[] { peak })
				.Concat(GetMergedPeaks(peak, false, channel.Peaks))
				.ToArray();
			// A peak with no merged neighbours is left unchanged.
			if(peaks.Length<2) return;

			// The chain is not stored in time order, so sorting picks the earliest begin and the
			// latest end.
			var peakTop = peaks.OrderBy(p => p.Points.Begin.Time).First();
			var peakBottom = peaks.OrderByDescending(p => p.Points.End.Time).First();

			var line = new Line(
				peakTop.Points.Begin.Time, peakTop.Points.Begin.Response,
				peakBottom.Points.End.Time, peakBottom.Points.End.Response);

			foreach(var p in peaks) {
				// 編集の有無チェックとマークを行ってから値を代入
				var y = line.X2Y(p.Points.Begin.Time);
				if(!p.Points.Begin.Response.IsEqual(y)) {
					// The peak that owns the moved point is marked as edited.
					p.IsPointsEdited = true;
					channel.IsPeakPointsEdited = true;
				}
				p.Points.Begin.Response = y;

				y = line.X2Y(p.Points.End.Time);
				if(!p.Points.End.Response.IsEqual(y)) {
					p.IsPointsEdited = true;
					channel.IsPeakPointsEdited = true;
				}
				p.Points.End.Response = y;
			}
		}
	}
}
