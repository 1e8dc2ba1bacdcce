/*
 * Hooks the standard-volume conversion into the host's plugin pipeline. Init returns early when
 * the settings are already flagged as initialized. Otherwise it sets a default atmospheric
 * pressure when none is stored and ambient pressure does not come from the detector, then sets the
 * flag. Run rebuilds the settings from the same extras and chromatogram and overwrites the sample
 * volume with the converted value.
 */
using System;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.StdVolume.Process.Properties;

namespace Welnovel.Chromatogram.StdVolume.Process
{
	[PluginExport(ID)]
	public class StdVolumeProcess : IProcessPlugin, IPluginInit, IPluginUserField
	{
		public const string ID = "Rennodex.Chromatogram.StdVolume.Process";

		string IPluginMetadata.Id
		{
			get { return ID; }
		}

		int IPluginInfo.Order
		{
			get { return -110; }
		}

		PluginUse IPluginInfo.Use
		{
			get { return PluginUse.Module; }
		}

		string IPluginInfo.Name
		{
			get { return Resources.Plugin_Name; }
		}

		string IPluginInfo.Icon
		{
			get { return Resources.Plugin_Icon; }
		}

		string IPluginInfo.Group
		{
			get { return Resources.Plugin_Group; }
		}

		string IPluginInfo.Description
		{
			get { return Resources.Plugin_Description; }
		}

		void IPluginInit.Init(PluginData data, Extras extras)
		{
			var settings = new StdVolumeSettings(extras, data.Package.Chromatogram);

			if (settings.IsAnyTimeInitialized)
				return;
			
			// A pressure of exactly zero counts as unset; any nonzero value the user entered is
			// kept.
			if (Math.Abs(settings.AtmospherePressure) < double.Epsilon && !settings.AmbientPressureFromDetector)
				settings.AtmospherePressure = StdVolumeSettings.NormalPressureKpa;

			settings.IsAnyTimeInitialized = true;
		}

		void IPluginInit.Clear(PluginData data)
		{
			
		}

		void IProcessPlugin.Run(PluginData data, Extras extras, ILog log, ParallelOptions parallel)
		{
			var settings = new StdVolumeSettings(extras, data.Package.Chromatogram) { IsAnyTimeInitialized = true };
			// Calculation scales the volume by absolute over standard pressure and by standard
			// over sensor temperature in kelvin, and it returns the volume unchanged when that
			// denominator is near zero.
			data.Package.Chromatogram.Sample.Volume = Calculation.CalcStdVolume(settings);
		}

		bool IPluginUserField.IsFieldUsing(string key)
		{
			return false;
		}
	}
}
