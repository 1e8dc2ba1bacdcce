/*
 * Ionization codes: EI is 1 and CI is 2. Chemical is the same value as CI.
 */
#region

#endregion

namespace Welnovel.A4MSD.Model.Classes
{
    public static class IonizationType
    {
        /// <summary>
        /// электронная
        /// </summary>
        public const int EI = 1;

        /// <summary>
        /// химическая
        /// </summary>
        public const int CI = 2;

        public const int Chemical = CI;
    }
}
