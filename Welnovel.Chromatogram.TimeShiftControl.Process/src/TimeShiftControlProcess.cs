/*
 * For every permanent peak on an integrable channel that has points and a retention time, compares
 * the gap between that retention time and the time of the peak's top point with a limit. The limit
 * is stored in the peak's own Doubles, at the index chosen in the settings. Peaks over their limit
 * are collected, and if there are any, one StopPlanner command listing their names is queued on
 * the plugin data.
 */
namespace Welnovel.Chromatogram.TimeShiftControl.Process
{
    using Welnovel.Analytic3.ProcessCommand;
    using Welnovel.Chromatogram.Model;
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Properties;

    public class TimeShiftControlProcess : IProcessPlugin
    {
        public const string Id = "Rennodex.Chromatogram.TimeShiftControl.Process";

        string IPluginMetadata.Id => Id;

        public int Order { get; }

        public PluginUse Use => PluginUse.Refinement;

        public string Name => Resources.TimeShiftControlProcess_Name_Контроль_смещения_времени;

        public string Icon => Resources.Plugin_Icon;

        public string Group => Resources.TimeShiftControlProcess_Group_Разноe;

        public string Description => Resources.TimeShiftControlProcess_Description_Останавливает_планировщик_при_достижении_веришины_пика_критических_значений;

        public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            var s = new TimeShiftControlProcessSettings(Id, data, settings);
            var channels = data.Package.Chromatogram.Channels;
            var number = s.SelectedNumber;
            var allNotApproached =  new System.Collections.Generic.List<Peak>();
            foreach (var channel in channels.Where((a) => a.IsIntegrable))
            {
                foreach (var peak in channel.Peaks.Where((a) => a.IsPermanent && a.Points != null && a.Retention.Time.Value != null))
                {
                    var limit = peak.Doubles[number];
                    // A zero or negative limit turns the check off for that peak.
                    if(limit <=0) continue;
                    // The comparison is strict: retention 5.0 with top 5.3 and limit 0.2 gives a
                    // gap of 0.3 and is flagged, but a gap equal to the limit is not.
                    if(Math.Abs((double)peak.Retention.Time.Value - peak.Points.Top.Time) > limit) allNotApproached.Add(peak);
                }
            }
            
            if (allNotApproached.Any())
            {
                var sb = new StringBuilder();
                sb.Append(Resources.TimeShiftControlProcess_Run_Превышен_предел_расхождения__);
                foreach (var peak in allNotApproached)
                {
                    sb.Append(peak.Name);
                    sb.Append(", ");
                }
                // Dropping the last two characters removes the trailing ", ". The list is not
                // empty here, so at least one separator was appended.
                Analytic3ProcessCommand.AddCommand(data,"StopPlanner", sb.ToString(0,sb.Length-2));
            }
        }
    }
}
