/*
 * Serializable settings naming two masses, stored as XML element Mass with attributes; the
 * defaults are the reference masses 68.99 and 501.97, a delta of 0.1, at most five iterations, and
 * high flow.
 */
using System.Xml.Serialization;

namespace Welnovel.Msd.AutoTune.Tunes
{
    [XmlType("Mass")]
    public class MassSettings
    {
        public MassSettings()
        {
            Mass1 = FavoriteMass.M69;
            Mass2 = FavoriteMass.M502;
            MassDelta = 0.1;
            MaxIterations = 5;
            IsHighFlow = true;
        }

        [XmlAttribute]
        public double Mass1 { get; set; }

        [XmlAttribute]
        public double Mass2 { get; set; }

        [XmlAttribute]
        public double MassDelta { get; set; }

        [XmlAttribute]
        public int MaxIterations { get; set; }

        [XmlAttribute]
        public bool IsHighFlow { get; set; }
    }
}
