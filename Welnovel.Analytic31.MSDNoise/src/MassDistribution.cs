namespace Welnovel.Analytic31.MSDNoise
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The mass distribution.
    /// </summary>
    public class MassDistribution // масс-диапазон
    {
        /// <summary>
        /// The mass.
        /// </summary>
        public Int32 Mass;

        /// <summary>
        /// The nums for mass.
        /// </summary>
        public List<Int32> NumsForMass = new List<Int32>();
    }
}
