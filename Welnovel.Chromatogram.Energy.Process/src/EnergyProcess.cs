/*
 * Connects the export to the host as a process plugin. The explicit interface members report a
 * fixed id, the process role and resource texts for name, icon, group and description. Init opens
 * the static configuration and writes dates and operators through an EnergySettings built over the
 * settings bag it is given. Run builds a new EnergySettings over its own bag and passes the work
 * to Energy.Run. Init must run before PpmUnits or PercentVolumeUnits is read.
 */
using System;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Model;
using System.Windows.Forms;
using System.IO;
using Welnovel.Chromatogram.Energy.Process.Helpers;
using System.Configuration;
using Welnovel.Chromatogram.Energy.Process.Properties;


namespace Welnovel.Chromatogram.Energy.Process
{
    public class EnergyProcess : IProcessPlugin, IPluginInfo, IPluginMetadata, IPluginInit
    {
        public const string Id = "Rennodex.Chromatogram.Energy.Process";

        string IPluginMetadata.Id { get { return Id; } }
        /// <summary>
        /// Getter-only with no initializer or assignment, so Order is always 0.
        /// </summary>
        int IPluginInfo.Order { get; }
        PluginUse IPluginInfo.Use { get { return PluginUse.Process; } }
        string IPluginInfo.Name { get { return Properties.Resources.EnergyProcess_Name_Экспорт_в_Энергетик; } }
        string IPluginInfo.Icon { get { return Properties.Resources.Energy_Icon; } }
        string IPluginInfo.Group { get { return Properties.Resources.EnergyProcess_Group_Экспорт; } }
        string IPluginInfo.Description { get { return Properties.Resources.EnergyProcess_Description_Добавление_анализа_в_Taldavel_Энергетик; } }

        private static Configuration _config;

        public static String PpmUnits { get { return _config.AppSettings.Settings["PpmUnits"].Value; } }
        public static String PercentVolumeUnits { get { return _config.AppSettings.Settings["PercentVolumeUnits"].Value; } }

        public void Init(PluginData data, Extras settings)
        {
            _config = ConfigurationManager.OpenExeConfiguration( Registr.GetRegistrValue(@"\Welnovel\Energetic3", "Path"));

            var energysettings = new EnergySettings(settings) { AnalyseDate = data.Package.Chromatogram.AnalyseDate };

            var dateTimeSamplingDate = data.Package.Chromatogram.Sample.SamplingDate;
            string s1 = dateTimeSamplingDate.ToString("dd.MM.yyyy H:mm:ss");

            // The date is compared as text in a fixed format. On a match, the analysis date is
            // used as the sampling date; otherwise the sample's own date is kept.
            if (s1.Equals("30.12.1899 0:00:00"))
            {
                energysettings.SamplingDate = data.Package.Chromatogram.AnalyseDate;
            }
            else
            {
                energysettings.SamplingDate = data.Package.Chromatogram.Sample.SamplingDate;
            }
            
            energysettings.SamplingOperator = data.Package.Chromatogram.User;
            energysettings.OperatorAnalysis = data.Package.Chromatogram.User;
        }

        public void Clear(PluginData data)
        {
        }

        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            parallel.CancellationToken.ThrowIfCancellationRequested();
            // The check before this line stops a cancelled run before settings are built. The
            // method group lets Energy.Run poll for cancellation while it works.
            Energy.Run(data, new EnergySettings(settings), log, parallel.CancellationToken.ThrowIfCancellationRequested);
        }
    }
}
