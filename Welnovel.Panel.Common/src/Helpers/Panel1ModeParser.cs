/*
 * Imports a mode file in the PM3State layout into Params, walking elements in document order. An
 * element with a VisualName attribute sets the current device, an IndN element sets the device
 * number, and any other element names a parameter under them. A following Config or Regime element
 * assigns its Value1, Value2 attributes to that last parameter. A failure inside one element is
 * logged and parsing moves on to the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
    public static class Panel1ModeParser
    {
        public static void Parse(this Params @params, XmlReader reader, ParamInfos paramInfos, Func<Param, ParamInfo> getInfo = null)
        {
            try
            {
                EventsLogger.Info("Panel1ModeParser", "Пытаюсь загрузить режим сохранённый Панелью 1.4");
                var deviceName = "";
                var deviceNumber = -1;
                Param param = null;
                var exist = false;
                while (reader.Read())
                {
                    try
                    {
                        if (reader.NodeType != XmlNodeType.Element) continue;
                        if (string.Equals(reader.Name, "PM3State", StringComparison.InvariantCultureIgnoreCase))
                        {
                            exist = true;
                            continue;
                        }
                        // Any element before PM3State means another format, and parsing stops
                        // without changing anything.
                        if (!exist)
                        {
                            return;
                        }
                        if (string.Equals(reader.Name, "version", StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }
                        if (reader.GetAttribute("VisualName") != null)
                        {
                            deviceName = reader.Name;
                            continue;
                        }
                        if (reader.Name.StartsWith("Ind"))
                        {
                            // Ind3 gives 3; a non-numeric suffix throws, is logged, and leaves the
                            // previous number in place.
                            deviceNumber = Convert.ToInt32(reader.Name.Replace("Ind", ""));
                            continue;
                        }
                        if (reader.Name == "Config" || reader.Name == "Regime")
                        {
                            // Without a current parameter, a Config or Regime element falls
                            // through and is itself treated as a parameter name.
                            if (param != null)
                            {
                                var value = GetValues(reader);
                                if (param.Info is ProgInfo)
                                {
                                    // ProgInfo parameters always get a list, or null when the
                                    // element has no Value attributes.
                                    param.Assigned = string.IsNullOrEmpty(value) 
                                        ? null 
                                        : ToValues(value, param.Info.Type ?? typeof (object));
                                }
                                else
                                {
                                    // Booleans are true only for the text "1".
                                    param.Assigned = param.Info.Type == typeof(bool) 
                                        ? value == "1" 
                                            : ToValue(value, param.Info.Type ?? typeof(object));
                                }
                                continue;
                            }
                        }
                        var paramName = reader.Name;
                        param = @params[deviceName, deviceNumber, paramName] 
                            ?? new Param(deviceName, deviceNumber, paramName, paramInfos);
                        var info = paramInfos[deviceName, paramName] ?? (getInfo == null ? null : getInfo(param));
                        if (info != null)
                        {
                            // When info is found, a new Param built with it is used in place of
                            // the looked-up one.
                            param = new Param(deviceName, deviceNumber, paramName, info);
                        }
                        // Parameters seen before a device name and a number of at least 1 are not
                        // added, but they stay current for a following Config.
                        if (string.IsNullOrEmpty(deviceName) || deviceNumber < 1) continue;
                        @params.Add(param);
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error("Panel1ModeParser", ex, "{BBF1D11A-3EC4-48CC-AA5E-CDF5AD6F34DF}");
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error("Panel1ModeParser", ex, "{20DC1019-A9A3-4087-A144-95957EE4D71B}");
            }
        }

        private static string GetValues(XmlReader reader)
        {
            var index = 1;
            string value;
            var values = new List<string>();
            while ((value = reader.GetAttribute("Value" + index)) != null)
            {
                // Commas become dots so decimal text parses in invariant culture; Value1="1,5" and
                // Value2="2" give "1.5, 2".
                values.Add(value.Replace(",", "."));
                index++;
            }
            return string.Join(ItemsSeparator, values);
        }

        private static object ToValue(string value, Type type)
        {
            // A string type keeps the joined text whole; other types split it into a list.
            if (type != typeof (string) && value !=null && value.Contains(ItemsSeparator))
            {
                return ToValues(value, type);
            }
            // A failed conversion throws and is caught per element in Parse.
            return Convert.ChangeType(value, type, FormatProvider);
        }

        private static IList<object> ToValues(string value, Type type)
        {
            return value.Split(new[] { ItemsSeparator }, StringSplitOptions.None)
                .Select(item => ToValue(item.Replace(SubstSeparator, ItemsSeparator), type))
                .ToList();
        }

        private static readonly IFormatProvider FormatProvider = CultureInfo.InvariantCulture;
        private const string ItemsSeparator = ", ";
        private const string SubstSeparator = ",_";
    }
}
