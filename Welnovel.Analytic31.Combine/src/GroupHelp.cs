/*
 * Maps localised group names from the resources onto fixed English key strings, returning
 * "Unknowns" for anything else.
 */
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
    static class GroupHelp
    {
        internal const string Paraffins = "Paraffins";
        internal const string Isoparaffins = "Isoparaffins";
        internal const string Aromatics = "Aromatics";
        internal const string Naphthenes = "Naphthenes";

        internal const string Olefins = "Olefins";
        internal const string Ocsigenates = "Ocsigenates";

        /// <summary>
        /// Comparisons are ordinal and case-sensitive, and the first match wins if two resource
        /// texts coincide; a name matching no resource, null included, yields "Unknowns".
        /// </summary>
        internal static string GetGroupName(string group)
        {
            if (String.Equals(group, Properties.Resources.DhaParaffins))
                return Paraffins;
            if (String.Equals(group, Properties.Resources.DhaIsoparaffins))
                return Isoparaffins;
            if (String.Equals(group, Properties.Resources.DhaAromatics))
                return Aromatics;
            if (String.Equals(group, Properties.Resources.DhaNaphtenes))
                return Naphthenes;
            if (String.Equals(group, Properties.Resources.DhaOlefins))
                return Olefins;
            if (String.Equals(group, Properties.Resources.DhaOxygenates))
                return Ocsigenates;
            return "Unknowns";
        }
    }
}
