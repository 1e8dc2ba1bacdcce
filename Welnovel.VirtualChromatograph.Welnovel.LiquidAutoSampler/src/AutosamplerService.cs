/*
 * Groups thirteen one-byte readings: the axis, needle, touch, sampling, door and four tray
 * sensors, plus tap control and external start test values. Serialize walks them in declaration
 * order through StreamWrapper.AsByte, giving the stream a getter and a setter for each. Every
 * setter routes through PropertyChanged.Raise, so a binding updates only when a byte actually
 * changes.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
	public class AutoSamplerService : ILasService, IFrame, IBinarySerializable, INotifyPropertyChanged
	{
		/// <summary>
		/// Each byte holds 0 to 255 and starts at 0. The code puts no range or meaning on the
		/// values beyond storing and comparing them.
		/// </summary>
		private byte _xAxisSensor;
		public byte XAxisSensor
		{
			get { return _xAxisSensor;}
			set { PropertyChanged.Raise(this, "XAxisSensor", value, ref _xAxisSensor); }
		}

		private byte _yAxisSensor;
		public byte YAxisSensor
		{
			get { return _yAxisSensor;}
			set { PropertyChanged.Raise(this, "YAxisSensor", value, ref _yAxisSensor); }
		}

		private byte _externalNeedleSensor;
		public byte ExternalNeedleSensor
		{
			get { return _externalNeedleSensor;} 
			set { PropertyChanged.Raise(this, "ExternalNeedleSensor", value, ref _externalNeedleSensor); }
		}

		private byte _internalNeedleSensor;
		public byte InternalNeedleSensor
		{
			get { return _internalNeedleSensor;}
			set { PropertyChanged.Raise(this, "InternalNeedleSensor", value, ref _internalNeedleSensor); }
		}

		private byte _touchSensor;
		public byte TouchSensor
		{
			get { return _touchSensor;}
			set { PropertyChanged.Raise(this, "TouchSensor", value, ref _touchSensor); }
		}

		private  byte _samplingSensor;
		public byte SamplingSensor
		{
			get { return _samplingSensor;} 
			set { PropertyChanged.Raise(this, "SamplingSensor", value, ref _samplingSensor); }
		}

		private byte _doorSensor;
		public byte DoorSensor
		{
			get { return _doorSensor;}
			set { PropertyChanged.Raise(this, "DoorSensor", value, ref _doorSensor); }
		}

		/// <summary>
		/// Fields use digits (_tray1Sensor) while properties spell the number out (TrayOneSensor).
		/// The event carries the property name, so bindings must use the spelled-out names.
		/// </summary>
		private byte _tray1Sensor;
		public byte TrayOneSensor
		{
			get { return _tray1Sensor;}
			set { PropertyChanged.Raise(this, "TrayOneSensor", value, ref _tray1Sensor); }
		}

		private byte _tray2Sensor;
		public byte TrayTwoSensor
		{
			get { return _tray2Sensor;}
			set { PropertyChanged.Raise(this, "TrayTwoSensor", value, ref _tray2Sensor); }
		}

		private byte _tray3Sensor;
		public byte TrayThreeSensor
		{
			get { return _tray3Sensor;}
			set { PropertyChanged.Raise(this, "TrayThreeSensor", value, ref _tray3Sensor); }
		}

		private byte _tray4Sensor;
		public byte TrayFourSensor
		{
			get { return _tray4Sensor;}
			set { PropertyChanged.Raise(this, "TrayFourSensor", value, ref _tray4Sensor); }
		}

		private byte _tapControlTest;
		public byte TapControlTest
		{
			get { return _tapControlTest;}
			set { PropertyChanged.Raise(this, "TapControlTest", value, ref _tapControlTest); }
		}

		private byte _externalStartTest;
		public byte ExternalStartTest
		{
			get { return _externalStartTest;}
			set { PropertyChanged.Raise(this, "ExternalStartTest", value, ref _externalStartTest); }
		}

		#region Implementation of INotifyPropertyChanged

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// There are thirteen calls, one byte each, in the same order as the properties are
		/// declared. Keeping this order keeps the layout stable; inserting a sensor in the middle
		/// moves every later byte.
		/// </summary>
		public void Serialize(StreamWrapper stream)
		{
			stream.AsByte(() => XAxisSensor, val => XAxisSensor = val);
			stream.AsByte(() => YAxisSensor, val => YAxisSensor = val);
			stream.AsByte(() => ExternalNeedleSensor, val => ExternalNeedleSensor = val);
			stream.AsByte(() => InternalNeedleSensor, val => InternalNeedleSensor = val);
			// Setting TouchSensor from 0 to 1 stores 1 and raises "TouchSensor"; setting it to 1
			// again stops in Raise with no event.
			stream.AsByte(() => TouchSensor, val => TouchSensor = val);
			stream.AsByte(() => SamplingSensor, val => SamplingSensor = val);
			stream.AsByte(() => DoorSensor, val => DoorSensor = val);
			stream.AsByte(() => TrayOneSensor, val => TrayOneSensor = val);
			stream.AsByte(() => TrayTwoSensor, val => TrayTwoSensor = val);
			stream.AsByte(() => TrayThreeSensor, val => TrayThreeSensor = val);
			stream.AsByte(() => TrayFourSensor, val => TrayFourSensor = val);
			stream.AsByte(() => TapControlTest, val => TapControlTest = val);
			stream.AsByte(() => ExternalStartTest, val => ExternalStartTest = val);
		}

		#endregion
	}
}
