/*
 * Sets the internal-standard peak's concentration in each integrable channel to standard mass
 * divided by solvent volume. Init registers the three values that Run reads. Run logs and stops
 * early when the standard name is empty or either number is zero.
 */
using System.Linq;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;

namespace CalcISTDConcentration
{
    [PluginExport("Rennodex.Chromatogram.CalcISTDConcentration.Id")]
    public class CalcIstdConcentration : BaseProcess
    {
        public CalcIstdConcentration()
            : base(Properties.Resources.ProcessName)
        {
            Order = -150;
            Use = PluginUse.Advise;
            Icon = Properties.Resources.Plugin_Icon;
            Group = Properties.Resources.ProcessGroup;
        }

        protected override void Run(PluginData data, Extras settings, ILog log, System.Action checkChancel)
        {
            if (string.IsNullOrEmpty(GetValue<string>(settings, "IstdName", default)))
            {
                log.Info(Properties.Resources.IstdNameEmpty);
                return;
            }
            // This zero check guards the division below, which would otherwise produce infinity.
            if (GetValue<double>(settings, "SolventVolume", default) == 0)
            {
                log.Info(Properties.Resources.SolventVolumeZero);
                return;
            }
            if (GetValue<double>(data, "StandardMass", default) == 0)
            {
                log.Info(Properties.Resources.StandardMassZero);
                return;
            }

            foreach (var channel in GetChannels(data))
            {
                if (channel.IsIntegrable == false) continue;
                // Matching is exact and case-sensitive, and only the first peak with that name is
                // updated.
                var peak =
                    channel.Peaks.FirstOrDefault(
                        a => a.Name != null && a.Name == GetValue<string>(settings, "IstdName", default));
                if (peak == null)
                {
                    // A channel without the standard ends the whole run: earlier channels keep
                    // their new values and later ones are left unchanged.
                    log.Error(Properties.Resources.IstdNotFound);
                    return;
                }
                // For example, a mass of 10 and a volume of 4 give 2.5.
                peak.Concentration.Value = GetValue<double>(data, "StandardMass", default) / GetValue<double>(settings, "SolventVolume", default);
                peak.Concentration.Unit = Properties.Resources.ConcUnit;

            }
        }

        public override void Init(PluginData data, Extras settings)
        {
            SetDescription(settings, Properties.Resources.Description);
            AddValue(data, "StandardMass", Properties.Resources.StandardMass, 0.0);
            AddValue(settings, "IstdName", Properties.Resources.IstdName, "");
            AddValue(settings, "SolventVolume", Properties.Resources.SolventVolume, 0.0);
        }
    }
}
