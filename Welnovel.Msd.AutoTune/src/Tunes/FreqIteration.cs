/*
 * Pairs one set of frequency settings with a list of frequency items. The list is created once and
 * only its contents change, while the settings object can be swapped.
 */
#region Usings
using System.Collections.Generic;
using System.Xml.Serialization;
using Welnovel.Msd.Communication.Frames;
#endregion

namespace Welnovel.Msd.AutoTune.Tunes
{
    public class FreqIteration
    {
        FreqSettings _settings;

        public FreqSettings Settings {
            get {
                return _settings;
            }

            set {
                // Null is replaced with a fresh default instance, so readers of Settings never
                // need a null check.
                _settings = value ?? new FreqSettings();
            }
        }
        public List<FreqItem> Values {
            get {
                return _values;
            }
        }

        readonly List<FreqItem> _values = new List<FreqItem>();

        internal FreqIteration() {
            Settings = null;
        }
    }
}
