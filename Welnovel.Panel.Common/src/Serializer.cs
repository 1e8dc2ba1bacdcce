/*
 * Reads and writes two XML shapes under a Devices root. One shape holds parameter descriptions:
 * Device elements with Group markers and Param description attributes. The other holds parameter
 * values: Device elements with Id and Number whose Param elements carry a Value attribute. Lists
 * travel in one attribute, with items joined by ", " and any ", " inside an item escaped as ",_";
 * ToString and ToValues are the matching pair. Both writers share WriteInfo, and the description
 * reader rebuilds RangeInfo, EnumInfo or ProgInfo from the attributes it emits. A failing Param
 * element is logged and skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common
{
    public static class Serializer
    {
        private static readonly IFormatProvider FormatProvider = CultureInfo.InvariantCulture;
        private const string ItemsSeparator = ", ";
        private const string SubstSeparator = ",_";
        /// <summary>
        /// Unknown, empty or null text yields the given default instead of throwing.
        /// </summary>
        private static T ToEnum<T>(string value, T defValue = default(T)) where T : struct
        {
            T result;
            return Enum.TryParse(value, out result) ? result : defValue;
        }
        public static string ToString(IEnumerable items)
        {
            // A string is returned as it is, even though it is enumerable. Other items are
            // converted with the invariant culture, and enums are written as their numbers.
            // Example: items "a, b" and "c" become "a,_b, c". A null item becomes an empty string.
            return items is string ? (string)items : 
                    string.Join(ItemsSeparator, from item in items.Cast<object>()
                                                select Convert.ToString(item is Enum ? (int) item : item, FormatProvider).Replace(ItemsSeparator, SubstSeparator));
        }
        public static object ToValue(string value, Type type)
        {
            // Any non-string type whose text contains the separator is read as a list, so "0, 100"
            // for double gives two doubles.
            if (type != typeof(string) && value != null && value.Contains(ItemsSeparator))
            {
                return ToValues(value, type);
            }
            int val;
            // Lets a bool be stored as a number: "1" reads as true and "0" as false.
            if (type == typeof(bool) && int.TryParse(value, out val))
            {
                return Convert.ChangeType(val, type);
            }
            bool bval;
            // The reverse case: "True" read for an int type gives 1, and "False" gives 0.
            if (type == typeof(int) && bool.TryParse(value, out bval))
            {
                return bval ? 1 : 0;
            }
            // For typeof(object) or typeof(string) the text comes back unchanged. A null value for
            // a value type throws.
            return Convert.ChangeType(value, type, FormatProvider);
        }

        private static List<object> ToValues(string value, Type type)
        {
            // Splitting happens before unescaping, so an escaped ",_" stays inside its item and
            // turns back into ", ".
            return (from item in value.Split(new[] { ItemsSeparator }, StringSplitOptions.None) select ToValue(item.Replace(SubstSeparator, ItemsSeparator), type)).ToList();
        }
        private static T ToValue<T>(string value) where T : struct
        {
            // A missing or empty attribute yields default(T), for example 0 or false, rather than
            // an exception.
            return string.IsNullOrEmpty(value) ? default(T) : (T)Convert.ChangeType(value, typeof(T), FormatProvider);
        }

        /// <summary>
        /// Groups parameters by device id. The first parameter's Device supplies the device
        /// attributes, so it must not be null. The simple form omits comments, formats, frequencies,
        /// colours, flags, factors, integrability and groups.
        /// </summary>
        public static void Serialize(this IEnumerable<ParamInfo> paramInfos, XmlWriter writer, bool isSimple = false)
        {
            // GroupBy keeps first-appearance order, so devices are written in the order their
            // first parameter appears.
            writer.WriteStartElement("Devices");
            foreach (var group in paramInfos.GroupBy(item => item.Id.DeviceId))
            {
                var deviceInfo = group.First().Device;
                writer.WriteStartElement("Device");
                writer.WriteAttributeString("Id", group.Key);
                writer.WriteAttributeString("Name", deviceInfo.Name);
                writer.WriteAttributeString("Category", deviceInfo.Category.ToString());
                if (!isSimple) writer.WriteAttributeString("Comment", deviceInfo.Comment);
                var currentGroup = string.Empty;
                foreach (var paramInfo in @group)
                {
                    // A Group element is an empty marker written whenever the group changes from
                    // the previous param, starting from empty. Params A, A, B, A produce markers
                    // A, B, A, and the reader assigns groups by position. Leading params with no
                    // group get no marker.
                    if (!isSimple && (paramInfo.Group ?? string.Empty) != currentGroup)
                    {
                        currentGroup = paramInfo.Group ?? string.Empty;
                        writer.WriteStartElement("Group");
                        writer.WriteAttributeString("Name", currentGroup);
                        writer.WriteEndElement();
                    }
                    writer.WriteStartElement("Param");
                    WriteInfo(paramInfo, writer, isSimple);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        private static void WriteInfo(ParamInfo paramInfo, XmlWriter writer, bool isSimple)
        {
            writer.WriteAttributeString("Id", paramInfo.Id.ParamId);
            writer.WriteAttributeString("Name", paramInfo.Name);
            writer.WriteAttributeString("Category", paramInfo.Category.ToString());
            // Only the short type name such as "Int32" is written. The reader prefixes "System.",
            // so only types from that namespace come back; a null Type is written as "Object".
            writer.WriteAttributeString("Type", paramInfo.Type == null ? "Object" : paramInfo.Type.Name);
            if (!isSimple) writer.WriteAttributeString("Format", paramInfo.Format);
            if (!isSimple) writer.WriteAttributeString("Freq", paramInfo.Freq.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Masked", paramInfo.Masked.ToString());
            if (!isSimple) writer.WriteAttributeString("Color", paramInfo.Color);
            if (!isSimple) writer.WriteAttributeString("Comment", paramInfo.Comment);
            if (!isSimple)
                writer.WriteAttributeString("Flags", paramInfo.Flags.ToString(CultureInfo.InvariantCulture));
            if (!isSimple)
                writer.WriteAttributeString("Factor",
                    Convert.ToString(paramInfo.Factor, CultureInfo.InvariantCulture));
            if (!isSimple) writer.WriteAttributeString("Integrable", paramInfo.Integrable.ToString());
            var ri = paramInfo as RangeInfo;
            if (ri != null)
            {
                // Writes the bounds as "min, max"; a null bound becomes an empty item.
                writer.WriteAttributeString("Range", ToString(new[] { ri.Minimum, ri.Maximum }));
            }
            var ei = paramInfo as EnumInfo;
            if (ei != null)
            {
                writer.WriteAttributeString("Enum", ToString(ei.Names));
            }
            var pi = paramInfo as ProgInfo;
            if (pi != null)
            {
                // A ProgInfo may also write "Range", which is why the reader builds a RangeInfo
                // only when no Prog attribute is present.
                writer.WriteAttributeString("Prog", ToString(pi.Names));
                if (pi.Range != null) 
                    writer.WriteAttributeString("Range", ToString(new double[]{pi.Range.Minimum, pi.Range.Maximum}));
                if (pi.Range1 != null)
                    writer.WriteAttributeString("Range1", ToString(new double[]{pi.Range1.Minimum, pi.Range1.Maximum}));
                if (pi.Range2 != null)
                    writer.WriteAttributeString("Range2", ToString(new double[]{pi.Range2.Minimum, pi.Range2.Maximum}));
            }
        }
        
        public static void Deserialize(this ParamInfos paramInfos, XmlReader reader)
        {
            // Device, group and order number are reader state that carries from element to
            // element, so each Param belongs to the most recent Device and Group before it.
            string deviceId = null;
            DeviceInfo deviceInfo = null;
            int orderNumber = 0;
            var group = string.Empty;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "Device")
                    {
                        deviceId = reader.GetAttribute("Id");
                        deviceInfo = new DeviceInfo(reader.GetAttribute("Name"), ToEnum(reader.GetAttribute("Category"), DeviceCategory.None), reader.GetAttribute("Comment"));
                        // A new device starts without a group until its first Group marker.
                        group = string.Empty;
                    }
                    if (reader.Name == "Group")
                    {
                        group = reader.GetAttribute("Name");
                    }
                    if (reader.Name == "Param")
                    {
                        try
                        {
                            var paramId = reader.GetAttribute("Id");
                            // Params outside a Device element, or without an id, are skipped and
                            // do not consume an order number.
                            if (string.IsNullOrEmpty(deviceId) || string.IsNullOrEmpty(paramId))
                            {
                                continue;
                            }
                            // A missing Flags, Freq, Integrable, Masked or Factor attribute
                            // becomes 0 or false. DeviceNameQualifier is set by any non-empty
                            // text. OrderNumber counts across all devices, starting at 1.
                            var paramInfo = new ParamInfo(deviceId, paramId, deviceInfo)
                                            {
                                                Name = reader.GetAttribute("Name"),
                                                OriginalName = reader.GetAttribute("Name"),
                                                Category = ToEnum(reader.GetAttribute("Category"), ParamCategory.None),
                                                Type = Type.GetType("System." + reader.GetAttribute("Type")),
                                                Format = reader.GetAttribute("Format"),
                                                Comment = reader.GetAttribute("Comment"),
                                                OriginalComment = reader.GetAttribute("Comment"),
                                                Flags = ToValue<int>(reader.GetAttribute("Flags")),
                                                Freq = ToValue<double>(reader.GetAttribute("Freq")),
                                                Integrable = ToValue<bool>(reader.GetAttribute("Integrable")),
                                                Masked = ToValue<bool>(reader.GetAttribute("Masked")),
                                                Color = reader.GetAttribute("Color"),
                                                Group = group,
                                                DeviceNameQualifier = !string.IsNullOrEmpty(reader.GetAttribute("DeviceNameQualifier")),
                                                OrderNumber = ++orderNumber,
                                                Factor = ToValue<double>(reader.GetAttribute("Factor")),
                                            };

                            string attr;
                            // The bounds are converted to the param's Type; a single value such as
                            // "5" gives Minimum and Maximum both equal to 5. A conversion failure
                            // is logged, and the plain ParamInfo is kept.
                            if ((attr = reader.GetAttribute("Range")) != null && reader.GetAttribute("Prog") == null)
                            {
                                try
                                {
                                    var values = ToValues(attr, paramInfo.Type).ToArray();
                                    paramInfo = new RangeInfo(paramInfo)
                                    {
                                        Minimum = values.FirstOrDefault(),
                                        Maximum = values.LastOrDefault()
                                    };
                                }
                                catch (Exception error)
                                {
                                    EventsLogger.Error("ParamInfoSerializer", error, "{680e8537-4e5e-49a5-99ca-e1da97aa07f9}");
                                }
                            }
                            // Each wrapper copies only the base ParamInfo properties, so when
                            // several of Range, Enum and Prog appear, the last one read decides
                            // the resulting type.
                            if ((attr = reader.GetAttribute("Enum")) != null)
                            {
                                paramInfo = new EnumInfo(paramInfo)
                                {
                                    Names = ToValues(attr, typeof(string)).Cast<string>().ToList()
                                };
                                if ((attr = reader.GetAttribute("Adds")) != null)
                                {
                                    ((EnumInfo)paramInfo).Adds = attr.Split(',').ToArray();
                                }
                            }
                            if ((attr = reader.GetAttribute("Prog")) != null)
                            {
                                paramInfo = new ProgInfo(paramInfo)
                                            {
                                                Names = ToValues(attr, typeof(string)).Cast<string>().ToList()
                                            };
                                SetRange(reader, (ProgInfo)paramInfo, (info, range) =>  info.Range = range, "Range");
                                SetRange(reader, (ProgInfo)paramInfo, (info, range) => info.Range1 = range, "Range1");
                                SetRange(reader, (ProgInfo)paramInfo, (info, range) => info.Range2 = range, "Range2");
                            }
                            try
                            {
                                // Marks every loaded description as non-synthetic before it enters
                                // the collection.
                                paramInfo.IsSyntetic = false; 
                                paramInfos.Add(paramInfo);
                            }
                            catch (Exception error)
                            {
                                // A failing Add is logged with the device and param ids, and that
                                // description is dropped.
                                EventsLogger.Error("ParamInfoSerializer", error,
                                                   String.Format(">>>{0} - {1}<<<", deviceId, paramId) +
                                                   " {B5AAC145-A8DC-4E53-A177-D1AA2E2BEEC4}");
                            }
                        }
                        catch (Exception error)
                        {
                            EventsLogger.Error("ParamInfoSerializer", error, "{8F0CC97A-EDAE-434D-BCE8-2466B88A1513}");
                        }
                    }
                }
            }
        }

        private static void SetRange(XmlReader reader, ProgInfo paramInfo, Action<ProgInfo, Range> setter, string rangeName)
        {
            var attr = reader.GetAttribute(rangeName);
            if (attr != null)
            {
                // The bounds are parsed through the param's Type and then widened to double, so
                // "0, 10" gives a Range from 0 to 10.
                var value = ToValues(attr, paramInfo.Type).ToArray();
                var range = new Range()
                {
                    Minimum = Convert.ToDouble(value.FirstOrDefault()),
                    Maximum = Convert.ToDouble(value.LastOrDefault()),
                };
                setter(paramInfo, range);
            }
        }


        /// <summary>
        /// Writes only params that have an Assigned or Measured value, preferring Assigned. Params
        /// are grouped by device id and device number, so two numbered copies of one device become
        /// separate Device elements. With info set, each Param also carries an Info child in the
        /// simple description form.
        /// </summary>
        public static void Serialize(this IEnumerable<Param> @params, XmlWriter writer, string pluginId, String firmware, bool info = false)
        {
            writer.WriteStartElement("Devices");
            if (!string.IsNullOrEmpty(pluginId)) writer.WriteAttributeString("PluginId", pluginId);
            if (!string.IsNullOrEmpty(firmware)) writer.WriteAttributeString("FirmwareVersion", firmware);

            var values = @params.Where(item => item.Assigned != null || item.Measured != null);
            foreach (var group in values.GroupBy(item => new { Id = item.Id.DeviceId, Number = item.Id.DeviceNumber }))
            {

                writer.WriteStartElement("Device");
                writer.WriteAttributeString("Id", group.Key.Id);
                writer.WriteAttributeString("Number", group.Key.Number.ToString(FormatProvider));
                foreach (var param in group)
                {
                    var value = param.Assigned ?? param.Measured;
                    writer.WriteStartElement("Param");
                    writer.WriteAttributeString("Id", param.Id.ParamId);
                    // A string or list value goes through ToString as a list; any other single
                    // value is wrapped in a one-item array.
                    writer.WriteAttributeString("Value", ToString(value as IEnumerable ?? new[] { value }));
                    //Info
                    if (info)
                    {
                        writer.WriteStartElement("Info");
                        WriteInfo(param.Info, writer, true);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// A param's type comes from its description in paramInfos, then from getInfo, and
        /// otherwise from the Param built here. ProgInfo values are always read as lists, and
        /// values with no Type stay strings.
        /// </summary>
        public static void Deserialize(this Params @params, XmlReader reader, ParamInfos paramInfos, Func<Param, ParamInfo> getInfo = null)
        {
            string deviceId = null;
            var number = 0;
            // The reader must be positioned so that its first Read lands on the Devices element;
            // otherwise PluginId and FirmwareVersion keep their earlier values.
            reader.Read();
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "Devices")
            {
                @params.PluginId = reader.GetAttribute("PluginId");
                @params.FirmwareVersion = reader.GetAttribute("FirmwareVersion");
            }
            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Device")
                        {
                            deviceId = reader.GetAttribute("Id");
                            // A missing Number means device number 0. Text that is not a number
                            // throws, and the outer catch logs it.
                            number = int.Parse(reader.GetAttribute("Number") ?? "0");
                        }
                        if (reader.Name == "Param")
                        {
                            Param param = null;
                            try
                            {
                                var paramId = reader.GetAttribute("Id");
                                // An existing Param for the same device, number and id is reused
                                // unless a description is found below, in which case it is
                                // replaced by a new Param built on that description.
                                param = @params[deviceId, number, paramId] ?? new Param(deviceId, number, paramId, paramInfos, null);
                                var info = paramInfos[deviceId, paramId] ?? (getInfo == null ? null : getInfo(param));
                                if (info != null)
                                {
                                    param = new Param(deviceId, number, paramId, info, null);
                                }
                                var strValue = reader.GetAttribute("Value");
                                if (param.Info is ProgInfo)
                                {
                                    // An empty or missing Value for a ProgInfo gives null instead
                                    // of an empty list.
                                    param.Assigned = string.IsNullOrEmpty(strValue) ? null : ToValues(strValue, param.Info.Type ?? typeof(object));
                                }
                                else
                                {
                                    try
                                    {
                                        param.Assigned = ToValue(strValue, param.Info.Type ?? typeof(object));                                     
                                    }
                                    catch (Exception e)
                                    {
                                        throw e;
                                    } 
                                }
                                @params.Add(param);
                            }
                            catch (Exception error)
                            {
                                // The log entry names the device, number and param; an error
                                // before a Param exists is not logged.
                                if (param != null) EventsLogger.Error("ParamsSerializer", error, String.Format("Error deserializing {0}{1}-{2}", param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId) + "{3F84A529-BC44-45B0-AE0B-43E7086343A7}");
                            }
                        }
                    }
                }
                catch (Exception error)
                {
                    EventsLogger.Error("ParamsSerializer", error, "{C62D2B9D-94DF-419A-BE8D-C9791584C1FC}");
                }
            }
        }

    }
}
