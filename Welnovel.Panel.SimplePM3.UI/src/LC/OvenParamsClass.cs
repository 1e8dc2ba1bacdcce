/*
 * Holds oven program rows and keeps them mirrored in a Param whose Assigned value is a flat
 * sequence of numbers, four per row: time, temperature, valve 1, valve 2. The constructor unpacks
 * that sequence into OvenParam rows. It then subscribes to each row's PropertyChanged and to its
 * own CollectionChanged, so any later edit, add or remove repacks all rows into the same Param
 * through ToParam.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.SimplePM3.UI.Properties;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    public class OvenParam : NotifyPropertyChanged
    {
        private double _time;
        private double _temperature;
        private int _valve1;
        private int _valve2;

        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value, () => Time); }
        }

        public double Temperature
        {
            get { return _temperature; }
            set { SetProperty(ref _temperature, value, () => Temperature); }
        }

        public int Valve1
        {
            get { return _valve1; }
            set { SetProperty(ref _valve1, value, () => Valve1); }
        }

        public int Valve2
        {
            get { return _valve2; }
            set { SetProperty(ref _valve2, value, () => Valve2); }
        }
    }

    public class OvenParams : ObservableCollection<OvenParam>
    {
        private readonly Param _param;
        public OvenParams(Param param)
        {
            _param = param;

            if (param == null) return;

            var items = param.Assigned as System.Collections.IEnumerable;

            if (items != null)
            {
                var values = items.OfType<object>().Select(System.Convert.ToDouble).ToArray();

                // Integer division drops an incomplete tail: 10 values give 2 rows, and the last 2
                // values are ignored.
                var samples = values.Length/4;

                for (var i = 0; i < samples; i++)
                {
                    var parts = new double[4];
                    System.Array.Copy(values, i*4, parts, 0, 4);

                    // Convert.ToInt32 rounds valve numbers to the nearest integer, with halves
                    // going to the even one, so 2.5 becomes 2.
                    var g = new OvenParam {Time = parts[0], Temperature = parts[1], Valve1 = System.Convert.ToInt32(parts[2]), Valve2 = System.Convert.ToInt32(parts[3])};
                    Add(g);
                }
            }

            foreach (var g in this)
            {
                g.PropertyChanged += ItemChanged;
            }

            // Attached after the loading loop, so building the rows from the Param does not write
            // back into it.
            CollectionChanged += SelfCollectionChanged;

        }

        private void SelfCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ToParam(_param);

            // Rows just added get the ItemChanged handler so their later edits are written back;
            // removed rows lose it below.
            if (e.NewItems != null)
            {
                foreach (var i in e.NewItems.OfType<OvenParam>())
                {
                    i.PropertyChanged += ItemChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (var i in e.OldItems.OfType<OvenParam>())
                {
                    i.PropertyChanged -= ItemChanged;
                }
            }

        }

        private void ItemChanged(object sender, PropertyChangedEventArgs e)
        {
            ToParam(_param);
        }

        public void ToParam(Param param)
        {
            // When the collection was built with a null Param this does nothing, so edits stay
            // only in memory.
            if (param == null) return;

            var values = new System.Collections.Generic.List<double>();

            foreach (var g in Items)
            {
                values.Add(g.Time);
                values.Add(g.Temperature);
                // When CalnorenOvenValvesProgramming is off, both valve slots are written as 0
                // while the rows keep their values; each row still takes four slots.
                values.Add(Settings.Default.CalnorenOvenValvesProgramming ? g.Valve1: 0);
                values.Add(Settings.Default.CalnorenOvenValvesProgramming ? g.Valve2 : 0);
            }

            param.Assigned = values;
        }
    }
}
