/*
 * Sample metadata exchanged through IPanel.GetPassportInfo and FillPassportInfo. It holds two
 * flags, a purpose code, the analyst and sampling place, volume, dilution, sample name and
 * sampling date.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Panel.IPC
{
    [DataContract(Name = "PassportInfo")]
    public class PassportInfo
    {
        [DataMember]
        public bool ShouldBeApplied { get; set; }
        [DataMember]
        public bool ModifyChromatogramName { get; set; }
        /// <summary>
        /// A Byte, so a purpose code must fit in 0 to 255.
        /// </summary>
        [DataMember]
        public Byte Purpose { get; set; }
        [DataMember]
        public string Analyst { get; set; }
        [DataMember]
        public string SamplingPlace { get; set; }
        [DataMember]
        public double SampleVolume { get; set; }
        [DataMember]
        public double SampleDilution { get; set; }
        [DataMember]
        public string SampleName { get; set; }
        /// <summary>
        /// Reads as DateTime.MinValue when it is never set.
        /// </summary>
        [DataMember]
        public DateTime SamplingDate { get; set; }
    }
}
