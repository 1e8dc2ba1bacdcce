/*
 * Maps a detector param's flat Assigned list to rows of time and two integer values, three numbers
 * per row, and writes all rows back whenever a row is added, removed or changed. A second param
 * decides whether the third stored number is B or a copy of A.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    /// One row: a time and two integer values A and B.
    /// </summary>
    public class UvdParam : NotifyPropertyChanged
    {
        private double _time;

        private int _a;

        private int _b;

        public double Time
        {
            get { return _time; }
            set
            {
                SetProperty(ref _time, value);
            }
        }

        public int A
        {
            get { return _a; }
            set
            {
                SetProperty(ref _a, value);
            }
        }

        public int B
        {
            get { return _b; }
            set
            {
                SetProperty(ref _b, value);
            }
        }
    }

    /// <summary>
    ///     Коллекция временных и соответствующих им параметров УФД
    /// </summary>
    public class UvdParams : ObservableCollection<UvdParam>
    {
        private readonly Param _param;

        /// <summary>
        /// Optional; when null or not true, B is not stored.
        /// </summary>
        private readonly Param _twoWaveParam;


        private void SelfCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ToParam(_param);
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems.OfType<UvdParam>())
                {
                    item.PropertyChanged += ItemChanged;
                }
            }
            if (e.OldItems == null)
            {
                return;
            }
            foreach (var item in e.OldItems.OfType<UvdParam>())
            {
                item.PropertyChanged -= ItemChanged;
            }
        }

        private void ItemChanged(object sender, PropertyChangedEventArgs e)
        {
            ToParam(_param);
        }

        public UvdParams(Param param, Param twoWaveParam)
        {
            _param = param;
            _twoWaveParam = twoWaveParam;
            if (param == null)
            {
                return;
            }
            var assigned = param.Assigned as System.Collections.IEnumerable;
            if (assigned != null)
            {
                var prog = assigned.OfType<object>().Select(System.Convert.ToDouble).ToArray();
                // Integer division drops a trailing incomplete row. Example: 7 values give 2 rows
                // and the last value is ignored.
                var steps = prog.Length / 3;
                for (var i = 0; i < steps; i++)
                {
                    var part = new double[3];
                    Array.Copy(prog, i * 3, part, 0, 3);
                    var item = new UvdParam
                    {
                        Time = part[0],
                        A = Convert.ToInt32(part[1]),
                        B = Convert.ToInt32(part[2])
                    };
                    Add(item);
                }
            }
            foreach (var item in this)
            {
                item.PropertyChanged += ItemChanged;
            }
            // Attached only after loading so the Add calls above do not write to the param.
            CollectionChanged += SelfCollectionChanged;
        }


        public void ToParam(Param param)
        {
            if (param == null)
            {
                return;
            }
            var newassigned = new System.Collections.Generic.List<double>();
            foreach (var item in Items)
            {
                newassigned.Add(item.Time);
                newassigned.Add(item.A);
                // When the two-wave param is absent or reads false, A is stored twice. Example:
                // A=254, B=280 in single-wave mode stores (t, 254, 254), so reloading gives B=254.
                newassigned.Add(_twoWaveParam != null && ParamValueHelper.GetValue<bool>(_twoWaveParam, p => p.Assigned) ? item.B : item.A);
            }
            param.Assigned = newassigned;
        }
    }
}
