/*
 * Observable list of valve times read from Param.Assigned and kept in step with it. After loading,
 * adding, removing or editing any entry rewrites the source Param's Assigned with the current
 * times. Each entry's PropertyChanged is tracked, so edits to Time are caught as well as list
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC;
using Welnovel.Panel.SimplePM3.UI.Properties;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    public sealed class SimpleValveParams : ObservableCollection<SimpleValveParam>
    {
        private readonly Param _param;

        public string Format { get; private set; }

        public SimpleValveParams(Param param)
        {
            // With no Param the list stays empty, Format stays null and nothing is written back.
            if (param == null)
                return;
            _param = param;
            Format = param.Info.Format;
            var source = param.Assigned as IEnumerable;
            if (source == null)
                return;
            // Only boxed doubles are kept; elements of other types, ints included, are skipped.
            var assigned = source.OfType<double>().ToArray();
            foreach (double time in assigned)
            {
                var valveParam = new SimpleValveParam
                {
                    Time = time,
                    Format = param.Info.Format
                };
                valveParam.PropertyChanged += ParamPropertyChanged;
                Add(valveParam);
            }
            // Hooked only after the initial Adds, so loading does not write Assigned back; an
            // early return above leaves it unhooked.
            CollectionChanged += SelfCollectionChanged;
        }

        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ToParam(_param);
        }

        /// <summary>
        /// Moves the item listener from removed entries to added ones before writing, so dropped
        /// entries no longer trigger writes.
        /// </summary>
        private void SelfCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var param in e.OldItems.OfType<SimpleValveParam>())
                {
                    param.PropertyChanged -= ParamPropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (var param in e.NewItems.OfType<SimpleValveParam>())
                {
                    param.PropertyChanged += ParamPropertyChanged;
                }
            }
            ToParam(_param);
        }

        /// <summary>
        /// Builds a new List&lt;double&gt; of times in list order and assigns it, replacing
        /// whatever Assigned held; param must not be null.
        /// </summary>
        public void ToParam(Param param)
        {
            var assigned = this.Select(tp => tp.Time).ToList();
            param.Assigned = assigned;
        }
    }
}
