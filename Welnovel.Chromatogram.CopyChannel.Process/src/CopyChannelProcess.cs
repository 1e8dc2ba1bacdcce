namespace Welnovel.Chromatogram.CopyChannel.Process
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;

	using Welnovel.Chromatogram.Manager;
	using Welnovel.Chromatogram.Model;

	/// <summary>
	///     The copy channel process plugin.
	/// </summary>
	public class CopyChannelProcess : IProcessPlugin
	{
		/// <summary>
		///     The plugin id.
		/// </summary>
		public const string Id = "Rennodex.Chromatogram.CopyChannel.Process";

		#region Implementation of IPluginMetadata

		/// <summary>
		///     Gets the plugin id.
		/// </summary>
		string IPluginMetadata.Id => Id;

		#endregion

		/// <summary>
		///     Gets the plugin execution order.
		/// </summary>
		public int Order { get; }

		/// <summary>
		///     Gets the plugin use case.
		/// </summary>
		public PluginUse Use => PluginUse.Chromatograms;

		/// <summary>
		///     Gets the plugin name.
		/// </summary>
		public string Name => Properties.Resources.CopyChannelProcess_Name_Копировальщик_каналов;

		/// <summary>
		///     Gets the plugin icon.
		/// </summary>
		public string Icon => Properties.Resources.Plugin_Icon;

		/// <summary>
		///     Gets the plugin group.
		/// </summary>
		public string Group => Properties.Resources.CopyChannelProcess_Group_Разное;

		/// <summary>
		///     Gets the plugin description.
		/// </summary>
		public string Description => Properties.Resources.CopyChannelProcess_Description_Копирует_канал_из_выбранной_хроматограммы_в_текущую;

		/// <summary>
		///     Runs the plugin.
		/// </summary>
		/// <param name="data">
		///     The data.
		/// </param>
		/// <param name="settings">
		///     The settings.
		/// </param>
		/// <param name="log">
		///     The log.
		/// </param>
		/// <param name="parallel">
		///     The parallel.
		/// </param>
		public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
		{
			var settings1 = new CopyChannelProcessSettings(Id, data, settings);
			var channelList = settings1.ChannelList;
			var files = settings1.SelectedChromatograms;
			// Both selections must be non-empty; otherwise the run logs why and changes nothing.
			if (!files.Any())
			{
				log.Info(Properties.Resources.CopyChannelProcess_Run_Не_выбрана_хроматограмма);
				return;
			}

			if (!channelList.Any())
			{
				log.Info(Properties.Resources.CopyChannelProcess_Run_Нет_выделенных_каналов);
				return;
			}

			foreach (var file in files)
			{
				var chromatogramPackage = ChromatogramPackageSerializer.Deserialize(
					file,
					ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Samples | ChromatogramPackageDepth.Peaks);
				// A file that cannot be loaded is logged and skipped, and the remaining files are
				// still processed.
				if (chromatogramPackage == null)
				{
					log.Error(string.Format(Properties.Resources.CopyChannelProcess_Run_Не_могу_загрузить__0_, file));
					continue;
				}

				var srcChannels = chromatogramPackage.Chromatogram.Channels;
				var number = chromatogramPackage.Chromatogram.Number;
				var destChannels = data.Package.Chromatogram.Channels;
				foreach (var channel in srcChannels)
				{
					// The match uses the original source name, before renaming, so the user's
					// selection refers to names as they appear in the source files.
					if (!channelList.Contains(channel.Name))
					{
						continue;
					}

					// The new name carries the source chromatogram number, so same-named channels
					// from different sources do not overwrite each other; the example for number 3
					// and channel UV is "#3 (UV)".
					channel.Name = $"#{number} ({channel.Name})";
					channel.IsPermanent = false;
					// Peaks and markers from the source are dropped, so the copy arrives in the
					// open chromatogram as a bare signal.
					channel.Peaks.Clear();
					channel.Markers.Clear();
					// Any existing channel with the new name is replaced. The matches are copied
					// with ToList first, because removing from destChannels while enumerating it
					// would fail.
					foreach (var destChannel in destChannels.Where(a => a.Name == channel.Name).ToList())
					{
						destChannels.Remove(destChannel);
					}

					destChannels.Add(channel);
				}
			}
		}
	}
}
