/*
 * A rule source: GroupingProcessor calls Init with the chromatograms, sorts plugins by Order and
 * watches Rules.
 */
using System.Collections.ObjectModel;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
    public interface IGroupPlugin
    {
        int Order{get;}
        ObservableCollection<IGroupingRule> Rules { get; }
        void Init(ObservableCollection<ChromatogramBase> chromatograms);
    }
}
