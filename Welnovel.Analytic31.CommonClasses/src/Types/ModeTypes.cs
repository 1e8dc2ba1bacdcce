namespace Welnovel.Analytic31.CommonClasses.Types
{
    /// <summary>
    /// MSD working modes as A4MSDSettings.ModeType stores them.
    /// </summary>
    public static class ModeTypes
    {
        /// <summary>
        /// Full scans over the whole mass range (the classic mode).
        /// </summary>
        public const int WholeWave = 1;
    }
}
