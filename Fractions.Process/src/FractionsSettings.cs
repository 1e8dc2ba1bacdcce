/*
 * Exposes the fraction-processing options as typed properties over the string-keyed store
 * inherited from BaseSettings. Every getter calls Get<T> with a key and a default, and every
 * setter calls Set with the same key. A property stays consistent only while both accessors use
 * one identical key string. The constructor only forwards its arguments to the base class.
 */
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;

namespace Fractions
{
    public class FractionsSettings : BaseSettings
    {
        public bool IsBaselineLock
        {
            get
            {
                // When no value is stored, the baseline counts as unlocked.
                return Get<bool>("IsBaselineLock", false);
            }
            set
            {
                Set("IsBaselineLock", value);
            }
        }

        public bool IsNeedParaffines
        {
            get
            {
                return Get<bool>("IsNeedParaffines", false);
            }
            set
            {
                Set("IsNeedParaffines", value);
            }
        }

        public string ChannelName
        {
            get
            {
                // The default is an empty string rather than null, so callers get an empty name
                // when no channel has been chosen.
                return Get<string>("ChannelName", string.Empty);
            }
            set
            {
                Set("ChannelName", value);
            }
        }

        public double FractionsBegin
        {
            get
            {
                // With both FractionsBegin and FractionsEnd at their 0 defaults, the configured
                // range has zero width until they are set.
                return Get<double>("FractionsBegin", 0d);
            }
            set
            {
                Set("FractionsBegin", value);
            }
        }
        
        public double FractionsEnd
        {
            get
            {
                return Get<double>("FractionsEnd", 0d);
            }
            set
            {
                Set("FractionsEnd", value);
            }
        }

        public double ProhibitMarkupLeft
        {
            get
            {
                // Each prohibit bound is stored under its own key and defaults to 0 independently
                // of the other bound.
                return Get<double>("ProhibitMarkupLeft", 0d);
            }
            set
            {
                Set("ProhibitMarkupLeft", value);
            }
        }

        public double ProhibitMarkupRight
        {
            get
            {
                return Get<double>("ProhibitMarkupRight", 0d);
            }
            set
            {
                Set("ProhibitMarkupRight", value);
            }
        }

        public double HorizontalBaseLevel
        {
            get
            {
                return Get<double>("HorizontalBaseLevel", 0d);
            }
            set
            {
                Set("HorizontalBaseLevel", value);
            }
        }

        public UnitEnum Unit
        {
            get
            {
                // Units default to TimeMinutes, the first member of UnitEnum.
                return Get<UnitEnum>("Unit", UnitEnum.TimeMinutes);
            }
            set
            {
                Set("Unit", value);
            }

        }
        public FractionsSettings(string id, PluginData data, Extras settings) : base(id, data, settings) { }

    }

    
}
