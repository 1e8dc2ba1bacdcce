/*
 * Converts a parameter's flat list of integers to and from editable rows. Even positions become
 * thermostat-type rows and odd positions become number rows, and each pair shares a 1-based Index.
 * A template selector picks the row template by row class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{

    public class ThermParams : ObservableCollection<ThermParam>
    {
        public ThermParams(Param param)
        {
            try
            {
                if (param == null)
                    return;

                // A null or non-enumerable value leaves the collection empty.
                var values = param.Assigned as System.Collections.IEnumerable;
                if (values == null)
                    return;

                // Example: [2, 5, 1, 7] gives type 2 and number 5 with Index 1, then type 1 and
                // number 7 with Index 2. A value that fails conversion throws inside ToArray,
                // before any Add, so the empty catch leaves the collection empty.
                var items = values.OfType<object>().Select(Convert.ToInt32).ToArray();
                for (var i = 0; i < items.Length; i++)
                    if (i%2 == 0)
                        Add(new ThermTypeParam{Index = i/2 + 1, Type = (ThermostatType) items[i]});
                    else
                        Add(new ThermNumberParam {Index = i/2 + 1, Number = items[i]});
            }
            catch
            {
            }
        }


        public void ToParam(Param param)
        {
            // Rows are written back in collection order, with types as their integer values; any
            // other ThermParam subclass writes 0.
            var values = this.Select(p => p is ThermNumberParam ? ((ThermNumberParam) p).Number : p is ThermTypeParam ? (int) ((ThermTypeParam) p).Type : 0).ToList();
            param.Assigned = values;
        }

    }

    

    internal class ThermParamTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ThermTypeTemplate { get; set; }
        public DataTemplate ThermNumberTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ThermTypeParam)
                return ThermTypeTemplate;
            if (item is ThermNumberParam)
                return ThermNumberTemplate;
            return null;
        }
    }
}
