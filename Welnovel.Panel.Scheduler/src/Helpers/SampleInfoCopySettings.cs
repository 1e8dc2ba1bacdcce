/*
 * Bit flags selecting sample-info fields, one bit each from Volume = 1 to Extras = 4096. All =
 * 0xFFFF sets bits 0 to 15, three of which have no named member.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Panel.Scheduler.Helpers
{
    [Flags, TypeConverter(typeof (ResourceEnumConverter))]
    public enum SampleInfoCopySettings
    {
        Volume = 1 << 0,
        Purpose = 1 << 1,
        SampleName = 1 << 2,
        Dilution = 1 << 3,
        Analyst = 1 << 4,
        Comments = 1 << 5,
        SamplingDate = 1 << 6,
        SamplingPlace = 1 << 7,
        CalibrationLevel = 1 << 8,
        AnalysisTime = 1 << 9,
        Column = 1 << 10,
        Channels = 1 << 11,
        Extras = 1 << 12,
        All = 0xFFFF
    }
}
