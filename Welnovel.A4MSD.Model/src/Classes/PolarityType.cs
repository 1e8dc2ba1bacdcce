/*
 * Polarity codes; MSConfig.GetSettings treats any non-Positive value as negative.
 */
namespace Welnovel.A4MSD.Model.Classes
{
    public static class PolarityType
    {
        public const int Positive = 1;

        public const int Negative = 2;
    }
}
