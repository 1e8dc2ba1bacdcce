/*
 * Contributes one fixed MethodRule to grouping at order 10; Init does nothing with the
 * chromatograms because the rule reads each chromatogram's IsMethod flag when asked.
 */
using System.Collections.ObjectModel;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
    internal class Method : IGroupPlugin
    {
        private const int Order = 10;
        /// <summary>
        /// Implemented explicitly because the private constant already uses the name Order in this
        /// class.
        /// </summary>
        int IGroupPlugin.Order
        {
            get { return (int) Order; }
        }

        public void Init(ObservableCollection<ChromatogramBase> chromatograms){}

        public ObservableCollection<IGroupingRule> Rules
        {
            get { return _rules; }
        }
        private readonly ObservableCollection<IGroupingRule> _rules = new ObservableCollection<IGroupingRule>
                                                                       {new MethodRule()};
    }
}
