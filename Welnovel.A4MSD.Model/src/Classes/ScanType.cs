/*
 * Scan kind codes: Sim is 1 and Range is 2.
 */
namespace Welnovel.A4MSD.Model.Classes
{
    public static class ScanType
    {
        public const int Sim = 1;
        public const int Range = 2;
    }
}
