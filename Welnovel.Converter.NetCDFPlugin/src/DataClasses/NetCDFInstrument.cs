/*
 * Exported through MEF as the instrument. Reading hands the parent result back untouched, and no
 * specific id is supplied (it returns null).
 */
using System.ComponentModel.Composition;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    [Export(typeof(IInstrument))]
    public class NetCDFInstrument : InstrumentBase
    {
        protected override object SelfFromNative(object source, object parentResult)
        {
            return parentResult;
        }
        public override string GetSpecificId()
        {
            return null;
        }
    }
}
