/*
 * Models an on/off valve program as rows of switching flag and time. These are kept in the
 * parameter's Assigned value as a flat list with two numbers per row. The constructor parses that
 * list into rows and subscribes to each row as it is added. After that, any property change on a
 * row writes the whole collection back through ToParam, which skips the write when the stored
 * values already equal the new list.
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

    internal class ValveParam : NotifyPropertyChanged
    {
        private double _time;
        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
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

    internal sealed class ValveParams : ObservableCollection<ValveParam>
    {
        private readonly Param _param;
        
        public ValveParams(Param param)
        {
            // Subscribed before parsing, so the Add calls below attach ValveParamChanged to every
            // parsed row.
            CollectionChanged += SelfCollectionChanged;
            _param = param;
            Clear();
            var values = param.Assigned as System.Collections.IEnumerable;
            if (values == null)
                return;

            ValveParam item = null;


            // Values pair up as flag then time: [1, 0.5, 0, 2] gives a switching row at 0.5 and a
            // non-switching row at 2; an odd trailing flag is dropped.
            foreach (var value in values)
            {
                if (item == null)
                {
                    item = new ValveParam{IsSwicthing = Convert.ToBoolean(value), Format = _param.Info.Format};
                    continue;
                } 

                item.Time = Convert.ToDouble(value);
                Add(item);
                item = null;
            }
        }

        /// <summary>
        /// Removed rows are unsubscribed and added rows subscribed, so only rows in the collection
        /// trigger writes; a Remove and Insert pair moves the subscription with the row.
        /// </summary>
        private void SelfCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var newItems = e.NewItems == null ? null : e.NewItems.OfType<ValveParam>();
            var oldItems = e.OldItems == null ? null : e.OldItems.OfType<ValveParam>();

            if (oldItems != null)
                foreach (var item in oldItems)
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
            // Added rows start unswitched at time 0; adding a row here only raises
            // CollectionChanged and does not call ToParam.
            Add(new ValveParam { Format = _param.Info.Format });
        }

        public void DeleteParam()
        {
            if (Count == 0)
                return;
            RemoveAt(Count - 1);
        }

        public void ToParam(Param param)
        {
            var list = new List<double>();
            foreach (var valveParam in this)
            {
                list.Add(valveParam.IsSwicthing ? 1 : 0);
                list.Add(valveParam.Time);
            }

            // Example: rows (true, 0.5) and (false, 2) give [1, 0.5, 0, 2]; if Assigned already
            // reads as those doubles in that order, nothing is written.
            var existsValues = param.Assigned == null
                ? null
                : param.GetValues<double>(p => p.Assigned);
            if (existsValues != null && existsValues.SequenceEqual(list))
                return;

            param.Assigned = list;
        }
    }

    #endregion
}
