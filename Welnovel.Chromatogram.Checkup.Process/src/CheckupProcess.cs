/*
 * Runs the checkup as a process plugin. Run picks a baseline chromatogram, which is either the
 * package's own or one read from the file named in the settings. It copies channel Modification
 * values from the package chromatogram onto that baseline, computes noise on it unless limits are
 * not calculated, and passes it with the package data to CheckupCalculation. Init and Clear add
 * and remove one shared report template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process
{
	public class CheckupProcess : IProcessPlugin, IPluginInit, IPluginUserField
	{
		#region PluginManager
		public const string ID = "Rennodex.Chromatogram.Checkup.Process";

		string IPluginMetadata.Id
		{
			get { return ID; }
		}

		Int32 IPluginInfo.Order { get { return -301; } }
		PluginUse IPluginInfo.Use { get { return PluginUse.ALL; } }
		String IPluginInfo.Name { get { return Resources.CheckupPlugin_Name; } }
		String IPluginInfo.Icon { get { return Resources.CheckupPlugin_Icon; } }
		String IPluginInfo.Group { get { return Resources.CheckupPlugin_Group; } }
		String IPluginInfo.Description { get { return Resources.CheckupPlugin_Description; } }

		void IProcessPlugin.Run(PluginData data, Extras extras, ILog log, ParallelOptions parallel)
		{
			// Empties ErrorList.Current before any calculation, so errors from an earlier run do
			// not carry over into this one.
			ErrorList.Current.Clear();
			var settings = new CheckupSettings(extras, data.Package.Chromatogram);
			// Falls back to the package's own chromatogram when the setting is null, empty or
			// names a file that does not exist; otherwise only the main chromatogram, channel
			// properties and samples are read from the file.
			var chromatogramWrapper = new ChromatogramWrapper(
				string.IsNullOrEmpty(settings.BaseLineChromatogram) || !File.Exists(settings.BaseLineChromatogram) ?
				data.Package.Chromatogram :
				ChromatogramPackageSerializer.Deserialize(settings.BaseLineChromatogram, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Samples).Chromatogram);

			MergeChannelsModification(chromatogramWrapper, new ChromatogramWrapper(data.Package.Chromatogram));

			// Noise is needed only for limit calculation. With CalcLimitsMode.NotCalc it is skipped, and
			// any existing noise values are left untouched.
			if (settings.CalcLimitsMode != CalcLimitsMode.NotCalc)
			{
				NoiseCalculation.Run(new ChromatogramWrapper(chromatogramWrapper.Chromatogram), new NoiseSettings(extras, data.Package.Chromatogram), parallel.CancellationToken.ThrowIfCancellationRequested);
			}

			// Cancellation is passed as the token's ThrowIfCancellationRequested method, which
			// throws OperationCanceledException whenever it is called after cancellation was
			// requested.
			CheckupCalculation.Run(data, settings, parallel.CancellationToken.ThrowIfCancellationRequested, chromatogramWrapper.Chromatogram, log);
		}

		/// <summary>
		/// Cross-joins both channel lists and, for each pair with equal Name, copies Modification
		/// from the package channel to the baseline channel; baseline channels without a match keep
		/// theirs. If several package channels share a name, the one enumerated last wins.
		/// </summary>
		private void MergeChannelsModification(ChromatogramWrapper baseLine, ChromatogramWrapper chromatogram)
		{
			var merge = from baseLineChannel in baseLine.Channels
									from chromatogramChannel in chromatogram.Channels
									select new { baseLineChannel, chromatogramChannel };

			foreach (var item in merge.Where(b => b.baseLineChannel.Name == b.chromatogramChannel.Name).Select(b => new { b.baseLineChannel, b.chromatogramChannel }))
			{
				item.baseLineChannel.Modification = item.chromatogramChannel.Modification;
			}
		}

		bool IPluginUserField.IsFieldUsing(string key)
		{
			return CheckupSettings.IsFieldUsing(key);
		}

		#endregion

		static readonly ReportTemplate ReportTemplate = new ReportTemplate(Resources.CheckupPlugin_Name, Resources.Checking);

		void IPluginInit.Init(PluginData data, Extras settings)
		{
			var csettings = new CheckupSettings(settings, data.Package.Chromatogram);

			data.ReportTemplates.Add(ReportTemplate);
		}

		void IPluginInit.Clear(PluginData data)
		{
			data.ReportTemplates.Remove(ReportTemplate);
		}
	}
}
