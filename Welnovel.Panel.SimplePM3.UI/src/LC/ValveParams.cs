/*
 * Turns a valve program, stored as a flat list of doubles that alternate time and position, into
 * an observable list of ValveParam rows, and writes it back in the same shape. When the stored
 * value was enumerable, the collection also hooks each row's PropertyChanged. A change on any row
 * then rewrites the whole list into the Param it was built from, and rows are hooked and unhooked
 * as they are added and removed.
 */
namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;

    using Welnovel.Panel.Common.Helpers;

    using Welnovel.Panel.Common;
    using Welnovel.Panel.SimplePM3.UI.Properties;

    public class ValveParam : NotifyPropertyChanged
    {
        private double _time;

        private string _format;

        private ValvePosition _position;

        public double Time
        {
            get { return this._time; }
            set
            {
                this.SetProperty(ref this._time, value);
            }
        }

        public ValvePosition Position
        {
            get
            {
                return this._position;
            }

            set
            {
                this.SetProperty(ref this._position, value);
            }
        }

        public string Format
        {
            get
            {
                return this._format;
            }

            set
            {
                this.SetProperty(ref this._format, value);
            }
        }
    }

	public sealed class ValveParams : ObservableCollection<ValveParam>
    {
        /// <summary>
        /// The Param given to the constructor, which row edits are written back into. It stays null
        /// when the constructor receives null.
        /// </summary>
        private readonly Param _param;

        public ValveParams(Param param)
        {
            if (param == null)
            {
                return;
            }

            this._param = param;

            this.Format = param.Info.Format;

            if (!(param.Assigned is IEnumerable inputParams))
            {
                return;
            }

            // Only boxed doubles are kept; items of any other type are dropped before the values
            // are paired. For example, [5.0, 1.0, 12.0] gives a row with Time 5 and PositionB,
            // then a row with Time 12 and the default Position.
            double[] values = inputParams.OfType<double>().ToArray();
            for (int i = 0; i < values.Length; i += 2)
            {
                var item = new ValveParam
                               {
                                   Time = values[i],
                                   Format = param.Info.Format
                               };

                // With an odd count, the final row keeps the default Position.
                if (values.Length > i + 1)
                {
                    // Any positive stored value counts as PositionB (inject); zero and negative
                    // values count as PositionA (load).
                    item.Position = values[i + 1] > 0 ? ValvePosition.PositionB : ValvePosition.PositionA;
                }

                // Rows are hooked directly here because the CollectionChanged handler is attached
                // only after the loop.
                item.PropertyChanged += this.ParamPropertyChanged;
                this.Add(item);
            }

            // Attaching this after the loop keeps loaded rows from being hooked twice.
            this.CollectionChanged += this.SelfCollectionChanged;
        }

        public string Format { get; private set; }

        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Rewrites the whole list on any row change, so each edit replaces Assigned with a new
            // List<double>.
            this.ToParam(this._param);
        }

        /// <summary>
        /// Unhooks old items before hooking new ones, so a moved row, which appears in both lists,
        /// ends with exactly one handler.
        /// </summary>
        private void SelfCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
				foreach (var item in e.OldItems.OfType<ValveParam>())
                {
                    item.PropertyChanged -= this.ParamPropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
				foreach (var item in e.NewItems.OfType<ValveParam>())
                {
                    item.PropertyChanged += this.ParamPropertyChanged;
                }
            }
        }

        public void ToParam(Param param)
        {
            var targetValues = new List<double>();
            foreach (ValveParam item in this)
            {
                targetValues.Add(item.Time);
                // The position is stored as its enum number. For example, rows with Time 5 and 12
                // whose positions cast to 1 and 0 give [5, 1, 12, 0].
                targetValues.Add((int)item.Position);
            }

            param.Assigned = targetValues;
        }
    }
}
