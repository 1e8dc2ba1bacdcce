/*
 * Exported through MEF as the passport. Both conversion directions pass their input straight
 * through, its specific part is a NetCDFPassportSpecific, and it adds no extra list items.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    [Export(typeof(IPassport))]
    public class NetCDFPassport : PassportBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            return target;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            return parentResult;
        }

        public override SpecificBase GetPassportSpecificInstance()
        {
            return new NetCDFPassportSpecific();
        }

	    protected override IEnumerable<ListItem> GetAdditionalItems()
	    {
            // Returns null rather than an empty sequence, so callers get null here.
            return null;
        }
    }
}
