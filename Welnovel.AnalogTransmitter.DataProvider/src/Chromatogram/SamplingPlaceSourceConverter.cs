/*
 * WPF value converters that turn a project path into lists for bindings. The first lists the
 * project's sampling places, headed by the localized All entry. The other two list the distinct
 * component names of the project's last chromatogram, either overall or for one sampling place.
 * Each converter keeps its results in a static dictionary keyed by the project path, or by path
 * plus place. A list is therefore built once and then shared by every instance and every later
 * call. ConvertBack returns Binding.DoNothing in every case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.CommonPlugins;

namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    class SamplingPlaceSourceConverter : IValueConverter
    {
        /// <summary>
        /// Shared by all instances and never cleared, so places added to a project after its first
        /// lookup do not appear in its list.
        /// </summary>
        private static readonly Dictionary<string, List<string>> PlacesDict = new Dictionary<string, List<string>>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string selfPlace = null;

            // The converter parameter is expected to be an element whose DataContext holds the
            // settings. The SamplingPlace already chosen there is merged into the list, so it
            // remains a choice even when no chromatogram in the project has that place.
            var element = parameter as FrameworkElement;
            if (element != null)
            {
                var d = element.DataContext as ChromatogramDataProviderSettings;
                if (d != null) selfPlace = d.SamplingPlace;
            }

            var projectPath = value as string;
            if (string.IsNullOrEmpty(projectPath)) return null;

            List<string> places;
            if (PlacesDict.TryGetValue(projectPath, out places))
            {
                // The merge changes the cached list itself, so a place added here stays in the
                // list for every later caller with this project path.
                MergeWithSelfPlace(places, selfPlace);
                return places;
            }

            var project = PluginsManager.Instance.GetProjectByPath(projectPath);
            if (project == null) return null;

            // The localized All entry always comes first, empty places are skipped and repeats are
            // removed. For example, chromatograms with places A, empty, A and B give [All, A, B].
            places = new List<string> { Properties.Resources.All };
            places.AddRange(project.ChromatogramsExt
                .Where(ch => !string.IsNullOrEmpty(ch.SamplingPlace))
                .Select(ch => ch.SamplingPlace)
                .Distinct());

            MergeWithSelfPlace(places, selfPlace);
            return PlacesDict[projectPath] = places;
        }

        private void MergeWithSelfPlace(List<string> source, string selfPlace)
        {
            // Adds selfPlace only when it is non-empty, is not the All entry and is not already in
            // the list, so it is never duplicated.
            if (!string.IsNullOrEmpty(selfPlace)
                && !string.Equals(selfPlace, Properties.Resources.All)
                && !source.Contains(selfPlace)) source.Add(selfPlace);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the bound source unchanged.
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Single-value variant that lists the component names of the project's last chromatogram,
    /// whatever its sampling place.
    /// </summary>
    class ComponentsSourceConverter1 : IValueConverter
    {
        private static readonly Dictionary<string, List<string>> ComponentsDict = new Dictionary<string, List<string>>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var projectPath = value as string;
            if (string.IsNullOrEmpty(projectPath)) return null;

            var project = PluginsManager.Instance.GetProjectByPath(projectPath);
            if (project == null) return null;

            var lastChromatogram = project.ChromatogramsExt.LastOrDefault();
            if (lastChromatogram == null) return null;

            List<string> analytes;
            // The cache is checked only after the project has loaded and has at least one
            // chromatogram, so even a cache hit costs a project lookup.
            if (ComponentsDict.TryGetValue(projectPath, out analytes)) return analytes;

            analytes = new List<string>();

            // OfType keeps only ComponentBase items, and Distinct drops repeated names while
            // keeping first-seen order.
            IEnumerable<string> data = lastChromatogram.Components.OfType<ComponentBase>()
                                                       .Select(c => c.Name).Distinct();

            analytes.AddRange(data);

            ComponentsDict[projectPath] = analytes;

            return analytes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Multi-binding variant: values[0] is the project path and values[1] is the sampling place.
    /// </summary>
    class ComponentsSourceConverter : IMultiValueConverter
    {
        private static readonly Dictionary<string, List<string>> ComponentsDict = new Dictionary<string, List<string>>();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than two inputs, Binding.DoNothing leaves the target's current value in
            // place.
            if (values.Length < 2) return Binding.DoNothing;

            var projectPath = values[0] as string;
            if (string.IsNullOrEmpty(projectPath)) return null;

            var samplingPlace = values[1] as string;

            var project = PluginsManager.Instance.GetProjectByPath(projectPath);
            if (project == null) return null;

            List<string> analytes;
            // The key is the path and the place joined with no separator, so "proj" and "A" give
            // "projA". A null place adds nothing to the key.
            if (ComponentsDict.TryGetValue(projectPath + samplingPlace, out analytes)) return analytes;

            analytes = new List<string>();

            // Takes the last chromatogram whose place equals the requested one. When the requested
            // place is the All entry, it takes the last chromatogram overall.
            var lastChromatogram = project.ChromatogramsExt.LastOrDefault(ch =>
                Equals(samplingPlace, Properties.Resources.All) || Equals(samplingPlace, ch.SamplingPlace));

            // A miss returns null without caching it, so the next call searches again.
            if (lastChromatogram == null) return null;

            IEnumerable<string> data = lastChromatogram.Components.OfType<ComponentBase>().Select(c => c.Name).Distinct();


            analytes.AddRange(data);
            return ComponentsDict[projectPath + samplingPlace] = analytes;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] {Binding.DoNothing, Binding.DoNothing};
        }
    }
}
