/*
 * Turns a parameter's flat Assigned sequence into assigned/measured row pairs and later flattens
 * them back. The constructor reads the pairs, the editor changes the Items list in place, and
 * ToParam writes the rows back into a parameter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.CalibrCoeff
{
    internal class CalibrCoeffs
    {
        private readonly List<CalibrCoefItem> _items = new List<CalibrCoefItem>();

        public CalibrCoeffs(Param param)
        {
            // When Assigned is not enumerable, no rows are built and Items stays empty.
            var enumerable = param.Assigned as IEnumerable;
            if (enumerable == null) return;
            var values = enumerable.OfType<object>().Select(System.Convert.ToDouble).ToArray();
            for (int i = 0; i < values.Length; i+=2)
            {
                // A trailing unpaired value is dropped. For example, five values give two rows and
                // the fifth is ignored.
                if (i + 1 >= values.Length) break;
                _items.Add(new CalibrCoefItem {Assigned = values[i], Measured = values[i + 1], Format = param.Info.Format});
            }
        }

        public void ToParam(Param param)
        {
            var list = Items.SelectMany(item => new double[] {item.Assigned, item.Measured}).ToList();
            var enumerable = param.Assigned as IEnumerable;
            // Only double elements of the current value are compared. When they match the rows,
            // the parameter is left untouched rather than reassigned.
            if (enumerable != null && list.SequenceEqual(enumerable.OfType<double>()))
                return;
            param.Assigned = list;
        }

        public List<CalibrCoefItem> Items
        {
            get { return _items; }
        }
    }
}
