/*
 * Integer codes for the Classic, TSim and TSimChina modes.
 */
namespace Welnovel.A4MSD.Model.Classes
{
    public static class ModeType
    {
        public const int Classic = 1;
        public const int TSim = 2;
        public const int TSimChina = 3;
    }
}
