/*
 * Holds the noise-check settings for one channel. The channel id is matched against channel names,
 * and the settings also hold a begin and end time and a noise limit that defaults to 0.5. Each
 * setter goes through SetProperty with its property name, so every change raises a notification.
 */
using System.Collections.Generic;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
	public class ChannelNoiseControl : NotifyPropertyChanged
	{
		private string _channelId;
		private double _beginInterval;
		private double _endInterval;
		private double _noiseNormative = 0.5;

		private readonly NumberAdapter[] _timeAdapter;
		
		public ChannelNoiseControl()
		{
			// Each adapter reads and writes through the public properties rather than the fields,
			// so edits made via TimeAdapter still raise notifications; index 0 is BeginInterval
			// and index 1 is EndInterval.
			_timeAdapter = new[]
				{
					new NumberAdapter(() => BeginInterval, v => BeginInterval = v), 
					new NumberAdapter(() => EndInterval, v => EndInterval = v),
				};
		}

		public string ChannelId
		{
			get { return _channelId; }
			set { SetProperty(ref _channelId, value, "ChannelId"); }
		}

		public double BeginInterval
		{
			get { return _beginInterval; }
			set { SetProperty(ref _beginInterval, value, "BeginInterval"); }
		}

		public double EndInterval
		{
			get { return _endInterval; }
			set { SetProperty(ref _endInterval, value, "EndInterval"); }
		}

		public double NoiseNormative
		{
			get { return _noiseNormative; }
			set { SetProperty(ref _noiseNormative, value, "NoiseNormative"); }
		}

		public IEnumerable<NumberAdapter> TimeAdapter { get { return _timeAdapter; } }
	}
}
