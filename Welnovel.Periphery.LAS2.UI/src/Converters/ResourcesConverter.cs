/*
 * Builds a new collection in which each Selectable keeps its SelectValue and takes, as display
 * text, the resource string stored under that value as key; the input collection is not changed.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.Periphery.LAS2.UI.Converters
{
    /// <summary>
    /// Resource converter for selectables
    /// </summary>
    class ResourcesConverter : IValueConverter
    {
        public object Convert(System.Object value, Type targetType, System.Object parameter, System.Globalization.CultureInfo culture)
        {
            var list = value as ObservableCollection<Selectable>;
            // Any other value, including null, yields null rather than an empty list.
            if (list == null)
                return null;

            var resourceList = new ObservableCollection<Selectable>();

            // Change over all selectable list item to the current culture
            foreach (var selectable in list)
            {
                var resource = Properties.Resources.ResourceManager.GetString(selectable.SelectValue);
                // One missing key stops the whole conversion with Binding.DoNothing and drops the
                // items already built, so the target keeps its previous list.
                if (resource == null)
                    return Binding.DoNothing;
                resourceList.Add(new Selectable(selectable.SelectValue, resource));
            }

            return resourceList;
        }

        public System.Object ConvertBack(System.Object value, Type targetType, System.Object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
