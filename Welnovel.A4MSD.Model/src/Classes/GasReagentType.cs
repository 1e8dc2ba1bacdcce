#region

#endregion

namespace Welnovel.A4MSD.Model.Classes
{
    /// <summary>
    /// Not is 0 and CO2 is 4, skipping 3. Code must compare against these constants rather than
    /// assume a dense range.
    /// </summary>
    public static class GasReagentType
    {
        /// <summary>
        /// не используется
        /// </summary>
        public const int Not = 0;

        /// <summary>
        /// метан
        /// </summary>
        public const int Methan = 1;

        /// <summary>
        /// ихбутан
        /// </summary>
        public const int IsoButan = 2;

        /// <summary>
        /// СО2
        /// </summary>
        public const int CO2 = 4;
    }
}
