/*
 * Describes a frequency sweep as XML attributes of a Freq element: a minimum, a maximum, a
 * frequency step and an amplitude step.
 */
#region Usings
using System.Xml.Serialization;
#endregion

namespace Welnovel.Msd.AutoTune.Tunes
{
    [XmlType("Freq")]
    public class FreqSettings
    {
        [XmlAttribute]
        public double MinFrequency { get; set; }
        [XmlAttribute]
        public double MaxFrequency { get; set; }
        [XmlAttribute]
        public double StepFrequency { get; set; }
        [XmlAttribute]
        public ushort StepAmplitude { get; set; }

        /// <summary>
        /// Linear in the index and unchecked against MaxFrequency. With the defaults, index 4 gives
        /// 1020 + 0.5 * 4 = 1022, and index 320 reaches 1180.
        /// </summary>
        public double Index2Frequency(int index) {
            return MinFrequency + StepFrequency * index;
        }

        public FreqSettings() {
            MinFrequency = 1020;
            MaxFrequency = 1180;
            StepFrequency = .5;
            StepAmplitude = 1000;
        }
    }
}
