/*
 * Instrument settings saved as XML attributes of an element typed Msd.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Communication
{
    [XmlType("Msd")]
    public class MsdAppConfig : AppConfig
    {
        [XmlAttribute]
        public bool IsDynodeControl { get; set; }

        [XmlAttribute]
        public Spike3DFilterOp Spike3DFilterOp { get; set; } = Spike3DFilterOp.Or;

        [XmlAttribute]
        public int SmoothFilterHalfWidth { get; set; } = 5;

        [XmlAttribute]
        public bool IsMultiplierControl { get; set; } = true;

        [XmlAttribute]
        public DateTime PumpGentleRunUp { get; set; } = DateTime.MinValue;

        public MsdAppConfig(string serialId)
            : base(nameof(Msd), Analytic3DataPath.Instruments, "MSD", serialId)
        { }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. The property initializers then keep
        /// their defaults for any attribute that is absent.
        /// </summary>
        public MsdAppConfig() : base(null)
        { }

        /// <summary>
        /// Lists four settings, one per line, with names padded to 23 characters so the equals
        /// signs line up. PumpGentleRunUp is left out.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder();

            result.Append(nameof(Spike3DFilterOp).PadRight(23)).Append("= ").Append(Spike3DFilterOp).AppendLine();
            result.Append(nameof(SmoothFilterHalfWidth).PadRight(23)).Append("= ").Append(SmoothFilterHalfWidth)
                .AppendLine();
            result.Append(nameof(IsMultiplierControl).PadRight(23)).Append("= ").Append(IsMultiplierControl)
                .AppendLine();
            result.Append(nameof(IsDynodeControl).PadRight(23)).Append("= ").Append(IsDynodeControl).AppendLine();

            return result.ToString();
        }
    }
}
