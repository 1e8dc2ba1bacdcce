/*
 * Keeps a list of channel names, joined by NUL characters, in the "ChannelsToFilter" extra and
 * uses it to choose which channels a filter plugin runs on. The static helpers split, append to,
 * remove from and format that joined string. GetFilteredChannels reads the stored value at call
 * time.
 */
using Welnovel.Chromatogram.Filtration.Process.Properties;
using Welnovel.Chromatogram.Model;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.Filtration.Process
{
    /// <summary>
    /// 滤波器设置
    /// </summary>
    public class CommonFiltrationSettings
    {
        public CommonFiltrationSettings(Extras extras)
        {
            ChannelsToFilter = new ExtraWrapper<string>(extras,
                new Extra
                {
                    Key = "ChannelsToFilter",
                    Name = Resources.Extra_CutoffFrequency,
                    Value = ""
                });
        }

        public ExtraWrapper<string> ChannelsToFilter { get; private set; }

        public static string[] GetNames(string channelsToFilter)
        {
            // An empty or NUL-free string comes back as a single element, so callers that pass ""
            // get one empty name.
            return channelsToFilter.Split('\0').ToArray();
        }

        public static string Append(string channelsToFilter, string newName)
        {
            // An empty list takes the new name alone, which avoids a leading NUL separator.
            if (string.IsNullOrEmpty(channelsToFilter))
                return newName;

            var names = GetNames(channelsToFilter).ToList();
            names.Add(newName);

            // Distinct drops repeats, so appending "A" to "A\0B" still gives "A\0B".
            return string.Join("\0", names.Distinct().ToArray());
        }

        public static string Remove(string channelsToFilter, string oldName)
        {
            if (string.IsNullOrEmpty(channelsToFilter))
                return "";

            var names = GetNames(channelsToFilter).ToList();
            // List.Remove drops only the first match, and Distinct then folds any copies left
            // over.
            names.Remove(oldName);

            return string.Join("\0", names.Distinct().ToArray());
        }

        public static string GetUIValue(string channelsToFilter)
        {
            // Turns "A\0B" into "A, B" for display.
            return channelsToFilter.Replace("\0", ", ");
        }

        public IEnumerable<Channel> GetFilteredChannels(IEnumerable<Channel> channels)
        {
            var chanNames = ChannelsToFilter.Value;
            // An empty setting means no selection, so every channel is returned.
            if (string.IsNullOrEmpty(chanNames))
                return channels;

            var names = GetNames(chanNames);
            return channels.Where(a => names.Contains(a.Name));
        }
    }
}
