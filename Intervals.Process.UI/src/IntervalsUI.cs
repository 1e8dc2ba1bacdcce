/*
 * Plugin entry point that builds the intervals editing control. Group intervals are decoded from
 * the stored settings string into an observable collection. Every add, removal or property edit on
 * an interval then re-serializes the whole collection back into the settings as a Base64 string.
 * The collection, the settings and the chromatogram's channels are handed to the new control,
 * which edits the collection directly.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Intervals.Process.UI
{
    public class IntervalsUI : IEditPlugin, IPluginMetadata
    {
        private IntervalsSettings _settings;
        private ObservableCollection<GroupInterval> _groupIntervals;

        public string Id
        {
            get { return "Rennodex.Chromatogram.Intervals.Id"; }
        }

        public object GetUserControl(PluginData data, Extras settings)
        {
            _settings = new IntervalsSettings(Id, data, settings);
            // The handlers below close over these locals, so each control saves into the settings
            // and collection it was created with.
            var controlSettings = _settings;
            var groupIntervals = Intervals.LoadFromString(_settings.GroupIntervals);
            PropertyChangedEventHandler itemChanged = (s, e) => SaveCollection(controlSettings, groupIntervals);
            // New items get the property handler so edits inside a row are saved, not only adds;
            // removals also save here.
            groupIntervals.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (GroupInterval newInterval in e.NewItems)
                    {
                        // Removing before adding keeps each interval subscribed at most once, even
                        // if it is added again.
                        newInterval.PropertyChanged -= itemChanged;
                        newInterval.PropertyChanged += itemChanged;
                    }
                }
                // The save runs after every collection change, including removals and clears, and
                // not only when items are added.
                SaveCollection(controlSettings, groupIntervals);
            };
            // Intervals loaded from the string never pass through CollectionChanged, so they are
            // subscribed here.
            foreach (var groupInterval in groupIntervals)
            {
                groupInterval.PropertyChanged -= itemChanged;
                groupInterval.PropertyChanged += itemChanged;
            }
            _groupIntervals = groupIntervals;
            return new IntervalsUC
                       {
                           GroupIntervals = _groupIntervals,
                           Settings = _settings,
                           Channels = data.Package.Chromatogram.Channels
                       };
        }

        private static void SaveCollection(IntervalsSettings settings, ObservableCollection<GroupInterval> groupIntervals)
        {
            // The whole collection is written again on every change, overwriting the previous
            // stored value.
            settings.GroupIntervals = Serializer.SerializeToBase64String(groupIntervals);
        }

        protected T GetValue<T>(Extras extras, string key, T defValue)
        {
            // A missing key yields defValue. Otherwise the stored value is cast directly to T,
            // which throws InvalidCastException if its type does not match.
            Extra extra = extras[key];
            if (extra == null)
            {
                return defValue;
            }
            return (T)extra.Value;
        }
    }
}
