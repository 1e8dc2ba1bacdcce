/*
 * A grouping plugin whose rule list holds one ChromatogramsRule for the collection it was last
 * given.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
	internal class DateGroupPlugin : IGroupPlugin
	{
		private readonly ObservableCollection< IGroupingRule > _rules = new ObservableCollection< IGroupingRule >();
		private const int Order = 1;
		#region IGroupPlugin Members

		int IGroupPlugin.Order
		{
			get { return Order; }
		}

		public void Init(ObservableCollection< ChromatogramBase > chromatograms)
		{
			if (chromatograms == null)
				return;

			// Old rules are disposed first so they stop listening to the previous collection; a
			// null collection leaves the current rules in place.
			foreach (var r in Rules.OfType< ChromatogramsRule >())
				r.Dispose();

			Rules.Clear();

			Rules.Add(new ChromatogramsRule(chromatograms));
		}

		#endregion

		public ObservableCollection< IGroupingRule > Rules
		{
			get { return _rules; }
		}
	}
}
