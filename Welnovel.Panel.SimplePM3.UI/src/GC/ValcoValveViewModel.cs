/*
 * Models the Valco valve program as rows of switching flag, position and time. These are stored in
 * the parameter's Assigned value as a flat list with three values per row. The constructor first
 * reads the position range from a PosCount parameter of the same device, then parses the flat list
 * into rows. ToParam flattens the rows back in the same order, and AddParam and DeleteParam change
 * the row count. Rows created by this collection share its Positions array as their list of
 * choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    #region Model

    internal class ValcoValveParam : NotifyPropertyChanged
    {
        private double _time;
        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }

        /// <summary>
        /// Default choice list, used until the owning collection assigns its own array.
        /// </summary>
        public int[] Positions { get; internal set; } = new [] { 1, 2, 3, 4, 5, 6, 7, 8 };

        private int _position;
        public int Position
        {
            get { return _position; }
            set { SetProperty(ref _position, value); }
        }

        private string _format;
        public string Format
        {
            get { return _format; }
            set { SetProperty(ref _format, value); }
        }

        private bool _isSwicthing;
        public bool IsSwicthing
        {
            get { return _isSwicthing; }
            set { SetProperty(ref _isSwicthing, value); }
        }
    }

    internal sealed class ValcoValveParams : ObservableCollection<ValcoValveParam>
    {
        /// <summary>
        /// Positions 1 to 8 unless AdjustPositionsCount finds a PosCount parameter.
        /// </summary>
        public int[] Positions { get; private set; } = new[] { 1, 2, 3, 4, 5, 6, 7, 8 };

        private readonly Param _param;
        public ValcoValveParams(Param param)
        {
            // Must run before any rows are created, because each new row takes the Positions array
            // current at that moment.
            AdjustPositionsCount(param);
            CollectionChanged += SelfCollectionChanged;
            _param = param;
            Clear();

            var values = param.Assigned as System.Collections.IEnumerable;
            if (values == null)
                return;

            ValcoValveParam item = null;
            var i = 0;
            // Values are read three at a time: [1, 3, 0.5, 0, 5, 2] gives a switching row at
            // position 3, time 0.5, then a non-switching row at position 5, time 2. An incomplete
            // last group still adds a row, with zero for the missing position or time.
            foreach (var value in values)
            {
                if (i % 3 == 0)
                {
                    item = new ValcoValveParam
                    {
                        Positions = Positions, 
                        IsSwicthing = Convert.ToBoolean(value), 
                        Format = _param.Info.Format
                    };
                    Add(item);
                }
                if (item != null)
                {
                    if (i % 3 == 1)
                        item.Position = Convert.ToInt32(value);
                    if (i % 3 == 2)
                    {
                        item.Time = Convert.ToDouble(value);
                    }
                    ++i;
                }
            }
        }

        private void AdjustPositionsCount(Param param)
        {
            try
            {
                var dev = param.Owner;
                if (dev == null) return;

                // Looks up PosCount by the same device id and number as the edited parameter; any
                // exception in this block is swallowed, leaving the default 1 to 8.
                var countParam = dev.Params[param.Id.DeviceId, param.Id.DeviceNumber, "PosCount"];

                if (countParam == null) return;

                // Example: a measured count of 10 gives positions 1 to 10, and 0 gives an empty
                // array; a negative count throws at the array allocation and is caught, keeping
                // the default.
                var posCount = countParam.GetValue<int>(p => p.Measured);
                Positions = new int[posCount];

                for (int i = 0; i < posCount; i++)
                {
                    Positions[i] = i + 1;
                }
            }
            catch { }
            
        }


        private void SelfCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var newItems = e.NewItems == null ? null : e.NewItems.OfType<ValveParam>();
            var oldItems = e.OldItems == null ? null : e.OldItems.OfType<ValveParam>();

            if(oldItems != null)
                foreach(var item in oldItems)
                    item.PropertyChanged -= ValveParamChanged;

            if (newItems != null)
                foreach (var item in newItems)
                    item.PropertyChanged += ValveParamChanged;
        }

        private void ValveParamChanged(object sender, PropertyChangedEventArgs e)
        {
            ToParam(_param);
        }

        public void AddParam()
        {
            // New rows share the current Positions, take the parameter's display format and start
            // unswitched with position and time 0.
            Add(new ValcoValveParam {Positions = Positions, Format = _param.Info.Format});
        }

        public void DeleteParam()
        {
            if (Count == 0)
                return;
            // Removes the last row; an empty collection is left unchanged.
            RemoveAt(Count - 1);
        }

        public void ToParam(Param param)
        {
            var list = new List<object>();
            foreach (var valveParam in this)
            {
                // Each row adds its flag as 1 or 0, then its position, then its time, the order
                // the constructor reads them in.
                list.Add(valveParam.IsSwicthing ? 1 : 0);
                list.Add(valveParam.Position);
                list.Add(valveParam.Time);
            }
            // A new list is assigned every time, even when the contents are unchanged.
            param.Assigned = list;
        }
    }



    #endregion
}
