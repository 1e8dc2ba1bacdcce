/*
 * Holds up to eight optional Param references that describe one channel's acquisition settings,
 * and reads typed values from them. UpdateParams puts each Param into the slot chosen by its
 * ChannelParamType, and Reset clears every slot. Each reading property takes Assigned first, then
 * Measured, converted to the requested type. An absent param gives the type's default (0, null),
 * or NaN for Frequency. Frequency prefers the Freq param over the enum-based Frequency param.
 * FixChannels deserialises the param's string value into FixChannel items.
 */
using System;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.IPC;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;

namespace Welnovel.Panel.Analysing
{
	public class ChannelParams
	{
		private Param _frequencyParam;
		private Param _freqParam;
		private Param _startTimeParam;
		private Param _startScanParam;
		private Param _endScanParam;
		private Param _countPerScanParam;
		private Param _fixChannelsParam;
		private Param _markerParam;

		public void UpdateParams(Param newParam, ChannelParamType paramType)
		{
			switch (paramType)
			{
				case ChannelParamType.Frequency:
					_frequencyParam = newParam;
					break;
				case ChannelParamType.Freq:
					_freqParam = newParam;
					break;
				case ChannelParamType.StartTime:
					_startTimeParam = newParam;
					break;
				case ChannelParamType.StartScan:
					_startScanParam = newParam;
					break;
				case ChannelParamType.EndScan:
					_endScanParam = newParam;
					break;
				case ChannelParamType.CountPerScan:
					_countPerScanParam = newParam;
					break;
				case ChannelParamType.FixChannels:
					_fixChannelsParam = newParam;
					break;
				case ChannelParamType.M:
					_markerParam = newParam;
					break;
				default:
					// An enum value with no slot throws instead of being silently dropped.
					throw new ArgumentOutOfRangeException("paramType", paramType, null);
			}
		}

		public void Reset()
		{
			_frequencyParam = null;
			_freqParam = null;
			_startTimeParam = null;
			_startScanParam = null;
			_endScanParam = null;
			_countPerScanParam = null;
			_fixChannelsParam = null;
			_markerParam = null;
		}

		public double Frequency
		{
		    get
		    {
		       // Freq wins when both are set, and NaN when neither is set lets callers detect
		       // absence, as ChromatographChannel.GetFrequency does with IsNaN.
		       return _freqParam != null
                    ? GetParamValue<double>(_freqParam)
		            : _frequencyParam != null ? GetFrequency(_frequencyParam) : double.NaN;
		    }
		}

		private double GetFrequency(Param param)
		{
			try
			{
				if (param == null)
					return double.NaN;

				var enumInfo = param.Info as EnumInfo;
				if (enumInfo == null)
					return double.NaN;
				// Enum names are parsed as invariant-culture numbers, so "2.5" parses under any
				// locale; a non-numeric name throws and is caught below, giving NaN.
				var values = enumInfo.Names.Select(
					n => Convert.ToDouble(n, System.Globalization.CultureInfo.InvariantCulture))
					.ToArray();
				var assigned = Convert.ToInt32(param.Assigned);
				// Assigned is an index into the parsed names: with names {"1","5","10"}, Assigned
				// 2 gives 10, while Assigned 3 or more is returned as the frequency itself; a
				// negative index throws and ends as NaN.
				return assigned >= values.Length ? assigned : values[assigned];
			}
			catch (Exception ex)
			{
				EventsLogger.Error(this, ex, "{DACF5509-DF11-444E-84EE-4792EF8BFF61}");
				return double.NaN;
			}
		}

		public double StartTime
		{
			get { return GetParamValue<double>(_startTimeParam); }
		}

		public double StartScan
		{
			get { return GetParamValue<double>(_startScanParam); }
		}

		public double EndScan
		{
			get { return GetParamValue<double>(_endScanParam); }
		}

		public int CountPerScan
		{
			get { return GetParamValue<int>(_countPerScanParam); }
		}

		public FixChannel[] FixChannels
		{
			get
			{
				if (_fixChannelsParam == null) return new FixChannel[0];
				var ret = Serializer.DeserializeFromString<FixChannels>(GetParamValue<string>(_fixChannelsParam));
				// A null deserialisation result also yields an empty array rather than null.
				return ret?.ToArray() ?? new FixChannel[0];
			}
		}

		/// <summary>
		/// Assigned takes precedence over Measured, and Convert.ChangeType exceptions for
		/// unconvertible values are not caught here.
		/// </summary>
		private static T GetParamValue<T>(Param param)
		{
			return param != null
				? (param.Assigned == null 
					? (param.Measured == null 
						? default(T) 
						: (T) Convert.ChangeType(param.Measured, typeof (T)))
					: (T) Convert.ChangeType(param.Assigned, typeof (T)))
				: default(T);
		}

		public bool Is3D
		{
			// Only the presence of a count-per-scan param decides 3D, whatever its value.
			get { return _countPerScanParam != null; }
		}

		public bool Marker
		{
			get
			{
				// With no marker param Marker is true; otherwise it is true only when the measured
				// value read as int equals 1.
				return _markerParam == null || _markerParam.GetValue<int>(p => p.Measured) == 1;
			}
		}
	}
}
