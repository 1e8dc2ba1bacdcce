namespace LiquidAutosampler.Helpers
{
    /// <summary>
    /// Modes sampler
    /// </summary>
    internal enum SamplerModes 
    {
        /// <summary>
        ///  Mode service.
        /// </summary>
        ServiceMode = 1,

        /// <summary>
        ///  Mode normal.
        /// </summary>
        NormalMode =2
    }
}
