namespace Welnovel.Analytic31.MSDNoise
{
    using System;

    /// <summary>
    /// The MSD noise spectr.
    /// </summary>
    public class MSDNoiseSpectr
    {
        /// <summary>
        /// Gets or sets the ar.
        /// </summary>
        public Double[] Ar { get; set; }

        /// <summary>
        /// Gets or sets the ar x.
        /// </summary>
        public Double[] ArX { get; set; }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count
        {
            get
            {
                // Count is the number of usable mass/intensity pairs, decided by the shorter
                // array. So 100 masses with 98 intensities give 98, and a loop up to Count never
                // reads past either array. While either array is null, Count is 0.
                if (Ar != null && ArX != null)
                {
                    return Math.Min(Ar.Length, ArX.Length);
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the start point.
        /// </summary>
        public Int32 StartPoint { get; set; }

        /// <summary>
        /// Gets or sets the end point.
        /// </summary>
        public Int32 EndPoint { get; set; }

        /// <summary>
        /// Gets or sets the noise start point.
        /// </summary>
        public Int32 NoiseStartPoint { get; set; }

        /// <summary>
        /// Gets or sets the noise end point.
        /// </summary>
        public Int32 NoiseEndPoint { get; set; }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        public Double StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public Double EndTime { get; set; }

        /// <summary>
        /// Gets or sets the noise start time.
        /// </summary>
        public Double NoiseStartTime { get; set; }

        /// <summary>
        /// Gets or sets the noise end time.
        /// </summary>
        public Double NoiseEndTime { get; set; }
    }
}
