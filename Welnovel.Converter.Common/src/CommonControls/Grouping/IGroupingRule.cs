/*
 * A rule tests chromatogram membership and supplies a display template; the derived kind also
 * adjusts a ChromatogramsSelector and can revert it.
 */
using System;
using System.Windows;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
    public interface IGroupingRule
    {
        bool IsInGroup(ChromatogramBase chromatogram);
        DataTemplate Template { get; }
    }

    public interface ISelectorAdjustingGroupingRule : IGroupingRule
    {
        void AdjustSelector(ChromatogramsSelector selector);
        void RevertAdjustments(ChromatogramsSelector selector);
    }
}
