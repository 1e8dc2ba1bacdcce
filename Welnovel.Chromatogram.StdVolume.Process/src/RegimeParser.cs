/*
 * Reads gas pressure settings from the chromatogram's instrument XML and exposes them as GasItem
 * values. Three layouts are tried in a fixed order: a flat stream of Device and Param elements,
 * then a J element of per-channel entries, then GasControls matched against the cylinders under
 * Method/Gases. The first layout that returns a non-null list wins. Parsing happens on the first
 * enumeration and the result is cached, with an empty list kept when every layout fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.StdVolume.Process.Properties;

namespace Welnovel.Chromatogram.StdVolume.Process
{
	public class RegimeParser : IEnumerable<GasItem>
	{
		private readonly Model.Chromatogram _chromatogram;
		/// <summary>
		/// Null until the first enumeration fills it from GetDpcs.
		/// </summary>
		private IEnumerable<GasItem> _dpcs;

		public RegimeParser(Model.Chromatogram chromatogram)
		{
			_chromatogram = chromatogram;
		}

		private List<GasItem> GetDpcs()
		{
			// Null means a layout was absent or could not be read, so the next one is tried; an
			// empty list from a layout that did parse still ends the chain.
			return GetDpcsFromPanel2() ?? GetDpcsFromPm3() ?? GetDpcsFromPm2();
		}

		private List<GasItem> GetDpcsFromPm3()
		{
			try
			{
				var items = new List<GasItem>();

				// Any parse or conversion failure in this method is caught below and becomes null,
				// so the next layout is tried.
				var j = XElement.Parse(_chromatogram.InstrumentXml).Element("J");

				if (j == null)
					return null;

				foreach (var el in j.Elements())
				{
					var v = el.Element("GCARRGType");

					if (v == null)
						continue;

					// Sample takes priority over Config when both are present.
					v = v.Element("Sample") ?? v.Element("Config");

					if (v == null)
						continue;

					var gasAttr = v.Attribute("Value1");

					if (gasAttr == null)
						continue;

					var gasName = gasAttr.Value;

					var p = el.Element("GCAIsoPress");

					if (p == null)
						continue;

					p = p.Element("Regime");

					if (p == null)
						continue;

					var pressureAttr = p.Attribute("Value1");

					if (pressureAttr == null)
						continue;

					// Commas are turned into points so that "1,5" parses as 1.5 under the
					// invariant culture.
					var pressure = Convert.ToDouble(pressureAttr.Value.Replace(",", "."), CultureInfo.InvariantCulture);

					items.Add(new GasItem { Name = string.Format(Resources.GasPressure, gasName), Pressure = pressure });
				}

				return items;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private List<GasItem> GetDpcsFromPm2()
		{
			try
			{
				var instXml = XElement.Parse(_chromatogram.InstrumentXml);

				var gasControls = instXml.Element("GasControls");

				if (gasControls == null)
					return null;

				var methd = instXml.Element("Method");

				if (methd == null)
					return null;

				var methdCylinders = methd.Element("Gases");

				if (methdCylinders == null)
					return null;

				var methdCylindersArray = methdCylinders.Elements().ToArray();

				var items = new List<GasItem>();

				foreach (var el in gasControls.Elements())
				{
					var mode = el.Element("GasMode");

					if (mode == null)
						continue;

					if (Convert.ToInt32(mode.Value) != 1)
						continue;

					var cylinderId = el.Attribute("id");

					if (cylinderId == null)
						continue;

					int cylinderIndex;

					if (!int.TryParse(cylinderId.Value, out cylinderIndex))
						continue;

					// The control's id is a zero-based position in the method's cylinder list, and
					// the item name shows it one-based: id 0 is named with number 1.
					var cylinder = methdCylindersArray.ElementAt(cylinderIndex);

					if (cylinder == null)
						continue;

					var cylinderIsolines = cylinder.Element("Isolines");

					if (cylinderIsolines == null)
						continue;

					// Only the first isoline's Value is used as the pressure.
					var isoline = cylinderIsolines.Elements().ElementAt(0);

					if (isoline == null)
						continue;

					var isolineValue = isoline.Element("Value");

					if (isolineValue == null)
						continue;

					// A value that fails to convert drops only this cylinder, not the whole list.
					try
					{
						items.Add(new GasItem { Name = string.Format(Resources.GasPressure, cylinderIndex + 1), Pressure = Convert.ToDouble(isolineValue.Value.Replace(",", "."), CultureInfo.InvariantCulture) });
					}
					catch { }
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
			var items = new List<Param>();

			// Errors inside the reader loop are swallowed, so items keeps whatever was read before
			// the failure.
			DeserializePanel2Mode(items, XmlReader.Create(new StringReader(_chromatogram.InstrumentXml)));

			// Only GCAIsoBar parameters of the PR device count, and every match gets the same item
			// name.
			var pressureParams = items.Where(p => p.DeviceId == "PR" && p.ParamId == "GCAIsoBar").ToArray();

			if (!pressureParams.Any())
				return null;

			return pressureParams.Select(r => new GasItem { Name = Resources.RegimeParser_GasRegulator, Pressure = r.Value }).ToList();
		}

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

		/// <summary>
		/// Reads the XML as a forward-only stream: each Device element sets the device id and
		/// number that the following Param elements inherit, until the next Device replaces them.
		/// Number defaults to 0 when absent.
		/// </summary>
		private static void DeserializePanel2Mode(List<Param> items, XmlReader reader)
		{
			try
			{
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

							// A Param with a missing or empty Value attribute is not added to
							// items.
							if (!string.IsNullOrEmpty(paramValue))
							{
								var pvs = paramValue.Split(';');
								// значение может содержать несколько частей, берётся первая — pvs[0]
								if (pvs.Any())
								{
									param.Value = Convert.ToDouble(pvs[0].Replace(",", "."), CultureInfo.InvariantCulture);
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
			if (_dpcs == null)
			{
				// The empty-list fallback stops later enumerations from parsing again when every
				// layout returned null.
				_dpcs = GetDpcs() ?? new List<GasItem>();
			}

			return _dpcs.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
