/*
 * Draws a headspace device's schedule on the timeline control asHSTimeLine and keeps it current
 * from device events. Assigning HSDevice moves the event subscriptions from the old device to the
 * new one and loads the present vials and thermostat count. Device events can arrive off the UI
 * thread, so connection events are marshalled through the Dispatcher. Every write to asHSTimeLine
 * is made under timeLineLocker. Convert turns the optimiser's second-based ranges into per-vial
 * minute spans.
 */
namespace Welnovel.Periphery.ASHS.UI
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Threading;
	using Welnovel.Periphery.ASHS.TimeLine;
	using RangeType = Welnovel.Panel.Periphery.ASHeadSpace.RangeType;


	public partial class HSTimeLine : UserControl, INotifyPropertyChanged
	{
		public HSTimeLine()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Handlers are always removed first, so calling this twice with true never doubles them.
		/// When flg is true they are attached again and the current state is pulled at once.
		/// </summary>
		private void Subscribe(HSDevice device, bool flg)
		{
			if(device == null)
				return;

			device.VialsCompiled -= device_VialsCompiled;
			device.HSConnection.CurTimeChanged -= hsConnection_CurTimeChanged;
			device.HSConnection.OnInitChanged -= HSConnection_OnInitChanged;

			if(flg)
			{
				device.VialsCompiled += device_VialsCompiled;
				device.HSConnection.CurTimeChanged += hsConnection_CurTimeChanged;
				device.HSConnection.OnInitChanged += HSConnection_OnInitChanged;

				UpdateDependencies(device);
			}
		}

		/// <summary>
		/// The thermostat count is copied only when the connection already has init data; otherwise
		/// OnInitChanged supplies it later.
		/// </summary>
		private void UpdateDependencies(HSDevice device)
		{
			if(device.HSConnection.Init != null)
			{
				lock(timeLineLocker)
				{
					asHSTimeLine.ThermoCount = device.HSConnection.Init.ThermostatPositionNum;
				}
			}
			SetupVials(device.ActiveSeriesIndex);
		}

		private void HSConnection_OnInitChanged(HSConfigCadr hardConfig)
		{
			Dispatcher.Invoke((Action)(() =>
			{
				if(hardConfig == null)
					return;

				lock(timeLineLocker)
				{
					asHSTimeLine.ThermoCount = hardConfig.ThermostatPositionNum;
				}
			}));
		}

		/// <summary>
		/// The time arrives in seconds, so 150 is shown at 2.5 minutes. A negative value hides the
		/// marker.
		/// </summary>
		private void hsConnection_CurTimeChanged(int value)
		{
			Dispatcher.Invoke((Action)(() =>
			{
				lock(timeLineLocker)
				{
					asHSTimeLine.CurTime = value / 60.0;
					asHSTimeLine.ShowCurTime = value >= 0;
				}
			}));
		}

		void device_VialsCompiled(int seriesIndex)
		{
			SetupVials(seriesIndex);
		}

		/// <summary>
		/// If there is no device, the timeline is cleared. If the series has no compiled result,
		/// the vials already drawn stay as they are.
		/// </summary>
		private void SetupVials(int seriesIndex)
		{
			lock(timeLineLocker)
			{
				var dev = HSDevice;
				if(dev == null)
				{
					asHSTimeLine.SetVials(new ITimeLineVial[0]);
					return;
				}

				if(dev.CompiledResult.ContainsKey(seriesIndex))
				{
					asHSTimeLine.SetVials(Convert(dev.CompiledResult[seriesIndex]));
				}
			}
		}

		/// <summary>
		/// Ranges that refer to the same vial object are merged into one TimeLineVial. Sampling
		/// derives incubation from the values set by Load, so the vial's Load range must come
		/// earlier in the list. For example, Load 60–120 s and Sampling 600–660 s give start 1,
		/// load 1, incubation 8 and sampling 1 minutes.
		/// </summary>
		private ITimeLineVial[] Convert(OptimizeResult<IHSVial> res)
		{
			if(res == null)
				return new ITimeLineVial[0];

			var ret = new List<TimeLineVial>();
			foreach(var t in res.TimeLine.Ranges)
			{
				var hsVial = t.Vial;

				var current = ret.FirstOrDefault(a => a.Tag == hsVial);
				if(current == null)
				{
					current = new TimeLineVial { Tag = hsVial };
					ret.Add(current);
				}

				switch(t.RangeType)
				{
					case RangeType.Load:
						current.StartTime = SecToMin(t.Min);
						current.LoadTime = SecToMin(t.Max - t.Min);
						current.Name = $"{hsVial.VialNumber}";


						break;

					case RangeType.Sampling:
						current.IncubationTime = SecToMin(t.Min) - current.StartTime - current.LoadTime;
						current.SamplingTime = SecToMin(t.Max - t.Min);
						// Analysis and delay times are taken only when the vial has none of these
						// three volume or offset errors.
						if(!hsVial.Error.Contains(HSVialError.NotEnoughVolume) &&
						   !hsVial.Error.Contains(HSVialError.OutOfOffset) &&
						   !hsVial.Error.Contains(HSVialError.OutOfVolume))
						{
							current.AnalysisTime = SecToMin(hsVial.AnalyseTime);
							current.DelayTime = SecToMin(hsVial.DelayTime);
						}

						current.IncubatorNumber = hsVial.IncubatorNumber;

						// The end is the sum of the stages, so it moves whenever any stage
						// changes.
						current.EndTime = current.StartTime + 
							current.LoadTime +
							current.IncubationTime +
							current.SamplingTime +
							current.AnalysisTime +
							current.DelayTime;

						break;
				}
			}

			return ret.ToArray();
		}

		private double SecToMin(double sec)
		{
			return sec / 60.0;
		}

		public HSDevice HSDevice
		{
			get { return _hsDevice; }
			set
			{
				// The old device is unsubscribed before the field changes, so its events stop
				// reaching this control.
				Subscribe(_hsDevice, false);
				_hsDevice = value;
				Subscribe(_hsDevice, true);
			}
		}

		public HSVialError Error
		{
			get { return _error; }
			set { _error = value; OnPropertyChanged("Error"); }
		}

		public int VialNumber
		{
			get { return _vialNumber; }
			set { _vialNumber = value; OnPropertyChanged("VialNumber"); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if(handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void ButtonThermoClick(object sender, RoutedEventArgs e)
		{
			// Reports the selected error for the chosen vial to the device; VialNumber starts at
			// 2.
			_hsDevice.ErrorVial(Error, VialNumber, null);
		}

		#region Private fields

		private HSDevice _hsDevice;
		private HSVialError _error;
		private object timeLineLocker = new object();
		private int _vialNumber = 2;

		#endregion
	}
}
