/*
 * Buffers one channel's samples in a named memory-mapped file sized from frequency and duration,
 * and offers static helpers that parse and join channel-id lists. Assigning Param links that Param
 * back to this channel, drops the cached ChannelParams and Device, and bumps an "IsActive" extra
 * on the owning device. Compose sets Duration, which computes Capacity, and then creates the file.
 * Write appends samples at Position as doubles or floats, and Recompose enlarges the buffer by
 * copying the written samples into a new file. Replaced files are disposed on a worker thread
 * after five seconds, and CorrectFrequency recomputes Frequency from samples written since the
 * first Write.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.IPC;
using Welnovel.Panel.Session;
using ChannelDataFormat = Welnovel.Panel.IPC.ChannelDataFormat;

namespace Welnovel.Panel.Analysing
{
	[Serializable]
	public class ChromatographChannel : NotifyPropertyChanged, IIdentifiable<string>, IDisposable
	{
		public const string ChannelSeparator = "; ";
		/// <summary>
		/// Capacity is sized 30% above what frequency times duration implies.
		/// </summary>
		private const double CapacityReserve = 1.3;
		/// <summary>
		/// Fallback rate in samples per second; Capacity multiplies it by duration in minutes times
		/// 60.
		/// </summary>
		private const double DefaultFrequency = 10;

		/// <summary>
		/// Started by the first Write; CorrectFrequency divides Position by its elapsed time.
		/// </summary>
		private readonly Stopwatch _analysisTimeWatch = new Stopwatch();
		private Param _param;
		private string _id;
		private MemoryMappedFile _file;
		private MemoryMappedViewAccessor _fileAccessor;

		public ChromatographChannel()
		{
			
		}

		public string Id
		{
			get { return _id; }
			set { SetProperty(ref _id, value, () => Id); }
		}

		[XmlIgnore]
		public ChannelDataFormat DataFormat
		{
			get { return _dataFormat; }
			set
			{
				SetProperty(ref _dataFormat, value, () => DataFormat);
			}
		}

		private void InformDevice(string property)
		{
			var device = Param?.Tag as ChromatographDevice;
			if (device == null)
				return;
			var extra = new Extra
			{
				Key = property
			};

			// A fresh Guid makes the extra's value differ on every call.
			device.Extras.Item(extra).Value = Guid.NewGuid();
		}

		[XmlIgnore]
		public Param Param
		{
			get { return _param; }
			set
			{
				// Unlinking the old Param first stops it from still pointing at this channel after
				// replacement.
				if (_param != null)
					_param.Channel = null;
				if (value != null)
					value.Channel = this;

				SetProperty(ref _param, value, () => Param);
				InformDevice("IsActive");
				// Both caches are derived from Param, so clearing them makes the next access
				// resolve against the new one.
				_channelParams = null;
				_device = null;
			}
		}

		[XmlIgnore]
		public string Units
		{
			// Computed on first access and kept, including across later Param assignments.
			get { return _units ?? (_units = GetUnits()); }
		}

		private string GetUnits()
		{
			PanelThreadHelper.AdjustCurrentThreadCulture();
			if (Param == null)
				return null;
			// Integrable params use a resource string; otherwise the units are the text after the
			// last ", " in the name, e.g. "Temperature, °C" gives "°C", and a name without ", "
			// gives an empty string.
			if (Param.Info.Integrable)
				return Properties.Resources.Units;
			if (Param.Info.Name == null)
				return String.Empty;

			var splittedName = Param.Info.Name.Split(new[] {", "}, StringSplitOptions.None);
			return splittedName.Length >= 2 ? splittedName[splittedName.Length - 1] : String.Empty;
		}

		private ChannelParams _channelParams;

		[XmlIgnore]
		public ChannelParams ChannelParams
		{
			get
			{
				// Null when there is no device; otherwise the device's indexer resolves the group
				// by the Param's id.
				return _channelParams ?? (_channelParams = Device == null ? null : Device.ChannelParams[Param]);
			}
		}

		private ChromatographDevice _device;
		[XmlIgnore]
		public ChromatographDevice Device
		{
			get { return _device ?? (_device = Param == null ? null : Param.Tag as ChromatographDevice); }
		}

		[XmlIgnore]
		public bool Integrable
		{
			get { return Param != null && Param.Info.Integrable; }
		}
		[XmlIgnore]
		public bool IsInitialized
		{
			get { return Param != null; }
		}

		[XmlIgnore]
		public int Position { get; private set; }
		[XmlIgnore]
		public string FileName { get; private set; }

		[XmlIgnore]
		public string Name { get; set; }

		[XmlIgnore]
		public int Capacity { get; private set; }



		[XmlIgnore]
		internal double Duration
		{
			get { return _duration; }
			set
			{
				_duration = value;
				// Example: Frequency 10 and duration 5 give round(10*5*60*1.3) = 3900 samples; the
				// result never drops below 100, and for 3D channels it is then multiplied by
				// CountPerScan, e.g. 3900*50.
				Capacity = Math.Max(Convert.ToInt32(Math.Round(Frequency*_duration*60*CapacityReserve)), 100);
				if (Device == null)
					return;
				var channelParams = Device.ChannelParams[_param];
				if (channelParams.Is3D)
					Capacity *= channelParams.CountPerScan;
			}
		}

		public int Counter
		{
			get { return _counter; }
			set
			{
				SetProperty(ref _counter, value, () => Counter);
			}
		}

		private CircularBuffer<double> _history;

		[XmlIgnore]
		public CircularBuffer<double> History
		{
			get
			{
				return _history ??
					(_history = new CircularBuffer<double>());
			}
		}

		private CircularBuffer<double> _controledHistory;
		[XmlIgnore]
		public CircularBuffer<double> ControlledHistory
		{
			get
			{
				return _controledHistory ??
					(_controledHistory = new CircularBuffer<double>());
			}
		}

		private void CreateFile()
		{
			try
			{
				CloseFile();
				// A braced Guid gives each mapping a unique name; the byte size is
				// Max(Capacity,100) times the item size, e.g. 3900 doubles take 31200 bytes.
				// Failures are logged, not rethrown.
				FileName = Guid.NewGuid().ToString("B");
				EventsLogger.Debug(this, $"Канал {Param.Info.Device.Name}{Param.Id.DeviceNumber}-{Param.Info.Name} Создаю файл: '{FileName}'");
				_file = MemoryMappedFile.CreateNew(FileName, Math.Max(Capacity, 100)*DataItemSize,
					MemoryMappedFileAccess.ReadWrite);
				_fileAccessor = _file.CreateViewAccessor();
			}
			catch (Exception ex)
			{
				EventsLogger.Error(this, ex, "{53BC6D8A-91F9-4EB3-85D7-CEA86C82369E}");
			}
		}

		private int DataItemSize
		{
			get { return DataFormat == ChannelDataFormat.Double ? sizeof (double) : sizeof (float); }
		}

		private void CloseFile()
		{
			// The current objects are copied to locals so the delayed disposal affects only them,
			// not the file CreateFile assigns right afterwards.
			var tFileAccessor = _fileAccessor;
			var tFile = _file;
			var fileName = FileName;
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				Thread.Sleep(5000);
				try
				{
					tFileAccessor?.Dispose();
					if (tFile != null)
					{
						EventsLogger.Debug(this, $"Канал {Param.Info.Device.Name}{Param.Id.DeviceNumber}-{Param.Info.Name} Уничтожаю файл: '{fileName}'");
						tFile.Dispose();
					}

				}
				catch (Exception ex)
				{
					EventsLogger.Error(this, ex, "{CB37C020-947B-4A84-B66D-581335F626F9}");
				}
			});
		}

		public void Compose(double duration)
		{
			Duration = duration;
			CreateFile();
		}

		public void Recompose(double duration, bool force = false)
		{
			// The buffer only grows unless force is set.
			if (Duration >= duration && !force)
				return;
			Duration = duration;

			if (DataFormat == ChannelDataFormat.Double)
			{
				// Written samples are read from the old view before CreateFile swaps the accessor,
				// then written back at offset 0 of the new file.
				var doubleArray = new double[Position];
				_fileAccessor.ReadArray(0, doubleArray, 0, doubleArray.Length);
				CreateFile();
				_fileAccessor.WriteArray(0, doubleArray, 0, doubleArray.Length);
			}
			else
			{
				var floatArray = new float[Position];
				_fileAccessor.ReadArray(0, floatArray, 0, floatArray.Length);
				CreateFile();
				_fileAccessor.WriteArray(0, floatArray, 0, floatArray.Length);
			}
		}
		public void Write(double[] data)
		{
			// In analysis mode, data is dropped while the device's marker for this channel is not
			// set.
			if (IsAnalysis && Device != null && !Device.ChannelParams[Param].Marker)
				return;

			if (Param.Info.Integrable && Param.Counter > 0 && Param.PreviousCounter > 0 && !(Param.Counter == Param.PreviousCounter))
			{
				// The expected counter is the previous one plus the sample count, wrapping modulo
				// uint.MaxValue; e.g. 100 plus 20 samples expects 120. A mismatch is only logged
				// and the data is still written.
				var expectedCounter = (Param.PreviousCounter + data.Length) % uint.MaxValue;
				if (expectedCounter != Param.Counter)
					EventsLogger.Error(this, new Exception($"{Param.Id.DeviceId}{Param.Id.DeviceNumber}{Param.Id.ParamId} Wrong counter real={expectedCounter}, counter={Param.Counter}"), "");
			}

			// The stopwatch starts on the first call even when no file exists, and WritesCount
			// counts calls, not samples.
			if (WritesCount == 0)
				_analysisTimeWatch.Start();
			++WritesCount;

			if (_file == null || _fileAccessor == null)
			{
				EventsLogger.Info(this, "Writing to not createdFile");
				return;
			}
			try
			{
				// The byte offset is Position times the item size; the float format narrows each
				// value. A write past the file's end throws, gets logged, and leaves Position
				// unchanged.
				if (DataFormat == ChannelDataFormat.Double)
					_fileAccessor.WriteArray(Position * DataItemSize, data, 0, data.Length);
				else
					_fileAccessor.WriteArray(Position * DataItemSize, data.Select(Convert.ToSingle).ToArray(), 0, data.Length);

				Position += data.Length;
			}
			catch (Exception ex)
			{
				EventsLogger.Error(this, ex, "{697A7A7A-0A3A-4330-B847-DC9970EB3E54}");
			}
		}

		/// <summary>
		/// Resolution order: 10 for a null or non-integrable param, then an IAllwaysWritableParam's
		/// own rate, then the device's ChannelParams Frequency unless NaN, then Info.Freq unless it
		/// is zero.
		/// </summary>
		private double GetFrequency(Param param)
		{
			if (param == null)
				return DefaultFrequency;

			if (!param.Info.Integrable)
				return DefaultFrequency;

			var allwaysWritableParam = param as IAllwaysWritableParam;
			if (allwaysWritableParam != null)
				return allwaysWritableParam.Frequency;
			if (!Integrable)
				return Math.Max(DefaultFrequency, param.Info.Freq);

			var device = param.Tag as ChromatographDevice;
			if (device == null)
				return DefaultFrequency;

			var freq = device.ChannelParams[_param].Frequency;
			if (!double.IsNaN(freq))
				return freq;

			return Math.Abs(param.Info.Freq - 0) < double.Epsilon
				? DefaultFrequency
				: param.Info.Freq;
		}

		public bool CorrectFrequency()
		{
			var elapsedMinutes = _analysisTimeWatch.Elapsed.TotalMinutes;
			// Returns false before any Write has started the stopwatch, or when there is no
			// ChannelParams.
			if (elapsedMinutes < double.Epsilon)
				return false;
			if (ChannelParams == null)
				return false;
			// Example: 6000 samples over 2 minutes give 6000/120 = 50 per second; a 3D channel
			// with CountPerScan 10 gives 5 scans per second. The result is true when the measured
			// rate beats the current Frequency.
			var newValue = Position / (elapsedMinutes * 60) / (ChannelParams.Is3D ? ChannelParams.CountPerScan : 1);
			var retVal = newValue > Frequency;
			Frequency = newValue;
			IsCorrected = true;
			return retVal;
		}

		[XmlIgnore]
		public bool IsCorrected { get; private set; }
		[XmlIgnore]
		public Session.Session Session { get; set; }

		[XmlIgnore]
		public double Frequency { get; private set; }

		public ChromatographChannel Clone()
		{
			// Param is shared and the setter relinks its Channel to the clone; only DataFormat, Id
			// and a freshly resolved Frequency are copied, with no file, Position or history.
			return new ChromatographChannel
			{
				Param = Param,
				DataFormat = DataFormat,
				Id = Id,
				Frequency = GetFrequency(Param)
			};
		}

		public void Dispose()
		{
			// File disposal is only scheduled here and runs five seconds later on a worker thread.
			CloseFile();
			_analysisTimeWatch.Stop();
		}

		[XmlIgnore]
		public int WritesCount { get; private set; }

		/// <summary>
		/// Same value as ChannelSeparator; activation parsing splits on this one, while
		/// GetActiveChannels joins with the other.
		/// </summary>
		public const string ChannelsSeparator = "; ";
		private double _duration;
		private ChannelDataFormat _dataFormat;
		private string _units;
		private int _counter;

		[XmlIgnore]
		public bool IsAnalysis { get; set; }

		public static void ActivateChannels(IEnumerable<ChromatographChannel> source, string channelsToActivate, Action<ChromatographChannel, bool> activationAction)
		{
			var channels = source.ToArray();

			// Every channel is deactivated first, so a listed channel receives false and then
			// true.
			channels.ProcessAll(channel => activationAction(channel, false));
			GetChannelsForActivation(channels, channelsToActivate).ProcessAll(ch => activationAction(ch, true));
		}

		public static string GetActiveChannels(IEnumerable<ChromatographChannel> source,
			Func<ChromatographChannel, bool> activityGetter)
		{
			var channelsIds =
				(from ch in source where ch.IsInitialized && activityGetter(ch) select ch.Id).ToArray();
			return string.Join(ChannelSeparator, channelsIds);
		}

		/// <summary>
		/// Lazy: each id selects the first channel whose Id or display name matches, unmatched ids
		/// are skipped, and a repeated id yields the same channel again.
		/// </summary>
		private static IEnumerable<ChromatographChannel> GetChannelsForActivation(IEnumerable<ChromatographChannel> source,
			string channelsToActivate)
		{
			var channels = source.ToArray();
			if (string.IsNullOrEmpty(channelsToActivate))
				yield break;
			var ids = channelsToActivate.Split(new[] { ChannelsSeparator }, StringSplitOptions.RemoveEmptyEntries);

			foreach (var activateId in ids)
			{
				var channel = channels.FirstOrDefault(ch => ch.Id == activateId || ChannelNameHelper.GetChannelName(ch) == activateId);
				if (channel == null)
					continue;

				yield return channel;
			}
		}

		public static string GetActiveChannelsString(IEnumerable<ChromatographChannel> source, string channelsStr)
		{
			var array = GetChannelsForActivation(source.ToArray(), channelsStr).ToArray();

			var channels =
				array.Where(c => c.Integrable).Select(ChannelNameHelper.GetChannelName).ToList();
			if (array.Any(c => !c.Integrable))
				channels.Add(Properties.Resources.Diagnostics);
			return string.Join(ChannelsSeparator, channels);
		}

		public static IEnumerable<string> GetChannelsStr(string source)
		{
			// A null or empty string gives an empty sequence.
			if (string.IsNullOrEmpty(source)) return new string[0];
			return source.Split(new[] { ChannelSeparator }, StringSplitOptions.RemoveEmptyEntries);
		}

		public static string ChannelsToChannelsSettings(IEnumerable<string> channels)
		{
			return string.Join(ChannelSeparator, channels);
		}
	}
}
