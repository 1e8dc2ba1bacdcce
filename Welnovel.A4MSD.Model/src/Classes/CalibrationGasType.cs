#region

#endregion

namespace Welnovel.A4MSD.Model.Classes
{
    /// <summary>
    /// Values start at 1. Off is 3, not 0, so 0 is not a valid gas.
    /// </summary>
    public static class CalibrationGasType
    {
        /// <summary>
        /// Большой поток (PFTBA)
        /// </summary>
        public const int BigFlow = 1;

        /// <summary>
        /// Малый поток (FC43)
        /// </summary>
        public const int SmallFlow = 2;

        /// <summary>
        /// Выключить
        /// </summary>
        public const int Off = 3;
    }
}
