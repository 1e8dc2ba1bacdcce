using System.Collections.Generic;

namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    /// Виала парофазного дозатора в расписании (HSSettingsBase): номер, каналы, времена стадий в
    /// секундах, стадия и ошибки.
    /// </summary>
    public interface IHSVial
    {
        string Id { get; }
        int VialNumber { get; }
        int StartChannel { get; }
        int MainChannelStart { get; set; }
        int EvaporatorNumber { get; set; }
        int IncubatorNumber { get; set; }
        int IncubationTime { get; set; }
        int StartTime { get; set; }
        int SamplingTime { get; set; }
        int PreStartTime { get; set; }
        int BeforeAnalyseTime { get; set; }
        int PostAnalyseTime { get; set; }
        int UserDelay { get; set; }
        int CorrectDelay { get; set; }
        /// <summary>
        /// The getter-only times are computed by the implementation. Of these, only AnalyseTime can
        /// be changed through this interface, and only by SetAnalyseTime.
        /// </summary>
        int EndTime { get; }
        int RealIncubationTime { get; }
        int DelayTime { get; }
        int StartAnalyseTime { get; }
        int StartSamplingTime { get; set; }
        int EndAnalyseTime { get; }
        int MinTime { get; }
        int SumTime { get; }
        int AnalyseTime { get; }
        void SetAnalyseTime(int value);
        void SetSampleInfo(object obj);
        /// <summary>
        /// Errors are read as a whole array but added one at a time through AddError.
        /// </summary>
        HSVialError[] Error { get; }
        void AddError(HSVialError error);
        IEnumerable<int> BlockThermo { get; }
        void ClearBlockThermo();
        HSVialStage Stage { get; set; }
        bool IsProgMode { get; set; }
        void Reset();
        HSMethod Method { get; }
        bool BlockPropertyChangedEvent { get; set; }
    }
}
