/*
 * Holds seven double sample-preparation parameters and moves them between XML, chromatogram Extras
 * and this object by reflection. Matching is by property name in every direction, so a property's
 * name is its key in Extras and the ID it needs in XML.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class SamplePreparing
    {
        public double TotalVol { get; set; }
        public double ExtractVol { get; set; }
        public double Multiplier { get; set; }
        public double StdMass { get; set; }
        public double Pressure { get; set; }
        public double Temerature { get; set; }
        public double StdConc { get; set; }
        public void SaveToExtras(Extras extras)
        {
            // GetProperties returns every public property, so each of the seven doubles is stored
            // boxed under its own name.
            foreach (var p in GetType().GetProperties()) {
                var val = p.GetValue(this, null);
                var res = new Extra {Key = p.Name};
                extras.Item(res).Value = val;
            }
        }
        public static SamplePreparing FromExtras(Extras extras)
        {
            var res = new SamplePreparing();
            foreach (var p in res.GetType().GetProperties()) {
                var extra = extras[p.Name];
                // Convert.ChangeType is called here without a culture, so string values are parsed
                // with the current culture, unlike in FromXml.
                if (extra != null) { p.SetValue(res, Convert.ChangeType(extra.Value, p.PropertyType), null); }
            }
            return res;
        }
        public static SamplePreparing FromXml(string xml)
        {
            var res = new SamplePreparing();
            try {
                var xRoot = XElement.Parse(xml);
                foreach (var p in res.GetType().GetProperties()) {
                    var info = p;
                    // Finds the first Param element whose ID attribute equals the property name. A
                    // Param without an ID attribute causes a NullReferenceException, which the
                    // catch below handles.
                    var xE = xRoot.Elements("Param").FirstOrDefault(el => el.Attribute("ID").Value == info.Name);
                    if (xE != null) {
                        // Invariant culture means "1.5" parses as 1.5 whatever the machine's
                        // locale is.
                        p.SetValue(res, Convert.ChangeType(xE.Value, p.PropertyType,
                                                           System.Globalization.CultureInfo.InvariantCulture), null);
                    }
                }
            }
            catch (Exception exception) {
                // After any error the partly filled object is still returned: properties set
                // before the failure keep their values, and the rest stay 0.
                EventsLogger.Current.ErrorMessage(res, exception, "{ACF00F48-8FF4-4F9E-82F5-5F5B243C73F3}");
            }
            return res;
        }
    }
}
