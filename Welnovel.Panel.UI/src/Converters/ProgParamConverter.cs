/*
 * Turns a Param whose Info is a ProgInfo into a ProgParams collection, one ProgParam per assigned
 * value. ProgParams converts each value to double, then RefreshParams gives every item a name from
 * the info's Names list, cycling through it, plus the info's Type and Format. RefreshParams runs
 * again on every collection change, so items added later are named as well. The conversion is
 * one-way; ConvertBack throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.UI.Converters
{
    public class ProgParam : NotifyPropertyChanged
    {
        private string _name;
        private double _value;
        private Type _type;
        private string _format;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public Type Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        public string Format
        {
            get { return _format; }
            set { SetProperty(ref _format, value); }
        }
    }

    public sealed class ProgParams : ObservableCollection<ProgParam>
    {
        private readonly ProgInfo _info;

        public ProgParams(object[] values, ProgInfo info)
        {
            _info = info;

            foreach (var value in values)
            {
                // Values are converted with the invariant culture, so a string "1.5" reads as one
                // and a half; a value that cannot convert throws here.
                Add(new ProgParam() { Value = Convert.ToDouble(value, CultureInfo.InvariantCulture) });
            }

            // The handler is attached only after the loop, so the initial Adds do not each trigger
            // a refresh; one pass names them all.
            RefreshParams();
            CollectionChanged += OnSelfCollectionChanged;
        }

        public ProgInfo Info
        {
            get { return _info; }
        }

        private void OnSelfCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RefreshParams();
        }

        private void RefreshParams()
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Names are reused by index modulo their count: with 3 names and 5 values, items 3
                // and 4 get names 0 and 1. Names must not be empty.
                this[i].Name = _info.Names[i % _info.Names.Count];
                // Every item shares the same Type and Format, read from the info as a ParamInfo.
                this[i].Type = ((ParamInfo)_info).Type;
                this[i].Format = ((ParamInfo)_info).Format;
            }
        }
    }

    public class ProgParamConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = value as Param;
            if (param == null)
                return Binding.DoNothing;
            // Params without a ProgInfo leave the bound target unchanged.
            var info = param.Info as ProgInfo;
            if (info == null)
                return Binding.DoNothing;
            // A new collection is built on each conversion from the Assigned elements, so edits to
            // it do not reach the Param.
            return new ProgParams(((System.Collections.IEnumerable)param.Assigned).Cast<object>().ToArray(), info);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
