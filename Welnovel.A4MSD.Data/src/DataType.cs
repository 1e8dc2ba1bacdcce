/*
 * Holds scan data-type codes; table loading accepts only the float code.
 */
namespace Welnovel.A4MSD.Data
{
    public static class DataType
    {
        public const int Float = 1;
    }
}
