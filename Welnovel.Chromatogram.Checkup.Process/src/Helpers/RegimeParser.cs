/*
 * Extracts gas regulator pressures from a chromatogram's InstrumentXml and exposes them as an
 * enumerable of GasItem. Three instrument layouts are tried in turn: a J element with per-channel
 * GCA and GCAIsoBar blocks, a GasControls element paired with Method/Gases, and a stream of Device
 * and Param elements. The first parser that returns a non-null list decides the result, which is
 * computed on the first enumeration and cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Welnovel.Chromatogram.Checkup.Process.Properties;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    /// <summary>
    /// One regulator line: a display name built from resources and the pressure as read from the
    /// XML.
    /// </summary>
    public class GasItem
    {
        public string Name { get; set; }

        public double Pressure { get; set; }
    }

    public class RegimeParser : IEnumerable<GasItem>
    {
        private readonly Model.Chromatogram _chromatogram;
        /// <summary>
        /// Cached parse result; it stays null when no layout matched, so every later enumeration
        /// parses again.
        /// </summary>
        private IEnumerable<GasItem> _dpcs;

        public RegimeParser(Model.Chromatogram chromatogram)
        {
            _chromatogram = chromatogram;
        }

        /// <summary>
        /// One Param element read from a Device block, holding the first number of its Value
        /// attribute.
        /// </summary>
        internal class Param
        {
            public string DeviceId { get; set; }
            public int DeviceNumber { get; set; }
            public string ParamId { get; set; }
            public double Value { get; set; }

            public Param(string deviceId, int deviceNumber, string paramId)
            {
                DeviceId = deviceId;
                DeviceNumber = deviceNumber;
                ParamId = paramId;
            }
        }

        private IEnumerable<GasItem> GetDpcs()
        {
            // An empty list is non-null, so a document whose J element yields no items never
            // reaches the later parsers; only null, from a missing element or an exception, passes
            // control on.
            return GetDpcsFromPm3() ?? GetDpcsFromPm2() ?? GetDpcsFromPanel2();
        }

        private List<GasItem> GetDpcsFromPm3()
        {
            try
            {
                if (_chromatogram.InstrumentXml == null)
                {
                    return null;
                }
                var items =  new List<GasItem>();
                // The J element must be a direct child of the root; its children are scanned one
                // by one.
                var j = XElement.Parse(_chromatogram.InstrumentXml).Element("J");
                if (j == null)
                {
                    return null;
                }

                // A child contributes only when GCA/Config has Value1 and GCAIsoBar/Regime has
                // Value1; any other child is skipped silently.
                foreach (var element in j.Elements())
                {
                    var gca = element.Element("GCA");
                    if (gca != null)
                    {
                        gca = gca.Element("Config");
                        if (gca != null)
                        {
                            var gcaConfigValue = gca.Attribute("Value1");
                            if (gcaConfigValue != null)
                            {
                                var gcaConfig = gcaConfigValue.Value;
                                var gcaIsoBar = element.Element("GCAIsoBar");
                                if (gcaIsoBar != null)
                                {
                                    gcaIsoBar = gcaIsoBar.Element("Regime");
                                    if (gcaIsoBar != null)
                                    {
                                        var regime = gcaIsoBar.Attribute("Value1");
                                        if (regime != null)
                                        {
                                            // A decimal comma is turned into a point before
                                            // parsing with the invariant culture, so "1,5" reads
                                            // as 1.5.
                                            var r = Convert.ToDouble(regime.Value.Replace(@",", @"."), CultureInfo.InvariantCulture);
                                            items.Add(new GasItem {Name = string.Format(Resources.GasControl, gcaConfig), Pressure = r});
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return items;
            }
            catch
            {
                // Malformed XML or an unparsable number discards every item from this layout and
                // lets GetDpcs try the next one.
                return null;
            }
        }

        private List<GasItem> GetDpcsFromPm2()
        {
            try
            {
                if (_chromatogram.InstrumentXml == null)
                {
                    return null;
                }
                // The root must hold both GasControls and Method/Gases, otherwise null hands over
                // to the next layout.
                var chromatogram = XElement.Parse(_chromatogram.InstrumentXml);
                var gasControls = chromatogram.Element("GasControls");
                if (gasControls == null)
                {
                    return null;
                }

                var method = chromatogram.Element("Method");
                if (method == null)
                {
                    return null;
                }

                var gases = method.Element("Gases");
                if (gases == null)
                {
                    return null;
                }
                var gasesA = gases.Elements().ToArray();

                var items = new List<GasItem>();
                foreach (var element in gasControls.Elements())
                {
                    var gasMode = element.Element("GasMode");
                    if (gasMode != null)
                    {
                        var id = element.Attribute("id");
                        int i;
                        if (id != null && int.TryParse(id.Value, out i))
                        {
                            // Controls 1 and 3 count only in GasMode 3, and every other control
                            // counts unless its GasMode is 1; a non-numeric GasMode throws and
                            // ends this layout with null.
                            if (i == 1 || i == 3)
                            {
                                if (Convert.ToInt32(gasMode.Value) != 3)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (Convert.ToInt32(gasMode.Value) == 1)
                                {
                                    continue;
                                }
                            }
                            // The id is a zero-based position in Gases; an id beyond the last gas
                            // makes ElementAt throw, which the outer catch turns into null.
                            var item = gasesA.ElementAt(i);
                            if (item != null)
                            {
                                var isolines = item.Element("Isolines");
                                if (isolines != null)
                                {
                                    var isoline = isolines.Elements().ElementAt(0);
                                    if (isoline != null)
                                    {
                                        var value = isoline.Element("Value");
                                        if (value != null)
                                        {
                                            // A value that cannot be parsed drops only this
                                            // control. A decimal comma is read as a point.
                                            try
                                            {
                                                // The name is formatted with the id plus one, so
                                                // control id 0 is named with 1.
                                                items.Add(new GasItem { Name = string.Format(Resources.GasControl, i+1), Pressure = Convert.ToDouble(value.Value.Replace(@",", @"."), CultureInfo.InvariantCulture) });
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return items;
            }
            catch (Exception)
            {
                return null;
            }            
        }

        private List<GasItem> GetDpcsFromPanel2()
        {
            if (_chromatogram.InstrumentXml == null)
            {
                return null;
            }
            var items = new List<Param>();
            // The items are gathered by a forward reader, and whatever was read before any error
            // is kept.
            DeserializePanel2Mode(items, XmlReader.Create(new StringReader(_chromatogram.InstrumentXml)));
            // Only the GCAIsoBar parameter of devices with Id PR counts; DeviceNumber plays no
            // part in this filter.
            var devices = items.Where(p => p.DeviceId == "PR" && p.ParamId == "GCAIsoBar").ToArray();

            if (!devices.Any())
            {
                return null;
            }
            // Every match gets the same Regulator name, so several regulators are told apart only
            // by their order.
            return devices
                .Select(r => new GasItem {Name = Resources.Regulator, Pressure = r.Value})
                .ToList();
        }

        private static void DeserializePanel2Mode(List<Param> items, XmlReader reader)
        {
            // Any exception, such as a bad Number or a bad value, stops reading silently; params
            // already added stay in the list.
            try
            {
                // The reader keeps the most recent Device's Id and Number and assigns them to each
                // later Param, whatever the nesting; a missing Number counts as 0.
                string deviceId = null;
                int deviceNumber = 0;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Device")
                        {
                            deviceId = reader.GetAttribute("Id");
                            deviceNumber = int.Parse(reader.GetAttribute("Number") ?? "0");
                        }
                        if (reader.Name == "Param")
                        {
                            var paramId = reader.GetAttribute("Id");
                            var param = new Param(deviceId, deviceNumber, paramId);
                            var paramValue = reader.GetAttribute("Value");
                            if (!string.IsNullOrEmpty(paramValue))
                            {
                                // Only the part before the first semicolon is used, with a comma
                                // read as a point, so "0,25;1" gives 0.25; a Param without a Value
                                // is skipped.
                                var dat = paramValue.Split(';');
                                if (dat.Any())
                                {
                                    param.Value = Convert.ToDouble(dat[0].Replace(@",", @"."), CultureInfo.InvariantCulture);
                                    items.Add(param);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public IEnumerator<GasItem> GetEnumerator()
        {
            // The parse runs on the first enumeration; a null result gives an empty enumerator and
            // is retried next time.
            if (_dpcs == null)
            {
                _dpcs = GetDpcs();
            }
            return _dpcs != null ? _dpcs.GetEnumerator() : new List<GasItem>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
