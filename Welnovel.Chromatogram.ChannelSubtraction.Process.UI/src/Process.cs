/*
 * Builds the editing panel for a channel subtraction step. It takes the minuend chromatogram's
 * file name and channel names from the plugin data, resolves a project path and passes these, with
 * the settings, to the view. A shared update closure loads the subtrahend chromatogram from the
 * path in the settings. It then publishes that chromatogram's channel names to the view and
 * refills the settings' ReperPoints from the selected minuend and subtrahend channels. The closure
 * runs once right away and again whenever the minuend channel, subtrahend channel or subtrahend
 * path setting changes.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Chromatogram.ChannelSubtraction.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.ChannelSubtraction.Process")]
    public class Process : IEditPlugin, IPluginMetadata
    {
        string IPluginMetadata.Id
        {
            get { return "Rennodex.Chromatogram.ChannelSubtraction.Process"; }
        }

        object IEditPlugin.GetUserControl(PluginData data, Extras extras)
        {
            var settings = new ChannelSubtractionSettings(extras);
            // Null when the minuend chromatogram's extras hold no "FileName" entry.
            var minuendChromatogramPath = data.Package.Chromatogram.Extras.Value<string>("FileName", null);
            // Without a minuend file name, the subtrahend path is used as the basis for the
            // project path.
            var projectPath = ProjectManager.AdjustToProjectsPath(minuendChromatogramPath ?? settings.SubtrahendChromatogramPath.Value);

            var ui = new ProcessUserInterface
            {
                Settings = settings,
                ProjectPath = projectPath,
                MinuendChromatogramPath = minuendChromatogramPath,
                MinuendChannelNames = data.Package.Chromatogram.Channels.Select(channel => channel.Name).ToArray()
            };

            Action update = () =>
            {
                // Any exception, such as an unreadable subtrahend file or a channel lookup
                // failure, is swallowed. If loading fails, the view keeps its previous subtrahend
                // channel names.
                try
                {
                    var chromatogram = ChromatogramPackageSerializer.Deserialize(settings.SubtrahendChromatogramPath.Value,ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Peaks);
                    ui.SubtrahendChannelNames = chromatogram.Chromatogram.Channels.Select(channel => channel.Name).ToArray();
                    // Cleared before refilling so points from an earlier channel pair do not
                    // remain; a failure after this line leaves the list empty or partly filled.
                    settings.ReperPoints.Clear();
                    var channel1 = Subtraction.GetChannel(data.Package.Chromatogram.Channels, settings.MinuendChannelName.Value);
                    var channel2 = Subtraction.GetChannel(chromatogram.Chromatogram.Channels, settings.SubtrahendChannelName.Value);
                    foreach (var reperPoint in Subtraction.GetReperPoints(channel1, channel2))
                    {
                        settings.ReperPoints.Add(reperPoint);
                    }
                }
                catch
                { }
            };

            // Runs once so the view opens with the subtrahend channels and points already filled
            // in.
            update();

            settings.MinuendChannelName.PropertyChanged += (sender, args) =>
            {
                update();
                // The difference name is defaulted only while it is empty. For example, minuend
                // "UV" gives "UV [1]", and later minuend changes keep that name.
                if (String.IsNullOrEmpty(settings.DifferenceChannelName.Value))
                {
                    if (!String.IsNullOrEmpty(settings.MinuendChannelName.Value))
                    {
                        settings.DifferenceChannelName.Value = settings.MinuendChannelName.Value + " [1]";
                    }
                }
            };

            settings.SubtrahendChannelName.PropertyChanged += (sender, args) => update();
            settings.SubtrahendChromatogramPath.PropertyChanged += (sender, args) => update();

            return ui;
        }
    }
}
