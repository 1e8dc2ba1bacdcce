/*
 * Noise-control settings kept in two extras stores. Channel settings, limits and the stop flag
 * live in the process extras, and the bad-chromatogram list lives in project extras fetched by a
 * fixed plugin name. The constructor deserializes both collections from XML, and each change
 * writes them back as XML.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
	public class NoiseControlSettings : SettingsBase
	{
		private readonly Extras _projectExtras;
		private ChannelsNoiseControl _channels;
		private BadChromatograms _badChromatograms;

		public NoiseControlSettings(Extras processExtras, Model.Chromatogram chromatogram)
			: base(processExtras, chromatogram)
		{
			_projectExtras = PluginHelper.GetExtras("Rennodex.Chromatogram.NoiseControl.Process");
			Channels = ToStringSerializer.Deserialize<ChannelsNoiseControl>(ChannelsXml) ?? new ChannelsNoiseControl();
			BadChromatograms = ToStringSerializer.Deserialize<BadChromatograms>(BadChromatogramsXml) ?? new BadChromatograms();
			// Handlers are attached after loading, so deserialization does not write back; only
			// the collection created here is watched, not one assigned later through the setter.
			BadChromatograms.CollectionChanged += BadChromatogramsChanged;
			// Whenever the tracker reports a change in Channels, ChannelsXml is rewritten.
			new ChangeTracker(Channels).Changed += CorrectionActionsChanged;
		}

		private void BadChromatogramsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			BadChromatogramsXml = BadChromatograms.Serialize();
		}

		private void CorrectionActionsChanged(object sender, EventArgs e)
		{
			ChannelsXml = Channels.Serialize();
		}

		#region variables

		public ChannelsNoiseControl Channels
		{
			get { return _channels; }
			private set
			{
				_channels = value;
				PropertyChanged.Raise(this, "Channels");
			}
		}

		public BadChromatograms BadChromatograms
		{
			get { return _badChromatograms; }
			set
			{
				_badChromatograms = value;
				PropertyChanged.Raise(this, "BadChromatograms");
			}
		}
	
		#endregion

		#region process extras

		public string ChannelsXml
		{
			// Values are keyed by the calling accessor via MethodBase.GetCurrentMethod(); the
			// empty default makes Deserialize return null, and the constructor then creates an
			// empty collection.
			get { return CheckupExtraHelper.GetValue<string>(ProcessExtras, MethodBase.GetCurrentMethod(), "", "", string.Empty); }
			set { CheckupExtraHelper.SetValue<string>(ProcessExtras, MethodBase.GetCurrentMethod(), value); }
		}

		public uint MaxDefectiveChromatogramsCount
		{
			get { return CheckupExtraHelper.GetValue<uint>(ProcessExtras, MethodBase.GetCurrentMethod(), "", "", 3u); }
			set
			{
				// Stored values are kept at 1 or more, with a default of 3; Run compares with >=,
				// so 1 triggers after the first bad chromatogram.
				if (value < 1)
					value = 1;
				CheckupExtraHelper.SetValue<uint>(ProcessExtras, MethodBase.GetCurrentMethod(), value);
				PropertyChanged.Raise(this, "MaxDefectiveChromatogramsCount");
			}
		}

		public uint IntervalEmissionsCount
		{
			get { return CheckupExtraHelper.GetValue<uint>(ProcessExtras, MethodBase.GetCurrentMethod(), "", "", 3u); }
			set
			{
				// Also at least 1, since IsChannelBad divides the interval by this count.
				if (value < 1)
					value = 1;
				CheckupExtraHelper.SetValue<uint>(ProcessExtras, MethodBase.GetCurrentMethod(), value);
				PropertyChanged.Raise(this, "IntervalEmissionsCount");
			}
		}

		public bool StopPlan
		{
			get { return CheckupExtraHelper.GetValue<bool>(ProcessExtras, MethodBase.GetCurrentMethod(), "", "", true); }
			set { CheckupExtraHelper.SetValue<bool>(ProcessExtras, MethodBase.GetCurrentMethod(), value); }
		}

		#endregion

		#region project extras

		public string BadChromatogramsXml
		{
			get { return CheckupExtraHelper.GetValue<string>(_projectExtras, MethodBase.GetCurrentMethod(), "", "", ""); }
			set { CheckupExtraHelper.SetValue<string>(_projectExtras, MethodBase.GetCurrentMethod(), value); }
		}

		#endregion

		public override event PropertyChangedEventHandler PropertyChanged;
	}
}
