/*
 * Keeps a flat, observable list of all grouping rules from the plugins GroupingPluginManager
 * supplies, sorted by ascending plugin Order. The constructor hands each plugin the chromatograms
 * and subscribes to its Rules, so a change in any plugin's rules rebuilds the whole list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
    public class GroupingProcessor : ObservableCollection<IGroupingRule>
    {
        private readonly IEnumerable<IGroupPlugin> _plugins;

        public GroupingProcessor(ObservableCollection<ChromatogramBase> chromatograms)
        {
            _plugins = new GroupingPluginManager().Plugins.OrderBy(p => p.Order);
            foreach (var plugin in _plugins)
            {
                plugin.Init(chromatograms);
                plugin.Rules.CollectionChanged += PluginRulesCollectionChanged;
            }

            Fill();
        }

        private void PluginRulesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Fill();
        }

        private void Fill()
        {
            // Clearing first keeps rules from appearing twice each time a plugin's rule list
            // changes and the list is refilled.
            Clear();
            foreach (var rule in _plugins.SelectMany(p => p.Rules))
            {
                Add(rule);
            }
        }

    }
}
