/*
 * Holds an instrument's identity and the state of its current analysis run, and rebuilds one from
 * XML text, falling back to a default-valued instance when the text is empty or cannot be parsed.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Welnovel.Panel.InstrumentInfo
{
    [Serializable]
    public class InstrumentInfo
    {
        public string PluginId { get; set; }
        public string Model { get; set; }
        public string FirmwareVersion { get; set; }
        public string SerialNumber { get; set; }
        public int StartChannel { get; set; }
        public bool IsSchedulerActive { get; set; }
        

        public int AnalysesCount { get; set; }
        public int CurrentAnalysisNumber { get; set; }
        public string VialNumber { get; set; }
        public int VialSampleNumber { get; set; }
        public string SequenceFileName { get; set; }
        public string PeripheryName { get; set; }
        public string ColumnName { get; set; }



        /// <summary>
        /// Built once and shared by every FromString call, so the XML mapping for this type is not
        /// regenerated on each parse.
        /// </summary>
        static private readonly XmlSerializer Serializer = new XmlSerializer(typeof(InstrumentInfo));
        
        public static InstrumentInfo FromString(string source)
        {
            try
            {
                if (string.IsNullOrEmpty(source)) return new InstrumentInfo();
                using (var reader = new StringReader(source))
                {
                    return (InstrumentInfo) Serializer.Deserialize(reader);
                }
            }
            catch
            {
                // Any parse failure, such as malformed XML, is swallowed here, so callers cannot
                // tell a bad source from an empty one.
                return new InstrumentInfo();
            }
        }
    }
}
