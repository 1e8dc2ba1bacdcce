/*
 * Holds nine bool test flags: three supply voltages, the X and Y axes, two idle moves, the touch
 * sensor and the tap position. Serialize passes each flag to StreamWrapper.AsBool as a
 * getter/setter pair in that order. Every setter goes through PropertyChanged.Raise, so values set
 * by the stream notify bindings the same way as values set from code. The order matches
 * AutoSamplerDiagnosticsResult after that class's leading common-test flag.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
	public class AutoSamplerStartDiagnostics : ILasDiagnostic, IFrame, IBinarySerializable, INotifyPropertyChanged
	{
		#region Возвращаемые от AS диагностики системы

		/// <summary>
		/// All flags default to false, so a setter called with false on a fresh instance returns
		/// from Raise before assigning or notifying.
		/// </summary>
		private bool _devicePlus5VoltsTest;
		private bool _devicePlus12VoltsTest;
		private bool _devicePlus24VoltsTest;

		private bool _xAxiTest;
		private bool _yAxiTest;

		private bool _thickIdleMoveTest;
		private bool _thinIdleMoveTest;

		private bool _touchSensorTest;
		private bool _tapPositionTest;

		/// <summary>
		/// The nine calls define the frame's field order; adding, removing or moving one shifts
		/// every flag after it.
		/// </summary>
		public void Serialize(StreamWrapper stream)
		{
			stream.AsBool(() => DevicePlusFiveVoltsTest, val => DevicePlusFiveVoltsTest = val);
			stream.AsBool(() => DevicePlusTwelveVoltsTest, val => DevicePlusTwelveVoltsTest = val);
			stream.AsBool(() => DevicePlusTwentyfourVoltsTest, val => DevicePlusTwentyfourVoltsTest = val);
			stream.AsBool(() => XAxiTest, val => XAxiTest = val);
			stream.AsBool(() => YAxiTest, val => YAxiTest = val);
			stream.AsBool(() => ThickIdleMoveTest, val => ThickIdleMoveTest = val);
			stream.AsBool(() => ThinIdleMoveTest, val => ThinIdleMoveTest = val);
			stream.AsBool(() => TouchSensorTest, val => TouchSensorTest = val);
			stream.AsBool(() => TapPositionTest, val => TapPositionTest = val);
		}

		public bool DevicePlusFiveVoltsTest
		{
			get { return _devicePlus5VoltsTest;} 
			set{ PropertyChanged.Raise(this, "DevicePlusFiveVoltsTest", value, ref _devicePlus5VoltsTest); } 
		}

		public bool DevicePlusTwelveVoltsTest
		{
			get { return _devicePlus12VoltsTest;} 
			set{ PropertyChanged.Raise(this, "DevicePlusTwelveVoltsTest", value, ref _devicePlus12VoltsTest); } 
		}

		public bool DevicePlusTwentyfourVoltsTest
		{
			get { return _devicePlus24VoltsTest;} 
			set{ PropertyChanged.Raise(this, "DevicePlusTwentyfourVoltsTest", value, ref _devicePlus24VoltsTest); } 
		}

		public bool XAxiTest
		{
			get 
			{
				return _xAxiTest;
			} 
			set
			{ 
				PropertyChanged.Raise(this, "XAxiTest", value, ref _xAxiTest);
			} 
		}

		public bool YAxiTest
		{
			get
			{
				return _yAxiTest;
			} 
			set
			{ 
				PropertyChanged.Raise(this, "YAxiTest", value, ref _yAxiTest);
			} 
		}

		public bool ThickIdleMoveTest
		{
			get { return _thickIdleMoveTest;}
			set { PropertyChanged.Raise(this, "ThickIdleMoveTest", value, ref _thickIdleMoveTest); }
		}

		public bool ThinIdleMoveTest
		{
			get { return _thinIdleMoveTest;} 
			set { PropertyChanged.Raise(this, "ThinIdleMoveTest", value, ref _thinIdleMoveTest); }
		}

		public bool TouchSensorTest
		{
			get { return _touchSensorTest;}
			set { PropertyChanged.Raise(this, "TouchSensorTest", value, ref _touchSensorTest); }
		}

		public bool TapPositionTest
		{
			get { return _tapPositionTest;}
			set { PropertyChanged.Raise(this, "TapPositionTest", value, ref _tapPositionTest); }
		}

		/// <summary>
		/// Raise is an extension method, so it can be called on this event even while it is null
		/// with no subscribers, and the value is still stored.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
