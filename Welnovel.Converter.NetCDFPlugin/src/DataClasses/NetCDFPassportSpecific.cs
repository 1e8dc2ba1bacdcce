/*
 * Exported through MEF as the passport's specific part. Conversion passes values through
 * unchanged, and the id it reports is the literal "NetCDF", the same text as NetCDFConsts.ID.
 */
using System.ComponentModel.Composition;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    [Export(typeof(ISpecific))]
    public class NetCDFPassportSpecific : PassportSpecificBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            return target;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            return parentResult;
        }


        protected override string GetId()
        {
	        return "NetCDF";
        }
    }
}
