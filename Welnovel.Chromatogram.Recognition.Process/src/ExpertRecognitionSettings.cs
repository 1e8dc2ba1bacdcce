/*
 * Reads four expert options from an Extras collection, each wrapped with its key, display name and
 * initial value. It also splits the AdjustAreas text once into a list of channel prefixes, which
 * IsAdjustAreas tests against a channel name. The prefix list is fixed at construction, so later
 * changes to AdjustAreasChannels do not reach IsAdjustAreas.
 */
using System;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Recognition.Process
{
    public class ExpertRecognitionSettings
    {
        /// <summary>
        /// Trimmed, nonblank prefixes taken from AdjustAreasChannels. The array is empty when that
        /// text is empty, and IsAdjustAreas then returns false.
        /// </summary>
        private readonly string[] _channels;

        public ExtraWrapper<int> MedianHalfWidth { get; private set; }

        public ExtraWrapper<int> GaussHalfWidth { get; private set; }

        public ExtraWrapper<bool> AdjustRiders { get; private set; }

        public ExtraWrapper<string> AdjustAreasChannels { get; private set; }

        public bool IsAdjustAreas(string channel)
        {
            // Case-insensitive prefix match under the current culture. With the text "FID; TCD",
            // channel "fid1" matches and "ECD" does not.
            return _channels.Any(prefix => channel.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase));
        }

        public ExpertRecognitionSettings(Extras extras)
        {
            MedianHalfWidth = new ExtraWrapper<int>(extras, new Extra
            {
                Key = "MedianHalfWidth",
                Name = Properties.Resources.Extra_MedianHalfWidth,
                Value = 0
            });

            GaussHalfWidth = new ExtraWrapper<int>(extras, new Extra
            {
                Key = "GaussHalfWidth",
                Name = Properties.Resources.Extra_GaussHalfWidth,
                Value = 0
            });

            AdjustRiders = new ExtraWrapper<bool>(extras, new Extra
            {
                Key = "AdjustRiders",
                Name = Properties.Resources.Extra_AdjustRiders,
                Value = false
            });

            AdjustAreasChannels = new ExtraWrapper<string>(extras, new Extra
            {
                Key = "AdjustAreas",
                Name = Properties.Resources.Extra_AdjustAreasChannels,
                Value = string.Empty
            });

            // Separators are CR, LF, semicolon, comma and space, so "A, B\r\nC" gives A, B and C.
            // Empty pieces from adjacent separators are dropped.
            _channels = AdjustAreasChannels.Value.Split(new[] { '\r', '\n', ';', ',', ' ' })
                .Select(s => s.Trim()).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
        }
    }
}
