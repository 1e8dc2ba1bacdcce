/*
 * Keeps the autosampler's state, stage and error codes as change-notifying int properties, which
 * Serialize passes to StreamWrapper.AsUInt32 in that order. It also has six plain auto-properties
 * that the stream does not touch and that raise no events. Every property carries XmlIgnore, and
 * the field: target puts XmlIgnore on the event's backing delegate field too.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
	[Serializable]
	public class AutosamplerStatus : ILasStatus, IFrame, IBinarySerializable, INotifyPropertyChanged
	{
		#region Возвращаемые от AS состояния

		public void Serialize(StreamWrapper stream)
		{
			stream.AsUInt32(() => DeviceState, val => DeviceState = val);
			stream.AsUInt32(() => DeviceStage, val => DeviceStage = val);
			stream.AsUInt32(() => DeviceError, val => DeviceError = val);
		}

		/// <summary>
		/// This and the next five are plain auto-properties: assigning them raises no
		/// PropertyChanged, so a binding to them will not refresh on its own.
		/// </summary>
		[XmlIgnore]
		public bool OperationStatus { get; set; }

		[XmlIgnore]
		public bool OperationFlag { get; set; }

		[XmlIgnore]
		public int DeviceSyringeVolume { get; set; }

		[XmlIgnore]
		public float DeviceSyringeScaleLength { get; set; }

		[XmlIgnore]
		public int UsedVialNumber { get; set; }

		[XmlIgnore]
		public int SolventVialNumber { get; set; }

		private int _deviceState;
		[XmlIgnore]
		public int DeviceState { 
			get{ return _deviceState; }
			set { PropertyChanged.Raise(this, "DeviceState", value, ref _deviceState); } 
		}

		private int _deviceStage;
		[XmlIgnore]
		public int DeviceStage { 
			get { return _deviceStage; }
			set { PropertyChanged.Raise(this, "DeviceStage", value, ref _deviceStage); } }

		private int _deviceError;
		[XmlIgnore]
		public int DeviceError { 
			get { return _deviceError; }
			set  { PropertyChanged.Raise(this, "DeviceError", value, ref _deviceError); } }

		[field: XmlIgnore]
		public event PropertyChangedEventHandler PropertyChanged;


		#endregion
	}
}
