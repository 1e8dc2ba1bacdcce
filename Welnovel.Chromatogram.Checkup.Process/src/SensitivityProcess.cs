/*
 * Runs the sensitivity calculation for the current package and registers a shared report template
 * while the plugin is initialized. Run passes SensitivityCalculation the raw extras, settings
 * built from those extras and the package chromatogram, the whole ParallelOptions rather than only
 * its token, and the log.
 */
using System;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process
{
	public class SensitivityProcess : IProcessPlugin, IPluginInit
	{
		#region PluginManager
		public const string ID = "Rennodex.Chromatogram.Sensitivity.Process";

		string IPluginMetadata.Id
		{
			get { return ID; }
		}

		Int32 IPluginInfo.Order { get { return -300; } }
		PluginUse IPluginInfo.Use { get { return PluginUse.ALL; } }
		String IPluginInfo.Name { get { return Resources.SensitivityProcess_Name; } }
		String IPluginInfo.Icon { get { return Resources.SensitivityPlugin_Icon; } }
		String IPluginInfo.Group { get { return Resources.SensitivityProcess_Group; } }
		String IPluginInfo.Description { get { return Resources.SensitivityProcess_Description; } }

		void IProcessPlugin.Run(PluginData data, Extras extras, ILog log, ParallelOptions parallel)
		{
			SensitivityCalculation.Run(data, extras, new SensitivitySettings(extras, data.Package.Chromatogram), parallel, log);
		}
		#endregion

		/// <summary>
		/// One static instance is shared by all SensitivityProcess objects, so Clear removes the
		/// same reference that Init added.
		/// </summary>
		static readonly ReportTemplate ReportTemplate = new ReportTemplate(Resources.SensitivityProcess_Name, Resources.Sensitivity);

		void IPluginInit.Init(PluginData data, Extras settings)
		{
			data.ReportTemplates.Add(ReportTemplate);
		}

		void IPluginInit.Clear(PluginData data)
		{
			data.ReportTemplates.Remove(ReportTemplate);
		}
	}
}
