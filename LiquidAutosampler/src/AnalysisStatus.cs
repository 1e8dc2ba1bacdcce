namespace LiquidAutosampler
{
    /// <summary>
    /// Current state analysis.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.EnumConverter))]
    public enum AnalysisStatus
    {
        /// <summary>
        /// Sample waiting.
        /// </summary>
        Waiting,
        
        /// <summary>
        /// Analysis sampling.
        /// </summary>
        Sampling,
        
        /// <summary>
        /// Sample running method.
        /// </summary>
        Analysis,
        
        /// <summary>
        /// Sample is analysed.
        /// </summary>
        Finished,
        
        /// <summary>
        /// Unknown analysis.
        /// </summary>
        Missing,
       
        /// <summary>
        /// Analysis terminated.
        /// </summary>
        Interrupted,

        /// <summary>
        /// Analysis paused.
        /// </summary>
        Paused,

        /// <summary>
        /// Run valve method.
        /// </summary>
        RunMethod,

        /// <summary>
        /// do not perform analysis.
        /// </summary>
        NotActive,

        /// <summary>
        /// Some kind of error during analysis.
        /// </summary>
        Error
    }
}
