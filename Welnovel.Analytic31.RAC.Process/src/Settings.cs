/*
 * Typed accessors over the BaseSettings store for this plugin. Each value is read with a default
 * when unset: retention time 10.0, and empty set and storage names.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.RAC.Process.Properties;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.RAC.Process
{
	public class Settings : BaseSettings
	{
		public double RetentionTime
		{
			set { Set("RetentionTime", value); }
			get { return Get("RetentionTime", 10.0); }
		}

		public string RACName
		{
			set { Set("RACName", value); }
			get { return Get("RACName", string.Empty); }
		}

		public string RACStorage
		{
			set { Set("RACStorage", value); }
			// An empty storage name makes RACData load the built-in sets.
			get { return Get("RACStorage", string.Empty); }
		}
		
		public Settings(string id, PluginData data, Extras settings) : base(id, data, settings)
		{}
	}
}
