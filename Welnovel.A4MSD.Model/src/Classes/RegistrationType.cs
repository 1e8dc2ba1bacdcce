/*
 * Registration codes: Profile is 1 and Centroid is 2, for ClassicMode.RegistrationType.
 */
namespace Welnovel.A4MSD.Model.Classes
{
    public static class RegistrationType
    {
        public const int Profile = 1;

        public const int Centroid = 2;
    }
}
