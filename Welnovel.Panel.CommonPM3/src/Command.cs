using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welnovel.Panel.CommonPM3
{
    /// <summary>
    /// One PM3 command: a parameter (Param) of a device (Device) with its data.
    /// </summary>
    public class Command
    {
        public Command()
        {
            Device = new Device();
            Param = new Param();
            Data = new Data();
        }

        public Device Device { get; set; }

        public Param Param { get; set; }

        public Data Data { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2} {3}={4}", Device.Id, Device.Number, Param.Id, Param.Type, Data);
        }
    }

    /// <summary>Device of a command: its id ("C", "H", "N", "MSD"...) and number, counted from 1.</summary>
    public class Device
    {
        public string Id { get; set; }

        public int Number { get; set; }

        /// <summary>Port of the instrument a periphery device is plugged into.</summary>
        public int PortNumber { get; set; }

        /// <summary>Kind of a periphery device (Pm3As01...).</summary>
        public Welnovel.Panel.Common.DeviceType Type { get; set; }
    }

    /// <summary>Parameter of a command: its id and the kind of value carried.</summary>
    public class Param
    {
        public string Id { get; set; }

        public ParamType Type { get; set; }
    }

    /// <summary>
    /// Data of a command. Item is the first of Items; setting Item to a list or an array (other than
    /// byte[], which is one binary item) stores its elements.
    /// </summary>
    public class Data
    {
        public Data()
        {
            Items = new List<object>();
        }

        public DataType Type { get; set; }

        public List<object> Items { get; private set; }

        public object Item
        {
            get { return Items.Count > 0 ? Items[0] : null; }
            set { SetValue(value); }
        }

        private void SetValue(object value)
        {
            Items.Clear();
            Type = DataType.Empty;
            if (value == null) return;
            if (value is string || value is byte[] || !(value is IEnumerable))
            {
                Items.Add(Normalize(value));
                Type = TypeOf(Items[0]);
                return;
            }
            Items.AddRange(((IEnumerable)value).Cast<object>().Select(Normalize));
            var first = Items.FirstOrDefault();
            Type = first is string ? DataType.StringArray : first is int || first is bool ? DataType.IntArray : DataType.DoubleArray;
        }

        private static object Normalize(object value)
        {
            if (value is string || value is byte[] || value is bool || value is int || value is double) return value;
            if (value is float || value is decimal) return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (value is Enum) return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (value is IConvertible convertible && convertible.GetTypeCode() >= TypeCode.SByte && convertible.GetTypeCode() <= TypeCode.UInt64)
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static DataType TypeOf(object item)
        {
            if (item is bool) return DataType.Logic;
            if (item is int) return DataType.Int;
            if (item is double) return DataType.Double;
            if (item is byte[]) return DataType.Binary;
            return DataType.String;
        }

        public override string ToString()
        {
            return string.Join(";", Items.Select(i => i is byte[] bytes ? BitConverter.ToString(bytes) : Convert.ToString(i, CultureInfo.InvariantCulture)));
        }
    }
}
