/*
 * Direct-input codes. Batch is the same value as Cell and GcHeat the same as Wire.
 */
namespace Welnovel.A4MSD.Model.Classes
{
    public static class DirectInputType
    {
        /// <summary>
        /// нить
        /// </summary>
        public const int Wire = 1;

        /// <summary>
        /// ячейка
        /// </summary>
        public const int Cell = 2;

        public const int Batch = Cell;

        public const int GcHeat = Wire;
    }
}
