/*
 * Defines the purposes a chromatogram can have, and the editable, change-notifying description of
 * one sample. The description covers naming, volume and dilution, methods, timing and calibration
 * data, and gives a string form through Serialize.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Welnovel.Panel.Periphery.Common
{
    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum SampleInfoChromatogramPurpose
    {
        Analysis,
        Calibration,
        ReferenceMixture,
        Baseline,
        /// <summary>
        /// PeripheryPluginMaster.PrepareAnalysis gives this purpose to samples on fake vials.
        /// </summary>
        Idle
    }

    public interface ISampleInfo : INotifyPropertyChanged
    {
        string SampleName { get; set; }
        double SampleVolume { get; set; }
        double SampleDilution { get; set; }
        string Project { get; set; }
        string Method { get; set; }
        string InstrumentMethod { get; set; }
        object MethodTag { get; set; }
        double AnalysisTime { get; set; }
        string Comments { get; set; }
        DateTime SamplingDate { get; set; }
        string SamplingPlace { get; set; }

        string Serialize();

        /// <summary>
        /// Typed as object, not as SampleInfoChromatogramPurpose.
        /// </summary>
        object ChromatogramPurpose { get; set; }
        string ID { get; set; }

        bool IsCalibration { get; }

        string Analyst { get; set; }

        string Channels { get; set; }

        int CalibrationLevel { get; set; }
    }
}
