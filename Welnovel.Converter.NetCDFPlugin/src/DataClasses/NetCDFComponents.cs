/*
 * Exported through MEF as the components collection. It passes the parent result through unchanged
 * and returns an empty source list, so no NetCDFComponent elements get sources from here.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    [Export(typeof(IComponents))]
    public class NetCDFComponents : ComponentsBase
    {
        protected override object SelfFromNative(object source, object parentResult)
        {
            return parentResult;
        }

        protected override ElementBase GetNewElement()
        {
            return new NetCDFComponent();
        }

        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            return new List<object>();
        }
    }
}
