/*
 * Exported through MEF as the peaks collection. It turns a NetCdfReader parent result into one
 * NetCDFPeakSource per peak index, which NetCDFPeak, created by GetNewElement, reads.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.NetCDFPlugin.Helpers;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    [Export(typeof(IPeaks))]
    public class NetCDFPeaks : PeaksBase
    {
        protected override object SelfFromNative(object source, object parentResult)
        {
            return parentResult;
        }

        protected override ElementBase GetNewElement()
        {
            return new NetCDFPeak();
        }

        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            var result = new List<object>();
            var reader = parentResult as NetCdfReader;
            if(reader == null)
            {
                return result;
            }
            var length = reader.GetDimensionLength("peak_number");
            // A missing peak_number dimension (null length) or a parent that is not a reader gives
            // an empty list. A length of 3 gives indexes 0, 1 and 2.
            for (int i = 0; length != null && i < length; i++)
            {
                result.Add(new NetCDFPeakSource(){Reader = reader, PeakIndex = i});
            }
            return result;
        }
    }
}
