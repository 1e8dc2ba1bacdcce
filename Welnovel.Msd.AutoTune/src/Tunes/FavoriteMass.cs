/*
 * Names the fixed set of reference masses that tune settings draw on, such as the two defaults in
 * MassSettings.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.AutoTune.Tunes
{
    public static class FavoriteMass
    {
        public const double M69 = 68.99;
        public const double M100 = 99.99;
        public const double M114 = 114;
        public const double M119 = 118.99;
        public const double M131 = 130.99;
        public const double M169 = 168.99;
        public const double M219 = 218.99;
        public const double M264 = 263.99;
        public const double M283 = 282.99;
        public const double M414 = 413.98;
        public const double M452 = 451.97;
        public const double M502 = 501.97;
        public const double M614 = 613.96;

        /// <summary>
        /// Builds a new read-only list in ascending order on each access, so callers cannot change
        /// the set, and each call allocates.
        /// </summary>
        public static IList<double> Items => new[]
        {
            M69, M100, M114, M119, M131,
            M169, M219, M264, M283,
            M414, M452, M502, M614
        }.ToList().AsReadOnly();
    }
}
