/*
 * Represents a channel's peak collection. GetSources hands over the model channel's peaks, and
 * GetNewElement supplies an Analytic3Peak for each element. The collection's own conversion steps
 * return parentResult unchanged.
 */
using System.Collections.Generic;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3Peaks : PeaksBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            return parentResult;
        }
        protected override object SelfFromNative(object source, object parentResult)
        {
            return parentResult;
        }
        protected override ElementBase GetNewElement()
        {
            return new Analytic3Peak();
        }
        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            var channel = (Chromatogram.Model.Channel) parentResult;
            // parentResult must be a Channel, or the cast throws.
            return channel.Peaks;
        }
    }
}
