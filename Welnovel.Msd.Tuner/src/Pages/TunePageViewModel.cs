/*
 * Backs the tune page: it lists the instrument's stored tunes and shows a side-by-side comparison
 * table of tune settings. Selecting tunes fills SelectedTunes, and its change handler rebuilds
 * SelectedTunesCompare and the two column headers. With two resolvable selections, it compares
 * those two tunes. Otherwise it compares one stored tune with the live tune in Globals.Tune, whose
 * values are first refreshed from the property grid. Aggregator messages about a newly loaded tune
 * or an edited property item trigger the same rebuild. The commands reload the list, load, save,
 * open the tune folder and export tunes.
 */
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Welnovel.Msd.Tuner.Pages
{
	internal class TunePageViewModel :
		Communication.Helpers.NotifyPropertyChanged,
		ISubscriber<KeyValuePair<string, Tune>>,
		ISubscriber<PropertyGrid.PropertyItem>
	{
		private ReadOnlyCollection<string> _tunes;
		private string _selectedTune;
		private ReadOnlyCollection<Compare> _selectedTunesCompare;
		private string _choosenTune;
		private string _tuneColumnHeader1;
		private string _tuneColumnHeader2;

		/// <summary>
		/// The collection handler is attached before OnRefresh, so the initial selection already
		/// produces a comparison table.
		/// </summary>
		public TunePageViewModel()
		{
			MessageAggregator.Subscribe<KeyValuePair<string, Tune>>(this, null);
			MessageAggregator.Subscribe<PropertyGrid.PropertyItem>(this, null);
			SelectedTunes.CollectionChanged += OnSelectedTunesCollectionChanged;
			OnRefresh();
		}

		/// <summary>
		/// Maps a tune key to its display name from the property items or resources; an unknown key
		/// is returned unchanged as its own label.
		/// </summary>
		private static string Translate(string key)
		{
			var items = Globals.PropertyItems;
			switch (key)
			{
				case "InstrumentId":
					return items.MsdSerial.Name;
				case "TimeStamp":
					return Resources.Item_TimeStamp;
				case "Ionization":
					return Resources.Item_Ionization;
				case "RfDetectorTemperature":
					return items.RfDetectorTemperature.Name;
				case "FastResolutionIntercept":
					return items.FastResolutionIntercept.Name;
				case "SlowResolutionIntercept":
					return items.SlowResolutionIntercept.Name;
				case "FastMassIntercept":
					return items.FastMassIntercept.Name;
				case "SlowMassIntercept":
					return items.SlowMassIntercept.Name;
				case "ResolutionSlope":
					return items.ResolutionSlope.Name;
				case "MassSlope":
					return items.MassSlope.Name;
				case "FastScanRate":
					return items.FastScanRate.Name;
				case "SlowScanRate":
					return items.SlowScanRate.Name;
				case "IonOffsetMax":
					return items.IonOffsetMax.Name;
				case "IonOffsetMin":
					return items.IonOffsetMin.Name;
				case "MaxMass":
					return items.MaxMass.Name;
				case "DetectorGain":
					return items.DetectorGain.Name;
				case "TransferLineTemperature":
					return items.TransferLineTemperature.Name;
				case "IonSourceTemperature":
					return items.IonSourceTemperature.Name;
				case "PrefilterOffset":
					return items.PrefilterOffset.Name;
				case "Lens3Voltage":
					return items.Lens3Voltage.Name;
				case "Lens2Voltage":
					return items.Lens2Voltage.Name;
				case "Lens1Voltage":
					return items.Lens1Voltage.Name;
				case "ElectronLensVoltage":
					return items.ElectronLensVoltage.Name;
				case "EmissionCurrent":
					return items.EmissionCurrent.Name;
				case "ElectronEnergy":
					return items.ElectronsEnergy.Name;
				case "DcRfGain":
					return items.DcRfGain.Name;
				default:
					return key;
			}
		}

		/// <summary>
		/// Builds one row per distinct key across all tunes, holding one value per tune in argument
		/// order, with null where a tune lacks the key or is null itself. For example, A {X,Y} and
		/// B {Y,Z} give rows X [a,null], Y [a,b] and Z [null,b].
		/// </summary>
		private static IEnumerable<Compare> Compare(params Tune[] tunes)
		{
			var properties = tunes
				.Select(tune => tune == null
					? new Dictionary<string, object>()
					: ((TuneInfo)tune).Pairs.ToDictionary(pair => pair.Key, pair => pair.Value)
				).ToArray();

			if (properties.Length == 0)
			{
				yield break;
			}

			var keys = properties.SelectMany(pairs => pairs.Keys).Distinct();

			foreach (var key in keys)
			{
				// Rows for DcRfGain are left out when PropertyItems.IsElectronicsOld is set.
				if (PropertyItems.IsElectronicsOld && key == "DcRfGain")
				{
					continue;
				}

				yield return new Compare(Translate(key), properties
					.Select(pairs => { object value; return pairs.TryGetValue(key, out value) ? value : null; })
					.ToArray()
				);
			}
		}

		public ReadOnlyCollection<string> Tunes
		{
			get { return _tunes; }
			private set { SetProperty(ref _tunes, value, "Tunes"); }
		}

		public string SelectedTune
		{
			get { return _selectedTune; }
			set
			{
				// Nothing happens unless the value actually changed. Otherwise the list is
				// replaced by the single key, and both Clear and Add fire the collection handler.
				if (!SetProperty(ref _selectedTune, value, "SelectedTune")) return;

				SelectedTunes.Clear();
				if (SelectedTune != null)
				{
					SelectedTunes.Add(SelectedTune);
				}
			}
		}

		readonly ObservableCollection<string> _selectedTunes = new ObservableCollection<string>();

		public ObservableCollection<string> SelectedTunes { get { return _selectedTunes; } }

		private void OnSelectedTunesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			if (Globals.Msd == null) return;

			var tunes = Globals.Msd.Tunes;

			// Only the first two keys that resolve to a stored tune are used; unknown keys are
			// dropped.
			var selected = SelectedTunes
				.Select(key => Tuple.Create(key, tunes[key, false]))
				.Where(tune => tune.Item2 != null)
				.Take(2)
				.ToArray();

			if (selected.Length >= 2)
			{
				SelectedTunesCompare = Array.AsReadOnly(Compare(
					selected.Select(tuple => tuple.Item2).ToArray()
				).ToArray());
				TuneColumnHeader1 = selected[0].Item1;
				TuneColumnHeader2 = selected[1].Item1;
			}
			else
			{
				// Pushes the property grid values into the live tune, so the "current" column
				// shows edits that have not been saved yet.
				Globals.PropertyItems.WriteToTune(Globals.Tune.Value);
				// With no selection, the stored copy under the live tune's key is compared with
				// its live values.
				var choose = selected.Length == 0 ? Tuple.Create(Globals.Tune.Key, tunes[Globals.Tune.Key, false]) : selected[0];
				SelectedTunesCompare = Array.AsReadOnly(Compare(choose.Item2, Globals.Tune.Value).ToArray());
				TuneColumnHeader1 = choose.Item1;
				TuneColumnHeader2 = Resources.Msg_Current;
			}
		}

		public ReadOnlyCollection<Compare> SelectedTunesCompare
		{
			get { return _selectedTunesCompare; }
			private set { SetProperty(ref _selectedTunesCompare, value, "SelectedTunesCompare"); }
		}

		/// <summary>
		/// Key of the most recently loaded tune; OnRefresh uses it to reselect that tune after
		/// reloading the list.
		/// </summary>
		public string ChoosenTune
		{
			get { return _choosenTune; }
			private set { SetProperty(ref _choosenTune, value, "ChoosenTune"); }
		}

		public string TuneColumnHeader1
		{
			get { return _tuneColumnHeader1; }
			private set { SetProperty(ref _tuneColumnHeader1, value, "TuneColumnHeader1"); }
		}

		public string TuneColumnHeader2
		{
			get { return _tuneColumnHeader2; }
			private set { SetProperty(ref _tuneColumnHeader2, value, "TuneColumnHeader2"); }
		}

		public ICommand Refresh
		{
			get
			{
				// A new Command is created on each get; it can execute only while an instrument is
				// connected.
				return new Command(OnRefresh, obj => Globals.Msd != null);
			}
		}

		private void OnRefresh(object obj = null)
		{
			// Clearing first makes the later assignment differ from the current value, so
			// SelectedTunes is always rebuilt.
			SelectedTune = null;

			var msd = Globals.Msd;

			if (msd == null)
			{
				Tunes = null;
				return;
			}

			// Sorted by ascending timestamp, so LastOrDefault below is the newest tune.
			Tunes = Array.AsReadOnly(msd.Tunes.TuneInfos
				.OrderBy(pair => pair.Value.TimeStamp)
				.Select(pair => pair.Key)
				.ToArray()
			);

			HandleMessage(Globals.Tune);

			// Reselects the loaded tune, falling back to the newest one, or null if the list is
			// empty.
			SelectedTune = ChoosenTune ?? Tunes.LastOrDefault();
		}

		public ICommand Load
		{
			get
			{
				return new Command(OnLoad, obj => Globals.Msd != null);
			}
		}

		private void OnLoad(object obj)
		{
			// Returns without loading if the user does not agree to discard the current tune.
			if (!Globals.CanDiscardTune()) return;

			var tune = SelectedTune == null ? null : Globals.Msd.Tunes[SelectedTune, false];
			if (tune == null) return;

			Globals.Tune = new KeyValuePair<string, Tune>(SelectedTune, tune);
		}

		public ICommand Save
		{
			get
			{
				return new Command(OnSave, obj => Globals.Msd != null && Globals.Tune.Value != null);
			}
		}

		private void OnSave(object obj)
		{
			Globals.SaveTune();
			// Reloads the list so a newly saved tune appears and is selected.
			OnRefresh();
		}

		public ICommand Explore
		{
			get
			{
				return new Command(OnExplore, obj => Globals.Msd != null);
			}
		}

		private void OnExplore(object obj)
		{
			try
			{
				// With no selection, the tune root folder is opened; otherwise Explorer is opened
				// with the tune's full path selected.
				if (string.IsNullOrEmpty(SelectedTune))
				{
					Process.Start(Globals.Msd.Tunes.RootPath);
				}
				else
				{
					Process.Start("explorer.exe", string.Format("/e, /select, \"{0}\\\"", Globals.Msd.Tunes.GetFullPath(SelectedTune)));
				}
			}
			catch (Exception e)
			{
				// The root path is appended to the error text so the user can see which folder
				// failed.
				Wpf.ShowMessageBox(e.Message + Environment.NewLine + Globals.Msd.Tunes.RootPath, MessageBoxImage.Error, MessageBoxButton.OK);
			}
		}

		public ICommand Export
		{
			get
			{
				return new Command(OnExport, obj => Globals.Msd != null);
			}
		}

		private static void OnExport(object obj)
		{
			// The command parameter is the list of selected keys. Non-string items and keys that
			// do not resolve to a stored tune are skipped.
			var keys = obj as IEnumerable;
			if (keys == null || Globals.Msd == null)
			{
				return;
			}

			using (var output = TextWriterExtension.Create("Tunes", true))
			{
				bool writeHeader = true;

				var tunes = Globals.Msd.Tunes;

				var selected = keys.OfType<string>()
					.Select(key => tunes[key, false])
					.Where(tune => tune != null)
					.OrderBy(tune => ((TuneInfo)tune).TimeStamp);

				foreach (var tune in selected)
				{
					var pairs = ((TuneInfo)tune).Pairs;
					// Only the oldest exported tune's keys form the header row; every tune then
					// writes its own values in its own pair order.
					if (writeHeader)
					{
						output.WriteSeparatedLine(pairs.Select(pair => pair.Key));
						writeHeader = false;
					}
					output.WriteSeparatedLine(pairs.Select(pair => pair.Value));
				}
			}
		}

		/// <summary>
		/// Called by the aggregator when a tune is loaded, and by OnRefresh. It records the key and
		/// rebuilds the comparison; the handler ignores its null arguments.
		/// </summary>
		public void HandleMessage(KeyValuePair<string, Tune> tune, object topic = null)
		{
			ChoosenTune = tune.Key;
			OnSelectedTunesCollectionChanged(null, null);
		}

		void ISubscriber<PropertyGrid.PropertyItem>.HandleMessage(PropertyGrid.PropertyItem item, object topic)
		{
			// The table is rebuilt only when the second column shows the live tune; a comparison
			// between two stored tunes does not depend on property grid edits.
			if (TuneColumnHeader2 == Resources.Msg_Current)
			{
				OnSelectedTunesCollectionChanged(null, null);
			}
		}
	}
}
