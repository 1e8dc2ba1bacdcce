/*
 * Prepares the checkup edit control and keeps a stored snapshot of checkup settings in step with
 * the current chromatogram. GetControl copies the process extras, each integrable channel's extras
 * and the chromatogram's extras into one collection. It fills null or empty Checkup-group values
 * in that collection from the previous snapshot through Merge and ToFlat. It then makes the
 * collection the new snapshot before building the control.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Converter.Common.CommonControls;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    public class CheckupProcess : IEditPluginSingle
    {
        private const string CHECKUP_SETTINGS_STORED_EXTRA = "CheckupSettings";
        private const string CHANNEL_EXTRAS_PREFIX = "Channel_";
        private const string PROCESS_EXTRA = "Process";
        private const string CHROMATOGRAM_EXTRA = "Chromatogram";

        #region IEditPlugin Members

        object IEditPlugin.GetUserControl(PluginData data, Extras extras)
        {
            return GetControl(data, extras, false);
        }

        public ISingleEdit GetSingleUserControl(PluginData data, Extras extras)
        {
            return GetControl(data, extras, true) as ISingleEdit;
        }

        #endregion

        private object _tempReference;

        [SuppressMessage("Microsoft.Maintainability", "CA1502: AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "... FS")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "... FS")]
        private object GetControl(PluginData data, Extras extras, bool single)
        {
            new CheckupSettings(extras, data.Package.Chromatogram);
            // The keys let later runs match entries: Process, then Channel_ plus the channel name,
            // then Chromatogram.
            var extraCopy = new Extras { new Extra { Key = PROCESS_EXTRA, Value = extras.DeepClone() } };
            foreach (var channel in data.Package.Chromatogram.Channels.Where(ch => ch.IsIntegrable))
            {
                new ChannelWrapper(channel).Init();
                var channelExtra = new Extra { Key = CHANNEL_EXTRAS_PREFIX + channel.Name, Value = channel.Extras.DeepClone() };
                extraCopy.Add(channelExtra);

            }
            extraCopy.Add(new Extra { Key = CHROMATOGRAM_EXTRA, Value = data.Package.Chromatogram.Extras.DeepClone() });
            var stored = PluginHelper.GetExtras(CHECKUP_SETTINGS_STORED_EXTRA);
            // Merge must come before the Clear below, because it fills gaps in extraCopy from the
            // old snapshot and that snapshot is discarded next.
            Merge(stored, extraCopy);
            // The snapshot is emptied and refilled in place, so the Extras object obtained from
            // PluginHelper ends up holding the new entries.
            stored.Clear();
            foreach (var extra in extraCopy)
            {
                stored.Add(extra);
            }
            // The Process built here carries this plugin's Id and the refreshed snapshot, and
            // _tempReference holds on to it.
            _tempReference = new Welnovel.Chromatogram.Model.Process
            {
                Id = ((IPluginMetadata)this).Id,
                Extras = stored
            };
            return CheckupProcessUI.GetControl(data.Package, new CheckupSettings(extras, data.Package.Chromatogram), new NoiseSettings(extras, data.Package.Chromatogram), single);
        }

        /// <summary>
        /// Changes current's Extra objects in place: for every flattened stored key also found in
        /// current, a null or empty-string current value takes the stored one. For example, stored
        /// Gain 5 with current Gain empty gives 5, while current Gain 3 stays 3.
        /// </summary>
        private static void Merge(Extras stored, Extras current)
        {
            var storedDict = new System.Collections.Generic.Dictionary<string, Extra>();
            ToFlat(stored, "", storedDict);
            var currentDict = new System.Collections.Generic.Dictionary<string, Extra>();
            ToFlat(current, "", currentDict);
            foreach (var keyPair in storedDict)
            {
                Extra currentValue;
                if (currentDict.TryGetValue(keyPair.Key, out currentValue))
                {
                    if (currentValue.Value == null)
                    {
                        currentValue.Value = keyPair.Value.Value;
                    }
                    if ((currentValue.Value as string) == string.Empty)
                    {
                        currentValue.Value = keyPair.Value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Records only leaf Extras in the Checkup group. A nested Extras passes its own key as
        /// prefix, not the full path, so leaf Gain under Channel_UV maps to Channel_UVGain; a
        /// repeated key keeps the last leaf.
        /// </summary>
        private static void ToFlat(Extras extras, string prefix, System.Collections.Generic.IDictionary<string, Extra> dict)
        {
            foreach (var extra in extras)
            {
                if (extra.Value is Extras)
                {
                    ToFlat(extra.Value as Extras, extra.Key, dict);
                }
                else
                {
                    if (extra.Group != "Checkup") continue;
                    dict[prefix + extra.Key] = extra;
                }
            }
        }

        #region Implementation of IPluginMetadata

        string IPluginMetadata.Id
        {
            get
            {
                return "Rennodex.Chromatogram.Checkup.Process";
            }
        }

        #endregion
    }
}
