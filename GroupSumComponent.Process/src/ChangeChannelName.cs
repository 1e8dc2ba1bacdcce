/*
 * For each integrable channel, adds one summary peak per named peak group, holding the group's
 * summed area, its summed or fixed concentration, and its combined uncertainty. Init registers the
 * three settings that Run later reads by the same keys. Run can also zero the area and calculated
 * concentration of member peaks so they no longer count on their own.
 */
using Welnovel.Analytic3.SourceProcess;
using GroupSumComponent.Properties;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Chromatogram.Model;

namespace GroupSumComponent
{
   [PluginExport("Rennodex.Chromatogram.GroupSumComponent.Id")]
   public class ChangeChannelName : BaseProcess, IPluginInfo, IPluginMetadata, IPluginInitSettings
    {
        public ChangeChannelName()
            : base(Resources.ProcessName)
        {
            this.Order = -170;
            this.Use = PluginUse.Serial;

            this.Icon = Resources.Plugin_Icon;
            this.Group = Resources.ProcessGroup;
        }
        /// <summary>
        /// Peaks with a null or empty group are left out. An existing peak whose name equals the
        /// group name is reused as the summary peak; otherwise a new one is added to the channel.
        /// </summary>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {

            double concentration = GetValue<double>(settings, "SumComponentConcentration", 0D);
            bool isAllComponents = GetValue<bool>(settings, "ResetAllComponents", false);

            string components = GetValue<string>(settings, "ResetComponents", string.Empty);
            var channels = data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable);
            foreach (Channel c in channels)
            {
                var group = (from ps in c.Peaks
                             where !String.IsNullOrEmpty(ps.Group)
                             group ps by ps.Group);
                // GroupBy builds all its groups when this loop first asks for one, so summary
                // peaks added to the channel inside the loop are not grouped themselves.
                foreach (var peaks in group)
                {
                    string groupName = peaks.Key;
                    var rp = c.Peaks.FirstOrDefault(p => p.Name == groupName);
                    if (rp == null)
                    {
                        rp = new Peak
                        {
                            Name = groupName,
                            Points = new PeakPoints(),
                            Concentration = new PeakConcentration
                            {
                                Value = concentration
                            }
                        };
                        c.Peaks.Add(rp);
                    }
                    // Deltas add in quadrature: member deltas 3 and 4 give sqrt(9 + 16) = 5.
                    double area = 0, conc = 0, delta = 0;
                    foreach (var p in peaks)
                    {
                        area += p.Calculation.Area;
                        conc += p.Concentration.Value;
                        delta += Math.Pow(p.Concentration.Delta, 2);

                        // The name must appear in the setting text as a whole entry, not bordered
                        // by letters or digits, so a peak named "A" does not match "AB".
                        if (isAllComponents || Regex.IsMatch(components,
                                @"(?<![\p{L}\p{N}])" + Regex.Escape(p.Name) + @"(?![\p{L}\p{N}])"))
                        {
                            // The member's values were already added to the sums above, so zeroing
                            // them here leaves the summary totals intact.
                            p.Calculation.Concentration.Value = 0;
                            p.Calculation.Area = 0;
                        }

                    }
                    rp.Calculation.Area = area;
                    // A positive setting replaces the sum: with members at 1.5 and 2.5, a setting
                    // of 0 gives 4.0, while a setting of 10 gives 10.
                    rp.Concentration.Value = concentration > 0 ? concentration : conc;
                    rp.Concentration.Delta = Math.Sqrt(delta);

                }
            }
        }


        public void InitSettings(PluginData data, Extras settings)
        {
            this.SetDescription(settings, Resources.Description);
            this.AddValue(settings, "SumComponentConcentration", Resources.GroupComponentConcentration, 0D);
            this.AddValue(settings, "ResetAllComponents", Resources.ResetAllComponents, false);
            this.AddValue(settings, "ResetComponents", Resources.ResetComponents, string.Empty);
        }

        /// <summary>
        /// The defaults registered here match the fallbacks Run passes to GetValue, so a missing
        /// setting acts the same as an unset one.
        /// </summary>
        public override void Init(PluginData data, Extras settings)
        {
            this.InitSettings(data, settings);
        }
    }
}
