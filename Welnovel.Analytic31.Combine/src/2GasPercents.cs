/*
 * Holds group percentages per integer Group and turns them into report rows. Each GasPercent maps
 * group names to values, reading 0 for an absent name; GasPercents keeps these, sums them into a
 * total and flattens them into GasPercentItem rows ordered by Group and then by GasGroup enum
 * order, with all not-identified rows appended last. GroupsComparer gives a fixed rank-based order
 * for group names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class GasPercentItem
    {
        public int CGroup { get; set; }
        public string CGroupStr { get; set; }
        public string Group { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// Orders group names by a fixed rank rather than alphabetically, e.g. Compare("Olefins",
    /// "Benzene") compares 4 with 6 and returns -1.
    /// </summary>
    public class GroupsComparer : IComparer<string>
    {
        int GetIndex(string groupName)
        {
            if (groupName == "Paraffins")
                return 0;
            if (groupName == "Isoparaffins")
                return 1;
            if (groupName == "Aromatics")
                return 2;
            if (groupName == "Naphtenes")
                return 3;
            if (groupName == "Olefins")
                return 4;
            if (groupName == "Oxygenates")
                return 5;
            // The not-identified text and "*" rank after every other name, "*" last; every
            // unlisted name shares rank 6, so two such names compare as equal.
            if (groupName == Properties.Resources.DhaNotIdentified)
                return int.MaxValue - 1;
            if (groupName == "*")
                return int.MaxValue;
            return 6;
        }

        public int Compare(string x, string y)
        {
            var ix = GetIndex(x);
            var iy = GetIndex(y);
            return ix.CompareTo(iy);
        }
    }

    /// <summary>
    /// Values by group name for one integer Group; the indexer reads 0 for an absent name and
    /// writes by adding or overwriting, so each name appears at most once.
    /// </summary>
    public class GasPercent
    {
        public IEnumerable<KeyValuePair<string, double>> Groups
        {
            get { return _groups; }
        }

        readonly Dictionary<string, double> _groups = new Dictionary<string, double>();

        public int Group { get; set; }
        public string GroupStr { get; set; }

        /// <summary>
        /// Sum of every stored value, 0 when nothing has been set.
        /// </summary>
        public double Total
        {
            get { return _groups.Values.Sum(); }
        }

        public double this[string group]
        {
            get
            {
                double value;
                return _groups.TryGetValue(group, out value) ? value : 0.0;
            }
            set { _groups[@group] = value; }
        }
    }



    public class GasPercents
    {
        public List<GasPercent> Items
        {
            get { return _items; }
        }


        /// <summary>
        /// Builds a fresh total on each read from the group names of the first item only, summing
        /// each name across all items, where items lacking it add 0 through the indexer. Group and
        /// GroupStr of the total stay at their defaults; with no items the total is empty.
        /// </summary>
        public GasPercent Total
        {
            get
            {
                var total = new GasPercent();
                if (Items.Count == 0)
                    return total;
                foreach (var group in Items[0].Groups.Select(gr => gr.Key))
                {
                    string tmpGroup = group;
                    total[group] = Items.Sum(i => i[tmpGroup]);
                }
                return total;
            }
        }

        readonly List<GasPercent> _items = new List<GasPercent>();

        /// <summary>
        /// Builds a new list on each read in two passes, so every not-identified row comes after
        /// all other rows rather than next to its own Group.
        /// </summary>
        public IEnumerable<GasPercentItem> ReportItems
        {
            get
            {
                var list = new List<GasPercentItem>();
                foreach (var groupInfo in Items.OrderBy(i => i.Group))
                {
                    // Enum values come in underlying-value order; GrUnknowns is skipped here and
                    // handled by the second pass.
                    foreach (var groupedGroup in Enum.GetValues(typeof(GasGroup)).OfType<GasGroup>().Where(g => g != GasGroup.GrUnknowns))
                    {
                        // Names matching no GasGroup text are all reported under their own names;
                        // for every other enum value only the first matching name is taken, and
                        // when none matches FirstOrDefault yields an empty pair whose Value is 0.
                        foreach (var gr in groupedGroup == GasGroup.GrNotDeclared
                            ? groupInfo.Groups.Where(g => g.Key.ToGasGroup() == groupedGroup)
                            : new[] { groupInfo.Groups.FirstOrDefault(g => g.Key.ToGasGroup() == groupedGroup) })
                        {
                            // Declared groups are labelled with the enum's converted text, not the
                            // stored key, so a missing group still gives a row with value 0
                            // whenever that text isn't empty.
                            var groupTmp = groupedGroup == GasGroup.GrNotDeclared ? gr.Key : groupedGroup.ToGasGroupStr();
                            if (!string.IsNullOrEmpty(groupTmp))
                                list.Add(new GasPercentItem { CGroupStr = groupInfo.GroupStr, CGroup = groupInfo.Group, Group = groupTmp, Value = gr.Value });
                        }
                    }
                }
                // One not-identified row per item, value 0 when the item has none, in the same
                // Group order as the first pass.
                foreach (var groupInfo in Items.OrderBy(i => i.Group))
                {
                    var groupedGroup = GasGroup.GrUnknowns;
                    { // Not identified
                        var gr = groupInfo.Groups.FirstOrDefault(g => g.Key.ToGasGroup() == groupedGroup);
                        list.Add(new GasPercentItem { CGroupStr = groupInfo.GroupStr, CGroup = groupInfo.Group, Group = groupedGroup.ToGasGroupStr(), Value = gr.Value });
                    }
                }
                return list;
            }
        }
    }
}
