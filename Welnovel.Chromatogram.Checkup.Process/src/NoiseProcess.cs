/*
 * Runs the noise calculation by itself on the chromatogram of the current package, with noise
 * settings built from the extras and that chromatogram. Unlike CheckupProcess it reads no baseline
 * file, runs without a condition, and its Init and Clear do nothing.
 */
using System;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process
{
	public class NoiseProcess : IProcessPlugin, IPluginInit
	{
		#region PluginManager
		public const string ID = "Rennodex.Chromatogram.Noise.Process";

		string IPluginMetadata.Id
		{
			get { return ID; }
		}

		Int32 IPluginInfo.Order { get { return -300; } }
		/// <summary>
		/// Declared for PluginUse.OPENING, whereas the checkup and sensitivity plugins declare
		/// PluginUse.ALL.
		/// </summary>
		PluginUse IPluginInfo.Use { get { return PluginUse.OPENING; } }
		String IPluginInfo.Name { get { return Resources.NoisePlugin_Name; } }
		String IPluginInfo.Icon { get { return Resources.NoisePlugin_Icon; } }
		String IPluginInfo.Group { get { return Resources.NoisePlugin_Group; } }
		String IPluginInfo.Description { get { return Resources.NoisePlugin_Description; } }

		void IProcessPlugin.Run(PluginData data, Extras extras, ILog log, ParallelOptions parallel)
		{
			NoiseCalculation.Run(new ChromatogramWrapper(data.Package.Chromatogram), new NoiseSettings(extras, data.Package.Chromatogram), parallel.CancellationToken.ThrowIfCancellationRequested);
		}
		void IPluginInit.Init(PluginData data, Extras settings)
		{
		}

		void IPluginInit.Clear(PluginData data)
		{
		}
		#endregion

	}
}
