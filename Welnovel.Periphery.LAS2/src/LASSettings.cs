/*
 * Keeps the per-run settings of one liquid autosampler: the chosen mode, vial and channel, plus a
 * sample volume taken from the chosen method. The mode choice lives in a LASModeState that is
 * stored as a string through ModeState. Setting that string rebuilds the state and looks up the
 * matching LASMode in the device's Modes. Weak PropertyChanged listeners tie the pieces together:
 * a Mode change looks up Method again, and an AnalysisSampleVolume change on the method refreshes
 * Volume.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using Welnovel.Panel.Periphery.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Periphery.LAS2.Helpers;
using Welnovel.Periphery.LAS2.Properties;

namespace Welnovel.Periphery.LAS2
{
	public class LASSettings: NotifyPropertyChanged, IPeripheralSettings, IWeakEventListener
	{
		#region Fields

		private readonly LASDevice _lasDevice;
		private LASMode _method;

		private LASModeState _lasModeState = new LASModeState();

		#endregion

		#region Constructors

		/// <summary>
		/// Rejects any device that is not a LASDevice with ArgumentException, because Method
		/// lookups and ToString read its Modes and Name.
		/// </summary>
		public LASSettings(IPeripheralDevice device)
		{
			_lasDevice = device as LASDevice;
			if (_lasDevice == null)
			{
				throw new ArgumentException("It's not LASDevice");
			}
			Device = _lasDevice;
		}

		#endregion

		#region Properties

		public LASModeState LasModeState
		{
			get { return _lasModeState; }
			private set
			{
				_lasModeState = value;
				SubscribeToMethodId(_lasModeState);
			}
		}

		/// <summary>
		/// Removing before adding keeps a single subscription when the same state object is
		/// assigned twice, and the weak listener means the state does not keep these settings
		/// alive.
		/// </summary>
		private void SubscribeToMethodId(INotifyPropertyChanged propertyChanged)
		{
			if (propertyChanged == null)
			{
				return;
			}
			PropertyChangedEventManager.RemoveListener(propertyChanged, this, "Mode");
			PropertyChangedEventManager.AddListener(propertyChanged, this, "Mode");
		}

		[Browsable(false)]
		public string ModeState
		{
			get
			{
				return Serializer.SerializeToStrig<LASModeState>(_lasModeState);
			}
			set
			{
				// A null result becomes a fresh state. Any exception from deserializing or from
				// the lookup also ends with a fresh state, and Method is left as it was.
				try
				{
					LasModeState = (Serializer.DeserializeFromString<LASModeState>(value) ?? new LASModeState());

					UpdateMethod(_lasModeState.Mode);
				}
				catch (Exception)
				{
					LasModeState = new LASModeState();
				}
				RaisePropertyChanged();
			}
		}

		public string AnalysisState { get; set; }

		public IPeripheralDevice Device { get; private set; }

		public int StartChannel { get; set; }

		public int VialNumber { get; set; }

		private double volume = 1.0;
		public double Volume
		{ 
			get
			{
				return volume;
			}
			private set
			{
				volume = value;
				RaisePropertyChanged();
			}
		}

		public double AnalysisTime { get; set; }

		#endregion

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (Method == null) { return sb.ToString(); }
			if (_lasDevice == null)
			{
				sb.AppendLine("No LAS");
			}
			else
			{
				sb.AppendLine(string.Format("{0}", _lasDevice.Name));
			}
			sb.AppendLine(string.Format("\t{0} : {1}", Resources.ModeName, Method.MethodName));
			sb.AppendLine(string.Format("\t{0} : {1}", Resources.SequenceVial, VialNumber));
			return sb + MethodHelper.MethodToString(Method);
		}

		private void UpdateMethod(string id)
		{
			if (string.IsNullOrEmpty(id)) {return;}
			Method = _lasDevice.Modes.FirstOrDefault(m => m.MethodId == id);
		}

		[Browsable(false)]
		public LASMode Method
		{
			// When no method was set, this falls back to a lookup by the stored mode id, which
			// yields null if no mode matches.
			get { return _method ?? _lasDevice.Modes.FirstOrDefault(m => m.MethodId == LasModeState.Mode); }
			set
			{
				SetProperty(ref _method, value);
				SubscribeToMethod(value);
				UpdateVolume();
			}
		}

		private void SubscribeToMethod(INotifyPropertyChanged propertyChanged)
		{
			if (propertyChanged == null)
			{
				return;
			}
			PropertyChangedEventManager.RemoveListener(propertyChanged, this, "AnalysisSampleVolume");

			PropertyChangedEventManager.AddListener(propertyChanged, this, "AnalysisSampleVolume");
		}

		private void UpdateVolume()
		{
			// NaN marks that no method is chosen, so Volume does not keep the value of a previous
			// method.
			if (Method == null)
			{
				Volume = Double.NaN;
				return;
			}
			Volume = Method.SampleVolume;
		}

		#region Implementation of IWeakEventListener

		public bool ReceiveWeakEvent(System.Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				var method = sender as LASMode;
				if (method != null)
				{
					UpdateVolume();
				}
				else if (sender is LASModeState)
				{
					UpdateMethod(_lasModeState.Mode);
				}
			}
			return true;
		}
		#endregion
	}
}
