/*
 * Renames chromatogram channels by replacing a configured text in each channel name with a new
 * text. The constructor registers the process for manual use, Init declares the two string
 * settings with their defaults, and Run reads them back before renaming. Run stops with a warning,
 * leaving names unchanged, when the chromatogram is marked as in a record, or when the provider is
 * a .mthx source and more than one process is present.
 */
namespace ChangeChannelName
{
    using System;
    using System.Linq;

    using Welnovel.Analytic3.SourceProcess;
    using Welnovel.Chromatogram.Model;

    using global::ChangeChannelName.Properties;

    [PluginExport("Rennodex.Chromatogram.ChangeChannelName.Id")]
    public class ChangeChannelName : BaseProcess
    {
        public ChangeChannelName()
            : base(Resources.ProcessName)
        {
            this.Order = -150;

            this.Use = PluginUse.Manual;
            this.Icon = Resources.Plugin_Icon;
            this.Group = Resources.ProcessGroup;
        }

        public void InitSettings(PluginData data, Extras settings)
        {
            this.AddValue<string>(settings, "ChannelNameCurrent", Resources.ChannelNameCurrent, Resources.DefaultDetector + "-1", null);
            this.AddValue<string>(settings, "ChannelNameNew", Resources.ChannelNameNew, Resources.DefaultDetector + "-2", null);

            this.SetDescription(settings, Resources.Description);
        }

        public override void Init(PluginData data, Extras settings)
        {
            this.InitSettings(data, settings);
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            var currentChannelName = this.GetValue<string>(settings, "ChannelNameCurrent", Resources.DefaultDetector + "-1");
            var newChannelName = this.GetValue<string>(settings, "ChannelNameNew", Resources.DefaultDetector + "-1");

            var inRecordKeyValue = data.Package.Chromatogram.Extras["InRecord"];
            // This is no record. Do nothing.
            if (inRecordKeyValue == null)
            {
                return;
            }

            // If inRecord contains "InRecord" and its value is true, write warning message and return.
            if (inRecordKeyValue.Value as bool? ?? true)
            {
                log.Warn(Resources.WarnRenameInRecord, null);

                return;
            }

            // String.Contains is case-sensitive, so a provider ending in ".MTHX" does not match.
            var isInMetodListProcesssging = data.Package.Chromatogram.Provider.Contains(".mthx");
            if (data.Processes.Count() > 1 && isInMetodListProcesssging)
            {
                log.Warn(Resources.WarnRenameInMetodProhibited, null);

                return;
            }

            foreach (Channel channel in data.Package.Chromatogram.Channels)
            {
                // Replace swaps every occurrence of the text, not only whole names: with "UV-1"
                // renamed to "UV-2", a channel "UV-11" becomes "UV-21".
                channel.Name = channel.Name.Replace(currentChannelName, newChannelName);
            }
        }
    }
}
