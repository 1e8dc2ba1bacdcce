namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    /// <summary>
    /// Values of the autosampler's "current state of analysis sequence" register
    /// (AutosamplerProgramStatus.CurrentStateOfAnalysisSequence).
    /// </summary>
    public static class AnalysisSequenceState
    {
        public const int AnalysisSequenceStopped = 0;

        public const int AnalysisSequenceRunning = 1;
    }
}
