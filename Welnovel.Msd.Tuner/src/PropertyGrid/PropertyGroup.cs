/*
 * Models the rows and groups of the property grid. A PropertyItem has a fixed order, name and tag,
 * plus a measured value (kept as formatted text) and a nullable pass flag. PropertyItem<T> adds a
 * typed target value, which can be rewritten by a callback on every set, and a tolerance check
 * against that value. A PropertyGroup owns its items, listens to their PropertyChanged events and
 * keeps IsMeasuredValuesOk as a summary of their flags. Items must be added and removed through
 * the group's methods, so the event subscription and the Group link stay in step.
 */
using Welnovel.Msd.Communication.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Msd.Tuner.PropertyGrid
{
    #region PropertyItem

    public class PropertyItem : NotifyPropertyChanged
    {
        private readonly int _order;
        private readonly string _name;
        private PropertyGroup _group;
        /// <summary>
        /// The property names are constants so that PropertyGroup can switch on them.
        /// </summary>
        internal const string GroupProp = "Group";
        private object _measuredValue;
        internal const string TargetValueProp = "TargetValue";
        private bool? _isMeasuredValueOk;

        internal const string IsMeasuredValueOkProp = "IsMeasuredValueOk";
        private readonly object _tag;

        public int Order { get { return _order; } }
        public string Name { get { return _name; } }

        public PropertyGroup Group
        {
            get { return _group; }
            // While the item belongs to a group, that group reverts any other value set here.
            internal set { SetProperty(ref _group, value, GroupProp); }
        }

        public object MeasuredValue
        {
            get { return _measuredValue; }
            set { SetProperty(ref _measuredValue, value, "MeasuredValue"); }
        }
        public bool? IsMeasuredValueOk
        {
            get { return _isMeasuredValueOk; }
            set { SetProperty(ref _isMeasuredValueOk, value, IsMeasuredValueOkProp); }
        }
        public object Tag { get { return _tag; } }

        /// <summary>
        /// MeasuredValue holds text, not the double: 1.234 with "F2" gives "1.23" in the current
        /// culture.
        /// </summary>
        public void SetMeasuredValue(double value, string format, bool? isMeasuredValueOk = null)
        {
            MeasuredValue = value.ToString(format);
            IsMeasuredValueOk = isMeasuredValueOk;
        }
        /// <summary>
        /// The pass flag is the result of IsInRange against minValue and maxValue.
        /// </summary>
        public void SetMeasuredValue(double value, string format, double minValue, double maxValue) { SetMeasuredValue(value, format, value.IsInRange(minValue, maxValue)); }

        public virtual void Clear()
        {
            MeasuredValue = null;
            IsMeasuredValueOk = null;
        }

        public PropertyItem(int order, string name, object tag = null)
        {
            _order = order;
            _name = name;
            _tag = tag;
        }
    }

    public class PropertyItem<T> : PropertyItem
    {
        /// <summary>
        /// Applied to every value that is set, including the default that Clear assigns.
        /// </summary>
        private readonly Func<T, T> _targetValueChanging;
        private T _targetValue;

        public T TargetValue
        {
            get { return _targetValue; }
            set
            {
                // Runs before SetProperty, so the stored and notified value is the callback's
                // result; a callback returning Math.Max(v, 0) turns -5 into 0.
                if (_targetValueChanging != null) { value = _targetValueChanging(value); }
                SetProperty(ref _targetValue, value, TargetValueProp);
            }
        }

        public void SetMeasuredValue(double value, string format, double tolerance)
        {
            var convertible = TargetValue as IConvertible;
            // Throws for a null TargetValue and for any T that doesn't implement IConvertible.
            if (convertible == null) { throw new InvalidOperationException("TargetValue is not support interface IConvertible"); }

            var target = convertible.ToDouble(System.Globalization.CultureInfo.InvariantCulture);
            MeasuredValue = value.ToString(format);
            // A negative tolerance compares magnitudes. With value -5, target 5 and tolerance
            // -0.1, the difference is 0, so the check passes; with tolerance 0.1 the difference is
            // 10, so it fails.
            if (tolerance < 0)
            {
                value  = Math.Abs(value);
                target = Math.Abs(target);
                tolerance = Math.Abs(tolerance);
            }
            // The test is strict: a difference equal to the tolerance fails, and a tolerance of 0
            // always fails.
            IsMeasuredValueOk = Math.Abs(value - target) < tolerance;
        }
        public override void Clear()
        {
            base.Clear();
            // Command targets are kept, so clearing doesn't leave the button without its command.
            if (TargetValue is PropertyCommand) { return; }
            // Goes through the setter, so the targetValueChanging callback also sees default(T).
            TargetValue = default(T);
        }

        public PropertyItem(int order, string name, object tag = null, Func<T, T> targetValueChanging = null) : base(order, name, tag)
        {
            _targetValueChanging = targetValueChanging;
        }
    }

    #endregion PropertyItem

    #region PropertyGroup

    public class PropertyGroup : NotifyPropertyChanged
    {
        #region Pathes

        private readonly string _name;
        private readonly ObservableCollection<PropertyItem> _items = new ObservableCollection<PropertyItem>();
        private readonly ObservableCollection<PropertyCommand> _commands = new ObservableCollection<PropertyCommand>();
        /// <summary>
        /// Lets callers observe the items, while only the Add and Remove methods change them.
        /// </summary>
        private readonly ReadOnlyObservableCollection<PropertyItem> _roItems;
        private bool? _isMeasuredValuesOk;

        public string Name { get { return _name; } }

        public bool? IsMeasuredValuesOk
        {
            get
            {
                return _isMeasuredValuesOk;
            }
            private set { SetProperty(ref _isMeasuredValuesOk, value, "IsMeasuredValuesOk"); }
        }

        public ReadOnlyObservableCollection<PropertyItem> Items { get { return _roItems; } }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case PropertyItem.IsMeasuredValueOkProp:
                    // Flags null and true give true; null and false give false; all null, or no
                    // items, give null. The summary is recomputed over all items on each change.
                    IsMeasuredValuesOk = Items.Any(item => item.IsMeasuredValueOk != null) ? Items.All(item => item.IsMeasuredValueOk ?? true) : (bool?)null;
                    break;

                // While subscribed, any reassignment of Group is reverted to this group.
                case PropertyItem.GroupProp:
                    var item = sender as PropertyItem;
                    if (item != null)
                    {
                        item.Group = this;
                    }
                    break;
            }
        }

        public void AddPropertyItem(PropertyItem item)
        {
            // Group is set before subscribing, so this assignment isn't seen by the handler.
            item.Group = this;
            _items.Add(item);
            // Removing first stops a repeated add from attaching the handler twice, but _items
            // still gets a second entry.
            item.PropertyChanged -= OnPropertyChanged;
            item.PropertyChanged += OnPropertyChanged;
            // Recomputes the summary so it includes the new item's flag.
            OnPropertyChanged(item, new System.ComponentModel.PropertyChangedEventArgs(PropertyItem.IsMeasuredValueOkProp));
        }
        public void RemovePropertyItem(PropertyItem item)
        {
            // Unsubscribing before Group is cleared keeps the handler from restoring it.
            item.PropertyChanged -= OnPropertyChanged;
            _items.Remove(item);
            item.Group = null;
            // Recomputes the summary without the removed item.
            OnPropertyChanged(item, new System.ComponentModel.PropertyChangedEventArgs(PropertyItem.IsMeasuredValueOkProp));
        }

        public ObservableCollection<PropertyCommand> Commands { get { return _commands; } }

        #endregion Pathes

        public PropertyGroup(string name)
        {
            // The read-only wrapper is built over _items.
            _roItems = new ReadOnlyObservableCollection<PropertyItem>(_items);
            _name = name;
        }
    }

    #endregion PropertyGroup
}
