namespace Welnovel.Periphery.ASCommon.Helpers
{
    /// <summary>
    /// ServicePart
    /// </summary>
    public enum ServicePart
    {
        /// <summary>
        /// Valve
        /// </summary>
        Valve = 0,

        /// <summary>
        /// Motor
        /// </summary>
        Motor = 1,

        /// <summary>
        /// Position
        /// </summary>
        Position = 2,

        /// <summary>
        /// GetPositions
        /// </summary>
        GetPositions = 3,

        /// <summary>
        /// ResetPositions
        /// </summary>
        ResetPositions = 4,
    }
}
