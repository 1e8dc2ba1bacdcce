/*
 * Connects the RAC check to the plugin host. Run builds Settings and checks the chosen RAC set
 * against the published mass spectrum. If that works, it stores the RACResult under the "RAC" key
 * of the object tables. A null result leaves the tables untouched. Init and Clear add and remove
 * one shared static report template, so the instance that was registered is the one removed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Welnovel.A4MSD.Data;
using Welnovel.Analytic31.RAC.Process.Properties;

using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.RAC.Process
{
	public class Process : IProcessPlugin, IPluginInit
	{
		public const string ID = "Welnovel.Analytic31.RAC.Process";
		public string Id
		{
			get
			{
				return ID;
			}
		}

		public int Order
		{
			get
			{
				return 0;
			}
		}

		public PluginUse Use
		{
			get
			{
				return PluginUse.Script;
			}
		}

		public string Name
		{
			get { return Resources.Process_Name_R_A_C_; }
		}

		public string Icon
		{
			get { return Resources.FormulaPlugin_Icon; }
		}

		public string Group
		{
			get { return Resources.Process_Group_МСД; }
		}

		public string Description
		{
			get { return Resources.Process_Description_Расчёт_относительной_интенсивности_масс_в_масс_спектре_; }
		}
		
		public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
		{
			// MSDData that is not an IMSData arrives here as null, and Calculate then returns
			// null.
			var rac = RACCalculation.Calculate(new Settings(ID, data, settings), data.MSDData as IMSData, log);
			if (rac == null) return;
	
			var obs = data.ObjectTables;
			obs["RAC"] = rac;
		}

		private static readonly ReportTemplate ReportTemplate = new ReportTemplate(Resources.Process_Name_R_A_C_, Resources.Report);
		public void Init(PluginData data, Extras settings)
		{
			data.ReportTemplates.Add(ReportTemplate);
		}

		public void Clear(PluginData data)
		{
			data.ReportTemplates.Remove(ReportTemplate);
		}
	}
}
