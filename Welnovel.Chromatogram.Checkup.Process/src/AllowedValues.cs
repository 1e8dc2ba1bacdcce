using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary>
    /// Allowed values of the verification (noise, drift, detection limit, RSD limits) per instrument
    /// and detector, as the verification documents give them. Read from AllowedValues.xml beside this
    /// assembly; with no file the list is empty.
    /// </summary>
    [XmlRoot("AllowedValues")]
    public class AllowedValues
    {
        public const string FileName = "AllowedValues.xml";

        private static AllowedValues _instance;

        public static AllowedValues Instance
        {
            get { return _instance ?? (_instance = Load(Path.Combine(Path.GetDirectoryName(typeof(AllowedValues).Assembly.Location), FileName))); }
        }

        private static AllowedValues Load(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return new AllowedValues();
            }
            using (var stream = File.OpenRead(fileName))
            {
                return (AllowedValues)new XmlSerializer(typeof(AllowedValues)).Deserialize(stream);
            }
        }

        [XmlElement("Instrument")]
        public List<AllowedValuesInstrument> Instruments { get; set; }

        public AllowedValues()
        {
            Instruments = new List<AllowedValuesInstrument>();
        }

        /// <summary>The instrument by its Russian or English name; null if there is none.</summary>
        public AllowedValuesInstrument this[string instrumentType]
        {
            get { return Instruments.FirstOrDefault(i => i.IdRus == instrumentType || i.IdEng == instrumentType); }
        }
    }

    public class AllowedValuesInstrument
    {
        [XmlAttribute]
        public string IdRus { get; set; }

        [XmlAttribute]
        public string IdEng { get; set; }

        [XmlElement("Detector")]
        public List<AllowedValuesDetector> Detectors { get; set; }

        public AllowedValuesInstrument()
        {
            Detectors = new List<AllowedValuesDetector>();
        }

        /// <summary>
        /// The detector of the given type in the given document, of the given modification if the
        /// document lists it, else the document's first of that type; with none, a detector with no limits.
        /// </summary>
        public AllowedValuesDetector this[DetectorType detectorType, string document, string modification]
        {
            get
            {
                var detectorId = TypeDescriptor.GetConverter(typeof(DetectorType)).ConvertToString(detectorType);
                var detectors = Detectors.Where(d =>
                    (string.Equals(d.IdEng, detectorId, StringComparison.InvariantCultureIgnoreCase) || string.Equals(d.IdRus, detectorId, StringComparison.InvariantCultureIgnoreCase)) &&
                    string.Equals(d.Document, document)).ToArray();
                return detectors.FirstOrDefault(d => !string.IsNullOrEmpty(modification) && (d.ModificationRus == modification || d.ModificationEng == modification))
                       ?? detectors.FirstOrDefault() ?? new AllowedValuesDetector();
            }
        }
    }

    public class AllowedValuesDetector
    {
        public AllowedValuesDetector()
        {
            Coeff = 1;
        }

        [XmlAttribute] public string IdRus { get; set; }
        [XmlAttribute] public string IdEng { get; set; }
        [XmlAttribute] public string Document { get; set; }
        [XmlAttribute] public string ModificationRus { get; set; }
        [XmlAttribute] public string ModificationEng { get; set; }

        /// <summary>Coefficient from the detector signal in volts to its own units (amperes, ...).</summary>
        public double Coeff { get; set; }
        public double Noise { get; set; }
        public double Drift { get; set; }
        public double MDL { get; set; }
        public double ChangeFor48Hour { get; set; }
        public double RSDAutosamplerTime { get; set; }
        public double RSDAutosamplerArea { get; set; }
        public double RSDAutosamplerHeight { get; set; }
        public double RSDCapillary { get; set; }
        public double RSDManualTime { get; set; }
        public double RSDManualArea { get; set; }
        public double RSDManualHeight { get; set; }
    }
}
