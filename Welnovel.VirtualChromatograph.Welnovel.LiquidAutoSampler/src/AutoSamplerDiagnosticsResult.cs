/*
 * Carries ten pass/fail flags for autosampler tests: a common device check, three supply voltage
 * checks, the two axes, two idle moves, the touch sensor and the tap position. Serialize visits
 * them one at a time through StreamWrapper.AsBool in a fixed order, and each property setter goes
 * through PropertyChanged.Raise, so bindings see only real changes. The layout matches
 * AutoSamplerStartDiagnostics except for the extra leading common-test flag.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
	public class AutoSamplerDiagnosticsResult : ILasDiagnosticResults, IFrame, IBinarySerializable, INotifyPropertyChanged
	{
		/// <summary>
		/// Backing fields start as false, so a result that was never set reads as false, and
		/// setting it to false on a fresh instance raises no event.
		/// </summary>
		private bool _deviceCommonTestResult;
		private bool _devicePlus5VoltsTestResult;
		private bool _devicePlus12VoltsTestResult;
		private bool _devicePlus24VoltsTestResult;

		private bool _xAxiTestResult;
		private bool _yAxiTestResult;

		private bool _thickIdleMoveTestResult;
		private bool _thinIdleMoveTestResult;

		private bool _touchSensorTestResult;
		private bool _tapPositionTestResult;

		/// <summary>
		/// Order matters here: DeviceCommonTestResult comes first, then the voltages, axes, idle
		/// moves, touch sensor and tap position. The stream only ever goes through the properties,
		/// never the fields, so every value it sets also passes through the change notification.
		/// </summary>
		public void Serialize(StreamWrapper stream)
		{
			stream.AsBool(() => DeviceCommonTestResult, val => DeviceCommonTestResult = val);
			stream.AsBool(() => DevicePlusFiveVoltsTestResult, val => DevicePlusFiveVoltsTestResult = val);
			stream.AsBool(() => DevicePlusTwelveVoltsTestResult, val => DevicePlusTwelveVoltsTestResult = val);
			stream.AsBool(() => DevicePlusTwentyfourVoltsTestResult, val => DevicePlusTwentyfourVoltsTestResult = val);
			stream.AsBool(() => XAxiTestResult, val => XAxiTestResult = val);
			stream.AsBool(() => YAxiTestResult, val => YAxiTestResult = val);
			stream.AsBool(() => ThickIdleMoveTestResult, val => ThickIdleMoveTestResult = val);
			stream.AsBool(() => ThinIdleMoveTestResult, val => ThinIdleMoveTestResult = val);
			stream.AsBool(() => TouchSensorTestResult, val => TouchSensorTestResult = val);
			stream.AsBool(() => TapPositionTestResult, val => TapPositionTestResult = val);
		}

		public bool DeviceCommonTestResult
		{
			get { return _deviceCommonTestResult;} 
			set{ PropertyChanged.Raise(this, "DeviceCommonTestResult", value, ref _deviceCommonTestResult); } 
		}

		public bool DevicePlusFiveVoltsTestResult
		{
			get { return _devicePlus5VoltsTestResult;} 
			set{ PropertyChanged.Raise(this, "DevicePlusFiveVoltsTestResult", value, ref _devicePlus5VoltsTestResult); } 
		}

		public bool DevicePlusTwelveVoltsTestResult
		{
			get { return _devicePlus12VoltsTestResult;} 
			set{ PropertyChanged.Raise(this, "DevicePlusTwelveVoltsTestResult", value, ref _devicePlus12VoltsTestResult); } 
		}

		public bool DevicePlusTwentyfourVoltsTestResult
		{
			get { return _devicePlus24VoltsTestResult;} 
			set{ PropertyChanged.Raise(this, "DevicePlusTwentyfourVoltsTestResult", value, ref _devicePlus24VoltsTestResult); } 
		}

		public bool XAxiTestResult
		{
			get 
			{
				return _xAxiTestResult;
			} 
			set
			{ 
				PropertyChanged.Raise(this, "XAxiTestResult", value, ref _xAxiTestResult);
			} 
		}

		public bool YAxiTestResult
		{
			get
			{
				return _yAxiTestResult;
			} 
			set
			{ 
				PropertyChanged.Raise(this, "YAxiTestResult", value, ref _yAxiTestResult);
			} 
		}

		public bool ThickIdleMoveTestResult
		{
			get { return _thickIdleMoveTestResult;}
			set { PropertyChanged.Raise(this, "ThickIdleMoveTestResult", value, ref _thickIdleMoveTestResult); }
		}

		public bool ThinIdleMoveTestResult
		{
			get { return _thinIdleMoveTestResult;} 
			set { PropertyChanged.Raise(this, "ThinIdleMoveTestResult", value, ref _thinIdleMoveTestResult); }
		}

		public bool TouchSensorTestResult
		{
			get { return _touchSensorTestResult;}
			set { PropertyChanged.Raise(this, "TouchSensorTestResult", value, ref _touchSensorTestResult); }
		}

		public bool TapPositionTestResult
		{
			get { return _tapPositionTestResult;}
			set { PropertyChanged.Raise(this, "TapPositionTestResult", value, ref _tapPositionTestResult); }
		}

		/// <summary>
		/// This stays null until someone subscribes. Raise still stores the new value in that case
		/// and only skips the notification.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
