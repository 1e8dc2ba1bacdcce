namespace Welnovel.Analytic31.MSDNoise
{
    /// <summary>
    ///     Данные по спектру
    /// </summary>
    public class MSDNoiseSpectr
    {
        public MSDNoiseSpectr()
        {
            // The arrays are fixed at 128 elements. Assigning a larger Count without replacing
            // them makes copies beyond 128 fail.
            Count = 128;

            Ar = new double[Count];
            ArX = new double[Count];
        }

        /// <summary>
        ///     Ar
        /// </summary>
        public double[] Ar { get; set; }

        /// <summary>
        ///     ArX
        /// </summary>
        public double[] ArX { get; set; }

        /// <summary>
        ///     Число элементов массивов
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        ///     Сколько первых элементов использовано для шума (если 0, значит шум не был построен)
        /// </summary>
        public int NoiseStartPoint { get; set; }

        public int NoiseEndPoint { get; set; }

        /// <summary>
        ///     Начальное время
        /// </summary>
        public double StartTime { get; set; }

        /// <summary>
        ///     Конечное время
        /// </summary>
        public double EndTime { get; set; }

        /// <summary>
        /// Скан спектра
        /// </summary>
        public int StartPoint { get; set; }

        /// <summary>
        /// Скан спектра
        /// </summary>
        public int EndPoint { get; set; }

        public MSDNoiseCalculateType CalcType { get; set; }
    }
}
